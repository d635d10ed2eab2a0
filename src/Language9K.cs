/*
 * Sets localized captions on the betting buttons and reward labels once, at Start. Each caption
 * comes from LanguageHelper.GetText using a key and an English fallback. Any reference left
 * unassigned in the inspector is skipped. The keys are public and static, so Main9K reuses CALL
 * and RAISE when it rewrites button captions during play.
 */
using UnityEngine;
using UnityEngine.UI;

public class Language9K : MonoBehaviour {

    /// <summary>
    /// These are lookup keys for LanguageHelper, not display text. They are static but not
    /// readonly.
    /// </summary>
    public static string FOLD = "9k_bt_fold";
    public static string CALL = "9k_bt_call";
    public static string RAISE = "9k_bt_raise";
    public static string MIN = "9k_bt_min";
    public static string DOUBLE = "9k_bt_double";
    public static string POT = "9k_bt_pot";
    public static string ALLIN = "9k_bt_allin";
    // tip
    public static string TIP = "9k_bt_tip";

    /// <summary>
    /// Each button's caption is read from the first Text found among its children.
    /// </summary>
    public Button btnFold;
    public Button btnCall;
    public Button btnRaise;
    public Button btnTipLisa;
    public Button btnMin;
    public Button btnDouble;
    public Button btnPot;

    public Text textDailyReward;
    public Text textHourlyReward;
    public Text textGiftCode;

    // Use this for initialization
    void Start () {
        // The captions are set only here, so a language change after Start does not update them.
        onChangeText();
    }

    private void onChangeText()
    {
        if (btnFold != null)
        {
            // A button assigned without a child Text makes GetComponentInChildren return null and
            // this line throw.
            btnFold.GetComponentInChildren<Text>().text = LanguageHelper.GetText(FOLD, "Fold");
        }
        if (btnCall != null)
        {
            btnCall.GetComponentInChildren<Text>().text = LanguageHelper.GetText(CALL, "Call");
        }
        if (btnRaise != null)
        {
            btnRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(RAISE, "Raise");
        }
        if (btnTipLisa != null)
        {
            // The tip button takes its caption from the TIP key.
            btnTipLisa.GetComponentInChildren<Text>().text = LanguageHelper.GetText(TIP, "Tip");
        }
        if (btnMin != null)
        {
            btnMin.GetComponentInChildren<Text>().text = LanguageHelper.GetText(MIN, "Min");
        }
        if (btnDouble != null)
        {
            btnDouble.GetComponentInChildren<Text>().text = LanguageHelper.GetText(DOUBLE, "Double");
        }
        if (btnPot != null)
        {
            btnPot.GetComponentInChildren<Text>().text = LanguageHelper.GetText(POT, "Pot");
        }
        if (textDailyReward != null)
        {
            // These labels use keys from LanguageHelper itself rather than the 9K keys above.
            textDailyReward.text = LanguageHelper.GetText(LanguageHelper.DAILY_GIFT, "Daily Reward");
        }
        if (textHourlyReward != null)
        {
            textHourlyReward.text = LanguageHelper.GetText(LanguageHelper.HOURLY_GIFT, "Hourly Reward");
        }
        if (textGiftCode != null)
        {
            textGiftCode.text = LanguageHelper.GetText(LanguageHelper.GIFT_CODE, "Gift Code");
        }
    }
}
