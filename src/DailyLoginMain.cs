/*
 * Runs the daily login reward panel through SmartFoxServer extension commands. open() sends the
 * info request and receive() sends the claim request. onExtensionResponse handles both replies,
 * and it must be subscribed to the connection's extension response event for either reply to be
 * handled. An info reply fills listDailyGift and the per-day slots and shows the panel. A
 * successful claim shows a popup, plays the chip fall, redraws the days with today marked
 * received, raises OnReceivedDailyReward and closes the panel. isReceivedToday and currentDay are
 * shared between these paths and decide whether the Receive button shows.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class DailyLoginMain : MonoBehaviour
{
    public GameObject panelDailyLogin;
    public Image imageProgress;

    public List<GameObject> listDayGift;
    public List<GameObject> listPoint;

    public GameObject popupNotice;
    public Button buttonReceive;
    public Text textHeader;
    public Text textTitle;

    /// <summary>
    /// Set to true when today's slot reports received or a claim succeeds, and back to false when
    /// an info reply arrives, before its days are read.
    /// </summary>
    private bool isReceivedToday;
    /// <summary>
    /// 1-based day number from the reply's "today" field, compared with each slot's numDay.
    /// </summary>
    private int currentDay;

    /// <summary>
    /// Rows from info replies, kept so viewDailyInfo can redraw after a claim without another
    /// request. Each info reply appends to it; nothing here clears it.
    /// </summary>
    private List<DailyGiftEntity> listDailyGift;

    public UnityEvent OnReceivedDailyReward;

    SmartFox sfs;

    public void Awake()
    {
    }

    void Start()
    {
        // Without an initialized connection the scene switches to LoginScene, and the list and the
        // texts are not set up.
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("LoginScene");
            return;
        }
        listDailyGift = new List<DailyGiftEntity>();

        changeLanguageText();
    }

    void DisposeSFS()
    {
        sfs = null;
    }
    public void onExtensionResponse(BaseEvent evt)
    {
        // Reply layout: "cmd" names the command, and "params" holds err_code, err_msg and a "data"
        // object.
        string cmd = (string)evt.Params["cmd"];
        SFSObject param = (SFSObject)evt.Params["params"];
        SFSObject data = (SFSObject)param.GetSFSObject("data");
        int errorCode = param.GetInt("err_code");
        string errorMsg = param.GetUtfString("err_msg");

        // Any non-zero err_code skips both commands and only shows the error popup.
        if (errorCode == 0)
        {
            if (cmd == ConstantData.CMD_DAILY_LOGIN_INFO)
            {
                SFSArray arrDailyLoginInf = (SFSArray)data.GetSFSArray("ret");
                currentDay = data.GetInt("today");
                isReceivedToday = false;

                // The panel opens only when the reply holds at least one day.
                if (arrDailyLoginInf != null && arrDailyLoginInf.Size() > 0)
                {
                    for (int i = 0; i < arrDailyLoginInf.Size(); i++)
                    {
                        SFSObject newData = (SFSObject)arrDailyLoginInf.GetSFSObject(i);
                        int numDay = newData.GetInt("numDay");
                        int chip = newData.GetInt("chip");
                        int chipBonus = newData.GetInt("chipBonus");
                        bool isRecv = newData.GetBool("isRecv");

                        DailyGiftEntity dailyGift = new DailyGiftEntity(numDay, chip, chipBonus, isRecv);
                        listDailyGift.Add(dailyGift);

                        // Slots are indexed by numDay - 1, so days are 1-based and both lists need
                        // as many entries as the highest numDay. For example, numDay 7 uses index
                        // 6.
                        GameObject dayGiftObj = listDayGift[(numDay - 1)];
                        GameObject dayPoint = listPoint[(numDay - 1)];

                        // Child 2 of each slot must be the day Text and child 3 the chip Text.
                        Text dayText = dayGiftObj.transform.GetChild(2).GetComponent<Text>();
                        dayText.text = LanguageHelper.GetText(LanguageHelper.DAY, "Day") + " " + numDay;
                        Text chipText = dayGiftObj.transform.GetChild(3).GetComponent<Text>();
                        chipText.text = TextUtils.FormatMoney(chip) + " " + LanguageHelper.GetText(LanguageHelper.CHIPS, "chips");

                        DayGift dayGiftController = dayGiftObj.GetComponent<DayGift>();
                        dayGiftController.done(isRecv);
                        // Example with today = 3: days 1 and 2 show the normal background, day 3
                        // is highlighted with the normal background, and days 4 and later show the
                        // bgNot background.
                        if (currentDay > numDay)
                        {
                            dayGiftController.isNot(false);
                        }
                        else if (currentDay == numDay)
                        {
                            dayGiftController.highlight(true);
                            if (isRecv)
                            {
                                isReceivedToday = true;
                            }
                            dayGiftController.isNot(false);
                        }
                        else if (currentDay < numDay)
                        {
                            dayGiftController.isNot(true);
                        }
                    }
                    if (!isReceivedToday)
                    {
                        panelDailyLogin.transform.position = Vector3.zero;
                    }

                    // The Receive button shows only while today's reward is unclaimed.
                    buttonReceive.gameObject.SetActive(!isReceivedToday);
                    panelDailyLogin.transform.position = Vector3.zero;
                    panelDailyLogin.SetActive(true);
                }
            }
            else if (cmd == ConstantData.CMD_RECEIVE_DAILY_GIFT)
            {
                // moneyRecv is the claimed amount shown in the success popup.
                long chip = data.GetLong("moneyRecv");
                long curMoney = data.GetLong("curMoney");

                isReceivedToday = true;
                GameObject popup = Instantiate(popupNotice) as GameObject;
                popup.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
                popup.GetComponent<PopupErrorScript>().SetMessage(string.Format(LanguageHelper.GetText(LanguageHelper.DAILY_LOGIN_RECEIVE_SUCCESS, "You have received {0} chips"), TextUtils.FormatMoney(chip)));
                // The popup is parented to the panel's parent, so it stays visible after close()
                // hides the panel below.
                popup.transform.SetParent(panelDailyLogin.transform.parent, false);
                GetComponent<Game9KAnimation>().ShowChipFall(Vector3.zero);    // hieu ung no rong deo vang
				// Redraws from the cached list with today forced to received, which also hides the
				// Receive button.
				viewDailyInfo();
                OnReceivedDailyReward.Invoke();
                close();
            }
        }
        else
        {
            // Error popups are parented to the panel's parent, so they show while the panel is
            // hidden too.
            GameObject notify = Instantiate(popupNotice) as GameObject;
            notify.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
            notify.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode, errorMsg));
            notify.transform.SetParent(panelDailyLogin.transform.parent, false);
        }
    }

    /// <summary>
    /// Plays the chip fall at the origin on its own, with no server call.
    /// </summary>
    public void chipfall()
    {
        GetComponent<Game9KAnimation>().ShowChipFall(Vector3.zero);    // hieu ung no rong deo vang
    }

    /// <summary>
    /// Only sends the request. The panel appears when the info reply is handled.
    /// </summary>
    public void open()
    {
        sfs.Send(new ExtensionRequest(ConstantData.CMD_DAILY_LOGIN_INFO, new SFSObject()));
    }

    public void close()
    {
        panelDailyLogin.SetActive(false);
    }

    /// <summary>
    /// Claims today's reward. The result arrives in onExtensionResponse under
    /// CMD_RECEIVE_DAILY_GIFT.
    /// </summary>
    public void receive()
    {
        sfs.Send(new ExtensionRequest(ConstantData.CMD_RECEIVE_DAILY_GIFT, new SFSObject()));
    }

    /// <summary>
    /// Same slot rendering as the info reply, but read from listDailyGift with today's isRecv
    /// forced to true. This way isReceivedToday ends up true after a claim.
    /// </summary>
    public void viewDailyInfo()
    {
        for (int i = 0; i < listDailyGift.Count; i++)
        {
            DailyGiftEntity itemEnt = listDailyGift[i];
            int numDay = itemEnt.numDay;
            int chip = itemEnt.chip;
            int chipBonus = itemEnt.chipBonus;
            bool isRecv = itemEnt.isRecv;

            if (currentDay == numDay)
            {
                isRecv = true;
            }

            GameObject dayGiftObj = listDayGift[(numDay - 1)];
            GameObject dayPoint = listPoint[(numDay - 1)];

            Text dayText = dayGiftObj.transform.GetChild(2).GetComponent<Text>();
            dayText.text = LanguageHelper.GetText(LanguageHelper.DAY, "Day") + " " + numDay;
            Text chipText = dayGiftObj.transform.GetChild(3).GetComponent<Text>();
            chipText.text = TextUtils.FormatMoney(chip) + " " + LanguageHelper.GetText(LanguageHelper.CHIPS, "chips");

            DayGift dayGiftController = dayGiftObj.GetComponent<DayGift>();
            dayGiftController.done(isRecv);
            if (currentDay > numDay)
            {
                dayGiftController.isNot(false);
            }
            else if (currentDay == numDay)
            {
                dayGiftController.highlight(true);
                if (isRecv)
                {
                    isReceivedToday = true;
                }
                dayGiftController.isNot(false);
            }
            else if (currentDay < numDay)
            {
                dayGiftController.isNot(true);
            }
        }
        if (!isReceivedToday)
        {
            panelDailyLogin.transform.position = Vector3.zero;
        }
        buttonReceive.gameObject.SetActive(!isReceivedToday);

    }

    /// <summary>
    /// Each label takes its LanguageHelper text, with the English string passed as the fallback.
    /// </summary>
    private void changeLanguageText()
    {
        buttonReceive.GetComponentInChildren<Text>().text = LanguageHelper.GetText(LanguageHelper.RECEIVE, "Receive");
        textHeader.text = LanguageHelper.GetText(LanguageHelper.DAILY_GIFT, "DAILY GIFT");
        textTitle.text = LanguageHelper.GetText(LanguageHelper.DAILY_LOGIN_TITLE, "Login daily to receive gift");
    }

}
