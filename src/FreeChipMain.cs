/*
 * Drives the free-chip panel through SmartFox extension requests. open asks the server for
 * free-chip info, receive claims the timed chips, and receiveGiftCode sends a typed code. All
 * replies arrive in onExtensionResponse, which reads err_code and then either updates the panel or
 * shows a popup. Start must have run first, because it stores the connection that every send uses.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class FreeChipMain : MonoBehaviour {
    SmartFox sfs;

    public UnityEvent OnReceivedFreeChip;

    public GameObject panelFreeChip;
    public GameObject popupNotice;

    public GameObject panelChip2h;
    public GameObject panelGiftCode;
    public GameObject panelRewardVideo;

    public Text textTotalChips;
    public Text textCountDown;

    public Text textGiftCode;
    public Text textGiftCodePlaceHolder;

    public Button buttonGetFreeChip;

    // Use this for initialization
    public void Awake () {
    }

    // Use this for initialization
    void Start () {
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            // Without a connection no connection is stored; the login scene is loaded and the
            // panel setup below is skipped.
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
            return;
        }

        // The gift-code and reward-video sections show only at or above the VIP levels in the user
        // config; reward video also needs is_has_rewardvideo.
        if (ServerConnection.Instance.GetUserVip() >= LobbyManager.Instance.UserConfig.user_vip_giftcode)
        {
            panelGiftCode.SetActive(true);
        }
        else
        {
            panelGiftCode.SetActive(false);
        }

        if (ServerConnection.Instance.GetUserVip() >= LobbyManager.Instance.UserConfig.user_vip_rewardvideo && LobbyManager.Instance.UserConfig.is_has_rewardvideo)
        {
            panelRewardVideo.SetActive(true);
        }
        else
        {
            panelRewardVideo.SetActive(false);
        }

    }

    public void onExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject dataObj = (SFSObject)evt.Params["params"];
        SFSObject data = (SFSObject)dataObj.GetSFSObject("data");

		// A zero err_code means success; any other value shows the error text from GetErrText in a
		// popup.
		int errorCode = dataObj.GetInt("err_code");
		string errorMessage = dataObj.GetUtfString("err_msg");

		if (errorCode == 0) 
		{
			if (cmd == ConstantData.CMD_FREE_CHIP_INFO) 
			{
				int money = data.GetInt ("money");
				bool active = data.GetBool("active");
				int countDown = data.GetInt ("countdown");

				textTotalChips.text = TextUtils.FormatMoney(money) + " " + LanguageHelper.GetText(LanguageHelper.CHIPS, "chips");

				// The countdown goes straight into the ClockCountDown on textCountDown, which
				// ticks it down in seconds; zero or less means the chips can be claimed now.
				textCountDown.GetComponent<ClockCountDown> ().leftTime = countDown;
				if(countDown <= 0)
				{
					canGetFreeChip(true);
				}
				else
				{
					canGetFreeChip(false);
				}


				// An inactive reply only hides the two-hour chip panel; no code here shows it
				// again.
				if (!active) {
					panelChip2h.SetActive (false);
				}

				// The panel is moved to the world origin before it is made visible.
				panelFreeChip.transform.position = Vector3.zero;
				panelFreeChip.SetActive (true);
			}
			else if (cmd == ConstantData.CMD_RECEIVE_FREE_CHIP) 
			{
				int money = data.GetInt ("money");
				GameObject popup = GameObject.Instantiate (popupNotice);
				popup.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE,"Notice"));
				popup.GetComponent<PopupErrorScript>().SetMessage(string.Format(LanguageHelper.GetText(LanguageHelper.DAILY_LOGIN_RECEIVE_SUCCESS, "You have received {0} chips"), TextUtils.FormatMoney(money)));
				popup.transform.SetParent (this.transform.parent, false);

                GetComponent<Game9KAnimation>().ShowChipFall(Vector3.zero);

                // Listeners of OnReceivedFreeChip run before the panel closes.
                OnReceivedFreeChip.Invoke();
				close ();
			} 
			else if (cmd == ConstantData.CMD_RECEIVE_GIFT_CODE)
			{
				GameObject popup = GameObject.Instantiate (popupNotice);
				popup.GetComponent<PopupErrorScript> ().SetTitle (LanguageHelper.GetText (LanguageHelper.NOTICE, "Notice"));
				popup.GetComponent<PopupErrorScript> ().SetMessage(LanguageHelper.GetText(LanguageHelper.MONEY_SENT_INBOX, "Money has sent to your inbox"));
				popup.transform.SetParent (this.transform.parent, false);

				textGiftCode.text = string.Empty;
				close();
			}
		} 
		else 
		{
			GameObject popup = GameObject.Instantiate (popupNotice);
			popup.GetComponent<PopupErrorScript> ().SetTitle (LanguageHelper.GetText (LanguageHelper.NOTICE, "Notice"));
            popup.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode, errorMessage)); 
            // Error popups are parented to this object, while success popups go under its parent.
            popup.transform.SetParent (this.transform, false);
		}
	}

    public void open()
    {
        sfs.Send(new ExtensionRequest(ConstantData.CMD_FREE_CHIP_INFO, new SFSObject()));
    }

    public void close()
    {
        panelFreeChip.SetActive(false);
    }

    public void receive()
    {
        sfs.Send(new ExtensionRequest(ConstantData.CMD_RECEIVE_FREE_CHIP, new SFSObject()));
    }

    /// <summary>
    /// Takes no parameters, so it can be bound to a UnityEvent in the inspector.
    /// </summary>
    public void showGetFreeChip()
    {
        canGetFreeChip(true);
    }

    /// <summary>
    /// The claim button and the countdown text are never visible at the same time.
    /// </summary>
    public void canGetFreeChip(bool canGet)
    {
        if (canGet)
        {
            buttonGetFreeChip.gameObject.SetActive(true);
            textCountDown.gameObject.SetActive(false);
        }
        else
        {
            buttonGetFreeChip.gameObject.SetActive(false);
            textCountDown.gameObject.SetActive(true);
        }
    }

    public void receiveGiftCode()
    {
        SFSObject dataObject = new SFSObject();
        // Surrounding whitespace is trimmed before sending, and the field is cleared right after
        // the send, without waiting for the reply.
        dataObject.PutUtfString("code", textGiftCode.text.Trim());
        sfs.Send(new ExtensionRequest(ConstantData.CMD_RECEIVE_GIFT_CODE, dataObject));

        textGiftCode.text = string.Empty;
    }
}
