using UnityEngine;
using NoahUnity;

/// <summary>
/// The first scene's object "Singleton", kept across scenes. Its children carry the platform objects, whose
/// plugins are started here (ShopObject's Init waits for the item list that the game's server sends), then Common
/// and GEngine; one avatar is spawned so that both parts run from the start.
/// </summary>
public class Singleton : MonoBehaviour {
	public string avatarCharacter = "m01";

	void Awake() {
		DontDestroyOnLoad(gameObject);
		Child<PlatformUtilObject>().Init();
		Child<NetworkStatusObject>().Init();
		Child<ShopObject>();
		Child<SnsObject>().Init();
		Child<LocalNotify>().Init();
		Child<SocialPlatformPlugin>();
		Child<NoahHandler>();
		// Common.Awake finds the PlatformUtilObject below "Singleton", so it comes after the platform objects.
		Child<Common>();
		Common.gEngine = Child<GEngine>();
		Avatar.Spawn(avatarCharacter, Vector3.zero, Quaternion.identity);
	}

	T Child<T>() where T : Component {
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = transform;
		return go.AddComponent<T>();
	}
}
