/*
 * Holds the golf game's shared runtime state in static fields, plus helpers that read and update
 * it, and a container for web request results. Scene objects, hole data, shot input and gear
 * tables are stored as statics on Common, so any script can reach them as Common.x, and they
 * outlive any single component. The Common component itself only creates the local storage folders
 * in Awake, sets the ball size in Start, and drops large references in OnDestroy. Static methods
 * derive values from the shared fields: ball-to-cup distances, the shot request in shot_info, the
 * suggested gear index, and flag cloth forces from the wind. Other helpers parse JSON strings with
 * LitJson, format scores and ranks, and look up asset bundle versions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

// 工事中の状態
public enum MaintenanceStatus {
	NONE,
}

// エラーコンテナ
public class ConnectContainer{
	public WWW			www;					// wWWクラス
	public object		userObject;				// その他

	/// <summary>
	/// The constructor starts these as no error, an empty message and ErrorTypeID.None, so a
	/// container that nobody has marked reads as a success.
	/// </summary>
	public bool			isError;				// エラー有り/無し
	public string		errorMessage;			// エラーメッセージ
	public ErrorTypeID	errorType;				// エラー種別
		public enum ErrorTypeID {
			None,
			SessionTimeOut,
			Movie,
			Other,
		}

	// 2012.06.07リトライ仕様に伴い新規追加
	public string		url;
	/// <summary>
	/// url, post, param and data keep the request's inputs so it can be rebuilt for a retry. The
	/// constructor gives an empty url and empty dictionaries, so callers can add entries straight
	/// away; data starts null.
	/// </summary>
	public Dictionary<string, string>	post;
	public Dictionary<string, string>	param;
	public byte[] data;
	public Hashtable	sessionID;

	/// <summary>
	/// Only stores the passed reference in userObject and creates an empty sessionID table.
	/// </summary>
	public ConnectContainer( ref object obj ){
		userObject		= obj;

		isError			= false;
		errorMessage	= string.Empty;
		errorType		= ErrorTypeID.None;

		sessionID		= new Hashtable();

		// 2012.06.07リトライ仕様に伴い新規追加
		url				= string.Empty;
		post			= new Dictionary<string, string>();
		param			= new Dictionary<string, string>();
		data			= null;
	}
}

/// <summary>
/// Every field and helper here is static, so values survive scene changes until OnDestroy or other
/// code resets them.
/// </summary>
public class Common : MonoBehaviour {
	public enum COMPE_KIND_DATAS:int{
		NONE,					// なし
		NORMAL,					// 通常プレイ
		HOLE_IN_ONE,			// ホールインワン
		BIRDIE,					// バーディー
		EAGLE,					// イーグル
		CLOSEST_TO_THE_PIN		// ピン寄せ
	}

	/// <summary>
	/// Numeric error codes with explicit values; errId below is a plain int, so it is compared by
	/// casting.
	/// </summary>
	public enum ERR_ID:int{
		NONE                  = 0,
		SHOT_ERR              = 102,
	}

	public static GEngine gEngine;
	public static string maintenanceUrl;
		//メンテ台遷移元URL
	public static MaintenanceStatus maintenanceMode;
	public static string navigateJS;
	public static string navigateJS_room;
	/// <summary>
	/// swingDownSpeed is exactly twice swingSpeed (0.0544 = 2 × 0.0272).
	/// </summary>
	public static float swingSpeed		  = 0.0272f;//0.0280f;//0.0352f;
	public static float swingDownSpeed	 = 0.0544f;		//0.056f;	//0.0704f;
	public static int swingShotPerFrame	= 2;

	public static int clubPanelMoveSpeed   = 8;
	public static Transform sphereBall;
	public static Transform displayBall;
	/// <summary>
	/// ball_LastPos feeds the planar cup distance and elevation helpers. ball_Lastst and
	/// ball_Firstst hold ground status codes, and the green checks test them against 3.
	/// </summary>
	public static Vector3 ball_LastPos;
	public static int ball_Lastst;
	public static int ball_Firstst;
	public static Vector3 vec3_BallSize;
	private static float ballSize;

	public static float lookedDownCameraTargetPosY;
	public static float shotLeftRight;
	public static float shotDownUp;
	/// <summary>
	/// Index into gearData; setPlayInfo copies it into shot_info.nGearIdx.
	/// </summary>
	public static int Gear = 0;	//クラブナンバー idx
	/// <summary>
	/// One slot per drink kind, sized by DRINKITEMKIND.MAX, matching the length of ShotInfo.aItem.
	/// </summary>
	public static int[] DrinkItems = new int[(int)ConstData.DRINKITEMKIND.MAX]; //2012.06.08使用するドリンク/2012.04.05:12に変更
	public static Vector3 vec3_cupPosition;
	public static GameObject cupPinObject;

	public static GameObject cupFlagPrefab;
	public static GameObject cupFlagObject;
	public static GameObject cupObject;
	public static List<Texture2D> BallTextures = new List<Texture2D>();
	public static List<Texture2D> BallTextures2D = new List<Texture2D>();
	public static List<Texture2D> BallIconTextures = new List<Texture2D>();

	public static Texture2D cupFlagTex;
	public static Texture2D mapCG;
	public static GameObject mapSound;
	public static GameObject mapCommon;
	public static Texture2D mapFlag;
	public static GameObject mapSkybox;
	public static GameObject mapBall;
	public static GameObject mapCaddie;
	public static GameObject mapData;
	public static GameObject mapData_LodTrees;
	public static GameObject mapData_LodTreesTop;
	public static GameObject mapData_OBobjects;
	public static GameObject mapData_OBTrees;
	public static GameObject mapData_OBTreesTop;
	private static bool mapHightSW;
	public static Transform root3D;
	public static Transform[] prefabWater;
	public static int waterCnt;
	public static ClassDef.EasyDrinkInfo edrinkInfo;
	/// <summary>
	/// cupToBallDistance reads ball.localPosition, so this must be assigned before that call.
	/// </summary>
	public static Transform ball = null;	//ball を参照
	public static Vector3 wind;
	public static float windPower;
	public static bool isHoleInOneGame = true;
	public static Vector3 ballulerAngles = Vector3.zero;
	public static Vector3 cameraEulerAngles = new Vector3(90, 0, 0);
	public static float sliderBackValue = 0.325f;
	/// <summary>
	/// setPlayInfo sends this as the power only when it is not in anticipation mode.
	/// </summary>
	public static float shotPower = 0;

	public static ClassDef.GearTrajectory gearTrj = new ClassDef.GearTrajectory();

	public static Bounds boundsGreen;
	public static Bounds boundsHole;

	public static GameObject HightMapBall;
	public static Transform pnlProgressLoad;
	public static AudioListener mListener;
	public static bool isFog;

	public static ClassDef.ShotInfo shot_info = null;
	public static ClassDef.ShotResult shot_result;
	public static ClassDef.ShotReplay shot_replay;
	public static ClassDef.UserInfo userInfo = null;
	public static ClassDef.CaddieInfo caddieInfo = null;
	public static ClassDef.PlayInfo playInfo = null;
	public static ClassDef.PlayInfo compe_kind = null;
	public static ClassDef.HoleInfo holeInfo = null;
	public static ClassDef.HoleReplay holeReplay = null;
	public static ClassDef.BallInfo ballInfo = null;
	public static ClassDef.SettingBall[] settingball = null;
	public static ClassDef.HeaderInfo headerInfo = null;
	public static string compeLogo;
	public static Texture2D compeLogoTex;
	public static Texture2D campaignTex;
	public static ClassDef.CaddieInfo caddiedata;
	public static ClassDef.CampaignInfo campaign_info;
	public static ClassDef.ExtraAwardInfoText extra_award_info;

	public static int notReloadFlag = 0;
	public static float nearDotDispCal = 5f;
	public static bool holeByHoleFlag = false;
	public static string strPageTitle;

	/// <summary>
	/// GetAppropriateGear treats the last entry as the only choice on the green and searches the
	/// others elsewhere. setPlayInfo uses the last entry's gearPerformance as the full-power
	/// distance.
	/// </summary>
	public static ClassDef.GearInfomation[] gearData = new ClassDef.GearInfomation[ConstData.INGAME_GEAR_MAX];
	public static ClassDef.ImpactGauge currentImpactGauge = new ClassDef.ImpactGauge();

	public static bool hasUnityPro = true;
	public static bool debug_goGameFromMainWebView = false;

	public static bool phaseResult = false;
	public static int courseType = 0;
	public static int courseTime = 0;
	public static ClassDef.ShopInformation[] shop_info = null;   //DB化テスト Shop.
	public static bool[] shop_flag = new bool[12];
	public static ClassDef.CoinInformation coin_list = null;
	public static ClassDef.PlayerInfo player_info = null;
	public static bool buy_in_play = false;

	/// <summary>
	/// Keyed by bundle file name. It stays null until loaded, and getAssetBundleVersion then yields
	/// 0.
	/// </summary>
	public static Dictionary<string, int> assetBundleVersion = null;

	public static int loadingCount = 0;
	/// <summary>
	/// Five slots, all starting at -1.
	/// </summary>
	public static int[] loadingHist = {-1, -1, -1, -1, -1};	//アセットロード時に単ウェブビューのみで処理するためのクエリストリング制御値配列

	/// <summary>
	/// The competition kind defaults to HOLE_IN_ONE until other code sets it.
	/// </summary>
	public static COMPE_KIND_DATAS	compeKind = COMPE_KIND_DATAS.HOLE_IN_ONE;
	public static int remainHoleNum = 0;				//残りホール数
	public static int errId = 0;

	public static GameObject  pnlActive = null;
	public static ClassDef.Playlist playlist = null;
	public static ClassDef.CompeInfo compe_info = null;
	public static ClassDef.BannerList banner_list = null;

	public static bool isTutoEnd = false;
	public static bool isFirstLoad = false;

	public static GameObject pnlMyTop = null;
	public static GameObject pnlPlayList = null;

	/// <summary>
	/// Resets the maintenance state, caps the frame rate at 30 and makes sure the maps and gears
	/// folders exist before any download writes to them.
	/// </summary>
	private void Awake() {
		maintenanceUrl = string.Empty;					//工事中URL初期化
		maintenanceMode = MaintenanceStatus.NONE;		//工事中URL初期化

		// 描画パフォーマンスの改善
		Application.targetFrameRate = 30;

		// mapsのディレクトリを生成しておく
		string lsPath = null;	//ローカルストレージアクセスプラットホーム別パス取得用
		// Needs a scene object named "Singleton" with a PlatformUtilObject on it or a child;
		// without one, pUtil is null and the next line throws.
		PlatformUtilObject pUtil = GameObject.Find("Singleton").GetComponentInChildren<PlatformUtilObject>();
		lsPath = pUtil.GetLocalStragePath();
		// The trailing slash gives an empty file name, so Directory is the maps folder itself.
		// Directory.Create does nothing if the folder already exists.
		System.IO.FileInfo mapsFile = new System.IO.FileInfo(lsPath + "/maps/");
		mapsFile.Directory.Create();

		// gearsのディレクトリを生成しておく
		mapsFile = new System.IO.FileInfo(lsPath + "/gears/");
		mapsFile.Directory.Create();
		mapsFile = null;


	}
	/// <summary>
	/// ballSize is 1, so vec3_BallSize is (1, 1, 1).
	/// </summary>
	private void Start() {

		ballSize = 1f;
		vec3_BallSize = new Vector3(ballSize, ballSize, ballSize);

	}

	/// <summary>
	/// Static references outlive this component, so nulling them here lets the large textures and
	/// map objects be freed once the component is gone.
	/// </summary>
	void OnDestroy(){
		gEngine = null;
		BallTextures.Clear();
		BallTextures2D.Clear();
		cupFlagTex   = null;
		mapCG		= null;
		mapData	  = null;
		mapData_LodTrees = null;
		mapData_LodTreesTop = null;
		mapData_OBobjects = null;
		mapData_OBTrees = null;
		mapData_OBTreesTop = null;
		compeLogoTex = null;
	}

	/// <summary>
	/// Full 3D distance from the live ball's local position. The planar version below uses
	/// ball_LastPos instead.
	/// </summary>
	public static float cupToBallDistance(){
		return Vector3.Distance(ball.localPosition, vec3_cupPosition);
	}
	/// <summary>
	/// Ignores height: last position (3, y, 4) against a cup at (0, y', 0) gives 5.
	/// </summary>
	public static float cupToBallPlaneDistance(){
		float dx = ball_LastPos.x - vec3_cupPosition.x;
		float dz = ball_LastPos.z - vec3_cupPosition.z;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	/// <summary>
	/// Positive when the cup is higher than the ball's last position, shifted by a fixed offset.
	/// </summary>
	public static float cupBallElevation(){
		return vec3_cupPosition.y - ball_LastPos.y + 0.1545f;
	}

	/// <summary>
	/// Each short overload places its object at vec3_cupPosition, so that field must be set first.
	/// </summary>
	public static void setCupObject(GameObject prefab, Transform p){
		setCupObject(prefab, p, vec3_cupPosition);
	}
	public static void setCupObject(GameObject prefab, Transform p, Vector3 pos){
		cupObject		   = Instantiate(prefab) as GameObject;
		cupObject.transform.parent = p;
		cupObject.transform.localScale	  = new Vector3(13, 13, 13);
		cupObject.transform.localPosition  = pos;
	}
	public static void setPinObject(GameObject prefab, Transform p){
		setPinObject(prefab, p, vec3_cupPosition);
	}
	public static void setPinObject(GameObject prefab, Transform p, Vector3 pos){
		cupPinObject		   = Instantiate(prefab) as GameObject;
		cupPinObject.transform.parent = p;
		cupPinObject.transform.localPosition  = pos;
	}
	public static void setFlagObject(GameObject prefab, Transform p, Texture2D tex){
		setFlagObject(prefab, p, vec3_cupPosition, tex);
	}
	/// <summary>
	/// Turns the flag by -wind.z about the vertical axis, then drives its Cloth with wind-aligned
	/// forces before parenting it under p.
	/// </summary>
	public static void setFlagObject(GameObject prefab, Transform p, Vector3 pos, Texture2D tex){
		cupFlagPrefab = prefab;
		cupFlagObject = Instantiate(prefab) as GameObject;
		cupFlagObject.transform.Rotate(Vector3.up, -wind.z);
		Cloth cloth = cupFlagObject.gameObject.GetComponentInChildren<Cloth>();
		Vector3 windLocalRotate = new Vector3(0, -wind.z, 0);
		Quaternion buffQuat = Quaternion.Euler(windLocalRotate);

		Vector3 externalAcceleration;
		// windPower is clamped to [7, 20] for the steady push along the wind and to [5, 20] for
		// the random sideways push. For example, power 3 gives 7 and 5, power 12 gives 12 and 12,
		// and power 30 gives 20 and 20.
		float windArea = Mathf.Max(7, Mathf.Min(20, windPower));
		externalAcceleration = buffQuat * (Vector3.forward * windArea);

		float windAreaX = Mathf.Max(5, Mathf.Min(20, windPower));
		Vector3 randomAcceleration;
		randomAcceleration = buffQuat * (Vector3.right * windAreaX);
		
		cloth.externalAcceleration = externalAcceleration;
		cloth.randomAcceleration = randomAcceleration;
		
		// The flag is left inactive and placed 2 units above the cup position.
		cupFlagObject.gameObject.SetActive(false);
		cupFlagObject.transform.parent	= p;
		cupFlagObject.transform.localPosition = pos + Vector3.up*2;

		// The texture is applied only if one was given and the cloth object has a
		// SkinnedMeshRenderer; otherwise the prefab's own material stays.
		if(tex != null){
			SkinnedMeshRenderer smr = cloth.GetComponent<SkinnedMeshRenderer>();
			if(smr != null){
				smr.material.mainTexture = tex;
			}
		}
	}
	/// <summary>
	/// Tests the status of the ball's last position; isBallNowGreen tests the first status instead.
	/// </summary>
	public static bool isBallOnGreen(){
		return ball_Lastst == 3;
	}
	public static bool isBallNowGreen(){
		return ball_Firstst == 3;
	}
	/// <summary>
	/// Fills shot_info, which must already exist, with the current gear, power and direction.
	/// </summary>
	public static void setPlayInfo(bool inAnticipation){	//オートアジャストはインスペクタで切れるからボールのステータス毎に作るのヤメタ
		shot_info.nGearIdx	   = Gear;

		if(inAnticipation){
			// Anticipation power is the planar distance in yards as a percentage of the longest
			// gear's reach. For example, 150 yd against 300 gives 50, and 400 yd is capped at 100.
			// The left/right and up/down ranges are not touched in this mode.
			float yard	= Common.cupToBallPlaneDistance()*ConstData.METER2YARD;
			float maxYard = gearData[gearData.Length-1].gearPerformance;
			float ratioPower = yard / maxYard * 100f;
			if(ratioPower > 100f){ratioPower = 100f;}

			Debug.Log("inAnticipation shot power=" + ratioPower);

			shot_info.fPower		   = ratioPower;
		}else{
			shot_info.fPower		   = shotPower;
			shot_info.fLRRange				  = shotLeftRight;
			shot_info.fUDRange				  = shotDownUp;
		}

		shot_info.fShotDir		   = Common.ballulerAngles.y;	  //ボールから見て正常向きへ振っているか
	}

	/// <summary>
	/// Returns the raw text after key, skipping two characters past the key itself. With reply
	/// {"a":[1,2],"b":3} and key a, pos is 2, so the text starts at index 5. With stopper set, it
	/// is then cut at the first ']' (or '}'), giving [1,2].
	/// </summary>
	public static string jsonCutter(string reply, string key, bool stopper){
		int pos = reply.IndexOf(key);
		// A key found at index 0 is treated like a missing key.
		if(pos <= 0){return null;}
		string buff = reply.Substring(pos+key.Length+2);
		if(stopper){
			// Picks the closing character from the first character after the skip and cuts at its
			// first occurrence.
			string stop = buff[0] == '['? "]":"}";
			buff = buff.Substring(0, buff.IndexOf(stop)+1);
		}
		return buff;
	}

	/// <summary>
	/// Returns true when the request reported an error. Only when errorDialog is given does it also
	/// log the response text and pause the editor via Debug.Break.
	/// </summary>
	public static bool wwwCheck(WWW www, string message, Transform errorDialog){
		if(message == null){message = www.error;}

		if(www.error != null){
			if(errorDialog != null){
				Debug.LogError(www.text);
				Debug.Break();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Stores the world bounds of the HoleModels/Green and HoleModels/Hole meshes if they exist,
	/// then hides the height-map ball.
	/// </summary>
	public static void calcMapCameraPosition(){
		if(mapData == null){return;}

		Transform t = mapData.transform.FindChild("HoleModels/Green");
		MeshRenderer m;
		if(t != null){
			m = t.gameObject.GetComponent("MeshRenderer") as MeshRenderer;
			if(m != null){
				boundsGreen = m.bounds;
			}
		}
		t = mapData.transform.FindChild("HoleModels/Hole");
		if(t != null){
			m = t.gameObject.GetComponent("MeshRenderer") as MeshRenderer;
			if(m != null){
				boundsHole = m.bounds;
			}
		}
		//ホールアウトした後でもうごかさにゃならんのでインスタンスが変わっていたら更新しておく
		GameObject checkBall = GameObject.Find("HightMapBall");
		// Looks the ball up again because the instance can change after holing out; if it is not
		// found, the previous reference is kept.
		if(checkBall != null){
			HightMapBall = checkBall;
		}

		if(HightMapBall != null){
			HightMapBall.SetActive(false);
		}
	}

	/// <summary>
	/// Always adds a sign: 3 becomes "+3", 0 becomes "±0", and -2 stays "-2".
	/// </summary>
	public static string score2text(int score){
		string result;

		if (score > 0)
			result = "+" + score;
		else if (score == 0)
			result = "±" + score;
		else
			result = "" + score;

		return result;
	}

	/// <summary>
	/// Ranks of 0 or below give "---"; "Japanese" adds 位. Otherwise 11 to 13 in the last two digits
	/// take "th" (112th), and the last digit picks st/nd/rd/th (21st, 102nd, 3rd, 25th).
	/// </summary>
	public static string rank2ordinal(int rank, string lang){

		if(rank <= 0){
			return "---";
		}

		if(lang == "Japanese"){
			return rank + "位";
		}

		//528の1の位が一番最後なので下二ケタを取り出してる
		if(rank % 100 >= 11 && rank % 100 <= 13){
			return rank + "th";
		}

		switch(rank % 10){
			case 1:
				return rank + "st";
			case 2:
				return rank + "nd";
			case 3:
				return rank + "rd";
			default:
				return rank + "th";
		}
	}

	public static void SetActiveRecursively(GameObject target, bool bActive) {
		target.SetActiveRecursively(bActive);
	}

	/// <summary>
	/// Picks a gear index for the ball's current lie. On the green it returns the last gear;
	/// elsewhere it ranks gears by how well they suit the lie and by how close their reach is to
	/// the cup.
	/// </summary>
	public static int GetAppropriateGear() {		//ボールがある場所に于いて適切にグリーンを狙えるギアを適用
		int rt;
		if (!Common.isBallOnGreen()) {
			// Priority per gear: 0 if none of its impact entries matches the lie, 1 if one does,
			// and 2 or 3 when the gear kind is listed for the special lie codes below.
			int[] prtn = new int[Common.gearData.Length-1];
			for (int i = 0; i < Common.gearData.Length - 1; i++) {
				prtn[i]=0;
				for (int j=0; j < Common.gearData[i].StatImpactMatrix.Length; j++) {
					if (Common.gearData[i].StatImpactMatrix[j].stat == Common.ball_Lastst) {
						prtn[i] = 1;
						if (Common.ball_Lastst == 11||Common.ball_Lastst== 17) {
							if (Common.gearData[i].gearKind == 18) {
								prtn[i] = 3;
							}
							if (Common.gearData[i].gearKind == 16 || Common.gearData[i].gearKind == 17) {
								prtn[i] = 2;
							}
						} else if (Common.ball_Lastst == 9 || Common.ball_Lastst == 10) {
							if (Common.gearData[i].gearKind == 16 || Common.gearData[i].gearKind == 17 || Common.gearData[i].gearKind == 18) {
								prtn[i] = 3;
							}
							if (Common.gearData[i].gearKind == 11 || Common.gearData[i].gearKind == 12 || Common.gearData[i].gearKind == 13 || Common.gearData[i].gearKind == 14 || Common.gearData[i].gearKind == 15) {
								prtn[i] = 2;
							}
						} else if (Common.ball_Lastst == 8) {
							if (Common.gearData[i].gearKind == 11 || Common.gearData[i].gearKind == 12 || Common.gearData[i].gearKind == 13 || Common.gearData[i].gearKind == 14 || Common.gearData[i].gearKind == 15 || Common.gearData[i].gearKind == 16 || Common.gearData[i].gearKind == 17 || Common.gearData[i].gearKind == 18) {
								prtn[i] = 2;
							}
						} else if (Common.ball_Lastst == 7) {
							if (Common.gearData[i].gearKind == 6 || Common.gearData[i].gearKind == 7 || Common.gearData[i].gearKind == 8 || Common.gearData[i].gearKind == 11 || Common.gearData[i].gearKind == 12 || Common.gearData[i].gearKind == 13 || Common.gearData[i].gearKind == 14 || Common.gearData[i].gearKind == 15 || Common.gearData[i].gearKind == 16 || Common.gearData[i].gearKind == 17 || Common.gearData[i].gearKind == 18) {
								prtn[i] = 2;
							}
						}
					}
				}
			}

			// Splits matching gears into those reaching past the cup (dA ≥ 0) and those falling
			// short. Each group keeps the highest priority; ties go to the smallest overshoot or
			// the smallest shortfall.
			float	minOverLen	 = 100000;								//オーバーしているのはできるだけ近いほうがいい
			float	maxShortLen	 = -100000;							  //オーバーしていないのはできるだけ遠いほうがいい
			int	 thisOverState   = 0;									//オーバーしているやつに入るかどうかと、見てるギアの状況
			int	 thisShortState  = 0;									//オーバーしていないやつに入るかどうかと、見てるギアの状況
			int	 overIdx		 = -1;								   //オーバーしていたらどいつがいいか
			int	 shortIdx		 = -1;								   //ショートしていたらどいつがいいか
			bool   isWorkedCode;
			float ballDist = Common.cupToBallPlaneDistance() * ConstData.METER2YARD;			//ピンまでの距離をヤード変換

			for (int i = 0; i < Common.gearData.Length - 1; i++) {
				for (int j=0; j < Common.gearData[i].StatImpactMatrix.Length; j++) {
					if (Common.gearData[i].StatImpactMatrix[j].stat == Common.ball_Lastst) {
						// Positive dA means the gear's reach passes the cup. For example, at 150
						// yd, gears of 140, 160 and 200 give -10, 10 and 50, so the over group
						// picks 160 and the short group picks 140.
						float dA = Common.gearData[i].gearPerformance - ballDist;

						if (dA >= 0) {  //オーバーしているのなら
							isWorkedCode = false;
							if (prtn[i] > thisOverState){
								isWorkedCode = true;
							}else if(prtn[i] == thisOverState && minOverLen > dA){
								isWorkedCode = true;
							}
							if (isWorkedCode) {
								minOverLen		= dA; //オーバー想定位置から、一番近いのを
								thisOverState	 = prtn[i];  //ギアと地形属性のペアリング状況
								overIdx			= i; 
							}

						} else {		//ショートしているのなら
							isWorkedCode = false;
							if(prtn[i] > thisShortState){
								isWorkedCode = true;
							}else if (prtn[i] == thisShortState && maxShortLen < dA){//オーバー地点
								isWorkedCode = true;
							}
							if(isWorkedCode){
								maxShortLen		= dA;            //ショートの一番遠いところ
								thisShortState	 = prtn[i];       //ギアと地形属性のペアリング状況
								shortIdx		 = i;
							}
						}
					// Only the first matching impact entry per gear is counted.
					break;
					}
				}
			}
			// With no candidate, it falls back to the last gear before the green-only one. When
			// both groups have a candidate, the overshooting gear wins unless the short one has
			// strictly higher priority, so in the 150 yd example at equal priority it returns 160.
			rt = Common.gearData.Length - 2;
			if (overIdx >= 0 && shortIdx >= 0) {
				if (thisOverState >= thisShortState) {
					rt = overIdx;
				} else {
					rt = shortIdx;
				}
			} else if (overIdx >= 0) {
				rt = overIdx;
			} else if (shortIdx >= 0) {
				rt = shortIdx;
			}

		} else {
			// On the green only the last gear is offered.
			rt	 = Common.gearData.Length - 1;
			//Rのみ
		}

		return rt;
	}


	//必要な時はインタフェースをそのメソッドでラップする
	//2012.04.03 パース用のロジックを追加し、第一階層以外でも値取得出来る様に追加。
	public static	string	GetVal (  string  jsonString , string property ) {

		// Scans every token, so a property at any depth matches. It returns the first matching
		// property whose value is a number or a string, as text, and null if none is found.
		JsonReader reader = new JsonReader(jsonString);
		while ( reader.Read() ){	   
			 if( reader.Token.ToString() ==	"PropertyName"  &&   reader.Value.ToString() == property ) { 
			 reader.Read();
			 // If the match holds an object, array or boolean, the scan goes on to later
			 // properties of the same name.
			 if( reader.Token.ToString() ==	"Double" ||  reader.Token.ToString() ==  "Int"  ||  reader.Token.ToString() == "String" ) {
				 return reader.Value.ToString(); 
			 }
		 }

		}
		
		return null;
	}

	//必要な時はインタフェースをそのメソッドでラップする
	//2012.04.03 パース用のロジックを追加し、第一階層以外でも値取得出来る様に追加。
	public static List<string> GetArray (  string  jsonString , string property ) {
		// Finds the first property with this name at any depth and collects its array's number and
		// string elements as text. For example, {"ids":[1,"a",true]} gives ["1","a"].
		var retList	  = new List<string>();
		JsonReader reader = new JsonReader(jsonString);
		while ( reader.Read() ){	   
			 if( reader.Token.ToString() ==	"PropertyName"  &&   reader.Value.ToString() == property ) { 
				 reader.Read();
				 if( reader.Token.ToString() ==	"ArrayStart" ) {
					 // Reads until the next ArrayEnd token, so values that are neither numbers nor
					 // strings are skipped.
					 while(reader.Token.ToString() !=  "ArrayEnd"){
						 reader.Read();
						 if(reader.Token.ToString() == "Double" || reader.Token.ToString() == "Int"  ||  reader.Token.ToString() == "String"){
							 retList.Add(reader.Value.ToString());
						 }
					 }
				 }
				 // The first name match ends the search: if its value is not an array, the list
				 // comes back empty. A null result means the name never appeared.
				 return retList;
			 }

		}
		
		return null;
	}

	/// <summary>
	/// Uses the URL's file name as the key, so "maps/hole01.unity3d" looks up "hole01.unity3d". A
	/// missing key or a null table is caught and gives 0.
	/// </summary>
	public static int getAssetBundleVersion(string url){
		int retVal = 0;

		try{
			string bundle_file = System.IO.Path.GetFileName(url);
			retVal = assetBundleVersion[bundle_file];
		}catch(System.Exception){
			//要素がなかったのでスルー
		}

		return retVal;
	}
}
