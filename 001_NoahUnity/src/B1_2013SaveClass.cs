/*
 * Defines the data shapes that the game passes around, nested inside ClassDef: course lists, hole
 * setup, the shot request and its result, gear tables, player, shop, coin and competition lists.
 * Most are plain field holders, with fields kept public so they can be filled wholesale. Common
 * keeps one live instance of many of them in its statics, such as shot_info, holeInfo and
 * gearData, and its helpers read them. The few methods are constructors and copies: ShotInfo sizes
 * and copies its per-shot item array, ShotReplay pairs a request with its result, ImpactGauge
 * copies ranges field by field, and Playlist searches its competitions.
 */
using UnityEngine;

//基本クラス定義
public class ClassDef{

public class COURSE_LIST{
	private int		cnt;
	private COURSE_DESCRIPTION[]	list;
}
public class COURSE_DESCRIPTION{
	private string	course_name;			//コース名称
	private string	description;			//コース説明
}
/// <summary>
/// Course names and asset URLs are parallel arrays, with cnt giving how many entries are in use.
/// </summary>
public class COURSE_SET{
	public int		cnt;
	public string[]	course_name;			//ASSETURL
	public int		nCrs;
	public int		nHol;
	public int		shotno;
	public string[]	course_asseturl;
}

/// <summary>
/// Holds one gear's object and its level, kind and power-style stats along with a width.
/// </summary>
public class GearTrajectory{
	public	GameObject	 obj;
	public	int		   nGearLevel;
	public	int		   nKind;
	public	int		   nIndex;
	public	int		   nPow;
	public	int		   nLob;
	public	int		   nPunch;
	public	int		   nSPow;
	public	int		   nSLob;
	public	int		   nBallLevel;
	public	float	  width;
}

//ショットの結果（返り値）
public class ShotResult{
	/// <summary>
	/// Reply to a shot. It carries the score, hole-out state and awards, plus the lost-ball
	/// replacement data further down.
	/// </summary>
	public int		shotCount;						//ショット数
	public int		score;							//スコア
	public int		holeOutData;						//ホールアウト
	public int		courseOutData;					//コースアウト
	public string	message;							//メッセージ
	public string	status;							//ステータス結果文字列
	public DrinkInfo[] DrinkInfomation;						//アイテム
	public int		isPenalty;						//ペナルティ
	public int		isGiveUp;						//ギブアップ
	public int		cupInPerformance;				//カップin演出
	public int		point;							//ポイント
	public int		playKind;						//playKind
	public int		historyId;						//historyID
	public BallInfo BallInfomation;							//ball
	public CaddieInfo CaddieInfomation;						//caddie
	public NewsFlashInfo TimeLineInformation;							//新着情報
	public PointInfo[] PointInfomation;							//突然ボーナスアメ
	public int		CutinInfomation;				//カットイン
	public int		HoleInOnePoint;					//HIO_PLACEMENT用ポイント.
	public int		HoleInOneTotalPoint;			//HIO_PLACEMENT通算ポイント.
	public int		assesment;						//HIO査定
	public PointInfo[] TotalPointInfomation;
	public PlayerInfo PlayerInformation;			//プレーヤー情報を返す
	public bool		is_holebyhole;					//現在ホールバイホールの1プレー中か？
	public bool		is_campaign;					//キャンペーン開催中か？

	//ロストボール時動かす球のデータ
	public int num;									// データ数
	/// <summary>
	/// The ball position, ground status and ground normal describe where the ball is moved to; num
	/// counts the entries in data.
	/// </summary>
	public GolfEngine.BallPos[] data;						// ショットデータ数(動かす球)
	public float x;										// Ｘ座標(動かす球)
	public float y;										// Ｙ座標(動かす球)
	public float z;										// Ｚ座標(動かす球)
	public int st;										// 地面属性(動かす球)
	public float nx;									// 地面法線ベクトル成分Ｘ(動かす球)
	public float ny;									// 地面法線ベクトル成分Ｙ(動かす球)
	public float nz;									// 地面法線ベクトル成分Ｚ(動かす球)

	public int impt_rlt;								// 内箱ショット確率(動かす球X=29,Z=34この値が立ってラフに入った事にする)

