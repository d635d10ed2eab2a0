/*
 * Runs the lobby screen of a SmartFox game client. On start it takes the shared connection, or
 * goes back to "AwakeScene" if there is none. It then registers SmartFox and GUIManager listeners
 * and fills the avatar, VIP icon, game list, top VIP list and inbox, either from data cached in
 * LobbyManager or by sending extension requests. Server replies are dispatched when Update calls
 * ProcessEvents, and OnExtensionResponse routes them by command name to handlers that build UI
 * items, update the cached profile or show popups. Tapping a game item subscribes to its room
 * group; a successful subscribe either asks the server to auto-join a room or loads that game's
 * lobby scene, and joining a game room loads the game scene. Start must set sfs and
 * profileController before any of these handlers run.
 */
using Facebook.Unity;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;

// Gắn vào LobbySceneController
public class LobbySceneController : MonoBehaviour {

	/// <summary>
	/// Shared SmartFox client taken from SmartFoxConnection in Start. It stays null when the
	/// connection is not initialised, and Update then skips event processing.
	/// </summary>
	SmartFox sfs;

	public Canvas canvasMain;
	public GameObject gameItemPrefab;
	public Transform listGameContentPanel;

	public GameObject scrollViewGameList;

	public GameObject panelAvatar;
	public Image imageVipIcon;
	public Text textPlayerName;
	/// <summary>
	/// Local position of the player name text, captured in Start. OnLoadVipIcon always offsets from
	/// this stored value rather than from the current position, so repeated calls do not push the
	/// name further right.
	/// </summary>
	private Vector3 playerNamePosition;
	public GameObject notificationInbox;
	public GameObject notificationNewFreechip;
	/// <summary>
	/// Raised by UpdateNotifyBuddy when a buddy message or request event arrives, or at start when
	/// LobbyManager still holds a pending buddy notice.
	/// </summary>
	public UnityEvent notifyBuddyEvent;

	public GameObject buttonArrowUp;
	public GameObject buttonArrowDown;

	/// <summary>
	/// Hold flags set by pointer-down on the arrow buttons. Update scrolls the game list every
	/// frame while one is set, with down checked first, and ScrollUp/ScrollDown clear them on the
	/// frame the mouse button is released.
	/// </summary>
	private bool _isArrowDown = false;
	private bool _isArrowUp = false;

	public GameObject topVipItemPrefabs;
	public Transform topVipContentPanel;
	public GameObject scrollViewTopVip;

	public GameObject panelLoading;

	//Sprites
	public List<Sprite> avatarsSprite;
	/// <summary>
	/// VIP level N maps to element N-1, so level 1 uses element 0; levels below 1 or above Count
	/// hide the icon in OnLoadVipIcon.
	/// </summary>
	public List<Sprite> vipIconSprites;

	public GameObject panelProfile;
	/// <summary>
	/// Fetched from panelProfile in Start; InitUserProfile, UpdateGUIVIP and
	/// OnExtChangeNameResponse all dereference it.
	/// </summary>
	private PanelProfileScript profileController;

	public GameObject panelChangeName;

	public GameObject paneInbox;

	public GameObject popupError;
	public GameObject popupCommonPrefab;


	public GameObject panelDailyGift;

	public GameObject panelFreeChip;
	public GameObject popupNotEnoughMoney;


	public GameObject ingameNotifyPrefab;
	public GameObject chipFallPrefab;

	public GameObject bottomBar;
	public GameObject bottomBarNoShop;

	/// <summary>
	/// Seeds the music setting with SWITCH_ON the first time, detected by the key reading back as
	/// the -1 sentinel, then mirrors the stored value into LobbyManager.HasSound. Any stored value
	/// other than SWITCH_ON turns sound off.
	/// </summary>
	void Awake () {
		if (PlayerPrefs.GetInt("SELRILIA.Music", -1) == -1) {
			PlayerPrefs.SetInt("SELRILIA.Music", ConstantData.SWITCH_ON);
		}
		// The key always exists at this point because of the seeding above, so the default
		// argument of 1 is not reached.
		if (PlayerPrefs.GetInt("SELRILIA.Music", 1) == ConstantData.SWITCH_ON) {
			LobbyManager.Instance.HasSound = true;
		} else {
			LobbyManager.Instance.HasSound = false;
		}
	}

