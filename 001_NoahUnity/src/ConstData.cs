/*
 * Holds shared constants and lookup tables: PlayerPrefs key names, unit and physics values such as
 * the yard/metre factors (100 yards × 0.9144 = 91.44 m, and 91.44 × 1.0936133 ≈ 100 yards again),
 * preset Vector3 values, ball-stat icon names indexed by position, and per-course feature IDs
 * paired with hole-number lists of four strings each. The class derives from MonoBehaviour, but
 * every member is const or static and is read through the class name, so no instance is needed.
 * The static constructor builds the two panel-title dictionaries, pnlNameJP and pnlNameEN, once
 * per run. Before that constructor body runs, the static field initializers above it create the
 * vectors, arrays and ReadOnlyCollection wrappers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
///  ソース内で参照する定数群クラスです
/// </summary>
public class ConstData : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsUUID = "uuid";
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsNICKNAME = "nickname";
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsSe = "se";
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsBgm = "bgm";
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsLr = "lr";
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsUID = "uid";
    /// <summary>
    /// PlayerPrefsのキー
    /// </summary>
    public const string PrefsPUID = "puid";
    /// <summary>
    /// PlayerPrefsのキー。ソーシャル情報。生IDトークン。
    /// </summary>
    public const string PrefsSOCIAL = "soci";
    /// <summary>
    /// マイページ暗転チュートリアル判定用
    /// </summary>
    public const string PrefsTutoUnityMytop = "tuto_unity_mytop";
    /// <summary>
    /// アカウント連携チュートリアル判定用
    /// </summary>
    public const string PrefsTutoUnitySocial = "tuto_unity_social";
    /// <summary>
    /// リプレイ種類
    /// </summary>
    public const string ReplayTypeID = "rep_type";
    /// <summary>
    /// リプレイID
    /// </summary>
    public const string ReplayHistoryID = "rep_hist";
    /// <summary>
    /// リプレイでプレイするホールNO
    /// </summary>
    public const string ReplayHoleNo = "rep_hole";
    /// <summary>
    /// PlayerPrefsのキー。デバッグ。オートプレイを有効にするかどうか
    /// </summary>
    public const string PrefsAutoplay = "autoplay";
    /// <summary>
    /// PlayerPrefsのキー。マイページチュートリアル。ボタン状態。
    /// </summary>
    public const string PrefsMypageButtons = "{\"contest\":0,\"versus\":0}";

    /// <summary>
    /// PlayerPrefsのキー。デバッグ。ベースURL
    /// </summary>
    public const string PrefsDebugBaseUrl = "baseurl";
    /// <summary>キャッシュファイル名を保持する連想配列。 </summary>
    public const string PrefsFileCache = "cache";

    /// <summary>
    /// カップの半径
    /// </summary>
    public const float MAGIC_CUPRADIUS = 0.078f;
    /// <summary>
    /// ヤード → メートル 換算
    /// </summary>
    public const float YARD2METER = 0.9144f;
    /// <summary>
    /// メートル → ヤード換算
    /// </summary>
    public const float METER2YARD = 1.0936133f;
    /// <summary>
    /// パワードリンク（通常）使用時の % 上昇値
    /// </summary>
    public const float UPPOWERDRINK = 0.05f;
    /// <summary>
    /// パワードリンク（しっかり時）使用時の % 上昇値
    /// </summary>
    public const float UPSPPOWERDRINK = 0.06f;
    /// <summary>
    /// 戦闘中に装着可能なギアの最大数
    /// </summary>
    public const int INGAME_GEAR_MAX = 14;
    /// <summary>
    /// カメラの最低高さ
    /// </summary>
    public const float CamMinHight = 5.0f;
    /// <summary>
    /// フレームレート設定で使用するPrefsキー
    /// </summary>
    public const string PREF_FRAMERATE = "chkFrameRate";
    /// <summary>
    /// 無限大を表現するためのVector型
    /// </summary>
    public static Vector3 vec3_infinity = new Vector3(-65535.0f, -65536.0f, -65535.0f);

    /// <summary>
    /// 裏画面の低めの視点
    /// </summary>
    public static Vector3 subCameraLowPos = new Vector3(-3.070885e-07F, 0.5084543F, 1.044563F);
    /// <summary>
    /// 裏画面の標準の視点
    /// </summary>
    public static Vector3 subCameraRot1 = new Vector3(353.8537f, 1.208932e-7F, -2.403749E-08F);
    /// <summary>
    /// Vector3(80f, 80f, 80f);
    /// </summary>
    public static Vector3 vec3_80f = new Vector3(80.0f, 80.0f, 80.0f);
    /// <summary>
    /// Vector3(30f, 30f, 30f);
    /// </summary>
    public static Vector3 vec3_30f = new Vector3(30.0f, 30.0f, 30.0f);
    /// <summary>
    /// Vector3(UPPOWERDRINK, UPPOWERDRINK, UPPOWERDRINK);
    /// </summary>
    public static Vector3 vec3_005 = new Vector3(UPPOWERDRINK, UPPOWERDRINK, UPPOWERDRINK);
    /// <summary>
    /// Vector3(0.06f, 0.06f, 0.06f);
    /// </summary>
    public static Vector3 sphereBallScale = new Vector3(0.06f, 0.06f, 0.06f);

    /// <summary>
    /// IDEAL: カップの深さ
    /// </summary>
    public static float cupDepth = 0.13f;

    /// <summary>
    /// ボールパラメータのアイコンファイル名配列
    /// </summary>
    public static string[] BALL_STAT_PNL = { "icon_balllAIR", //0
                                             "icon_balllAIR", //1
                                             "icon_balllAIR", //2
                                             "icon_balllGR", //3
                                             "icon_balllGE", //4
                                             "icon_balllFW", //5
                                             "icon_balllTE", //6
                                             "icon_balllRH", //7
                                             "icon_balllDR", //8
                                             "icon_balllBK", //9
                                             "icon_balllBK", //10
                                             "icon_balllDB", //11
                                             "icon_balllAIR", //12
                                             "icon_balllAIR", //13
                                             "icon_balllAIR", //14
                                             "icon_balllAIR", //15
                                             "icon_balllAIR", //16
                                             "icon_balllBG", //17
                                             "icon_balllAIR", //18
                                             "icon_balllAIR", //19
                                             "icon_balllAIR", //20
                                             "icon_balllAIR", //21 
                                             "icon_balllAIR", //22 
                                             "icon_balllAIR", //23
                                             "icon_balllAIR", //24
                                             "icon_balllAIR", //25                                             
                                             "icon_balllAIR", //26    
                                                 };

    /// <summary>
    /// 富士山コースフィーチャID
    /// </summary>
    public static readonly ReadOnlyCollection<string> FUJI_COURSE = Array.AsReadOnly<string>(new string[] { "208011200", "205011200", "201011200", "204011200" });
    /// <summary>
    /// メープルコースフィーチャID
    /// </summary>
    public static readonly ReadOnlyCollection<string> MAPLE_COURSE = Array.AsReadOnly<string>(new string[] { "211011200", "210011200", "202011200", "206011200" });
    /// <summary>
    /// スコッチコースフィーチャID
    /// </summary>
    public static readonly ReadOnlyCollection<string> SCOTCH_COURSE = Array.AsReadOnly<string>(new string[] { "207011200", "203011200", "212011200", "213011200" });
    /// <summary>
    /// パンダコースフィーチャーID
    /// </summary>
    public static readonly ReadOnlyCollection<string> PANDA_COURSE = Array.AsReadOnly<string>(new string[] { "215011200", "216011200", "217011200", "218011200" });


    /// <summary>
    /// ホール配置の優しい順に表記された富士山コースのホール番号
    /// </summary>
    public static readonly ReadOnlyCollection<string> FUJI_HOLE = Array.AsReadOnly<string>(new string[] { "2", "6", "11", "16" });
    /// <summary>
    /// ホール配置の優しい順に表記されたメープルコースのホール番号
    /// </summary>
    public static readonly ReadOnlyCollection<string> MAPLE_HOLE = Array.AsReadOnly<string>(new string[] { "3", "6", "10", "15"});
    /// <summary>
    /// ホール配置の優しい順に表記されたスコッチコースのホール番号
    /// </summary>
    public static readonly ReadOnlyCollection<string> SCOTCH_HOLE = Array.AsReadOnly<string>(new string[] { "5", "8", "11", "16"});
    /// <summary>
    /// ホール配置の優しい順に表記されたパンダコースのホール番号
    /// </summary>
    public static readonly ReadOnlyCollection<string> PANDA_HOLE = Array.AsReadOnly<string>(new string[] { "3", "8", "12", "17"});

	/// <summary>
	/// どの遊び方を選択しても使用するパネルの種類
	/// </summary>
	public static Dictionary<NATIVE_PANEL_STATE, string> pnlName;

	/// <summary>
	/// Japanese title text for each panel state, keyed by NATIVE_PANEL_STATE and filled by the
	/// static constructor. Its key set matches pnlNameEN entry for entry and covers all 80 states,
	/// from TITLE (0) to STAMP_RALLY (79).
	/// </summary>
	public static Dictionary<NATIVE_PANEL_STATE, string> pnlNameJP;
	/// <summary>
	/// English version of pnlNameJP with the same 80 keys. Most values are upper-case English
	/// words, but PLAYLIST_DETAIL and PLAYLIST_GROUPDETAIL hold the same bracketed Japanese text as
	/// the JP table, so switching tables does not change those two titles.
	/// </summary>
	public static Dictionary<NATIVE_PANEL_STATE, string> pnlNameEN;
	
	/// <summary>
	/// ドリンクアイテムの種類
	/// </summary>
	public enum DRINKITEMKIND{
		/// <summary>
		/// Values 0 to 9 are set explicitly and run without gaps, so an int in that range can be
		/// cast to a kind and a kind can be cast back to an array index.
		/// </summary>
		POWER       = 0,
		PUNCH		= 1,
        LOB			= 2,
        SPIN		= 3,
        EASY		= 4,
        WINDLESS	= 5,
        MULTIPOWER  = 6,
        /// <summary>
        /// The three SP_ kinds (7 to 9) come after the seven plain kinds, so code that tells the
        /// two groups apart by number can test for a value of at least 7.
        /// </summary>
        SP_POWER    = 7,
        SP_SPIN     = 8,
        SP_LOB      = 9,

		/// <summary>
		/// MAX is 12 rather than one past SP_LOB (10). An array sized by (int)MAX therefore has 12
		/// slots, and indexes 10 and 11 have no named kind. A loop that runs up to MAX also passes
		/// those two unnamed values.
		/// </summary>
		MAX			= 12,
	}
	/// <summary>
	/// ボタン類の位置
	/// </summary>
	public enum BTN_POSISION{
		/// <summary>
		/// NONE is 0, so a field of this type that has not been assigned, or a
		/// default(BTN_POSISION), reads as NONE.
		/// </summary>
		NONE						= 0,
		ITEM_INIT					= 1,
		ITEM_SET_POS				= 2,
		ITEM_SET_POS_WITHOUT_CAMERA	= 3,
		ITEM_BACK_CLUB				= 4,
		ITEM_DOWN_RETURN			= 5,
		IMPACT						= 6,
		SHOT						= 7,
		SET_2D_VIEW					= 8,
		SET_3D_VIEW					= 9,
		/// <summary>
		/// MAX equals the number of named positions before it (0 to 9), so (int)MAX can serve as an
		/// array length or as the exclusive bound of a loop over every position.
		/// </summary>
		MAX							= 10,
	}

    /// <summary>
    /// Backed explicitly by int, with every member numbered by hand from 0 to 79 and no gaps. The
    /// written numbers, not the order of declaration, fix each member's integer value. A new member
    /// needs a free number and an entry in both pnlNameJP and pnlNameEN; otherwise a dictionary
    /// indexer lookup for it throws KeyNotFoundException.
    /// </summary>
    public enum NATIVE_PANEL_STATE: int
    {
        /// <summary>
        /// TITLE is 0, so default(NATIVE_PANEL_STATE) and an unassigned field of this type both
        /// read as TITLE.
        /// </summary>
        TITLE = 0,
        /// <summary>
        /// PLAYLIST through PLAYLIST_COMPE_BBS (1 to 22) form one block in the enum and in both
        /// title tables. Several share a title: PLAYLIST_COMPERANKING, PLAYLIST_TEAMRANKING,
        /// PLAYLIST_PAIRRANKING and PLAYLIST_COMPEGREETING_FRIENDRANKING all map to "RANKING", so a
        /// title string cannot be turned back into a single state.
        /// </summary>
        PLAYLIST = 1,
        PLAYLIST_DETAIL = 2,
        PLAYLIST_COMPEGREETING = 3,
        PLAYLIST_COMPEGREETING_FRIENDRANKING = 4,
        PLAYLIST_COMPERANKING = 5,
        PLAYLIST_GROUPDETAIL = 6,
        PLAYLIST_SELECTTEAM = 7,
        PLAYLIST_CREATETEAM = 8,
        PLAYLIST_SELECTHOLE = 9,
        /// <summary>
        /// PLAYLIST_TEAMPROFILE and PLAYLIST_TEAMPROFILE_SETTING share "TEAM INFORMATION" and
        /// "チーム情報". The pair profile states 17 and 18 share a title in the same way, so the title
        /// alone does not show whether the settings view is active.
        /// </summary>
        PLAYLIST_TEAMPROFILE = 10,
        PLAYLIST_TEAMPROFILE_SETTING = 11,
        PLAYLIST_TEAMPROFILE_BBS = 12,
        PLAYLIST_TEAMRANKING = 13,
        PLAYLIST_SELECTPAIR = 14,
        PLAYLIST_CREATEPAIR = 15,
        PLAYLIST_SELECTPAIRHOLE = 16,
        PLAYLIST_PAIRPROFILE = 17,
        PLAYLIST_PAIRPROFILE_SETTING = 18,
        PLAYLIST_PAIRPROFILE_BBS = 19,
        PLAYLIST_PAIRRANKING = 20,
        PLAYLIST_PAIRINVITE = 21,
        PLAYLIST_COMPE_BBS = 22,
        /// <summary>
        /// HOLEOUT (23) stands alone between the playlist and gacha blocks and has its own entry in
        /// each title table.
        /// </summary>
        HOLEOUT = 23,
        /// <summary>
        /// GACHA, GACHA_PLAY and GACHA_RESULT all map to "GACHA" in English and to the same
        /// Japanese text. Only GACHA_PRIZE (26) has a title of its own in either table.
        /// </summary>
        GACHA = 24,
        GACHA_PLAY = 25,
        GACHA_PRIZE = 26,
        GACHA_RESULT = 27,
        /// <summary>
        /// SHOP, SHOP_LIST and SHOP_DETAIL (28 to 30) share one title. SYNTH_LIST (31) follows them
        /// numerically but carries a different title, "RECYCLE" in English.
        /// </summary>
        SHOP = 28,
        SHOP_LIST = 29,
        SHOP_DETAIL = 30,
        SYNTH_LIST = 31,
        /// <summary>
        /// The profile block runs from MYPROFILE (32) to PROFILE_MESSAGE (38), followed by the
        /// social block from 39 to 41. PROFILE_MESSAGE and SOCIAL_MESSAGE both map to "MESSAGE".
        /// </summary>
        MYPROFILE = 32,
        OTHERPROFILE = 33,
        COMPROFILE = 34,
        PROFILE_TOURNAMENT_HISTORY = 35,
        PROFILE_GOODSTAMP_HISTORY = 36,
        PROFILE_GIFT = 37,
        PROFILE_MESSAGE = 38,
        SOCIAL_TIMELINE = 39,
        SOCIAL_MESSAGE = 40,
        SOCIAL_TAMATOMO = 41,
        /// <summary>
        /// The menu block spans MENU (42) to MENU_PRESENTBOX (57), and USERREGIST and WELCOME_BONUS
        /// (58, 59) follow it directly in both tables.
        /// </summary>
        MENU = 42,
        MENU_EVENT = 43,
        /// <summary>
        /// MENU_AVATAR and its four numbered variants (44 to 48) map to a single title in each
        /// table, "DRESSING ROOM" in English. Only the enum value distinguishes them.
        /// </summary>
        MENU_AVATAR = 44,
        MENU_AVATAR_1 = 45,
        MENU_AVATAR_2 = 46,
        MENU_AVATAR_3 = 47,
        MENU_AVATAR_4 = 48,
        MENU_GEARSETTING = 49,
        MENU_ITEMBOX = 50,
        MENU_ITEMBOX_GIFT = 51,
        MENU_INFOLIST = 52,
        MENU_INFOLIST_DETAIL = 53,
        MENU_HELP = 54,
        MENU_HELP_DETAIL = 55,
        MENU_OPTION = 56,
        MENU_PRESENTBOX = 57,
        USERREGIST = 58,
        WELCOME_BONUS = 59,
        /// <summary>
        /// The my-page block runs from 60 to 67. MYTOP_AVATARCREATE reuses the AVATARCHANGE title,
        /// and MYTOP_EVENT shares "EVENT" with MENU_EVENT (43).
        /// </summary>
        MYTOP = 60,
        MYTOP_MISSION = 61,
        MYTOP_MISSION_DETAIL = 62,
        MYTOP_WORLDRANKING = 63,
        MYTOP_WORLDRANKING_PERIOD = 64,
        MYTOP_AVATARCHANGE = 65,
        MYTOP_AVATARCREATE = 66,
        MYTOP_EVENT = 67,
        /// <summary>
        /// The guild block spans 68 to 77. GUILD_RANKING shares the "RANKING" title with the
        /// playlist ranking states.
        /// </summary>
        GUILD = 68,
        GUILD_CREATE = 69,
        GUILD_SELECT_LIST = 70,
        GUILD_PROF = 71,
        GUILD_BBS = 72,
        GUILD_SETTING = 73,
        GUILD_MEMBER_LIST = 74,
        GUILD_GEAR = 75,
        GUILD_RANKING = 76,
        GUILD_CREATE_COMPE = 77,
        LUCKY_NUMBER = 78,
        /// <summary>
        /// STAMP_RALLY (79) is the highest value and the enum has no MAX member, so the number of
        /// states is STAMP_RALLY + 1 = 80. This matches the entry count of each title table.
        /// </summary>
        STAMP_RALLY = 79,
    }
  
	/// <summary>
	/// C# runs this static constructor exactly once, before the first access to any static member
	/// of ConstData or the creation of the first instance. If a key were written twice in either
	/// initializer below, Dictionary.Add would throw, the type initializer would fail, and every
	/// later use of ConstData would throw TypeInitializationException.
	/// </summary>
	static ConstData()
	{
		// The collection initializer calls Add once per listed pair, in the order written, so both
		// the contents and the enumeration order of the finished dictionary follow the listing.
		// The grouping comments inside the initializer mirror the enum's numeric blocks.
		pnlNameJP = new Dictionary<NATIVE_PANEL_STATE, string>()
		{            
			//TITLE
			{NATIVE_PANEL_STATE.TITLE, 						"タイトル"},
            //PLAYLIST
	        {NATIVE_PANEL_STATE.PLAYLIST,					"プレイリスト"},
			{NATIVE_PANEL_STATE.PLAYLIST_DETAIL,			"『個人コンペ名』"},
			{NATIVE_PANEL_STATE.PLAYLIST_COMPEGREETING,		"球ともにあいさつ"},
			{NATIVE_PANEL_STATE.PLAYLIST_COMPEGREETING_FRIENDRANKING,		"ランキング"},
	        {NATIVE_PANEL_STATE.PLAYLIST_COMPERANKING,      "ランキング"},
			{NATIVE_PANEL_STATE.PLAYLIST_GROUPDETAIL,		"『団体戦コンペ名』"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTTEAM,		"チーム選択"},
			{NATIVE_PANEL_STATE.PLAYLIST_CREATETEAM,		"チーム作成"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTHOLE,		"担当ホール選択"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMPROFILE,		"チーム情報"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMPROFILE_SETTING,"チーム情報"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMPROFILE_BBS,	"チームメッセージ"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMRANKING,		"ランキング"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTPAIR,		"ペア選択"},
			{NATIVE_PANEL_STATE.PLAYLIST_CREATEPAIR,		"ペア作成"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTPAIRHOLE,	"担当ホール選択"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRPROFILE,		"ペア情報"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRPROFILE_SETTING,"ペア情報"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRPROFILE_BBS,	"ペアメッセージ"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRRANKING,		"ランキング"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRINVITE,		"パートナー招待"},
			{NATIVE_PANEL_STATE.PLAYLIST_COMPE_BBS,         "メッセージボード"},
            //HOLE OUT
            {NATIVE_PANEL_STATE.HOLEOUT,					""},
            //GACHA
	        {NATIVE_PANEL_STATE.GACHA,						"ガチャ"},
	        {NATIVE_PANEL_STATE.GACHA_PLAY,					"ガチャ"},
	        {NATIVE_PANEL_STATE.GACHA_PRIZE,				"賞品リスト"},
	        {NATIVE_PANEL_STATE.GACHA_RESULT,				"ガチャ"},
			//SHOP
	        {NATIVE_PANEL_STATE.SHOP,						"ショップ"},
	        {NATIVE_PANEL_STATE.SHOP_LIST,					"ショップ"},
	        {NATIVE_PANEL_STATE.SHOP_DETAIL,				"ショップ"},
	        {NATIVE_PANEL_STATE.SYNTH_LIST,					"リサイクル"},
            //PROFILE
	        {NATIVE_PANEL_STATE.MYPROFILE,					"Myプロフィール"},
	        {NATIVE_PANEL_STATE.OTHERPROFILE,				""},
	        {NATIVE_PANEL_STATE.COMPROFILE,					""},
	        {NATIVE_PANEL_STATE.PROFILE_TOURNAMENT_HISTORY,	"大会参加履歴"},
	        {NATIVE_PANEL_STATE.PROFILE_GOODSTAMP_HISTORY,	"いいねー履歴"},
	        {NATIVE_PANEL_STATE.PROFILE_GIFT,       		"アイテム"},
	        {NATIVE_PANEL_STATE.PROFILE_MESSAGE,    		"メッセージ"},
            //SOCIAL
	        {NATIVE_PANEL_STATE.SOCIAL_TIMELINE,			"タイムライン"},
	        {NATIVE_PANEL_STATE.SOCIAL_MESSAGE,     		"メッセージ"},
            {NATIVE_PANEL_STATE.SOCIAL_TAMATOMO,			"球とも"},
            //MENU
            {NATIVE_PANEL_STATE.MENU,						"メニュー"},
            {NATIVE_PANEL_STATE.MENU_EVENT,					"イベント"},
            {NATIVE_PANEL_STATE.MENU_AVATAR,				"着せ替え"},
            {NATIVE_PANEL_STATE.MENU_AVATAR_1,				"着せ替え"},
            {NATIVE_PANEL_STATE.MENU_AVATAR_2,				"着せ替え"},
            {NATIVE_PANEL_STATE.MENU_AVATAR_3,				"着せ替え"},
            {NATIVE_PANEL_STATE.MENU_AVATAR_4,				"着せ替え"},
	        {NATIVE_PANEL_STATE.MENU_GEARSETTING,			"ギアセッティング"},
	        {NATIVE_PANEL_STATE.MENU_ITEMBOX,				"アイテム"},
	        {NATIVE_PANEL_STATE.MENU_ITEMBOX_GIFT,			"アイテム"},
	        {NATIVE_PANEL_STATE.MENU_INFOLIST,				"お知らせ"},
	        {NATIVE_PANEL_STATE.MENU_INFOLIST_DETAIL,		"お知らせ"},
	        {NATIVE_PANEL_STATE.MENU_HELP,					"ヘルプ"},
	        {NATIVE_PANEL_STATE.MENU_HELP_DETAIL,			"ヘルプ"},
	        {NATIVE_PANEL_STATE.MENU_OPTION,    			"設定"},
	        {NATIVE_PANEL_STATE.MENU_PRESENTBOX,			"プレゼント"},
	        {NATIVE_PANEL_STATE.USERREGIST,					"ユーザ登録"},
            {NATIVE_PANEL_STATE.WELCOME_BONUS,				""},
            //MYPAGE
            {NATIVE_PANEL_STATE.MYTOP,						"マイページ"},
            {NATIVE_PANEL_STATE.MYTOP_MISSION,				"ミッション"},
            {NATIVE_PANEL_STATE.MYTOP_MISSION_DETAIL,		"ミッション"},
            {NATIVE_PANEL_STATE.MYTOP_WORLDRANKING,			"世界ランキング"},
            {NATIVE_PANEL_STATE.MYTOP_WORLDRANKING_PERIOD,	"世界ランキング"},
            {NATIVE_PANEL_STATE.MYTOP_AVATARCHANGE,			"アバターチェンジ"},
            {NATIVE_PANEL_STATE.MYTOP_AVATARCREATE,			"アバターチェンジ"},
            {NATIVE_PANEL_STATE.MYTOP_EVENT,				"イベント"},
            //GUILD
            {NATIVE_PANEL_STATE.GUILD,						"ギルド"},                
            {NATIVE_PANEL_STATE.GUILD_CREATE,				"ギルド作成"},
            {NATIVE_PANEL_STATE.GUILD_SELECT_LIST,			"ギルド選択"},
            {NATIVE_PANEL_STATE.GUILD_PROF,					"ギルド情報"},
            {NATIVE_PANEL_STATE.GUILD_BBS,					"ギルドメッセージ"},
            {NATIVE_PANEL_STATE.GUILD_SETTING,				"ギルド設定"},
            {NATIVE_PANEL_STATE.GUILD_MEMBER_LIST,			"ギルドメンバー"},
            {NATIVE_PANEL_STATE.GUILD_GEAR,					"ギルドギア"},
            {NATIVE_PANEL_STATE.GUILD_RANKING,				"ランキング"},
            {NATIVE_PANEL_STATE.GUILD_CREATE_COMPE,			"ギルドコンペ"},
	        {NATIVE_PANEL_STATE.LUCKY_NUMBER,               "今日のラッキーナンバー"},
	        {NATIVE_PANEL_STATE.STAMP_RALLY,                "スタンプラリー"},
		};
		// Built the same way and with the same key order as pnlNameJP. A new state added to one
		// table must also be added here, so that looking it up by indexer succeeds in both
		// languages.
		pnlNameEN = new Dictionary<NATIVE_PANEL_STATE, string>()
		{            
			//TITLE
			{NATIVE_PANEL_STATE.TITLE, 						"TITLE"},
            //PLAYLIST
	        {NATIVE_PANEL_STATE.PLAYLIST,					"PLAYLIST"},
			{NATIVE_PANEL_STATE.PLAYLIST_DETAIL,			"『個人コンペ名』"},
			{NATIVE_PANEL_STATE.PLAYLIST_COMPEGREETING,		"GREETING"},
			{NATIVE_PANEL_STATE.PLAYLIST_COMPEGREETING_FRIENDRANKING,		"RANKING"},
	        {NATIVE_PANEL_STATE.PLAYLIST_COMPERANKING,      "RANKING"},
			{NATIVE_PANEL_STATE.PLAYLIST_GROUPDETAIL,		"『団体戦コンペ名』"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTTEAM,		"TEAM SELECT"},
			{NATIVE_PANEL_STATE.PLAYLIST_CREATETEAM,		"TEAM CREATE"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTHOLE,		"HOLE SELECT"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMPROFILE,		"TEAM INFORMATION"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMPROFILE_SETTING,"TEAM INFORMATION"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMPROFILE_BBS,	"TEAM MESSAGE"},
			{NATIVE_PANEL_STATE.PLAYLIST_TEAMRANKING,		"RANKING"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTPAIR,		"PAIR SELECT"},
			{NATIVE_PANEL_STATE.PLAYLIST_CREATEPAIR,		"PAIR CREATE"},
			{NATIVE_PANEL_STATE.PLAYLIST_SELECTPAIRHOLE,	"HOLE SELECT"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRPROFILE,		"PAIR INFORMATION"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRPROFILE_SETTING,"PAIR INFORMATION"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRPROFILE_BBS,	"PAIR MESSAGE"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRRANKING,		"RANKING"},
			{NATIVE_PANEL_STATE.PLAYLIST_PAIRINVITE,		"PAIR INVITE"},
			{NATIVE_PANEL_STATE.PLAYLIST_COMPE_BBS,         "MESSAGE BOARD"},
            //HOLE OUT
            {NATIVE_PANEL_STATE.HOLEOUT,					""},
            //GACHA
	        {NATIVE_PANEL_STATE.GACHA,						"GACHA"},
	        {NATIVE_PANEL_STATE.GACHA_PLAY,					"GACHA"},
	        {NATIVE_PANEL_STATE.GACHA_PRIZE,				"REWARD"},
	        {NATIVE_PANEL_STATE.GACHA_RESULT,				"GACHA"},
			//SHOP
	        {NATIVE_PANEL_STATE.SHOP,						"SHOP"},
	        {NATIVE_PANEL_STATE.SHOP_LIST,					"SHOP"},
	        {NATIVE_PANEL_STATE.SHOP_DETAIL,				"SHOP"},
	        {NATIVE_PANEL_STATE.SYNTH_LIST,					"RECYCLE"},
            //PROFILE
	        {NATIVE_PANEL_STATE.MYPROFILE,					"MY PROFILE"},
	        {NATIVE_PANEL_STATE.OTHERPROFILE,				""},
	        {NATIVE_PANEL_STATE.COMPROFILE,					""},
	        {NATIVE_PANEL_STATE.PROFILE_TOURNAMENT_HISTORY,	"HISTORY"},
	        {NATIVE_PANEL_STATE.PROFILE_GOODSTAMP_HISTORY,	"NICE HISTORY"},
	        {NATIVE_PANEL_STATE.PROFILE_GIFT,       		"ITEM"},
	        {NATIVE_PANEL_STATE.PROFILE_MESSAGE,    		"MESSAGE"},
            //SOCIAL
	        {NATIVE_PANEL_STATE.SOCIAL_TIMELINE,			"TIMELINE"},
	        {NATIVE_PANEL_STATE.SOCIAL_MESSAGE,     		"MESSAGE"},
	        {NATIVE_PANEL_STATE.SOCIAL_TAMATOMO,			"TAMATOMO"},
            //MENU
            {NATIVE_PANEL_STATE.MENU,						"MENU"},
	        {NATIVE_PANEL_STATE.MENU_EVENT,					"EVENT"},
	        {NATIVE_PANEL_STATE.MENU_AVATAR,				"DRESSING ROOM"},
	        {NATIVE_PANEL_STATE.MENU_AVATAR_1,				"DRESSING ROOM"},
	        {NATIVE_PANEL_STATE.MENU_AVATAR_2,				"DRESSING ROOM"},
	        {NATIVE_PANEL_STATE.MENU_AVATAR_3,				"DRESSING ROOM"},
	        {NATIVE_PANEL_STATE.MENU_AVATAR_4,				"DRESSING ROOM"},
	        {NATIVE_PANEL_STATE.MENU_GEARSETTING,			"GEAR SETTING"},
	        {NATIVE_PANEL_STATE.MENU_ITEMBOX,				"ITEM"},
	        {NATIVE_PANEL_STATE.MENU_ITEMBOX_GIFT,			"ITEM"},
	        {NATIVE_PANEL_STATE.MENU_INFOLIST,				"INFORMATION"},
	        {NATIVE_PANEL_STATE.MENU_INFOLIST_DETAIL,		"INFORMATION"},
	        {NATIVE_PANEL_STATE.MENU_HELP,					"HELP"},
	        {NATIVE_PANEL_STATE.MENU_HELP_DETAIL,			"HELP"},
	        {NATIVE_PANEL_STATE.MENU_OPTION,    			"OPTION"},
	        {NATIVE_PANEL_STATE.MENU_PRESENTBOX,			"PRESENT BOX"},
			{NATIVE_PANEL_STATE.USERREGIST,					"REGISTRATION"},
            {NATIVE_PANEL_STATE.WELCOME_BONUS,				""},
            //MYPAGE
            {NATIVE_PANEL_STATE.MYTOP,						"MY PAGE"},
            {NATIVE_PANEL_STATE.MYTOP_MISSION,				"MISSION"},
            {NATIVE_PANEL_STATE.MYTOP_MISSION_DETAIL,		"MISSION"},
            {NATIVE_PANEL_STATE.MYTOP_WORLDRANKING,			"WORLD RANKING"},
            {NATIVE_PANEL_STATE.MYTOP_WORLDRANKING_PERIOD,	"WORLD RANKING"},
            {NATIVE_PANEL_STATE.MYTOP_AVATARCHANGE,			"AVATAR CHANGE"},
            {NATIVE_PANEL_STATE.MYTOP_AVATARCREATE,			"AVATAR CHANGE"},
            {NATIVE_PANEL_STATE.MYTOP_EVENT,				"EVENT"},
            //GUILD
            {NATIVE_PANEL_STATE.GUILD,						"GUILD"},
            {NATIVE_PANEL_STATE.GUILD_CREATE,				"CREATE GUILD"},
            {NATIVE_PANEL_STATE.GUILD_SELECT_LIST,			"SELECT GUILD"},
            {NATIVE_PANEL_STATE.GUILD_PROF,					"GUILD INFO"},
            {NATIVE_PANEL_STATE.GUILD_BBS,					"GUILD MESSAGE"},
            {NATIVE_PANEL_STATE.GUILD_SETTING,				"GUILD SETTING"},
            {NATIVE_PANEL_STATE.GUILD_MEMBER_LIST,			"GUILD MEMBER"},
            {NATIVE_PANEL_STATE.GUILD_GEAR,					"GUILD GEAR"},
            {NATIVE_PANEL_STATE.GUILD_RANKING,				"RANKING"},
            {NATIVE_PANEL_STATE.GUILD_CREATE_COMPE,			"GUILD COMPE"},
	        {NATIVE_PANEL_STATE.LUCKY_NUMBER,               "LUCKY NUMBER"},
	        {NATIVE_PANEL_STATE.STAMP_RALLY,                "STAMP RALLY"},
		};
	}
}