	public string[] AwardLog;							//賞品メッセージログ

}
//ドリンク
public class DrinkInfo{
	public int	kind;									//ドリンクの種類
	public int	num;									//ドリンクの要する
}

	public class SettingBall{
		public int kind;
		public string texture;
		public int num;
		public string color;
		public int member_id;				//登録されているプレーヤーID
		public string icon_texture;			//アイコン画像

	}

public class BallInfo{
	public int SettingIndex;
}

//ショップ表示商品一覧
public class ShopInformation{
	/// <summary>
	/// Item kind codes as listed in the comment; displayItem holds the products for that kind.
	/// </summary>
	public int itemKind;		//商品種別 0=ドリンク 1=ボール 2-5=使用期限アイテム 6オベーション
	public DisplayItem[]	displayItem;
}

//コイン購入情報
public class CoinInformation{
	public CoinItemInfo[]	coinMap;	//ポイント一覧
	public string			callbackUrl;			//prstserverが200OKを返すURL
}

//コイン詳細
public class CoinItemInfo{
	public int		id;
	public string	coin_code;	//ポイントの種類ID
	public int		num;		//ポイント獲得時の数量
	/// <summary>
	/// Four price fields, one per currency and store; currency names the currency code as a string.
	/// </summary>
	public float	jp_yen_apple;		//日本円 Apple
	public float	jp_yen_google;		//日本円 Android
	public float	us_dollar_apple;	//米ドル Apple
	public float	us_dollar_google;	//米ドル Android
	public string	currency;		//"JPY","USD"
}

//購入可能商品一覧
public class DisplayItem{
	public int		item_kind_id;			// アイテム種類ID
	public int		item_id;				// アイテムID
	public string	icon;					// アイコン
	public string	name;					// アイテム名
	public string	shop_name;				// ショップ表記名
	public int		num;					// アイテム数量
	public float	discount_rate_coin;		// コイン購入時１円支払い時 (支払いコインｘ割引率)コインのポイントを掛け合わせる
	public int		discount_rate_point;	// ポイント購入時 (購入ポイントｘ割引率)
	public int		before_price_coin;		// 値引き前単価（コイン支払時）
	public int		after_price_coin;		// 値引き後単価（コイン支払時）
	public int		before_price_point;		// 値引き前単価（ポイント支払時）
	public int		after_price_point;		// 値引き後単価（ポイント支払時）
	/// <summary>
	/// Set to 1 to show the undiscounted price next to the discounted one.
	/// </summary>
	public int		is_not_discount_display; //1 = 値引き前単価を表示
	public int		shop_item_id;			// ショップアイテムID
}

public class CampaignInfo{
	public string asset_name;
	public string btn_name;
	public int buy_type;
	public int shop_item_id;
}

//コインおまけ表示情報
public class ExtraAwardInfoText{
	public ExtraAwardTextItem[] ExtraAwardInformation;
}
public class ExtraAwardTextItem{
	public string count;
	public string next;
}

//キャディー情報
public class CaddieInfo{
		public int id;
		public int face_type;
		public string message;
}

//新着情報
public class NewsFlashInfo{
	public int id;									//新着情報番号
	public int sex;
	public string message;
}

//ユーザー情報
public class UserInfo{
	  public int id;
	  public string nickname;
	  public int sex;	//キャディーが主人公につけるID 1 =男性、 2=女性
}

//プレーヤー結果
public class PlayerInfo{
	public int nice_point;		//ナイスポイント
	public int coin;					//所持コイン
}

//プレー名情報
public class PlayInfo{
	public int	kind;					//プレーの種類
	public string play_name;			//プレー時のメニューに表示される名称
	public string course_name;			//コース名称
	public string course_kind_name;	//コース種別名称
	public int course_id;
	public int game_period;			//ゲーム時間
	public int game_mode;				//競技ゲームモード
	public int remain_hole_num;
	public string compe_logo;			//コンペロゴ
	public string loading_logo_asset;	//コンペローディングロゴ
}

//行動確率表（1000分率）
public class EasyDrinkInfo { public float p0, p1, p2; }

//ポイント情報
public class PointInfo{
	public string reason;
	public int num;
}

//ギア情報
public class GearInfomation { 
	public int			  gearLevel; //new
	public int			  gearKind; 
	/// <summary>
	/// Reach in yards. Common compares it with the ball-to-cup distance and uses the last gear's
	/// value as full power.
	/// </summary>
	public float		   gearPerformance; 
	public string		  iconName;//new 
	public string		  assetName;//new 
	public string		  shotsound; 
	/// <summary>
	/// Per-lie gauge ranges. Common matches each entry's stat against the ball's ground status to
	/// decide whether the gear can be used there.
	/// </summary>
	public ImpactGauge[]   StatImpactMatrix;
}

public class ImpactGauge{
	public	int	   stat;
	public	float   fAlphaRngStt;
	public	float   fAlphaRngEnd;
	public	float   fBetaRngStt;
	public	float   fBetaRngEnd;
	public	float   fWRngStt;
	public	float   fWRngEnd;
	