	void Start () {
		// Without an initialised connection nothing else in Start runs, so no listeners are
		// registered and sfs stays null.
		if (SmartFoxConnection.IsInitialized) {
			sfs = SmartFoxConnection.Connection;
		} else {
			//Return to Login
			SceneManager.LoadScene("AwakeScene");
			return;
		}

		profileController = panelProfile.GetComponent<PanelProfileScript>();
		// Captured before GetDataInfo, because InitUserProfile runs its body immediately on
		// StartCoroutine and may already shift the name through OnLoadVipIcon.
		playerNamePosition = textPlayerName.transform.localPosition;

		// Registration comes before GetDataInfo sends its requests, so handlers are in place by
		// the time Update calls ProcessEvents and replies are dispatched.
		RegisterSFSEvent();

		GetDataInfo();

		// One-shot flag, cleared before use so a later return to the lobby does not auto-join
		// again. The loading panel shown here is hidden by OnExtAutoJoinLastRoom on error;
		// otherwise it stays up until a room join changes scene.
		if (ServerConnection.Instance.IsLastJoinedRoom) {
			ServerConnection.Instance.IsLastJoinedRoom = false;
			ShowLoading(true);
			AutoJoinLastRoom();
		}
		// Picks the bottom bar: bottomBarNoShop when GetIsMau is false or the country code equals
		// "VN", otherwise bottomBar. The early returns only skip the rest of this choice.
		if (!ServerConnection.Instance.GetIsMau()) {
			bottomBarNoShop.SetActive(true);
			return;
		} else {

			if (ServerConnection.Instance.GetCountryCode().Equals("VN")) {
				bottomBarNoShop.SetActive(true);
				return;
			}
			bottomBar.SetActive(true);
		}
	}
	/// <summary>
	/// RemoveAllEventListeners first drops handlers left on the shared client by the previous
	/// scene, so each event below has exactly one handler here. The two room group subscribe events
	/// reach HandleResponseEvent but match none of its branches. The GUIManager listeners added
	/// here are removed again in OnDisable.
	/// </summary>
	public void RegisterSFSEvent () {
		sfs.RemoveAllEventListeners();
		sfs.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.ROOM_JOIN, HandleResponseEvent);
		ServerConnection.Instance.AddConnectionListener();
		//Add event listener
		GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, OnGUINotify);
		GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_REWARDS, OnGUINotify);
		GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_BUDDY_MESSAGE, OnGUINotify);
		GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_BUDDY_NEW_REQUEST, OnGUINotify);
		GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_NOTIFY_NO_INTERNET_CONNECTION, OnGUINoInternetConnection);
	}

	/// <summary>
	/// Removes the same five GUIManager listeners RegisterSFSEvent added, so a disabled lobby stops
	/// receiving those GUI events.
	/// </summary>
	private void OnDisable () {
		GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, OnGUINotify);
		GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_REWARDS, OnGUINotify);

		GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_BUDDY_MESSAGE, OnGUINotify);
		GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_BUDDY_NEW_REQUEST, OnGUINotify);
		GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_NOTIFY_NO_INTERNET_CONNECTION, OnGUINoInternetConnection);
	}

	/// <summary>
	/// Shows an error popup whose callback sends the player to "LoginScene". Parenting with
	/// worldPositionStays false keeps the prefab's layout values relative to canvasMain.
	/// </summary>
	void OnGUINoInternetConnection (string guiEventType, object value) {
		if (guiEventType.Equals(GUIEvent.GUI_NOTIFY_NO_INTERNET_CONNECTION)) {
			//Show popup error
			GameObject popupErrorObj = Instantiate(popupError);
			string errorMsg = "There is no Internet connection";
			popupErrorObj.GetComponent<PopupErrorScript>().SetTitle("ERROR");
			popupErrorObj.GetComponent<PopupErrorScript>().SetMessage(errorMsg);
			popupErrorObj.transform.SetAsLastSibling();
			popupErrorObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
				SceneLoader.LoadScene("LoginScene");
			});
			popupErrorObj.transform.SetParent(canvasMain.transform, false);
		}
	}

	/// <summary>
	/// Routes GUIManager events to the matching badge or buddy update. The value argument is cast
	/// to int only in the VIP branch.
	/// </summary>
	void OnGUINotify (string guiEventType, object value) {
		if (guiEventType.Equals(GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX)) {
			UpdateInboxNumber();
		} else if (guiEventType.Equals(GUIEvent.GUI_USER_VARIABLE_UPDATE_REWARDS)) {
			UpdateFreeChipNumber();
		} else if (guiEventType.Equals(GUIEvent.GUI_USER_VARIABLE_UPDATE_VIP)) {
			int vip = (int) value;
			UpdateGUIVIP(vip);
		} else if (guiEventType.Equals(GUIEvent.GUI_BUDDY_NEW_REQUEST) || guiEventType.Equals(GUIEvent.GUI_BUDDY_MESSAGE)) {
			UpdateNotifyBuddy();
		}
	}

	/// <summary>
	/// Both the lobby VIP icon and the profile panel's icon are refreshed from
	/// ServerConnection.GetUserVip().
	/// </summary>
	private void UpdateGUIVIP (int vip) {
		if (imageVipIcon != null) {
			OnLoadVipIcon(ServerConnection.Instance.GetUserVip(), imageVipIcon);
		}
		if (profileController.imageVipIcon != null) {
			OnLoadVipIcon(ServerConnection.Instance.GetUserVip(), profileController.imageVipIcon);
		}
	}

	private void UpdateNotifyBuddy () {
		notifyBuddyEvent.Invoke();
	}

	/// <summary>
	/// For each of profile, game list and top VIP list, uses LobbyManager's cached copy if present;
	/// otherwise it sends an extension request, and the reply is built later through
	/// OnExtensionResponse. One empty SFSObject serves as the payload for all three requests.
	/// Afterwards it wires the inbox claim callback, may open the change-name panel, and replays a
	/// pending buddy notice.
	/// </summary>
	public void GetDataInfo () {
		SFSObject emptyData = new SFSObject();

		if (LobbyManager.Instance.UserProfile == null) {
			//Request user profile
			sfs.Send(new ExtensionRequest(ConstantData.GET_PROFILE_CMD, emptyData));
		} else {
			//set user infomation
			StartCoroutine(InitUserProfile());
		}
		// Zero cached games triggers a GET_LISTGAME request, and ShowListGame builds the items
		// from the reply.
		if (LobbyManager.Instance.Games.Count == 0) {
			//Get list game
			sfs.Send(new ExtensionRequest(ConstantData.GET_LISTGAME, emptyData));
		} else {
			for (int i = 0; i < LobbyManager.Instance.Games.Count; i++) {
				InitGameItem(LobbyManager.Instance.Games[i]);
			}
		}

		if (LobbyManager.Instance.TopVipItems.Count == 0) {
			sfs.Send(new ExtensionRequest(ConstantData.EXT_TOP_VIP, emptyData));
		} else {
			for (int i = 0; i < LobbyManager.Instance.TopVipItems.Count; i++) {
				TopVipEntity topVip = LobbyManager.Instance.TopVipItems[i];
				GameObject topVipObj = Instantiate(topVipItemPrefabs);
				TopVipItemScript topVipScript = topVipObj.GetComponent<TopVipItemScript>();
				// Receives the zero-based index, as in OnExtTopVipResponse, so cached and freshly
				// loaded lists rank entries the same way.
				topVipScript.SetTopText(i);
				topVipScript.panelAvatar.GetComponent<AvatarScript>().LoadAvatar(topVip.avatar, topVip.avatarType);
				topVipScript.textMoney.text = TextUtils.FormatMoneyWithAbbreviateNumber(topVip.money);
				// Top VIP names are formatted with a limit of 17, while the lobby header uses 15.
				topVipScript.textName.text = TextUtils.FormatName(topVip.playerName, 17);

				topVipObj.transform.SetParent(topVipContentPanel, false);
			}
		}



		//safe
		paneInbox.GetComponent<MailScript>().SetOnReceiveCallback((int safeId) => {
			// The inbox panel reports which safeId the player wants to claim. The reply comes back
			// as EXT_SAFE_RECEIVE and is handled by OnExtSafeReceive.
			SFSObject request = new SFSObject();
			request.PutInt("safeId", safeId);
			sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_RECEIVE, request));
		});

		// Opens at most once while the IsShowChangeName latch stays set, and only when user info
		// exists, a free rename is allowed, and the VIP level is at or below user_vip_change_name.
		// For example, with a limit of 2, VIP 0 to 2 see the panel and VIP 3 does not.
		if (LobbyManager.Instance.IsHasUserInfo() && ServerConnection.Instance.IsFreeChangeName() && !LobbyManager.Instance.IsShowChangeName && ServerConnection.Instance.GetUserVip() <= LobbyManager.Instance.UserConfig.user_vip_change_name) {
			panelChangeName.SetActive(true);
			// Centres the panel within its parent.
			panelChangeName.transform.localPosition = Vector3.zero;
			panelChangeName.GetComponent<PanelChangeNameScript>().SetChangeNameCallback((string name) => {
				SFSObject request = new SFSObject();
				request.PutUtfString("name", name);
				sfs.Send(new ExtensionRequest(ConstantData.EXT_CHANGE_NAME, request));
			});

			LobbyManager.Instance.IsShowChangeName = true;
		}

		if (LobbyManager.Instance.IsNewBuddyNotice) {
			UpdateNotifyBuddy();
		}
	}

	/// <summary>
	/// Fills the header and the profile panel from LobbyManager.UserProfile, which must be
	/// non-null. Everything up to the yield runs at once when StartCoroutine is called, and the
	/// final yield only ends the coroutine after the next fixed update. Money is broadcast as a GUI
	/// event rather than written to a text field here.
	/// </summary>
	IEnumerator InitUserProfile () {
		GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, LobbyManager.Instance.UserProfile.money);
		UpdateInboxNumber();
		UpdateFreeChipNumber();
		// The header name is formatted with a limit of 15; OnExtChangeNameResponse uses the same
		// limit.
		OnLoadName(TextUtils.FormatName(LobbyManager.Instance.UserProfile.fullName, 15), textPlayerName);
		panelAvatar.GetComponent<AvatarScript>().LoadAvatar(LobbyManager.Instance.UserProfile.avatar, LobbyManager.Instance.UserProfile.avatarType);
		OnLoadVipIcon(ServerConnection.Instance.GetUserVip(), imageVipIcon);

		//Init data for profile
		profileController.SetAvatarList(avatarsSprite, LobbyManager.Instance.UserProfile.avatarType);
		profileController.SetAvatar(LobbyManager.Instance.UserProfile.avatar, LobbyManager.Instance.UserProfile.avatarType);
		profileController.SetName(LobbyManager.Instance.UserProfile.fullName);
		profileController.SetID(LobbyManager.Instance.UserProfile.userId);
		// Only a local preview: selecting an avatar swaps the profile panel's sprite. The
		// SetOnChangeAvatar callback below is what actually sends EXT_CHANGE_AVATAR.
		profileController.SetOnSelectedCallback((int idx) => {
			profileController.panelAvatar.GetComponent<AvatarScript>().SetAvatarBySprite(avatarsSprite[idx]);
		});

		OnLoadVipIcon(ServerConnection.Instance.GetUserVip(), profileController.imageVipIcon);

		profileController.SetOnChangeAvatar((int idx) => {
			SFSObject request = new SFSObject();
			// The chosen index is sent under the avatar-type key; OnExtChangeAvatarResponse then
			// reloads the header avatar from the returned "avatar" and "avatarType".
			request.PutInt(UserDef.USER_AVATAR_TYPE_VARIABLE, idx);
			sfs.Send(new ExtensionRequest(ConstantData.EXT_CHANGE_AVATAR, request));
		});

		profileController.SetOnChangeName((string name) => {
			SFSObject request = new SFSObject();
			request.PutUtfString("name", name);
			sfs.Send(new ExtensionRequest(ConstantData.EXT_CHANGE_NAME, request));
		});
		yield return new WaitForFixedUpdate();
	}

	/// <summary>
	/// Requests the inbox list; the reply goes to OnExtGetSafeFromFriend. OnExtSafeReceive calls
	/// this after a successful claim so the inbox refreshes.
	/// </summary>
	public void GetMail () {
		SFSObject emptyData = new SFSObject();
		sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_GET_FROM_FRIEND, emptyData));
	}

	void AutoJoinLastRoom () {
		SFSObject emptyData = new SFSObject();
		sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_AUTO_JOIN_LAST_ROOM, emptyData));
	}
	/// <summary>
	/// Pumps the SmartFox event queue each frame, dispatching server events to the registered
	/// handlers on Unity's main thread, then continues any held arrow scroll.
	/// </summary>
	void Update () {
		if (sfs != null)
			sfs.ProcessEvents();

		if (_isArrowDown) {
			ScrollDown();
		} else if (_isArrowUp) {
			ScrollUp();
		}
	}

	/// <summary>
	/// Only EXTENSION_RESPONSE and ROOM_JOIN are acted on; any other registered event type, or a
	/// null or empty type, returns without effect.
	/// </summary>
	public void HandleResponseEvent (BaseEvent evt) {
		string cmd = evt.Type;
		if (string.IsNullOrEmpty(cmd)) {
			return;
		}
		if (cmd.Equals(SFSEvent.EXTENSION_RESPONSE)) {
			OnExtensionResponse(evt);
		} else if (cmd.Equals(SFSEvent.ROOM_JOIN)) {
			OnRoomJoin(evt);
		}
	}

	private void OnRoomGroupSubcribe (BaseEvent evt) {
	}

	/// <summary>
	/// Joining a game room clears every SmartFox listener before the scene changes, so the lobby's
	/// handlers do not fire after it is left. Joins of non-game rooms are ignored.
	/// </summary>
	public void OnRoomJoin (BaseEvent evt) {
		Room room = (Room) evt.Params["room"];
		if (room.IsGame) {
			sfs.RemoveAllEventListeners();
			string scene = LobbyManager.Instance.GetSceneGame(room.GroupId);
			if (!string.IsNullOrEmpty(scene)) {
				SceneLoader.LoadScene(scene);
			}
		}
	}

	private void OnRoomGroupSubcribeError (BaseEvent evt) {
	}

	private void OnInvitationResponse (BaseEvent evt) {

	}

	/// <summary>
	/// Every extension reply carries its command in "cmd" and its payload in "params", and this
	/// chain picks one handler by exact command match. Daily-gift and free-chip commands are
	/// forwarded with the raw event to their panel scripts. Unknown commands are ignored.
	/// </summary>
	private void OnExtensionResponse (BaseEvent evt) {
		string cmd = (string) evt.Params["cmd"];
		SFSObject dataObject = (SFSObject) evt.Params["params"];

		if (cmd.Equals(ConstantData.GET_LISTGAME)) {
			ShowListGame(dataObject);
		} else if (cmd.Equals(ConstantData.GET_PROFILE_CMD)) {
			UpdateUserProfile(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_ROOM_AUTO_JOIN)) {
			AutoJoinRoom(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_ROOM_AUTO_JOIN_LAST_ROOM)) {
			OnExtAutoJoinLastRoom(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_ROOM_GROUP_SUBSCRIBE)) {
			OnExtRoomGroupSubcribe(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE)) {
			OnExtRoomGroupUnSubcribe(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_TOP_VIP)) {
			OnExtTopVipResponse(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_CHANGE_AVATAR)) {
			OnExtChangeAvatarResponse(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_CHANGE_NAME)) {
			OnExtChangeNameResponse(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_SAFE_GET_FROM_FRIEND)) {
			OnExtGetSafeFromFriend(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_SAFE_RECEIVE)) {
			OnExtSafeReceive(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_AUTO_UPDATE_MONEY)) {
			OnExtAutoUpdateMoney(dataObject);
		} else if (cmd.Equals(ConstantData.CMD_DAILY_LOGIN_INFO) || cmd.Equals(ConstantData.CMD_RECEIVE_DAILY_GIFT)) {
			panelDailyGift.GetComponent<DailyLoginMain>().onExtensionResponse(evt);
		} else if (cmd.Equals(ConstantData.EXT_AUTO_BONUS_NEW_ACC)) {
			OnExtAutoBonusNewAcc(dataObject);
		} else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME)) {
			OnExtAutoNotifyIngame(dataObject);
		} else if (cmd == ConstantData.CMD_FREE_CHIP_INFO || cmd == ConstantData.CMD_RECEIVE_FREE_CHIP || cmd == ConstantData.CMD_RECEIVE_GIFT_CODE) {
			panelFreeChip.GetComponent<FreeChipMain>().onExtensionResponse(evt);
		}
	}

	/// <summary>
	/// Follows the convention most handlers share: errorCode 0 means success and the payload sits
	/// under "data". If "data" or its "content" key is missing, nothing is shown.
	/// </summary>
	private void OnExtAutoNotifyIngame (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("content")) {
				string content = data.GetUtfString("content");
				ShowNotify(content);
			}
		}
	}

	private void ShowNotify (string content) {
		GameObject popup = Instantiate(ingameNotifyPrefab);
		popup.GetComponent<IngameNotifyController>().Show(content, 1);
		popup.transform.SetParent(canvasMain.transform, false);
	}

	/// <summary>
	/// Plays the chip animation at world origin, then shows a notice. The notice reuses the
	/// daily-login success text template, whose {0} receives the formatted bonus amount.
	/// </summary>
	private void OnExtAutoBonusNewAcc (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {

			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("moneyBonus")) {
				ShowChipFall(Vector3.zero);
				long moneyBonus = data.GetLong("moneyBonus");

				GameObject errPopupObj = Instantiate(popupError);
				errPopupObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
				errPopupObj.GetComponent<PopupErrorScript>().SetMessage(string.Format(LanguageHelper.GetText(LanguageHelper.DAILY_LOGIN_RECEIVE_SUCCESS, "You have received {0} chips"), TextUtils.FormatMoney(moneyBonus)));
				errPopupObj.transform.SetAsLastSibling();
				errPopupObj.transform.SetParent(canvasMain.transform, false);
			}
		}
	}

	private void OnExtAutoUpdateMoney (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey(UserDef.USER_MONEY_VARIABLE)) {
			}
		}
	}

	/// <summary>
	/// Builds one game item per entry of the "games" array, and InitGameItem skips empty names. A
	/// non-zero errorCode or a missing array adds nothing.
	/// </summary>
	private void ShowListGame (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");

			SFSArray listGames = (SFSArray) data.GetSFSArray("games");
			if (listGames != null) {
				for (int i = 0; i < listGames.Size(); i++) {
					InitGameItem(listGames.GetUtfString(i));
				}
			}
		}
	}

	/// <summary>
	/// GameItemController on this same object sets the item's background and title images for the
	/// given name. The click handler captures gameName and passes it on as the room group id, so
	/// game names must match group ids. Null or empty names create no item.
	/// </summary>
	private void InitGameItem (string gameName) {
		if (!string.IsNullOrEmpty(gameName)) {
			GameObject gameItemObj = Instantiate(gameItemPrefab);
			GetComponent<GameItemController>().SetGameItem(gameName, gameItemObj.GetComponent<GameItemScript>().imageBackground, gameItemObj.GetComponent<GameItemScript>().imageGameName);
			if (LobbyManager.Instance.IsGameHighlight(gameName)) {
				gameItemObj.GetComponent<GameItemScript>().SetHasHighlight(true);
			}
			//Set button action
			gameItemObj.GetComponent<Button>().onClick.AddListener(() => {
				OnClickSubcribeRoomGroup(gameName);
			});

			gameItemObj.transform.SetParent(listGameContentPanel, false);
		}
	}

	public void callserver () {
	}

	/// <summary>
	/// Copies each key present in "data" into a new UserProfileEntity, and absent keys keep the
	/// entity's defaults. The profile must be stored in LobbyManager before InitUserProfile starts,
	/// because that coroutine reads it from there. On a non-zero errorCode the cache keeps its null
	/// profile, so the next GetDataInfo requests it again.
	/// </summary>
	private void UpdateUserProfile (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			UserProfileEntity profile = new UserProfileEntity();
			if (data.ContainsKey(UserDef.USER_ID_VARIABLE)) {
				profile.userId = data.GetInt(UserDef.USER_ID_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_AVATAR_VARIABLE)) {
				profile.avatar = data.GetUtfString(UserDef.USER_AVATAR_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_AVATAR_TYPE_VARIABLE)) {
				profile.avatarType = data.GetInt(UserDef.USER_AVATAR_TYPE_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_VIP_VARIABLE)) {
				profile.vip = data.GetInt(UserDef.USER_VIP_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE)) {
				profile.isFreeUpdateName = data.GetBool(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_FULL_NAME_VARIABLE)) {
				profile.fullName = data.GetUtfString(UserDef.USER_FULL_NAME_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_MONEY_VARIABLE)) {
				profile.money = data.GetLong(UserDef.USER_MONEY_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_VIP_POINT_VARIABLE)) {
				profile.vipPoint = data.GetLong(UserDef.USER_VIP_POINT_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_NEXT_POINT_VARIABLE)) {
				profile.nextPoint = data.GetLong(UserDef.USER_NEXT_POINT_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_REWARDS_NUMBER_VARIABLE)) {
				profile.rewardsNumber = data.GetInt(UserDef.USER_REWARDS_NUMBER_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_INBOX_NUMBER_VARIABLE)) {
				profile.inboxNumber = data.GetInt(UserDef.USER_INBOX_NUMBER_VARIABLE);
			}
			LobbyManager.Instance.UserProfile = profile;

			StartCoroutine(InitUserProfile());
		}
	}

	/// <summary>
	/// Shows the reward count on the badge when it is positive; at zero or below it clears the text
	/// and hides the badge. The text component must sit on the badge's first child.
	/// UpdateInboxNumber applies the same logic to the inbox badge.
	/// </summary>
	public void UpdateFreeChipNumber () {
		if (notificationNewFreechip != null) {
			int number = ServerConnection.Instance.GetRewardNumber();
			if (number > 0) {
				notificationNewFreechip.SetActive(true);
				notificationNewFreechip.transform.GetChild(0).GetComponent<Text>().text = number.ToString();
			} else {
				notificationNewFreechip.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
				notificationNewFreechip.SetActive(false);
			}
		}
	}

	public void UpdateInboxNumber () {
		if (notificationInbox != null) {
			int number = ServerConnection.Instance.GetInboxNumber();
			if (number > 0) {
				notificationInbox.SetActive(true);
				notificationInbox.transform.GetChild(0).GetComponent<Text>().text = number.ToString();
			} else {
				notificationInbox.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
				notificationInbox.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Not enough money on a game that auto-joins unsubscribes the player from the group. Players
	/// at or above user_vip_bommau then get a buy-or-free-chip choice, and lower VIP levels get a
	/// notice that opens the free-chip panel. Other outcomes of this error, and all other non-zero
	/// codes, hide the loading panel and lead to "ListRoom".
	/// </summary>
	private void AutoJoinRoom (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			//Do nothing. Waiting newxt event
		} else if (errorCode == (int) ERROR_CODE.ERROR_CODE_NOT_ENOUGH_MONEY) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("groupId")) {
				string groupId = data.GetUtfString("groupId");
				if (LobbyManager.Instance.IsGameAutoJr(groupId)) {
					//Unscribe group 
					if (sfs != null) {
						ISFSObject request = new SFSObject();
						request.PutUtfString("groupId", groupId);
						sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE, request));
					}
					if (ServerConnection.Instance.GetUserVip() >= LobbyManager.Instance.UserConfig.user_vip_bommau) {
						//Show popup ask for opening pom mau
						GameObject popupCommon = Instantiate(popupCommonPrefab);
						popupCommon.GetComponent<PopupCommonScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.BUY_CHIP_TO_CONTINUE, "Buy chip to continue"));
						popupCommon.GetComponent<PopupCommonScript>().SetNegativeLabel(LanguageHelper.GetText(LanguageHelper.FREE_CHIP, "Free chip"));
						popupCommon.GetComponent<PopupCommonScript>().SetPositiveLabel(LanguageHelper.GetText(LanguageHelper.BUY_CHIP, "Buy chip"));
						popupCommon.GetComponent<PopupCommonScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
						// The negative button opens the free-chip panel. The positive button goes
						// through OpenBomMau, which itself falls back to the free-chip panel when
						// GetIsMau is false. The popup is destroyed only for these two event
						// types, and any other type leaves it open.
						popupCommon.GetComponent<PopupCommonScript>().SetEventCallback(delegate (PopupCommonScript.EventType evtType) {

							switch (evtType) {
								case PopupCommonScript.EventType.NEGATIVE:
									panelFreeChip.GetComponent<FreeChipMain>().open();
									Destroy(popupCommon);
									break;
								case PopupCommonScript.EventType.POSITIVE:
									OpenBomMau();
									Destroy(popupCommon);
									break;
								default:
									break;
							}
						});
						popupCommon.transform.SetParent(canvasMain.transform, false);


					} else {
						//Show popup error
						GameObject errorObj = Instantiate(popupError);

						errorObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
						errorObj.GetComponent<PopupErrorScript>().SetMessage("Get more chips to continue");
						errorObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
							panelFreeChip.GetComponent<FreeChipMain>().open();
						});
						errorObj.transform.SetAsLastSibling();
						errorObj.transform.SetParent(canvasMain.transform, false);
					}

				} else {
					ShowLoading(false);
					SceneLoader.LoadScene("ListRoom");
				}
			} else {
				ShowLoading(false);
				SceneLoader.LoadScene("ListRoom");
				//Load room list
			}
		} else {
			ShowLoading(false);
			//Show popup error
			GameObject errorObj = Instantiate(popupError);

			errorObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
			// Text comes from LanguageHelper.GetErrText, with the server's error message as the
			// fallback, and dismissing the popup loads "ListRoom".
			errorObj.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode, dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			errorObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
				SceneLoader.LoadScene("ListRoom");
			});
			errorObj.transform.SetParent(canvasMain.transform, false);
		}
	}

	/// <summary>
	/// On success the group id goes to HandleSubcribeSuccess and loading stays visible, because a
	/// scene load or auto-join request follows. On failure loading is hidden and the server error
	/// is shown; the popup callback adds no further action.
	/// </summary>
	private void OnExtRoomGroupSubcribe (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			string groupId = data.GetUtfString("groupId");
			HandleSubcribeSuccess(groupId);
		} else {
			ShowLoading(false);
			//Show popup error
			GameObject errorObj = Instantiate(popupError);
			errorObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
			errorObj.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode, dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			errorObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
			});
			errorObj.transform.SetParent(canvasMain.transform, false);
		}
	}

	/// <summary>
	/// Only a non-zero code is handled here: it hides the loading panel that Start showed before
	/// AutoJoinLastRoom and shows the server's error.
	/// </summary>
	private void OnExtAutoJoinLastRoom (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode != 0) {
			ShowLoading(false);
			//Show popup error
			GameObject errorObj = Instantiate(popupError);
			errorObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
			errorObj.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode, dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			errorObj.transform.SetParent(canvasMain.transform, false);
		}
	}

	/// <summary>
	/// Hides the loading panel after a successful unsubscribe, as sent by the not-enough-money
	/// branch of AutoJoinRoom.
	/// </summary>
	private void OnExtRoomGroupUnSubcribe (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			ShowLoading(false);
		}
	}

	/// <summary>
	/// Each element of "lVip" becomes one item, ranked by its index and read from the "avatarType",
	/// "avatar", "fullName" and "money" keys.
	/// </summary>
	private void OnExtTopVipResponse (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			SFSArray topVips = (SFSArray) data.GetSFSArray("lVip");
			if (topVips != null) {
				for (int i = 0; i < topVips.Size(); i++) {
					ISFSObject top = topVips.GetSFSObject(i);

					GameObject topVipObj = Instantiate(topVipItemPrefabs);
					TopVipItemScript topVipScript = topVipObj.GetComponent<TopVipItemScript>();
					int avatarType = top.GetInt("avatarType");
					string avatar = top.GetUtfString("avatar");
					string playerName = top.GetUtfString("fullName");
					long chip = top.GetLong("money");
					topVipScript.SetTopText(i);
					topVipScript.panelAvatar.GetComponent<AvatarScript>().LoadAvatar(avatar, avatarType);
					topVipScript.textMoney.text = TextUtils.FormatMoneyWithAbbreviateNumber(chip);
					topVipScript.textName.text = TextUtils.FormatName(playerName, 17);

					topVipObj.transform.SetParent(topVipContentPanel, false);
				}
			}
		}
	}

	/// <summary>
	/// Only the header avatar is reloaded here; the profile panel already shows the choice from its
	/// local preview.
	/// </summary>
	private void OnExtChangeAvatarResponse (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			int avatarType = data.GetInt("avatarType");
			string avatarPath = data.GetUtfString("avatar");
			panelAvatar.GetComponent<AvatarScript>().LoadAvatar(avatarPath, avatarType);
		}
	}

	/// <summary>
	/// On success it updates the header (limit 15), the profile panel, the panel's free-rename
	/// notice from ServerConnection, and the cached UserProfile.fullName, which must be non-null.
	/// On failure, dismissing the error reopens panelChangeName so the player can try again.
	/// </summary>
	private void OnExtChangeNameResponse (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			string fullName = data.GetUtfString("name");
			OnLoadName(TextUtils.FormatName(fullName, 15), textPlayerName);

			profileController.SetName(fullName);
			profileController.SetNoticeChangeName(ServerConnection.Instance.IsFreeChangeName());

			LobbyManager.Instance.UserProfile.fullName = fullName;
		} else {
			//Show popup error
			GameObject errorObj = Instantiate(popupError);
			errorObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
			errorObj.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode, dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			errorObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
				panelChangeName.SetActive(true);
			});
			errorObj.transform.SetParent(canvasMain.transform, false);
		}
	}

	/// <summary>
	/// Converts "listSafe" into MailEntity objects, giving an empty list when the key or "data" is
	/// missing, and hands the list to the inbox panel. It then raises the inbox GUI event with the
	/// count; OnGUINotify reacts by calling UpdateInboxNumber, which reads its number from
	/// ServerConnection.
	/// </summary>
	private void OnExtGetSafeFromFriend (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");

			List<MailEntity> safeEntities = new List<MailEntity>();
			if (data != null && data.ContainsKey("listSafe")) {
				ISFSArray safes = data.GetSFSArray("listSafe");
				for (int i = 0; i < safes.Size(); i++) {
					safeEntities.Add(MailEntity.Create(safes.GetSFSObject(i)));
				}
			}
			if (paneInbox != null) {
				paneInbox.GetComponent<MailScript>().SetData(safeEntities);
			}

			GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, safeEntities.Count);
		}
	}

	/// <summary>
	/// After a successful claim it plays the chip animation, calls GetMail so the inbox list
	/// refreshes, and shows the claimed amount. Dismissing the notice disables the inbox panel's
	/// receive button.
	/// </summary>
	private void OnExtSafeReceive (SFSObject dataObject) {
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject) dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("moneySafe")) {
				ShowChipFall(Vector3.zero);
				GetMail();

				GameObject errPopupObj = Instantiate(popupError);
				string msgNotice = string.Format(LanguageHelper.GetText(LanguageHelper.DAILY_LOGIN_RECEIVE_SUCCESS, "You have received {0} chips"), TextUtils.FormatMoney(data.GetLong("moneySafe")));
				errPopupObj.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
				errPopupObj.GetComponent<PopupErrorScript>().SetMessage(msgNotice);
				errPopupObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
					paneInbox.GetComponent<MailScript>().buttonReceive.interactable = false;
				});
				errPopupObj.transform.SetParent(canvasMain.transform, false);
			}
		}
	}

	/// <summary>
	/// If InitGame fails, loading is hidden and nothing else happens; with no lobby scene it
	/// returns without changing scene. With no game scene it loads the lobby scene. Auto-join games
	/// always request EXT_ROOM_AUTO_JOIN, and other games do so only for VIP levels at or below
	/// user_vip_autojr, otherwise loading the lobby scene. For example, with a limit of 1, VIP 1
	/// auto-joins and VIP 2 gets the room list.
	/// </summary>
	private void HandleSubcribeSuccess (string groupId) {
		if (LobbyManager.Instance.InitGame(groupId)) {
			string gameScene = LobbyManager.Instance.GetSceneGame(groupId);
			string gameLobby = LobbyManager.Instance.GetSceneGameLobby(groupId);
			if (string.IsNullOrEmpty(gameLobby)) {
				return;
			}

			if (!string.IsNullOrEmpty(gameScene)) {
				if (LobbyManager.Instance.IsGameAutoJr(groupId)) {
					ISFSObject emptyObj = new SFSObject();
					sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_AUTO_JOIN, emptyObj));
				} else {
					if (ServerConnection.Instance.GetUserVip() <= LobbyManager.Instance.UserConfig.user_vip_autojr) {
						ISFSObject emptyObj = new SFSObject();
						sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_AUTO_JOIN, emptyObj));
					} else {
						//Load scene list room
						SceneLoader.LoadScene(gameLobby);
					}
				}
			} else {
				//Load scene list room
				SceneLoader.LoadScene(gameLobby);
			}
		} else {
			ShowLoading(false);
		}
	}

	/// <summary>
	/// Shows loading first so the player sees progress while the subscribe is pending; the reply
	/// goes to OnExtRoomGroupSubcribe.
	/// </summary>
	public void OnClickSubcribeRoomGroup (string groupId) {
		ShowLoading(true);
		ISFSObject request = new SFSObject();
		request.PutUtfString("groupId", groupId);
		sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_GROUP_SUBSCRIBE, request));
	}

	/// <summary>
	/// Moving the panel to the last sibling draws it over every other child of its parent,
	/// including popups added earlier. Does nothing if panelLoading is not assigned.
	/// </summary>
	public void ShowLoading (bool isShow) {
		if (panelLoading != null) {
			panelLoading.transform.SetAsLastSibling();
			panelLoading.GetComponent<LoadingController>().ShowLoading(isShow);
		}
	}

	/// <summary>
	/// Hides loading, then waits 0.1 s of unscaled time, so a zero time scale does not block it,
	/// before loading the scene.
	/// </summary>
	private IEnumerator LoadScene (string scene) {
		ShowLoading(false);
		yield return new WaitForSecondsRealtime(0.1f);
		SceneLoader.LoadScene(scene);
	}

	public void OnTopVipItemClicked () {

	}

	/// <summary>
	/// The arrows are only considered when the game list holds more than four items.
	/// </summary>
	private bool IsShowButtonArrow () {
		return listGameContentPanel.childCount > 4;
	}

	/// <summary>
	/// verticalNormalizedPosition is 1 at the top and 0 at the bottom. The up arrow shows below
	/// 0.99 and the down arrow above 0.1, so at 0.5 both show and at 1.0 only the down arrow does.
	/// With four or fewer items the arrows keep their current state.
	/// </summary>
	public void ToogleShowHideButtonArrow () {

		if (IsShowButtonArrow()) {
			if (scrollViewGameList.GetComponent<ScrollRect>().verticalNormalizedPosition < 0.99) {
				buttonArrowUp.gameObject.SetActive(true);
			} else {
				buttonArrowUp.gameObject.SetActive(false);
			}

			if (scrollViewGameList.GetComponent<ScrollRect>().verticalNormalizedPosition > 0.1) {
				buttonArrowDown.gameObject.SetActive(true);
			} else {
				buttonArrowDown.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Records the lobby scene name before leaving, so the target scene can return to it.
	/// </summary>
	public void OnButtonSafeClicked () {
		LobbyManager.Instance.SetPreviousScene(SceneManager.GetActiveScene().name);
		SceneLoader.LoadScene("SafeScene");
	}

	public void OnButtonFriendClicked () {
		LobbyManager.Instance.SetPreviousScene(SceneManager.GetActiveScene().name);
		SceneLoader.LoadScene("BuddyScene");
	}

	/// <summary>
	/// When GetIsMau is false the free-chip panel opens instead of a scene change; otherwise the
	/// lobby is recorded as the previous scene and "BomMauScene" loads.
	/// </summary>
	public void OpenBomMau () {
		if (!ServerConnection.Instance.GetIsMau()) {
			panelFreeChip.GetComponent<FreeChipMain>().open();
		} else {
			LobbyManager.Instance.SetPreviousScene(SceneManager.GetActiveScene().name);
			SceneLoader.LoadScene("BomMauScene");
		}
	}

	/// <summary>
	/// Waits for the download to finish, then builds a sprite covering the whole texture with its
	/// pivot at the bottom-left corner.
	/// </summary>
	IEnumerator DownloadAvatar (string url, Image image) {
		WWW www = new WWW(url);
		yield return www;
		image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
	}

	/// <summary>
	/// Counts up over 20 frames in steps of (target - current) / 20, truncated to int. For example,
	/// from 100 to 305 the step is 10 and the count reaches 300 after 20 frames; the last line then
	/// writes the exact 305.
	/// </summary>
	IEnumerator UpdateTextChip (double currentChip, double targetChip, Text textChip) {
		int countChange = 20;
		int tmpChip = (int) ((targetChip - currentChip) / countChange);
		double tmpCurChip = currentChip;
		while (countChange > 0) {
			tmpCurChip += tmpChip;
			textChip.text = TextUtils.FormatChips(tmpCurChip);
			countChange--;
			yield return new WaitForEndOfFrame();
		}
		textChip.text = TextUtils.FormatChips(targetChip);
	}

	/// <summary>
	/// Avatar type -1 means the url is used: it is downloaded if non-empty, otherwise sprite 0 is
	/// shown. Any other type indexes avatarsSprite, and out-of-range values fall back to 0; for
	/// example, type 7 with five sprites shows sprite 0.
	/// </summary>
	private void OnLoadAvatar (string url, int avatarType, Image image) {
		if (avatarType == -1) {
			if (!string.IsNullOrEmpty(url)) {
				//Start Download avatar
				StartCoroutine(DownloadAvatar(url, image));
			} else {
				image.sprite = avatarsSprite[0];
			}
		} else {
			int idx = avatarType;
			if (idx < 0 || idx > avatarsSprite.Count - 1) {
				idx = 0;
			}
			image.sprite = avatarsSprite[idx];
		}
	}

	/// <summary>
	/// Valid levels run from 1 to Count. For example, with 10 sprites level 3 shows element 2,
	/// while level 0 or 11 hides the icon. When the icon shows, the player name moves 20 units
	/// right of its stored position.
	/// </summary>
	private void OnLoadVipIcon (int vipLevel, Image imageVip) {
		if (vipLevel < 1 || vipLevel > vipIconSprites.Count) {
			imageVip.gameObject.SetActive(false);
			return;
		} else {
			textPlayerName.transform.localPosition = playerNamePosition + new Vector3(20, 0, 0);
			imageVip.gameObject.SetActive(true);
		}
		imageVip.sprite = vipIconSprites[vipLevel - 1];
	}

	/// <summary>
	/// A null or empty name keeps the current text instead of blanking it.
	/// </summary>
	private void OnLoadName (string name, Text textView) {
		if (!string.IsNullOrEmpty(name)) {
			textView.text = name;
		}
	}

	#region listener touch button Arrow
	public void OnPointerDownArrowDown () {
		_isArrowDown = true;
	}

	public void OnPointerDownArrowUp () {
		_isArrowUp = true;
	}

	public void OnOnPointerUpArrow () {
	}

	/// <summary>
	/// Moves the list 0.02 per frame, so the speed depends on frame rate: at 60 fps the full range
	/// takes about 50 frames. Scrolling stops on the frame GetMouseButtonUp(0) reports a release.
	/// ScrollDown works the same way in the other direction.
	/// </summary>
	public void ScrollUp () {
		if (Input.GetMouseButtonUp(0)) {
			_isArrowUp = false;
		} else {
			scrollViewGameList.GetComponent<ScrollRect>().verticalNormalizedPosition += 0.02f;
		}
	}

	public void ScrollDown () {
		if (Input.GetMouseButtonUp(0)) {
			_isArrowDown = false;
		} else {
			scrollViewGameList.GetComponent<ScrollRect>().verticalNormalizedPosition -= 0.02f;
		}
	}
	#endregion

	/// <summary>
	/// Spawns the animation at the given world position without parenting it to the canvas, and
	/// DestroyAnimation removes it after 1.5 s of scaled time.
	/// </summary>
	public void ShowChipFall (Vector3 vector) {
		GameObject popup = Instantiate(chipFallPrefab);
		popup.transform.position = vector;
		StartCoroutine(DestroyAnimation(popup, 1.5f));
	}

	private IEnumerator DestroyAnimation (GameObject obj, float time) {
		yield return new WaitForSeconds(time);
		Destroy(obj);
	}

	/// <summary>
	/// Opens the link text from LanguageHelper, falling back to the built-in default when no
	/// localised text exists. goToGroup below works the same way.
	/// </summary>
	public void goToFanpage () {
		Application.OpenURL(LanguageHelper.GetText(LanguageHelper.FANPAGE, "https://social.example/fanpage/"));
	}

	public void goToGroup () {
		Application.OpenURL(LanguageHelper.GetText(LanguageHelper.GROUP, "https://social.example/groups/community/"));
	}

	/// <summary>
	/// Shows a fixed message through the same in-game notify popup that server notifications use.
	/// </summary>
	public void TestShowNotify () {
		ShowNotify("Server under maintain after 5 minutes");
	}
}
