/*
 * Runs the game-list lobby screen. It takes the shared SmartFox connection, routes server events
 * into handlers and sends extension requests to subscribe to a game group, auto-join a room,
 * rename, change avatar and claim mail rewards. Picking a game sends a group subscribe. A
 * successful reply leads to an auto-join request or to loading that game's lobby scene, and a
 * ROOM_JOIN for a game room switches to the game scene. Popups and a short chip-fall effect report
 * rewards and errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ListGameManager : MonoBehaviour {

	/// <summary>
	/// Static handle set in Awake; each newly awakened instance replaces the one stored before it.
	/// </summary>
	public static ListGameManager Instance;

	private SmartFox sfs;

	public LobbyUserInfoManager lobbyUserInfoManager;

	public ChangeNameController changeNameController;

	public GameObject panelLoading;

	public GameObject popupNotice;

	public GameObject popupNoticeReceved;

	public GameObject popupSetting;

	public GameObject chipFallPrefab;

	public GameObject popupError;

    public Transform canvas_popup;

    public Text tx_notiMail;

    public GameObject btFanpage, btMail, btAddMoney, btShop;

    public GameObject iapManager;

    /// <summary>
    /// True while an interstitial shown before an auto-join is open; onSendJoinRoom waits until
    /// onCLoseBanner clears it.
    /// </summary>
    private bool isShowBanner;

    private string url_policy = "http://policy.example/policy/privacy_policy.html";

    /// <summary>
    /// Set by OnApplicationPause; the link coroutines read it one second after opening a URL to
    /// tell whether the app was left.
    /// </summary>
    private bool leftApp;

	void Awake() {
		Instance = this;
		// Without an initialized connection there is nothing to send on, so setup stops after the
		// scene load and no listeners are registered.
		if (SmartFoxConnection.IsInitialized) {
			sfs = SmartFoxConnection.Connection;
		} else {
			SceneManager.LoadScene ("AwakeScene");
			return;
		}
		RegisterGUIEvent ();
		RegisterSFSEvent ();
        ServerConnection.Instance.sendGetListPayment();

    }

    void Start() {
		lobbyUserInfoManager.onSetUserInfo ();
		// The rename prompt opens at most once per session, because IsShowChangeName is set below.
		// It also needs loaded user info, an available free rename, and a VIP level no higher than
		// user_vip_change_name. The chosen name is sent to the server, and the reply is handled in
		// OnExtChangeNameResponse.
		if (LobbyManager.Instance.IsHasUserInfo () && 
			ServerConnection.Instance.IsFreeChangeName() && 
			!LobbyManager.Instance.IsShowChangeName &&
			ServerConnection.Instance.GetUserVip() <= LobbyManager.Instance.UserConfig.user_vip_change_name) {
			changeNameController.onShowSetting ();
			changeNameController.SetChangeNameCallback(new Action<string>((name) => {
				SFSObject dataObjectChange = new SFSObject ();
				dataObjectChange.PutUtfString ("name", name);
				sfs.Send(new ExtensionRequest(ConstantData.EXT_CHANGE_NAME, dataObjectChange));
			}));
			LobbyManager.Instance.IsShowChangeName = true;
		}
		AdsFreeChipManager.Instance.onRequestAdsReward ();
		ServerConnection.Instance.GetMail ();

    }

    void Update() {

    }

	private void RegisterGUIEvent() {
		GUIManager.Instance.AddGUIEventListener (GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, OnGUINotify);
	}

	void OnDisable() {
		GUIManager.Instance.RemoveGUIEventListener (GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, OnGUINotify);
	}

	void OnGUINotify(string guiEventType, object value) {
		if (guiEventType.Equals (GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX)) {
			UpdateGUIInboxNumber ();
		}
	}

	/// <summary>
	/// The badge is the text's parent object: it is shown with the count when the inbox number is
	/// above zero, and hidden with cleared text at zero or below.
	/// </summary>
	private void UpdateGUIInboxNumber() {
		int number = ServerConnection.Instance.GetInboxNumber ();
		if (number > 0) {
			tx_notiMail.transform.parent.gameObject.SetActive (true);
			tx_notiMail.text = number.ToString ();
		} else {
			tx_notiMail.transform.parent.gameObject.SetActive (false);
			tx_notiMail.text = string.Empty;
		}
	}

	public void RegisterSFSEvent() {
		// Every listener is cleared first so handlers from a previous scene stop firing; the
		// connection listener is added back at the end.
		sfs.RemoveAllEventListeners ();

		sfs.AddEventListener (SFSEvent.ROOM_GROUP_SUBSCRIBE, HandleResponseEvent);
		sfs.AddEventListener (SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, HandleResponseEvent);
		sfs.AddEventListener (SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
		sfs.AddEventListener (SFSEvent.ROOM_JOIN, HandleResponseEvent);

		ServerConnection.Instance.AddConnectionListener ();
	}

	public void OnClickSubcribeRoomGroup(String groupId) {
		// Loading stays visible until the reply is handled in OnExtRoomGroupSubcribe.
		ShowLoading (true);
		ISFSObject dataObject = new SFSObject();
		dataObject.PutUtfString("groupId", groupId);
		sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_GROUP_SUBSCRIBE, dataObject));
	}

	/// <summary>
	/// Uses the group of the last joined room and sends nothing when that group id is null or
	/// empty.
	/// </summary>
	private void onUnSubcribeRoomGroup() {
		ISFSObject paramData = new SFSObject();
		string roomGroupId = sfs.LastJoinedRoom.GroupId;
		if(!string.IsNullOrEmpty(roomGroupId)) {
			paramData.PutUtfString ("groupId", roomGroupId);
			sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE, paramData));
		}
    }

    public void onChangeAvatarToServer(int indexAvatar) {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(UserDef.USER_AVATAR_TYPE_VARIABLE, indexAvatar);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_CHANGE_AVATAR, sfsObject));

    }

    public void ShowLoading(bool isShow) {
		if (panelLoading != null) {
			// Moving the panel to the last sibling draws it above the other children of its
			// parent.
			panelLoading.transform.SetAsLastSibling ();
			panelLoading.GetComponent<LoadingController> ().ShowLoading (isShow);
		}
	}

	/// <summary>
	/// Only extension responses and room joins are acted on; the subscribe events registered in
	/// RegisterSFSEvent pass through with no action.
	/// </summary>
	public void HandleResponseEvent(BaseEvent evt) {
		String cmdEvent = evt.Type;
		if (string.IsNullOrEmpty (cmdEvent)) {
			return;
		}
		if (cmdEvent.Equals(SFSEvent.EXTENSION_RESPONSE)) {
			this.OnExtensionResponse (evt);
		} else if (cmdEvent.Equals (SFSEvent.ROOM_JOIN)) {
			OnRoomJoin (evt);
		}
	}

	public void OnRoomJoin(BaseEvent evt) {
		Room room = (Room)evt.Params["room"];
		// Only game rooms switch scenes. All SmartFox and GUI listeners are removed so this screen
		// stops reacting, then the scene mapped to the room's group loads.
		if (room.IsGame) {
			sfs.RemoveAllEventListeners ();
			string sceneLoad = LobbyManager.Instance.GetSceneGame (room.GroupId);
			if (!string.IsNullOrEmpty (sceneLoad)) {
				GUIManager.Instance.RemoveAllGUIEventListener ();
				SceneLoader.LoadScene (sceneLoad);
			}
		}
	}

	/// <summary>
	/// Dispatches on the "cmd" string, and commands not listed here are ignored.
	/// </summary>
	private void OnExtensionResponse(BaseEvent evt) {
		string cmd = (string)evt.Params ["cmd"];
		SFSObject dataObject = (SFSObject)evt.Params ["params"]; 
		if (cmd.Equals (ConstantData.EXT_ROOM_GROUP_SUBSCRIBE)) {
			this.OnExtRoomGroupSubcribe (dataObject);
        } else if (cmd == ConstantData.CMD_RECEIVE_FREE_CHIP) {
			Debug.Log ("user recived chip");
        }else if (cmd.Equals(ConstantData.EXT_AUTO_BONUS_NEW_ACC)) {
			OnExtAutoBonusNewAcc (dataObject);
        } else if (cmd == ConstantData.EXT_ROOM_AUTO_JOIN) {
			OnAutoJoinRoomResponse (dataObject);
        } else if (cmd.Equals(ConstantData.EXT_CHANGE_NAME)) {
			OnExtChangeNameResponse (dataObject);
		} else if(cmd.Equals(ConstantData.EXT_SAFE_RECEIVE)) {
			OnExtSafeReceive (dataObject);
		}
	}

	/// <summary>
	/// A successful claim that carries "moneySafe" plays the chip fall, refreshes mail and shows
	/// the formatted amount; confirming the popup opens the mail view.
	/// </summary>
	private void OnExtSafeReceive(SFSObject dataObject) {
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			if (data != null && data.ContainsKey ("moneySafe")) {
				ShowChipFall (Vector3.zero);
				ServerConnection.Instance.GetMail ();
				PopupNoticeController notice = popupNoticeReceved.GetComponent<PopupNoticeController> ();
				string noticeMsg = string.Format (TextDefined.TEXT_MSG_RECIVED_CHIP_FREE, TextUtils.FormatMoney (data.GetLong ("moneySafe")));
				notice.SetEventCallback (() => {
                    this.onClickMail();

                });
				notice.onShowPopUp (noticeMsg);
			}
		}
	}

	/// <summary>
	/// On success the new name is stored on the profile and the header is refreshed. On failure, an
	/// error popup shows the localized message and reopens the rename dialog when dismissed, so the
	/// user can try again.
	/// </summary>
	private void OnExtChangeNameResponse(SFSObject dataObject) {
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			string fullName = data.GetUtfString ("name");
			LobbyManager.Instance.UserProfile.fullName = fullName;
			lobbyUserInfoManager.OnUpdateUserName ();
		} else {
			GameObject popup = Instantiate (popupError);
			popup.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
			popup.GetComponent<PopupErrorScript> ().SetMessage (LanguageHelper.GetErrText(errorCode, dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			popup.GetComponent<PopupErrorScript> ().SetOnCallback (() => {
				changeNameController.onShowSetting ();
			});
            popup.transform.SetParent(canvas_popup, false);
        }
	}

	/// <summary>
	/// Only failures act. Loading is hidden, the subscribed group is released, and
	/// TEXT_MSG_REG_MONEY is shown, with the ad reward amount on a new line when an ad can be
	/// watched. Confirming then starts the ad; otherwise the callback does nothing.
	/// </summary>
	private void OnAutoJoinRoomResponse(SFSObject dataObject) {
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode != 0) {
			ShowLoading (false);
			onUnSubcribeRoomGroup ();
			PopupNoticeController notice = popupNotice.GetComponent<PopupNoticeController> ();
			string noticeMsg = TextDefined.TEXT_MSG_REG_MONEY;
			if (AdsFreeChipManager.Instance.isCanGetFreeChipFromAds ()) {
				noticeMsg += '\n';
				noticeMsg += string.Format (TextDefined.TEXT_MSG_CAN_GET_ADS, AdsFreeChipManager.Instance.MoneyRewardDefault);
			}
			notice.onShowPopUp (noticeMsg);
			if (AdsFreeChipManager.Instance.isCanGetFreeChipFromAds ()) {
				notice.SetEventCallback (() => {
					AdsFreeChipManager.Instance.onShowAdsFreeChip ();
				});
			} else {
				notice.SetEventCallback (() => {});
			}
		}
	}

	private void OnExtAutoBonusNewAcc(SFSObject dataObject) {
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			// Only a success reply that contains "moneyBonus" plays the chip fall.
			if (data != null && data.ContainsKey ("moneyBonus")) {
				ShowChipFall (Vector3.zero);
				long moneyRecived = data.GetLong ("moneyBonus");
			}
		}
	}

	/// <summary>
	/// Spawns the chip-fall prefab at the given position and destroys it after 2 seconds.
	/// </summary>
	public void ShowChipFall(Vector3 vector) {
		GameObject chipFallObj = Instantiate (chipFallPrefab);
		chipFallObj.transform.position = vector;
		Destroy (chipFallObj, 2f);
	}

    /// <summary>
    /// A success reply without "data" or "groupId" leaves loading shown, while any nonzero error
    /// code hides it.
    /// </summary>
    private void OnExtRoomGroupSubcribe(SFSObject dataObject) {
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			if (dataObject.ContainsKey ("data")) {
				SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
				if (data != null && data.ContainsKey ("groupId")) {
					string groupId = data.GetUtfString ("groupId");
					HandleSubcribeSuccess (groupId);
				}
			}
        } else {
			ShowLoading (false);
		}
    }

    /// <summary>
    /// A failed InitGame hides loading, and a group with no lobby scene stops here. For an
    /// auto-join game, the first time on this device (PlayerPrefs key still 0) the key is set to 1
    /// and an auto-join is sent at once. Later visits show an interstitial if one is loaded and
    /// wait for it. Other games auto-join only when VIP is at or below user_vip_autojr; with a
    /// limit of 2, VIP 1 auto-joins and VIP 3 loads the lobby scene.
    /// </summary>
    private void HandleSubcribeSuccess(string groupId) {
		if (!LobbyManager.Instance.InitGame (groupId)) {
			ShowLoading (false);
			return;
		}
		string sceneLoad = LobbyManager.Instance.GetSceneGame (groupId);
		string sceneLoadLobby = LobbyManager.Instance.GetSceneGameLobby (groupId);
		if (string.IsNullOrEmpty (sceneLoadLobby)) {
			return;
		}
		if (!string.IsNullOrEmpty (sceneLoad)) {
			if (LobbyManager.Instance.IsGameAutoJr (groupId)) {
				int firstJoin = PlayerPrefs.GetInt ("key.first.join.room", 0);
				if (firstJoin == 0) {
					PlayerPrefs.SetInt ("key.first.join.room", 1);
					ISFSObject data = new SFSObject ();
					sfs.Send(new ExtensionRequest (ConstantData.EXT_ROOM_AUTO_JOIN, data));
				} else {
					if (AdmodManager.Instance.isInterstitialLoaded ()) {
						AdmodManager.Instance.ShowInterstitial ();
						isShowBanner = true;
					} else {
						isShowBanner = false;
					}
					StartCoroutine (onSendJoinRoom ());
				}
			} else {
				if (ServerConnection.Instance.GetUserVip () <= LobbyManager.Instance.UserConfig.user_vip_autojr) {
					ISFSObject data = new SFSObject ();
					sfs.Send (new ExtensionRequest (ConstantData.EXT_ROOM_AUTO_JOIN, data));
				} else {
					SceneLoader.LoadScene (sceneLoadLobby);
				}
			}
		}
    }

	/// <summary>
	/// Called when the interstitial closes, which releases the wait in onSendJoinRoom.
	/// </summary>
	public void onCLoseBanner() {
		isShowBanner = false;
	}

    /// <summary>
    /// Checks once per frame until isShowBanner is false, then sends the auto-join. When no ad was
    /// loaded the flag is already false, so the request goes out on the first run.
    /// </summary>
    private IEnumerator onSendJoinRoom() {
        while (isShowBanner) {
            yield return null;
        }
        ISFSObject paramData = new SFSObject ();
		sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_AUTO_JOIN, paramData));
    }

    public void onClickGetFreeChip() {
        PopupNoticeController notice = popupNotice.GetComponent<PopupNoticeController>();
        string noticeMsg = AdsFreeChipManager.Instance.getMsgViewAds();
        notice.onShowPopUp(noticeMsg);
        // The confirm callback is set only when an ad reward is available.
        if (AdsFreeChipManager.Instance.isCanGetFreeChipFromAds()) {
            notice.SetEventCallback(() => {
                AdsFreeChipManager.Instance.onShowAdsFreeChip();
            });
        }
    }

    /// <summary>
    /// Updates the remaining free-chip count from "totalRemaining". For a positive "money" amount
    /// it shows a notice, and the header refresh and chip fall run when the user confirms it.
    /// </summary>
    public void onUpdateFreeChipFromVideoAd(SFSObject data) {
        long free_money = data.GetLong("money");
        short totalRemaining = data.GetShort("totalRemaining");
        NoticeFreeChipController.Instance.onSetTotalFreeChip(totalRemaining);
        if (free_money > 0) {
            PopupNoticeController notice = popupNoticeReceved.GetComponent<PopupNoticeController>();
            string noticeMsg = string.Format(TextDefined.TEXT_MSG_RECIVED_CHIP_FREE, free_money);
            notice.SetEventCallback(() => {
                this.updateMoneyUserInfo();
                ShowChipFall(Vector3.zero);
            });
            notice.onShowPopUp(noticeMsg);
        }
    }

    public void onClickComingSoon() {
        PopupNoticeController notice = popupNotice.GetComponent<PopupNoticeController>();
        string noticeMsg = TextDefined.TEXT_MSG_COMMING_SOON;
        notice.SetEventCallback(() => { });
        notice.onShowPopUp(noticeMsg);
    }

    public void updateMoneyUserInfo()
    {
        lobbyUserInfoManager.onUpdateUserInfo();
    }

    public void onCLickShop(){
        // Stores this scene's name so the shop can return here, then loads the shop scene.
        PlayerPrefs.SetString(ConstantData.KEY_SCENCE_LAST_SHOP, "ListGameScene");
        SceneManager.LoadScene("IAPScene");
    }

    public void onClickSetting(){
        SettingController settingController = popupSetting.GetComponent<SettingController>();
        settingController.onShowSetting();
    }

    public void onClickFanpage()
    {
        StartCoroutine(OpenFacebookPage());
    }
    /// <summary>
    /// Tries the app link first. If a pause arrived within one second, the link is taken as opened
    /// and the flag is reset; otherwise the web page opens as a fallback.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        Application.OpenURL("fb://page/000000000000000");
        yield return new WaitForSeconds(1);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/examplegamepage");
        }
    }
    public void onClickPolicy()
    {
        StartCoroutine(OpenPolicyUrl());
    }

    /// <summary>
    /// Uses the same one-second pause check as OpenFacebookPage, with the policy URL for both
    /// attempts.
    /// </summary>
    IEnumerator OpenPolicyUrl() {
        Application.OpenURL(url_policy);
        yield return new WaitForSeconds(1);
        if (leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL(url_policy);
        }
    }
    void OnApplicationPause()
    {
        // Any pause event sets the flag that the link coroutines check.
        leftApp = true;
    }

    public void onClickMail() {
		MailController.Instance.onShowMail ();
    }

	/// <summary>
	/// The reply arrives as EXT_SAFE_RECEIVE and is handled in OnExtSafeReceive.
	/// </summary>
	public void onClickReceiveMail(int safeId) {
		ISFSObject dataObject = new SFSObject ();
		dataObject.PutInt ("safeId", safeId);
		sfs.Send (new ExtensionRequest (ConstantData.EXT_SAFE_RECEIVE, dataObject));
	}

}