	/// <summary>
	/// Copies every field, so the target gets the source's values while keeping its own identity.
	/// </summary>
	public void Copy(ImpactGauge inData){
		stat		   = inData.stat;
		fAlphaRngStt	= inData.fAlphaRngStt;
		fAlphaRngEnd	= inData.fAlphaRngEnd;
		fBetaRngStt	 = inData.fBetaRngStt;
		fBetaRngEnd	 = inData.fBetaRngEnd;
		fWRngStt		= inData.fWRngStt;
		fWRngEnd		= inData.fWRngEnd;
	}
}

//ホール情報
public class HoleInfo{
	public int nPar;				// パー数
	public float fCupX;				// カップのＸ座標[m]
	public float fCupY;				// カップのＹ座標[m]
	public float fCupZ;				// カップのＺ座標[m]
	public float fCupR;				// カップ半径[m]
	public float fWndDir;				// 風向
	public float fWndPow;				// 風速
	public string titleImage;     // TitleImage
	public string assetUrl;	// AssetUrl
	public string assetFile;	//Asset上でのファイル名
	public string colFile;	//Collider上でのファイル名
	public int nCrs;				// 挑戦コース
	public int nHol;				// ホール番号
	public float fDist;				// 距離[m]
	public float fShotDir;			//ショット方向[deg]
	/// <summary>
	/// Tee index from 0 to 3, where 0 is regular and 3 is ladies.
	/// </summary>
	public int nTee;				//ティー番号(0〜3/0がレギュラー、3がレディース)
	public int assetRev;	// AssetRev
	public string courseAssetFile;	// ホールで読み込むアセットID。0以外かつ、新しい番号で読み込みを行う
	public string courseSoundFile;	// コース全体のBGM
	public string compeSoundFile;		// カメラ音
	public string caddieAssetFile;		// キャディー音
	public string[] clubSounds;		// クラブ音
	public int notReload;			// リロード許可不許可
	public float nearDotDispVal;				// 残りＹｄを表示する長さ
	public bool is_holebyhole;		//現在ホールバイホールの1プレー中か？
	public string engColFile;	//EngCollider上でのファイル名
	public float fGreenFriction;	//グリーン摩擦
	public int weatherType;  //天候変化について 0:変化なし 1:ランダムでON/OFF 2:ONのみ
}

//ホールリプレイ
public class HoleReplay{
	public int[] countPerHole;		//ホールの打数
}

//クッキー用のキー
public class LastPlayData {
	/// <summary>
	/// A snapshot of the last play for later restoring: score, ball position and status, play kind
	/// and history id.
	/// </summary>
	public int shotCount;						//ショット数
	public int score;							//スコア
	public float x;										// Ｘ座標(動かす球)
	public float y;										// Ｙ座標(動かす球)
	public float z;										// Ｚ座標(動かす球)
	public int st;										// 地面属性(動かす球)
	public int playKind;						//プレーの種類
	public int historyId;						//体験版データのID
}

//体験版情報
public class DTBMEMBER{
	public string uuid;
	public string udid;
	public string gender;
	public string id;
	public string login;
	public string nickname;
	public string passwd;
	public string status;
}
public class DTBPLAYER{
	public string id;
	public string nickname;
	public string sex;
	public string exp;
	public string nice_point;
	public string coin;
	public string device_id;
	public string is_invite;
	public string class_id;
	public string playing_kind;
	public string last_login;
	public string status;
}
public class APIReply{
	public string status;			//ステータス文字列
	public string message;			//エラーメッセージ
	/// <summary>
	/// Both records are created up front, so a reply without them still gives non-null objects to
	/// read.
	/// </summary>
	public DTBMEMBER	DtbMember	= new DTBMEMBER();
	public DTBPLAYER	DtbPlayer	= new DTBPLAYER();
}

//ショット情報（送信）
public class ShotInfo{
	public int		nCrs;					// 挑戦コース
	public int		nHol;					// ホール番号
	public int		nShotCnt;				// ショットカウント(登録済み打数)

