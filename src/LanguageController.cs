/*
 * Sets the visible labels of the table action buttons, the auto-action toggles and the reward and
 * gift-code panels once, when the component starts. Each label is resolved through
 * LanguageHelper.GetText with an English fallback, so it shows English until the translation map
 * is initialized and holds the key. Every reference is optional, and an unassigned one is skipped.
 * Because onChangeText runs only from Start, translations that load later will not reach these
 * labels unless it is called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageController : MonoBehaviour
{
    /// <summary>
    /// Keys for the in-table actions. FOLD, CALL and ALLIN are also used by the auto-action texts,
    /// so one translation entry drives both the button and its toggle label.
    /// </summary>
    public static string FOLD = "9k_bt_fold";
    public static string CALL = "9k_bt_call";
    public static string RAISE = "9k_bt_raise";
    public static string MIN = "9k_bt_min";
    public static string DOUBLE = "9k_bt_double";
    public static string POT = "9k_bt_pot";
    public static string ALLIN = "9k_bt_allin";
    public static string TIP = "9k_bt_tip";

    /// <summary>
    /// Button references; the label is written to the first Text found on the button or its
    /// children, not to the button itself.
    /// </summary>
    public Button btnFold;
    public Button btnCall;
    public Button btnRaise;
    public Button btnTipLisa;
    public Button btnMin;
    public Button btnDouble;
    public Button btnPot;
    public Button btnAllIn;
    public Button btnShow;
    public Button btnGet;
    public Button btnSubmit;

    /// <summary>
    /// Plain Text labels that are written directly, with no child lookup.
    /// </summary>
    public Text textAutoFold;
    public Text textAutoCall;
    public Text textAutoAllIn;
    public Text textDailyReward;
    public Text textHourlyReward;
    public Text textGiftCode;
    public Text textInputCode;
    public Text textFreeChip;

    // Start is called before the first frame update
    void Start()
    {
        onChangeText();
    }

    void onChangeText()
    {
        // Each line checks only the Button reference. The child Text lookup on the same line is
        // assumed to succeed.
        if (btnFold != null) btnFold.GetComponentInChildren<Text>().text = LanguageHelper.GetText(FOLD, "Fold");
        if (btnCall != null) btnCall.GetComponentInChildren<Text>().text = LanguageHelper.GetText(CALL, "Call");
        if (btnRaise != null) btnRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(RAISE, "Raise");
        if (btnTipLisa != null) btnTipLisa.GetComponentInChildren<Text>().text = LanguageHelper.GetText(TIP, "Tip");
        if (btnMin != null) btnMin.GetComponentInChildren<Text>().text = LanguageHelper.GetText(MIN, "Min");
        if (btnDouble != null) btnDouble.GetComponentInChildren<Text>().text = LanguageHelper.GetText(DOUBLE, "Double");
        if (btnPot != null) btnPot.GetComponentInChildren<Text>().text = LanguageHelper.GetText(POT, "Pot");
        if (btnAllIn != null) btnAllIn.GetComponentInChildren<Text>().text = LanguageHelper.GetText(ALLIN, "All In");
        // Show, Get and Submit use the shared keys in LanguageHelper rather than this class's own
        // action keys.
        if (btnShow != null) btnShow.GetComponentInChildren<Text>().text = LanguageHelper.GetText(LanguageHelper.SHOW, "Show");
        if (btnGet != null) btnGet.GetComponentInChildren<Text>().text = LanguageHelper.GetText(LanguageHelper.GET, "Get");
        if (btnSubmit != null) btnSubmit.GetComponentInChildren<Text>().text = LanguageHelper.GetText(LanguageHelper.SUBMIT, "Submit");
        if (textAutoFold != null) textAutoFold.text = LanguageHelper.GetText(FOLD, "Fold");
        if (textAutoCall != null) textAutoCall.text = LanguageHelper.GetText(CALL, "Call");
        if (textAutoAllIn != null) textAutoAllIn.text = LanguageHelper.GetText(ALLIN, "All In");
        if (textDailyReward != null) textDailyReward.text = LanguageHelper.GetText(LanguageHelper.DAILY_GIFT, "Daily Reward");
        if (textHourlyReward != null) textHourlyReward.text = LanguageHelper.GetText(LanguageHelper.HOURLY_GIFT, "Hourly Reward");
        if (textGiftCode != null) textGiftCode.text = LanguageHelper.GetText(LanguageHelper.GIFT_CODE, "Gift Code");
        if (textInputCode != null) textInputCode.text = LanguageHelper.GetText(LanguageHelper.ENTER_CODE, "Enter code");
        if (textFreeChip != null) textFreeChip.text = LanguageHelper.GetText(LanguageHelper.FREE_CHIP, "Free chip");
    }
}
