/*
 * Collects shared string and number constants: stored-preference keys, SmartFox extension command
 * names and parameter keys, card-type names, language and country codes, and room money levels.
 * Requests are built and replies matched with these strings, so each value must equal the server's
 * text exactly; renaming a field changes only the code, but changing a value changes what is sent
 * or makes saved preferences unreachable. Const values are copied into callers when they compile,
 * while static readonly and plain static fields are read at run time. listLanguageSupport can name
 * EN_LANG and MY_LANG before their declarations because constants need no initialization order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Has only static and const members, so it is used without an instance.
/// </summary>
public class ConstantData
{
    /** Device unique id for setting in GGSetting */
    public const string KEY_DEVICE_ID = "TVP.DeviceId";

    /** timestamp for get SDCard right */
    public const string KEY_TIMESTAMP = "TVP.Timestamp";

    /** public */
    public const string KEY_LANGUAGE = "TVP.systemLanguage";

    /** sound state for SFX : on/off */
    public const string KEY_SOUND_SFX = "TVP.SoundSFX";

    /** sound state for Music : on/off */
    public const string KEY_MUSIC = "TVP.Music";

    /** for auto login */
    public const string KEY_LOGIN_SESSION = "TVP.LoginSession";

    /** for auto login */
    public const string KEY_LOGIN_NAME = "TVP.LoginName";

    /** for login */
    public const string KEY_GENERATEDID = "TVP.GENERATEDID";
    
    /** for auto login */
    public const string KEY_USER_ID = "TVP.UserId";
    
    /// <summary>
    /// ShopManager.onClickBack reads this key to choose the scene it returns to; when nothing is
    /// stored under it, the back button falls back to ListGameScene.
    /// </summary>
    public const string KEY_SCENCE_LAST_SHOP = "TVP.Scence.last.shop";

    /** is firt join any room ********** */
    public const string KEY_FIRST_JOIN_ROOM = "key.first.join.room";

    /// <summary>
    /// Changing a key's text makes any value saved under the old text unreachable.
    /// </summary>
    public const string KEY_InstanceID_GG = "TVP.InstanceIDGG";

    public const string KEY_SHOW_POPUP_OUT_MONEY = "TVP.showpopup_outmoney";

    /** switch off. It means a feature is closed */
    public static readonly int SWITCH_OFF = 0;
    /** switch on. It means a feature is opened */
    public static readonly int SWITCH_ON = 1;

    ///** connection timeout */
    public static readonly float TIMEOUT = 30f;// 30s

    ///** fading times  */
    public static readonly float FADING_TIME = 5f;// 5s


    /**-------------------------------------EXTENSION--------------------------------------- */

    /** cmd name, key of error code */
    public static readonly string EXT_ERROR_CODE = "err_code";

    /** cmd name, key of error message */
    public static readonly string EXT_ERROR_MSG = "err_msg";


    /** cmd name, auto join on the first time login */
    public static readonly string EXT_ROOM_AUTO_JOIN = "autoJR";

    /** cmd name, auto join last room that user has already been around */
    public static readonly string EXT_ROOM_AUTO_JOIN_LAST_ROOM = "autoJLR";

    /** cmd name, join room */
    public static readonly string EXT_ROOM_JOIN = "joinRoom";

    /** cmd name, request the lobby to get 2 suggest rooms */
    public static readonly string EXT_SUGGEST_PIVOT = "suggestPivot";

    /** Get top best user donate vip game */
    public static readonly string EXT_TOP_VIP = "topVip";

    /** request change avatar */
    public static readonly string EXT_CHANGE_AVATAR = "changeAvartar";

    /** request change name */
    public static readonly string EXT_CHANGE_NAME = "changeName";

    /** subscribe room group */
    public static readonly string EXT_ROOM_GROUP_SUBSCRIBE = "subcribeGroup";

    /** unsubscribe room group */
    public static readonly string EXT_ROOM_GROUP_UNSUBSCRIBE = "unSubcribeGroup";

    /*request get list money table */
    public static readonly string EXT_ROOM_GET_LIST_TABLE_BET = "getListTableBet";

    /** request choose money click quickplay */
    public static readonly string EXT_ROOM_QUICK_PLAY_ITEM = "autoJRWithTableBet";

    /// <summary>
    /// Replies are matched by string equality, as ShopManager does with its payment commands, so
    /// each command text must equal the server's exactly.
    /// </summary>
    public static readonly string EXT_AUTO_UPDATE_MONEY = "updateMoney";

    public static readonly string EXT_AUTO_BONUS_NEW_ACC = "bonusNewAcc";

    public static readonly string EXT_AUTO_NOTIFY_INGAME = "notifyIngame";

    public static readonly string EXT_LIFE_TIME_FREE_CHIP = "lifeTimeFreeChips";

    /** gui de lay danh sach cac san pham bom mau */
    public static readonly string EXT_BOMMAU_GET_LIST = "getListPayment";
    /** gui de lay transid de bat dau mua  */
    public static readonly string EXT_BOMMAU_GET_TRANS_ID = "getTransId";
    /** goi ban tin thanh toan mua hang */
    public static readonly string EXT_BOMMAU_PAYMENT_ANDROID = "payment";
    /** goi ban tin thanh toan mua hang iso */
    public static readonly string EXT_BOMMAU_PAYMENT_IOS = "paymentios";
    /** get list enable channel */
    public static readonly string EXT_BOMMAU_GET_ENABLE_CHANEL = "getListPMChannel";

    /** get friend safe from friend */
    public static readonly string EXT_SAFE_GET_FROM_FRIEND = "getSafeFromFriend";
    /** get friend safe from myself */
    public static readonly string EXT_SAFE_GET_FROM_MYSELF = "getSafeFromMyself";
    /** send safe to friend */
    public static readonly string EXT_SAFE_SEND_TO_FRIEND = "sendToFriend";
    /** send safe to myself */
    public static readonly string EXT_SAFE_SEND_TO_MYSELF = "sendToMyself";
    /** receive safe */
    public static readonly string EXT_SAFE_RECEIVE = "receiveSafe";
    /** receive safe */
    public static readonly string EXT_SAFE_TAKE_OUT_MONEY = "takeOutMoney";

    /** add buddy request */
    public const string EXT_BUDDY_ADD_BUDDY = "addBuddy";
    /** add buddy request */
    public const string EXT_BUDDY_ACCEPT_BUDDY = "acceptBuddy";

    /** get list buddy request */
    public const string EXT_BUDDY_GET_REQ_BUDDY = "getReqBuddy";

    /** cancle request add buddy*/
    public const string EXT_BUDDY_CANCLE_REQ_BUDDY = "cancleReqBuddy";

    /** remove buddy */
    public const string EXT_BUDDY_REMOVE_BUDDY = "removeBuddy";

    /** find user by user id*/
    public const string EXT_BUDDY_FIND_USER_BY_ID = "findUserById";

    /** have request buddy*/
    public const string EXT_BUDDY_NOTIFY_HAVE_REQ_BUDDY = "notiReqBuddy";

    /** Card type */
    public const string CARDS_TYPE_UNKNOWN = "UNKNOWN";
    /// <summary>
    /// Because they are const, these card-type names can serve as case labels in a switch, which
    /// the static readonly strings above cannot.
    /// </summary>
    public const string CARDS_TYPE_NORMAL = "NORMAL";
    public const string CARDS_TYPE_STRAIGHT = "STRAIGHT";
    /// <summary>
    /// Comparisons must use this value exactly as it is spelled here.
    /// </summary>
    public const string CARDS_TYPE_STRAGIHT_FLUSH = "STRAGIHT_FLUSH";
    public const string CARDS_TYPE_TRIBLE_ROYAL = "TRIBLE_ROYAL";
    public const string CARDS_TYPE_TRIBLE = "TRIBLE";
    public const string CARDS_TYPE_POK8 = "POK8";
    public const string CARDS_TYPE_POK9 = "POK9";

    /** END Extention */

    /** list language support (English, Burmese) */
    public static List<string> listLanguageSupport = new List<string>(){EN_LANG,MY_LANG};

    /** BEGIN Language in mobile device get */
    /** English */

    public const string EN_LANG = "en";

    /** Burmese */
    public const string MY_LANG = "my";

    /** Thailand */
    public const string TH_LANG = "th";

    /** Indonesian */
    public const string ID_LANG = "id";
    /// <summary>
    /// Country codes are uppercase two-letter ISO 3166 codes, unlike the lowercase language codes
    /// above, which match what CommonUtils.GetLanguage returns.
    /// </summary>
    public const string COUNTRY_CODE_MM = "MM";
    public const string COUNTRY_CODE_TH = "TH";
    public const string COUNTRY_CODE_ID = "ID";
    public const string COUNTRY_CODE_HK = "HK";
    public const string COUNTRY_CODE_VN = "VN";

    /// <summary>
    /// Plain static strings from here on are not readonly, so any code can reassign them at run
    /// time, and every later reader sees the new value.
    /// </summary>
    public static string GET_PROFILE_CMD = "getProfiler";
    public static string GET_LISTGAME = "getListGame";
    public static string CREATE_ROOM_CMD = "createRoom";

    public static string USER_PROFILE = "userProfile";

    /// <summary>
    /// These error keys differ from EXT_ERROR_CODE and EXT_ERROR_MSG above, so a reader must use
    /// the pair that matches the reply it parses.
    /// </summary>
    public static string ERROR_CODE = "errorCode";
    public static string ERROR_MESSAGE = "errorMessage";

    /// <summary>
    /// ROLE_USER_ID and USER_VARIABLE_USERID share the value userId, so either one reads the same
    /// entry.
    /// </summary>
    public static string ROLE_USER_ID = "userId";
    public static string ROOM_GROUP_ID = "groupId";
    public static string ROOM_ID = "roomId";

    /// <summary>
    /// ROOM_VARIABLE_MONEY and USER_VARIABLE_MONEY share the value money; which variable set is
    /// read decides which amount is meant.
    /// </summary>
    public static string ROOM_VARIABLE_MONEY = "money";
    public static string ROOM_VARIABLE_MAX_USER = "maxUser";
    public static string ROOM_VARIABLE_IS_FAST = "isFast";
    public static string ROOM_VARIABLE_GAMESTATE = "gameState";

    public static string USER_VARIABLE_FULLNAME = "fullName";
    public static string USER_VARIABLE_USERID = "userId";
    public static string USER_VARIABLE_MONEY = "money";
    public static string USER_VARIABLE_AVATAR = "avatar";
    public static string USER_VARIABLE_AVATARTYPE = "avatarType";
    public static string USER_VARIABLE_VIP = "vip";
    public static string USER_VARIABLE_PLAYER_INFO = "playerInfo";
    public static string USER_VARIABLE_PLAYER_INFO_MONEY_INGAME = "moneyIngame";

    public static string GAMESTATE_WAIT_USER = "WAIT_USER";

    /** for daily login gift */
    public static string CMD_DAILY_LOGIN_INFO = "getRecvChipDailyInfo";
    public static string CMD_RECEIVE_DAILY_GIFT = "recvChipDaily";

    /* for free chip */
	public static string CMD_FREE_CHIP_INFO = "getIntermissionInfo";
    public static string CMD_RECEIVE_FREE_CHIP = "recvChipByIntermission";

    /* receive gift code */
    public static string CMD_RECEIVE_GIFT_CODE = "receiveGiftCode";

    /* for free chip by show video ads */
    public static string EXT_REWARD_VIDEO_ADS_FINISHED = "finishedVideoAds";
    public static string EXT_REWARD_VIDEO_ADS_REMAINING = "getTotalVideoAdsRemain";

    /// <summary>
    /// The three room money levels rise from 500 to 10,000 to 500,000.
    /// </summary>
    public const long ROOM_MONEY_LEVEL_0 = 500L;
    public const long ROOM_MONEY_LEVEL_1 = 10000L;
    public const long ROOM_MONEY_LEVEL_2 = 500000L;

    
}