	public int		nGearIdx;				// ギア Index
	public float	fPower;					// ショットパワーバーの値[%]
	public float	fShotDir;				// ショット方向[deg]
	public float	fLRRange;				// 左右打ち分け値
	public float	fUDRange;				// 山なり度値

	public int[] aItem;						// アイテム使用情報(毎ショット)[2012.04.05:2012lよりドリンクに変更と共に10→12]

	/// <summary>
	/// Sizes aItem to one slot per drink kind and zeroes it, matching Common.DrinkItems.
	/// </summary>
	public	ShotInfo(){
		aItem = new int [(int)ConstData.DRINKITEMKIND.MAX];
		System.Array.Clear( aItem, 0, (int)ConstData.DRINKITEMKIND.MAX );
	}
	/// <summary>
	/// A copy in which aItem becomes a new array of the source's length, so later item changes on
	/// either object do not affect the other.
	/// </summary>
	public ShotInfo( ShotInfo info ){
		nCrs		= info.nCrs;
		nHol		= info.nHol;
		nShotCnt	= info.nShotCnt;

		nGearIdx	= info.nGearIdx;
		fPower		= info.fPower;
		fShotDir	= info.fShotDir;
		fLRRange	= info.fLRRange;
		fUDRange	= info.fUDRange;

		aItem	   = new int [info.aItem.Length];
		System.Array.Copy( info.aItem, aItem, info.aItem.Length );
	}
}

//ショット情報（履歴）
public	class	ShotReplay{
	  public	ShotInfo		reqest_data;
	  public	ShotResult		result_data;
	  public	string			status;

	  /// <summary>
	  /// Creates an empty request and an empty result, so both sides can be filled without null
	  /// checks.
	  /// </summary>
	  public	ShotReplay(){
		   reqest_data	= new	ShotInfo();
		   result_data	= new	ShotResult();
	  }
}

//ショット情報
public class ShotDebugInfo:ShotInfo{
	/// <summary>
	/// A shot request that also carries a debug record of position and ground status.
	/// </summary>
	public ShotDebug debug;
}
//ショットデバック情報
public class ShotDebug{
	/// <summary>
	/// Copies the vector's x, y and z and the status into separate fields.
	/// </summary>
	public ShotDebug(Vector3 v, int st){
		x = v.x;
		y = v.y;
		z = v.z;
		this.st = st;
	}
	public float x;										// Ｘ座標
	public float y;										// Ｙ座標
	public float z;										// Ｚ座標
	public int st;										// 地面属性
}
	  public class HeaderInfo{
		   public int id;
		   public string nickname;
		   public int coin;
		   public int nice_point;
		   public int ticket;
		   public string rank_title;
		   public int web_user;
	  }

public class Playlist{
	public CompeInfo[]	list;
	public BannerList	banner;
	public bool			is_tutorial;
	public string		status;

	/// <summary>
	/// Linear search that needs both the id and kind_flg to match, because the same id can appear
	/// under different kinds. It returns null if nothing matches and expects list to be non-null.
	/// </summary>
	public CompeInfo FindCompe(long id, int kf){
		for (int i = 0; i < list.Length; i++){
			if (list[i].id == id && list[i].kind_flg == kf){ return list[i]; }
		}
		return null;
	}
}
public class CompeInfo{
	/// <summary>
	/// The id is a long, matching the long parameter of FindCompe.
	/// </summary>
	public long id;
	public string name;
	public int category_id;
	public int kind_flg;
	public string publish_start;
	public string publish_end;
	public int own_group_no;
	public long modified;

	public string limit;
	public int sort_order;
	public int is_birthday;
}
public class BannerList{
	public EventInfo[] AdInfo;
}
public class EventInfo{
	public int id;
	public string url;
	public int link_type;
	public string diff_day;
	public int display_type;
}

}
