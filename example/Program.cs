// The host's part: registers the assets that Unity would load, puts the first scene's objects in place (the main
// camera and "Singleton"), and runs frames until the game quits or a few seconds of game time have passed.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        AvatarAssets.Register();
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1.2f, -3);
        new GameObject("Singleton").AddComponent<Singleton>();
        Engine.Run(args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5f);
        Debug.Log("Ran " + Time.frameCount + " frames" + (Engine.quitRequested ? ", quit by the game" : ""));
        Engine.Reset();
        return 0;
    }
}
