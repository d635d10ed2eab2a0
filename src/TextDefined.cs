/*
 * Fixed display strings in English and Vietnamese that bypass the translation map. Several are
 * composite format strings whose {0} and {1} placeholders are filled by string.Format. The fields
 * from TEXT_MSG_CAN_GET_ADS on are static but not readonly, so other code can replace them at
 * runtime.
 */
using UnityEngine;

public class TextDefined
{
    public static readonly string TITLE_PROFILE = "PROFILE";
    public static readonly string TEXT_BTN_LABEL_CONTINUE = "CONTINUE";
    public static readonly string TEXT_BTN_LABEL_LOGIN_FACEBOOK = "Login with Facebook";
    public static readonly string TEXT_BTN_LABEL_CONTINUE_FACEBOOK = "Continue with Facebook";

    public static readonly string TEXT_LABEL_ONLINE = "Online";
    public static readonly string TEXT_LABEL_OFFLINE = "Offline";

    /// <summary>
    /// {0} receives the name of the language being offered.
    /// </summary>
    public static readonly string TEXT_MSG_CHANGE_LANGUAGE = "Would you like to change the game languague to {0}?";
    public static readonly string TEXT_MSG_ASK_IS_FAST = "Do you want to set game is fast?";


    public static readonly string TEXT_LABEL_NOTE_CHANGE_NAME_FREE = "You have 1 free time to edit name";
    public static readonly string TEXT_LABEL_NOTE_CHANGE_NAME_GOLD = "Spent 1000 chips to edit name";

    /// <summary>
    /// {0} receives the bonus chip amount granted to a new account.
    /// </summary>
    public static readonly string TEXT_MSG_RECIEVED_CHIPS_BONUS_NEW_ACC = "Congratulations! You got {0} chips for new account";

    public static readonly string TEXT_MSG_ENTER_NAME = "Tên Không Thể Để Trống.";

    /// <summary>
    /// Rich-text markup: {0} sits inside the strike tag and {1} is followed by a literal percent
    /// sign, inside the colour and enlarged-size tags.
    /// </summary>
    public static readonly string TEXT_LABEL_PROMOTE_CHIP = "<s color=#ff0000A0> {0} </s> + <color=#FFD927FF><size=+8>{1}%</color>";

    /// <summary>
    /// {0} receives the gold amount earned for watching the ad through.
    /// </summary>
    public static string TEXT_MSG_CAN_GET_ADS = "Bạn sẽ nhận được {0} gold sau khi xem hết đoạn video quảng cáo";
    public static string TEXT_MSG_MAX_ADS_IN_DAY = "Bạn đã nhận tối đa free gold ngày hôm nay.";
    public static string TEXT_MSG_RECIVED_CHIP_FREE = "Chúc mừng! Bạn nhận được {0} gold";
    public static string TEXT_MSG_REG_MONEY = "Bạn không đủ gold để vào game chơi tiếp.";

    public static string TEXT_MSG_REGISTER_DONE = "Bạn đã bảo vệ tài khoản thành công. Bây giờ bạn có thể đăng nhập account bằng email.";
    public static string TEXT_MSG_REGISTER_FAIL = "Lỗi kết nối mạng, vui lòng thử lại.";
    public static string TEXT_MSG_COMMING_SOON = "Game sắp ra mắt. Vui lòng chờ bản cập nhật sau ❤️";
}
