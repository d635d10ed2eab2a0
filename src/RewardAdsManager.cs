/*
 * Shows the reward-video button state from server data. Start subscribes to
 * GUI_REWARD_ADS_REMAINING and asks the server for reward info, and the handler stores the
 * countdown, chip reward, remaining count and ad channel. Update then either counts down and shows
 * HH:MM:SS on the button, or shows "Get(n)" with the chip amount. It also enables the button only
 * when CheckCanShow is true, ads remain, and no countdown is running.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class RewardAdsManager : MonoBehaviour
{
    public Button buttonGetVideo;
    public Text textChips;

    private UnityRewardedVideoAds unityRewardAds;
    private bool isRemainingAds = false;
    private RewardChanel rewardChanel;

    /// <summary>
    /// Seconds left, decreased by frame time in Update.
    /// </summary>
    private float leftTime; // countdown time till next get ads
    /// <summary>
    /// These are recomputed every frame while the countdown runs.
    /// </summary>
    public int Hours = 0, Minutes = 0, Seconds = 0;
    private short totalRemaining; // remain this session
    private long rewardChips; // number chips will have after get ads
    private bool isCountDown;

    public enum RewardChanel
    {
        NONE = -1,
        UNITY = 0,
        CHARTBOOST = 1,
    }
    // Use this for initialization
    void Start()
    {
        unityRewardAds = this.GetComponent<UnityRewardedVideoAds>();
        leftTime = 0;
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_REWARD_ADS_REMAINING, OnGUIEventNotify);
        ServerConnection.Instance.GetRewardAds();
        isCountDown = false;
    }

    void OnDisable()
    {
        GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_REWARD_ADS_REMAINING, OnGUIEventNotify);
    }

    private void OnGUIEventNotify(string guiEventType, object value)
    {
        if (guiEventType.Equals(GUIEvent.GUI_REWARD_ADS_REMAINING))
        {
            SFSObject data = (SFSObject)value;
            // The server's countdown arrives as an int number of seconds and is stored as a float
            // so it can be reduced by fractional frame times.
            this.leftTime = data.GetInt("countdown");
            rewardChips = data.GetLong("money");
            totalRemaining = data.GetShort("totalRemaining");
            int videoAdsType = data.GetInt("videoAdsType");
            // Enum.ToObject does not check the range, so a value other than -1, 0 or 1 gives an
            // unnamed RewardChanel that matches neither channel.
            rewardChanel = (RewardChanel)System.Enum.ToObject(typeof(RewardChanel), videoAdsType);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (leftTime > 0)
        {
            isCountDown = true;
            leftTime -= Time.deltaTime;
            // Worked example: leftTime 3725.4 gives Hours 1, Minutes floor(125.4 / 60) = 2 and
            // Seconds floor(125.4 % 60) = 5, shown as "01:02:05".
            Hours = Mathf.FloorToInt(leftTime / 3600);
            Minutes = Mathf.FloorToInt((leftTime - Hours * 3600) / 60);
            Seconds = Mathf.FloorToInt((leftTime - Hours * 3600) % 60);
            string timeFormat = Hours.ToString("00") + ":" + Minutes.ToString("00") + ":" + Seconds.ToString("00");
            buttonGetVideo.transform.Find("Text").GetComponent<Text>().text = timeFormat;
            textChips.text = TextUtils.FormatChips(rewardChips) + " " + LanguageHelper.GetText(LanguageHelper.CHIPS, "chips");
        }
        else
        {
            isCountDown = false;
            // This runs on every frame without a countdown, including before server data arrives.
            // At that point totalRemaining is 0, so the label reads "Get(0)" with 0 chips.
            SetChipsAndRemaining(rewardChips, totalRemaining);
        }
        if (buttonGetVideo)
        {
            buttonGetVideo.interactable = CheckCanShow() && isRemainingAds && !isCountDown;
        }
    }

    /// <summary>
    /// The parameter shadows the field of the same name. The button needs a child named "Text".
    /// With no ads remaining the chip figure shows 0 whatever the server sent.
    /// </summary>
    void SetChipsAndRemaining(long chips, short totalRemaining)
    {
        if (totalRemaining > 0)
        {
            if (textChips != null && buttonGetVideo != null)
            {
                textChips.text = TextUtils.FormatChips(chips) + " " + LanguageHelper.GetText(LanguageHelper.CHIPS, "chips");
                string getRemaining = LanguageHelper.GetText(LanguageHelper.GET, "Get") + string.Format("({0})", totalRemaining);
                buttonGetVideo.transform.Find("Text").GetComponent<Text>().text = getRemaining;
                isRemainingAds = true;
            }
        }
        else
        {
            if (textChips != null && buttonGetVideo != null)
            {
                textChips.text = TextUtils.FormatChips(0) + " " + LanguageHelper.GetText(LanguageHelper.CHIPS, "chips");
                string getRemaining = LanguageHelper.GetText(LanguageHelper.GET, "Get") + string.Format("({0})", totalRemaining);
                buttonGetVideo.transform.Find("Text").GetComponent<Text>().text = getRemaining;
                isRemainingAds = false;
            }
        }
    }

    public void SetOnGetAdsClicked()
    {
        if (rewardChanel == RewardChanel.UNITY)
        {
        }
        else if (rewardChanel == RewardChanel.CHARTBOOST)
        {
        }
    }

    public bool CheckCanShow()
    {
        if (rewardChanel == RewardChanel.UNITY)
        {
            return false;
        }
        return false;
    }
}
