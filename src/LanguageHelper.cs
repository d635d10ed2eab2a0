/// <summary>
/// Holds the translation keys used across the UI and turns them into display text. GetText and
/// GetErrText read TextLanguageManager.MapText only once TextLanguageManager.IsInitialized is true.
/// Otherwise they return the caller's default, so text requested before translations load is still
/// readable. A key missing from a loaded map falls back the same way. Error text is looked up under
/// a key built from a numeric code, so both kinds of entry share one map.
/// </summary>
public class LanguageHelper
{
    public static string NOTICE = "notice";

    public static string DAY = "day";

    public static string CHIPS = "chips";

    public static string YES = "yes";

    public static string NO = "no";

    public static string RECEIVE = "receive";

    public static string DAILY_GIFT = "daily_gift";

    public static string ROOM_NO = "room_no";

    public static string ROOM_BET = "room_bet";

    public static string LOBBY = "lobby";

    public static string UNDO_QUIT = "undo_quit";

    public static string RULE = "rule";

    public static string GET = "get";

    public static string SHOW = "show";

    public static string SUBMIT = "submit";

    public static string ENTER_CODE = "enter_code";

    /// <summary>
    /// These two are internal rather than public, so only code compiled into the same assembly,
    /// such as LanguageController, can use them.
    /// </summary>
    internal static string HOURLY_GIFT = "hourly_gift";

    internal static string GIFT_CODE = "gift_code";

    public static string BUY_CHIP = "buy_chip";

    public static string FREE_CHIP = "free_chip";

    public static string INVITATION = "invitation";

    public static string ACCEPT = "accept";

    public static string REFUSE = "refuse";

    public static string SEARCH_TABLE = "search_table";

    public static string ENTER_TABLE_ID = "enter_table_id";

    public static string CANCEL = "cancel";

    public static string FIND = "find";

    public static string CREATE_TABLE = "create_table";

    public static string FIVE_PLAYERS = "five_players";

    public static string SEVEN_PLAYERS = "seven_players";

    public static string NINE_PLAYERS = "nine_players";

    public static string SET = "set";

    public static string SHARE_CODE_LINK = "share_code_link";

    public static string FANPAGE = "fanpage";

    public static string GROUP = "group";

    public static string DAILY_LOGIN_RECEIVE_SUCCESS = "daily_login_receive_success";

    /// <summary>
    /// The key string does not follow the constant name, so the translation data must use
    /// "login_daily_receive_gift".
    /// </summary>
    public static string DAILY_LOGIN_TITLE = "login_daily_receive_gift";

    public static string DO_YOU_WANT_EXIT_ROOM = "do_you_want_exit_room";

    public static string COMING_SOON = "coming_soon";

    public static string YOU_HAVE_RESERVED_EXIT_ROOM = "you_have_reserved_exit_room";

    public static string YOU_HAVE_CANCELED_EXIT_ROOM = "you_have_canceled_exit_room";

    /// <summary>
    /// The stored key reads "money_send_inbox", not "money_sent_inbox".
    /// </summary>
    public static string MONEY_SENT_INBOX = "money_send_inbox";

    public static string IS_FAST_TABLE = "is_fast_table";

    public static string BUY_CHIP_TO_CONTINUE = "buy_chip_to_continue";

    public static string INVITATION_MSG = "invitation_msg";

    public static string TABLE_NOT_FOUND = "table_not_found";

    /// <summary>
    /// Unlike the other keys, this one is the uppercase constant name itself.
    /// </summary>
    public static string MSG_RECIEVED_CHIPS_BONUS_NEW_ACC = "MSG_RECIEVED_CHIPS_BONUS_NEW_ACC";

    public static string PLEASE_ENTER_NEW_NAME = "please_enter_new_name";

    public static string CHANGE_NAME = "change_name";

    public static string ENTER_NAME = "enter_name";

    public static string ONE_FREE_TIME_EDIT_NAME = "one_free_time_edit_name";

    /// <summary>
    /// Keys for the quick chat phrases players can send at the table.
    /// </summary>
    public static string CHAT_BEAUTIFUL_CARDS = "chat_beautiful_cards";

    public static string CHAT_BAD_CARDS = "chat_bad_cards";

    public static string CHAT_THANK_YOU = "chat_thank_you";

    public static string CHAT_WELL_PLAY = "chat_well_play";

    public static string CHAT_CONGRATULATION = "chat_congratulation";

    public static string CHAT_LOL = "chat_lol";

    public static string CHAT_SO_LUCK = "chat_so_luck";

    public static string CHAT_AWFUL = "chat_awful";

    public static string CHAT_SORRY = "chat_sorry";

    public static string CHAT_UNLUCKY = "chat_unlucky";

    public static string CHAT_IWIN = "chat_iwin";

    public static string CHAT_WISH_YOU_A_FUN_GAME = "chat_wish_you_a_fun_game";

    public static string CHAT_SO_COOL = "chat_so_cool";

    public static string CHAT_HAVE_FUN = "chat_have_fun";

    public static string CHAT_HI_EVERYONE = "chat_hi_everyone";

    public static string CHAT_HURRY_UP = "chat_hurry_up";

    public static string CHAT_UNLUCKY_DAY = "chat_unlucky_day";

    public static string CHAT_WAIT_FOR_THE_NEXT_GAME = "chat_wait_for_the_next_game";

    public static string CHAT_INCREDIBLE_SKILL = "chat_incredible_skill";

    public static string CHAT_CALM_DOWN = "chat_calm_down";

    public static string CHAT_PLEASE_CONTINUE_PLAYING = "chat_please_continue_playing";

    /// <summary>
    /// IsInitialized is checked before MapText is touched, so nothing is read from the map before
    /// it is ready. For example, GetText(YES, "Yes") returns "Yes" before initialization and also
    /// when the key is absent. Otherwise it returns the mapped value.
    /// </summary>
    public static string GetText(string key, string defaultText)
    {
        if (TextLanguageManager.IsInitialized && TextLanguageManager.MapText.ContainsKey(key)) {
            return TextLanguageManager.MapText [key];
        } else {
            return defaultText;
        }
    }

    public static string GetErrText(int errorCode, string defaultText)
    {
        // The key is "error_" followed by the code in decimal, so 404 looks up "error_404" and -1
        // looks up "error_-1".
        string key = "error_" + errorCode;
        if (TextLanguageManager.IsInitialized && TextLanguageManager.MapText.ContainsKey(key)) {
            return TextLanguageManager.MapText [key];
        } else {
            return defaultText;
        }
    }
}
