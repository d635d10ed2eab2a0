/*
 * Drives the lobby screen where players browse and join game rooms over a shared SmartFox
 * connection. Start bails out to the first scene if the connection is not initialized; otherwise
 * it subscribes every relevant server event to one dispatcher, fills a map of game rooms grouped
 * into four stake levels, and shows the level that fits the player's money. Server events and
 * extension responses add, remove or redraw table items, join rooms, or raise popups. Update must
 * keep pumping ProcessEvents, because no handler runs without it. Create, search, quick-start and
 * invitation flows all send extension requests, and the results come back through
 * OnExtensionResponse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities.Invitation;

/// <summary>
/// Lobby screen controller, driven by SmartFox events and its UI panels.
/// </summary>
public class GameLobbyController : MonoBehaviour {

	/// <summary>
	/// The numeric values double as slider positions: SetCurrentRoom writes (int)level into
	/// sliderRoomLevel, and OnChangeRoomLevel converts the slider value back to a level.
	/// </summary>
	enum RoomLevel { Junior = 0, Senior = 1, Millionaire = 2, Billionaire = 3 };

	private SmartFox sfs;
	public GameObject tableItemPrefab;
	public Transform contentPanel;
	public GameObject panelLoading;
	public Button btnBack;
	public GameObject panelCreateTable;
	public GameObject panelSearchTable;
	public List<Sprite> tablesSprite;
	public GameObject popupCommonPrefab;
	public GameObject popupNoticePrefab;
	public Canvas canvasMain;
	public GameObject ingameNotifyPrefab;
	public GameObject popupNotEnoughMoney;
	public GameObject panelFreeChip;
	public GameObject panelDailyGift;
	public Text textJunior;
	public Text textSenior;
	public Text textMillionaire;
	public Text textBillionaire;
	public Slider sliderRoomLevel;
	public List<GameObject> scrollViews;

	/// <summary>
	/// Game rooms grouped by stake level, where the level comes from each room's moneyReq variable
	/// through GetKeyByMoneyReq. A level gets a key only once a room for it has been added, so
	/// readers check ContainsKey first.
	/// </summary>
	Dictionary<RoomLevel, System.Collections.Generic.List<Room>> totalRooms = new Dictionary<RoomLevel, System.Collections.Generic.List<Room>> ();
	/// <summary>
	/// Level whose tables are in contentPanel; room events for other levels change the map without
	/// redrawing. Starts as Junior, the enum default.
	/// </summary>
	RoomLevel currentRoomLevel;

	/// <summary>
	/// Inclusive upper bounds of moneyReq for Junior, Senior and Millionaire; anything outside 1 to
	/// MaxMoneyMillionaire falls to Billionaire.
	/// </summary>
	const int MaxMoneyJunior = 100;
	const int MaxMoneySenior = 5000;
	const int MaxMoneyMillionaire = 100000;

	// Use this for initialization
	void Start () {

		// Without an initialized connection nothing below can work, so the method returns before
		// registering listeners or reading rooms.
		if (SmartFoxConnection.IsInitialized) {
			sfs = SmartFoxConnection.Connection;
		} else {
			// Return to start scene if we weren"t already connected
			SceneManager.LoadScene ("AwakeScene");
			return;
		}

		// Register callback delegates
		RegisterSFSEvent();

		Populate();
		if(this.panelCreateTable != null)
		{
			// The create callback hands chip value, seat count and fast flag to the server; the
			// result comes back as CREATE_ROOM_CMD in OnExtCreateRoom. Loading is hidden again by
			// HandleResponseEvent on the next server event.
			this.panelCreateTable.GetComponent<CreateTableController>().SetCreateTableCallback((chipValue, maxUsers, isFast) =>
				{
					this.ShowLoading(true);
					ISFSObject isfsCreateObject = new SFSObject();
					isfsCreateObject.PutInt(ConstantData.ROOM_VARIABLE_MONEY, chipValue);
					// The seat count goes into the request only when positive; zero or less leaves
					// the key out entirely.
					if (maxUsers > 0)
					{
						isfsCreateObject.PutInt(ConstantData.ROOM_VARIABLE_MAX_USER, maxUsers);
					}
					isfsCreateObject.PutBool(ConstantData.ROOM_VARIABLE_IS_FAST, isFast);
					this.sfs.Send(new ExtensionRequest(ConstantData.CREATE_ROOM_CMD, isfsCreateObject));
				});
		}


		if(this.panelSearchTable != null)
		{
			// Looks the id up in the client's local room list; only a known game room is joined,
			// and a missing or non-game room gets a notice popup with the id filled in.
			this.panelSearchTable.GetComponent<SearchTableScript>().SetOnSearchCallback((tableId) => {
				Room foundRoom = ServerConnection.Instance.sfs.GetRoomById(tableId);
				if(foundRoom != null && foundRoom.IsGame){
					this.JoinRoom(tableId);
				}else{
					GameObject popupErrObj = Instantiate (popupNoticePrefab) as GameObject;
					string msgTableNotFound = string.Format(LanguageHelper.GetText(LanguageHelper.TABLE_NOT_FOUND,"Table {0} not found"),tableId);
					popupErrObj.GetComponent<PopupErrorScript>().SetTitle (LanguageHelper.GetText(LanguageHelper.NOTICE,"Notice"));
					popupErrObj.GetComponent<PopupErrorScript>().SetMessage(msgTableNotFound);
					popupErrObj.transform.SetAsLastSibling();
					popupErrObj.transform.SetParent(this.canvasMain.transform,false);
				}
			});
		}
	}

	// Update is called once per frame
	void Update () {
		// SmartFox queues incoming events and dispatches them to listeners only inside
		// ProcessEvents, so every handler in this class runs here on Unity's main thread, once per
		// frame.
		if (this.sfs != null) {
			this.sfs.ProcessEvents ();
		}
	}


	/// <summary>
	/// Clearing all listeners first drops handlers left on the shared connection by other scenes
	/// and keeps repeated registration from firing each handler twice. The connection-level
	/// listeners are then re-added through ServerConnection, because the clear removed them too.
	/// </summary>
	private void RegisterSFSEvent()
	{
		// Make sure we don"t add the same listener twice
		sfs.RemoveAllEventListeners ();

		// Every event type goes to the single HandleResponseEvent dispatcher, which branches on
		// evt.Type.
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.ROOM_ADD, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.ROOM_REMOVE, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.ROOM_JOIN, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.USER_COUNT_CHANGE, HandleResponseEvent);
		sfs.AddEventListener(SFSEvent.INVITATION, HandleResponseEvent);

		ServerConnection.Instance.AddConnectionListener ();
		GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_LIFE_TIME_FREE_CHIP, this.OnGUINotify);
	}

	/// <summary>
	/// Undoes only the GUI listener added in RegisterSFSEvent; the SmartFox listeners stay on the
	/// connection until something else clears them.
	/// </summary>
	void OnDisable ()
	{
		GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_LIFE_TIME_FREE_CHIP ,this.OnGUINotify);
	}

	void OnGUINotify (string guiEventType, object value)
	{
		// A positive received amount shows a popup with the formatted total. Zero or less sends
		// the player to OpenBomMau instead.
		if (guiEventType.Equals (GUIEvent.GUI_LIFE_TIME_FREE_CHIP)) {
			SFSObject dataObject = (SFSObject)value;
			if(dataObject != null){
				long totalChipsReceived = dataObject.GetLong ("totalChipsReceived");
				int mauCount = dataObject.GetInt ("totalRemaining");
				if (totalChipsReceived > 0) {
					GameObject popupErrObj = Instantiate (popupNoticePrefab) as GameObject;
					string msgReceived = string.Format (LanguageHelper.GetText (LanguageHelper.DAILY_LOGIN_RECEIVE_SUCCESS, "You have received {0} chips"), TextUtils.FormatMoney(dataObject.GetLong ("totalChipsReceived")));
					popupErrObj.GetComponent<PopupErrorScript> ().SetTitle (LanguageHelper.GetText (LanguageHelper.NOTICE, "Notice"));
					popupErrObj.GetComponent<PopupErrorScript> ().SetMessage (msgReceived);
					popupErrObj.GetComponent<PopupErrorScript> ().SetOnCallback (()=>{
					});
					popupErrObj.transform.SetAsLastSibling ();
					popupErrObj.transform.SetParent (this.canvasMain.transform, false);
				} else {
					OpenBomMau ();
				}
			}
		}
	}

	/// <summary>
	/// Hides the loading panel for every event before branching, including ROOM_CREATION_ERROR,
	/// which has no branch of its own, so for that event hiding the spinner is the only effect.
	/// </summary>
	private void HandleResponseEvent(BaseEvent evt)
	{
		string type = evt.Type;
		this.ShowLoading (false);
		if (string.IsNullOrEmpty(type))
		{
			return;
		}

		if (type.Equals(SFSEvent.EXTENSION_RESPONSE))
		{
			OnExtensionResponse(evt);
		}
		else if (type.Equals(SFSEvent.ROOM_ADD))
		{
			this.OnRoomAdd(evt);
		}
		else if (type.Equals(SFSEvent.ROOM_REMOVE))
		{
			this.OnRoomRemove(evt);
		}
		else if (type.Equals(SFSEvent.ROOM_JOIN))
		{
			this.OnRoomJoin(evt);
		}
		else if (type.Equals(SFSEvent.USER_COUNT_CHANGE))
		{
			this.OnUserCountChange(evt);
		}
		else if (type.Equals(SFSEvent.INVITATION))
		{
			this.OnInvitationResponse(evt);
		}
	}

	/// <summary>
	/// Routes extension responses by their "cmd" string. Free-chip and daily-gift commands are
	/// forwarded as the raw event to their panels, which read the params themselves; unknown
	/// commands are ignored.
	/// </summary>
	private void OnExtensionResponse (BaseEvent evt)
	{
		string cmd = (string)evt.Params["cmd"];
		SFSObject dataObject = (SFSObject)evt.Params["params"];
		if (cmd.Equals (ConstantData.EXT_SUGGEST_PIVOT)) {
			OnExtSuggestPivot (dataObject);
		} else if (cmd.Equals (ConstantData.CREATE_ROOM_CMD)) {
			this.OnExtCreateRoom(dataObject);
		} else if (cmd.Equals (ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE)) {
			this.OnExtRoomGroupUnSubcribe(dataObject);
		} else if (cmd.Equals (ConstantData.EXT_AUTO_UPDATE_MONEY)) {
			this.OnExtAutoUpdateMoney(dataObject);
		} else if (cmd.Equals (ConstantData.EXT_AUTO_BONUS_NEW_ACC)) {
			this.OnExtAutoBonusNewAcc(dataObject);
		} else if (cmd.Equals (ConstantData.EXT_ROOM_AUTO_JOIN)) {
			this.OnExtAutoJoinRoom (dataObject);
		} else if (cmd.Equals (ConstantData.EXT_ROOM_JOIN)) {
			this.OnExtJoinRoom (dataObject);
		} else if (cmd.Equals (ConstantData.EXT_AUTO_NOTIFY_INGAME)) {
			this.OnExtAutoNotifyIngame (dataObject);
		} else if(cmd == ConstantData.CMD_FREE_CHIP_INFO || cmd == ConstantData.CMD_RECEIVE_FREE_CHIP || cmd == ConstantData.CMD_RECEIVE_GIFT_CODE){
			this.panelFreeChip.GetComponent<FreeChipMain>().onExtensionResponse(evt);
		} else if (cmd.Equals (ConstantData.CMD_DAILY_LOGIN_INFO) || cmd.Equals (ConstantData.CMD_RECEIVE_DAILY_GIFT)) {
			this.panelDailyGift.GetComponent<DailyLoginMain>().onExtensionResponse(evt);
		}
	}

	/// <summary>
	/// Shows the server's broadcast text as a transient in-game notice, but only on error code 0
	/// and only when "data" carries a "content" string.
	/// </summary>
	void OnExtAutoNotifyIngame(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			if (data != null && data.ContainsKey ("content")) {
				string msg = data.GetUtfString ("content");
				this.ShowNotify (msg);
			}
		}
	}

	void ShowNotify(string content){
		GameObject notify = Instantiate (ingameNotifyPrefab) as GameObject;
		notify.GetComponent<IngameNotifyController> ().Show (content, 1);

		notify.transform.SetParent(this.canvasMain.transform, false);
	}

	/// <summary>
	/// On success nothing happens here; moving into the game scene is done by OnRoomJoin when the
	/// ROOM_JOIN event arrives. Code 19 means not enough chips; any other code shows the localized
	/// error and reloads the ListRoom scene when dismissed.
	/// </summary>
	void OnExtJoinRoom(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if(errorCode == 0){
		}else if (errorCode == 19) {
			//notenough chips
			this.ShowPopupNotEnoughMoney();
		}else {
			this.ShowLoading (false);
			GameObject popupErrObj = Instantiate (popupNoticePrefab) as GameObject;
			popupErrObj.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode,dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			popupErrObj.GetComponent<PopupErrorScript>().SetTitle (LanguageHelper.GetText(LanguageHelper.NOTICE,"Notice"));
			popupErrObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
				SceneLoader.LoadScene("ListRoom");
			});
			popupErrObj.transform.SetParent(this.canvasMain.transform, false);
		}
	}

	/// <summary>
	/// Handles the quick-start reply in the same way as OnExtJoinRoom, except that the
	/// not-enough-money code comes from the ERROR_CODE enum and dismissing the error fades to
	/// ListRoom instead of loading it directly.
	/// </summary>
	void OnExtAutoJoinRoom(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if(errorCode == 0){
			
		} else if (errorCode == (int)ERROR_CODE.ERROR_CODE_NOT_ENOUGH_MONEY) {
			//notenough chips
			this.ShowPopupNotEnoughMoney();
		}else {
			this.ShowLoading (false);
			GameObject popupErrObj = Instantiate (popupNoticePrefab) as GameObject;
			popupErrObj.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetErrText(errorCode,dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG)));
			popupErrObj.GetComponent<PopupErrorScript>().SetTitle (LanguageHelper.GetText(LanguageHelper.NOTICE,"Notice"));
			popupErrObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
				Initiate.Fade("ListRoom", Color.black, ConstantData.FADING_TIME);
			});
			popupErrObj.transform.SetParent(this.canvasMain.transform, false);
		}
	}

	/// <summary>
	/// Builds an Accept/Refuse popup from the invitation params. Accept sends the same join request
	/// as clicking a table; Refuse only closes the popup.
	/// </summary>
	void OnInvitationResponse(BaseEvent evt){
		Invitation invitation = (Invitation) evt.Params ["invitation"];

		GameObject popupInvite = Instantiate (popupCommonPrefab) as GameObject;

		PopupCommonScript popCommonScript = popupInvite.GetComponent<PopupCommonScript> ();
		// roomId arrives as a long and is narrowed to int for JoinRoom.
		int roomId = (int)invitation.Params.GetLong ("roomId");
		int moneyRoom = invitation.Params.GetInt ("moneyRoom");
		string username = invitation.Params.GetUtfString ("username");
		double moneyUser = invitation.Params.GetDouble ("moneyUser");
		string msgInvite = string.Format(LanguageHelper.GetText(LanguageHelper.INVITATION_MSG, "{0} {1} chips invite you to join in the room bet {2}"), username, moneyUser, moneyRoom);

		popCommonScript.SetMessage (msgInvite);
		popCommonScript.SetTitle (LanguageHelper.GetText (LanguageHelper.INVITATION, "Invitation"));
		popCommonScript.SetNegativeLabel (LanguageHelper.GetText (LanguageHelper.REFUSE, "Refuse"));
		popCommonScript.SetPositiveLabel (LanguageHelper.GetText (LanguageHelper.ACCEPT, "Accept"));

		popCommonScript.SetEventCallback ((evtType) => {
			switch(evtType){
			case (PopupCommonScript.EventType.NEGATIVE):
				break;
			case (PopupCommonScript.EventType.POSITIVE):
				this.JoinRoom(roomId);
				break;
			}
			// Both buttons detach the popup from the canvas by clearing its parent.
			popupInvite.transform.parent = null;
		});

		popupInvite.transform.SetParent (this.canvasMain.transform, false);
	}

	/// <summary>
	/// Asks the server for suggested bet values; the reply is handled by OnExtSuggestPivot, which
	/// passes them to the create-table panel.
	/// </summary>
	public void GetPivotInfo(){
		SFSObject sfsObject = new SFSObject ();
		sfs.Send (new ExtensionRequest (ConstantData.EXT_SUGGEST_PIVOT,sfsObject));
	}

	/// <summary>
	/// Only game rooms the player is not already in are added. The list is redrawn only when the
	/// room's level is the one on screen, for example moneyReq 250 maps to Senior and redraws only
	/// while Senior is selected.
	/// </summary>
	void OnRoomAdd(BaseEvent evt){
		Room addedRoom = (Room) evt.Params ["room"];

		if (!this.sfs.MySelf.IsJoinedInRoom (addedRoom) && addedRoom.IsGame) {
			int moneyReq = addedRoom.GetVariable ("moneyReq").GetIntValue ();
			this.AddToRoomsMap (moneyReq, addedRoom);
			RoomLevel key = this.GetKeyByMoneyReq (moneyReq);
			if (this.currentRoomLevel == key) {
				this.SetRoomsChanged (key);
			}
		}
	}

	/// <summary>
	/// Appends to the level's list, creating the list on first use; the level is computed from
	/// moneyReq on every access.
	/// </summary>
	void AddToRoomsMap(int moneyReq, Room room){
		if (this.totalRooms.ContainsKey (this.GetKeyByMoneyReq (moneyReq))) {
			this.totalRooms [this.GetKeyByMoneyReq (moneyReq)].Add (room);
		} else {
			List<Room> rooms = new List<Room> ();
			rooms.Add (room);
			this.totalRooms.Add (this.GetKeyByMoneyReq (moneyReq), rooms);
		}
	}

	/// <summary>
	/// Non-game rooms get moneyReq 0, which maps to Billionaire, but the IsGame check below stops
	/// them from touching the map.
	/// </summary>
	void OnRoomRemove(BaseEvent evt){
		Room room = (Room) evt.Params ["room"];
		int moneyReq = room.IsGame ? room.GetVariable ("moneyReq").GetIntValue () : 0;
		Debug.Log ("OnRoomRemove roomId "+room.Id+", money " + moneyReq);
		RoomLevel key = this.GetKeyByMoneyReq (moneyReq);
		if (this.totalRooms.ContainsKey (key) && room.IsGame) {
			// Removes the first room with a matching Id. The list is redrawn for the current level
			// even when no match was found.
			bool hasRoom = this.totalRooms [key].Any (r => r.Id == room.Id);
			if (hasRoom) {
				this.totalRooms [key].Remove (this.totalRooms [key].Where (r => r.Id == room.Id).First ());
			}
			if (this.currentRoomLevel == key) {
				this.SetRoomsChanged (key);
			}
		}
	}


	/// <summary>
	/// Moves the loading panel to the last sibling so it draws over popups added earlier, then
	/// toggles it.
	/// </summary>
	public void ShowLoading(bool isShow)
	{
		if (this.panelLoading != null) {
			this.panelLoading.transform.SetAsLastSibling ();
			this.panelLoading.GetComponent<LoadingController> ().ShowLoading (isShow);
		}
	}

	/// <summary>
	/// Asks the server to unsubscribe from the group of the last joined room; on success
	/// OnExtRoomGroupUnSubcribe loads ListGameScene. Loading stays up until a server event arrives.
	/// </summary>
	public void OnBackClicked()
	{
		string groupId = string.Empty;
		if (this.sfs != null) {
			groupId = this.sfs.LastJoinedRoom.GroupId;
			ISFSObject isfsObject = new SFSObject ();
			isfsObject.PutUtfString ("groupId", groupId);
			this.sfs.Send (new ExtensionRequest (ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE, isfsObject));
			this.ShowLoading (true);
		}
		else {
			SceneManager.LoadScene ("AwakeScene");
		}
	}

	/// <summary>
	/// Pushes the current money to GUI listeners, then builds the room map and picks the starting
	/// level through GetRooms.
	/// </summary>
	public void Populate()
	{
		GUIManager.Instance.NotifyGUIEvent (GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, ServerConnection.Instance.GetMoney ());
		this.GetRooms ();
	}


	/// <summary>
	/// Clearing the listeners before the scene change keeps lobby handlers from reacting to events
	/// once the game scene is loading. A group with no mapped scene name leaves the player in the
	/// lobby with no listeners attached.
	/// </summary>
	public void OnRoomJoin(BaseEvent evt)
	{
		Room joinedRoom = (Room) evt.Params ["room"];
		if (joinedRoom.IsGame) {
			sfs.RemoveAllEventListeners();
			string sceneName = LobbyManager.Instance.GetSceneGame (joinedRoom.GroupId);
			if (!string.IsNullOrEmpty (sceneName)) {
				SceneLoader.LoadScene (sceneName);
			}
		}
	}

	/// <summary>
	/// Redraws when a room in the shown level changes occupancy; the counts drawn are read from the
	/// Room objects at redraw time, not from uCount or sCount.
	/// </summary>
	public void OnUserCountChange(BaseEvent evt){
		Room room = (Room) evt.Params ["room"];
		int uCount = (int)evt.Params ["uCount"];
		int sCount = (int)evt.Params ["sCount"];
		if (room.IsGame) {
			int moneyReq = room.GetVariable ("moneyReq").GetIntValue ();
			RoomLevel key = this.GetKeyByMoneyReq (moneyReq);
			if (this.currentRoomLevel == key) {
				this.SetRoomsChanged (key);
			}
		}
	}

	/// <summary>
	/// Lets the server choose a room; the reply arrives as EXT_ROOM_AUTO_JOIN in OnExtAutoJoinRoom.
	/// </summary>
	public void OnQuickStartClicked ()
	{
		this.ShowLoading (true);
		ISFSObject isfsObject = new SFSObject();
		sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_AUTO_JOIN, isfsObject));
	}

	/// <summary>
	/// The join reply arrives as EXT_ROOM_JOIN in OnExtJoinRoom, and the scene change follows the
	/// ROOM_JOIN event.
	/// </summary>
	public void JoinRoom(int roomId)
	{
		this.ShowLoading (true);
		ISFSObject isfsObject = new SFSObject();
		isfsObject.PutInt(ConstantData.ROOM_ID, roomId);
		sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_JOIN, isfsObject));
	}

	/// <summary>
	/// Shows the new-account bonus only on error code 0 when "data" has a "moneyBonus" entry.
	/// </summary>
	private void OnExtAutoBonusNewAcc(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			if (data != null && data.ContainsKey ("moneyBonus")) {
				long moneyBonus = data.GetLong ("moneyBonus");
				GameObject popupErrObj = Instantiate (popupNoticePrefab) as GameObject;
				string msgMoneyBonus = string.Format (LanguageHelper.GetText(LanguageHelper.MSG_RECIEVED_CHIPS_BONUS_NEW_ACC,TextDefined.TEXT_MSG_RECIEVED_CHIPS_BONUS_NEW_ACC), moneyBonus);
				popupErrObj.GetComponent<PopupErrorScript>().SetTitle (LanguageHelper.GetText(LanguageHelper.RECEIVE, "Receive"));
				popupErrObj.GetComponent<PopupErrorScript>().SetMessage(msgMoneyBonus);
				popupErrObj.transform.SetAsLastSibling();
				popupErrObj.transform.SetParent(this.canvasMain.transform, false);
			}
		}
	}

	private void OnExtSuggestPivot(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			// Copies the "pivots" array into a plain int list; without the array the create panel
			// is not updated.
			ISFSArray pivotArr = data.GetSFSArray ("pivots");
			if (pivotArr != null) {
				List<int> pivots = new List<int> ();
				for (int i = 0; i < pivotArr.Size(); i++) {
					pivots.Add(pivotArr.GetInt(i));
				}
				if (this.panelCreateTable != null) {
					this.panelCreateTable.GetComponent<CreateTableController> ().OnCreateData (pivots);
				}
			}
		}
	}

	/// <summary>
	/// Success needs no action here because HandleResponseEvent has already hidden the loading
	/// panel.
	/// </summary>
	private void OnExtCreateRoom(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {

		}
	}

	private void OnExtRoomGroupUnSubcribe(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SceneLoader.LoadScene("ListGameScene");
		}
	}

	void OnExtAutoUpdateMoney(SFSObject dataObject){
		int errorCode = dataObject.GetInt (ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0) {
			SFSObject data = (SFSObject)dataObject.GetSFSObject ("data");
			if (data != null && data.ContainsKey (UserDef.USER_MONEY_VARIABLE)) {
			}
		}
	}

	/// <summary>
	/// Stores the active scene name in LobbyManager before loading SafeScene.
	/// </summary>
	public void OnButtonSafeClicked() {
		LobbyManager.Instance.SetPreviousScene (SceneManager.GetActiveScene ().name);
		SceneLoader.LoadScene("SafeScene");
	}

	/// <summary>
	/// When GetIsMau is false the free-chip panel opens in place; otherwise the current scene is
	/// recorded and BomMauScene is loaded.
	/// </summary>
	public void OpenBomMau(){
		if (!ServerConnection.Instance.GetIsMau ()) {
			this.panelFreeChip.GetComponent<FreeChipMain> ().open ();
		} else {
			LobbyManager.Instance.SetPreviousScene (SceneManager.GetActiveScene ().name);
			SceneLoader.LoadScene("BomMauScene");
		}
	}

	/// <summary>
	/// Enumerable.Range(start, count) yields start to start+count-1, so the levels are 1 to 100,
	/// 101 to 5000 and 5001 to 100000. Everything else, including 0, negatives and values above
	/// 100000, is Billionaire. Each Contains scans its range one value at a time.
	/// </summary>
	private RoomLevel GetKeyByMoneyReq(int moneyReq){
		if (Enumerable.Contains (Enumerable.Range (1, MaxMoneyJunior), moneyReq)) {
			return RoomLevel.Junior;
		}else if (Enumerable.Contains (Enumerable.Range (101, MaxMoneySenior - MaxMoneyJunior), moneyReq)) {
			return RoomLevel.Senior;
		}else if (Enumerable.Contains (Enumerable.Range (5001, MaxMoneyMillionaire - MaxMoneySenior), moneyReq)) {
			return RoomLevel.Millionaire;
		}else {
			return RoomLevel.Billionaire;	
		}
	}

	/// <summary>
	/// The slider value is truncated to int and converted to a level. All four labels are reset to
	/// white, the selected one is tinted dark red, and the table list is redrawn.
	/// </summary>
	public void OnChangeRoomLevel(){
		int level = (int)this.sliderRoomLevel.value;
		this.textJunior.color = new Color32 (255, 255, 255, 255);
		this.textSenior.color = new Color32 (255, 255, 255, 255);
		this.textMillionaire.color = new Color32 (255, 255, 255, 255);
		this.textBillionaire.color = new Color32 (255, 255, 255, 255);
		RoomLevel roomLevel = (RoomLevel)System.Enum.ToObject (typeof(RoomLevel), level);
		if (roomLevel == RoomLevel.Junior) {
			this.textJunior.color = new Color32 (85,7,7,255);
		}else if (roomLevel == RoomLevel.Senior) {
			this.textSenior.color = new Color32 (85, 7, 7, 255);
		} else if (roomLevel == RoomLevel.Millionaire) {
			this.textMillionaire.color = new Color32 (85, 7, 7, 255);
		} else if (roomLevel == RoomLevel.Billionaire) {
			this.textBillionaire.color = new Color32 (85, 7, 7, 255);
		}
		this.currentRoomLevel = roomLevel;
		this.SetRoomsChanged (roomLevel);
	}

	/// <summary>
	/// Does nothing without a connection or a last joined room, because the room group comes from
	/// that room.
	/// </summary>
	private void GetRooms(){
		if (this.sfs == null) {
			return;
		}
		if (this.sfs.LastJoinedRoom == null) {
			return;
		}
		// Only game rooms of that group enter the map; each call appends, so this runs once per
		// Start through Populate.
		List<Room> roomList = this.sfs.GetRoomListFromGroup(this.sfs.LastJoinedRoom.GroupId);
		List<Room> gameRooms = new List<Room>();
		foreach(Room r in roomList){
			if (r.IsGame)
			{
				gameRooms.Add(r);
			}
		}
		// set data
		// sẽ add vào map theo key tương ứng
		foreach(Room room in gameRooms){
			this.AddToRoomsMap(room.GetVariable("moneyReq").GetIntValue(), room);
		}

		// xử lý focus vào phòng ntn cho phù hợp
		long totalPivotSlot = (long)System.Math.Round(ServerConnection.Instance.GetMoney () / 100d);
		if (totalPivotSlot < 500L){
			SetCurrentRoom (RoomLevel.Junior);
		} else if (totalPivotSlot >= 500L && totalPivotSlot < 10000L)
		{
			SetCurrentRoom (RoomLevel.Senior);
		} else if (totalPivotSlot >= 10000L && totalPivotSlot < 500000L)
		{
			SetCurrentRoom (RoomLevel.Millionaire);
		} else if (totalPivotSlot >= 500000L)
		{
			SetCurrentRoom (RoomLevel.Billionaire);
		}
	}

	/// <summary>
	/// Destroys every existing item first, so a level with no map entry ends up with an empty list.
	/// </summary>
	private void OnRoomItemsChanged(RoomLevel key, Transform parentTransform){
		foreach (Transform child in parentTransform.transform)
		{
			Destroy(child.gameObject);
		}
		if (!this.totalRooms.ContainsKey (key)) {
			return;
		}
		// Sorts by moneyReq from high to low, then by whether the room is full. LINQ's OrderBy is
		// stable, so rooms with open seats come first and keep their high-to-low stake order, and
		// full rooms follow in the same order.
		List<Room> sortedList = this.totalRooms[key].OrderByDescending(r=>r.GetVariable("moneyReq").GetIntValue()).OrderBy(r=> r.MaxUsers == r.UserCount).ToList();
		foreach (Room room in sortedList) {
			string userCount = string.Format ("{0}/{1}", room.UserCount, room.MaxUsers);
			int moneyReqRoom = room.GetVariable ("moneyReq").GetIntValue ();
			GameObject item = Instantiate (this.tableItemPrefab) as GameObject;
			item.GetComponent<Button> ().onClick.AddListener (() => {
				this.JoinRoom (room.Id);
			});

			Sprite tableImage = null;
			// Stakes at or above the configured table_show_red threshold use the second sprite, so
			// tablesSprite needs at least two entries.
			if (moneyReqRoom >= LobbyManager.Instance.UserConfig.table_show_red) {
				tableImage = this.tablesSprite [1];
			} else {
				tableImage = this.tablesSprite [0];
			}

			if (tableImage != null) {
				item.GetComponent<Image> ().sprite = tableImage;
			}
			TableItemScript script = item.GetComponent<TableItemScript> ();
			script.tableId = room.Id;
			script.numOfPlayers.text = userCount;
			script.tableMoneyJoin.text = TextUtils.FormatChips (moneyReqRoom);
			// A table is disabled when it is full or when the player has less than ten times its
			// stake. For example, moneyReq 500 needs more than 5000 chips, so a player with 4000
			// gets a disabled button.
			if (moneyReqRoom*10 > ServerConnection.Instance.GetMoney() || room.UserCount == room.MaxUsers) {
				item.GetComponent<Button> ().interactable = false;
			}
			item.transform.SetParent (parentTransform, false);
		}
	}

	/// <summary>
	/// Sets the slider to the level, applies the same label colouring as OnChangeRoomLevel, and
	/// redraws. currentRoomLevel is stored before the redraw so later room events compare against
	/// it.
	/// </summary>
	private void SetCurrentRoom(RoomLevel level){
		this.sliderRoomLevel.value = (int)level;
		this.textJunior.color = new Color32 (255, 255, 255, 255);
		this.textSenior.color = new Color32 (255, 255, 255, 255);
		this.textMillionaire.color = new Color32 (255, 255, 255, 255);
		this.textBillionaire.color = new Color32 (255, 255, 255, 255);
		if (level == RoomLevel.Junior) {
			this.textJunior.color = new Color32 (85,7,7,255);
		}else if (level == RoomLevel.Senior) {
			this.textSenior.color = new Color32 (85,7,7,255);
		}else if (level == RoomLevel.Millionaire) {
			this.textMillionaire.color = new Color32 (85,7,7,255);
		}else if (level == RoomLevel.Billionaire) {
			this.textBillionaire.color = new Color32 (85,7,7,255);
		}
		this.currentRoomLevel = level;
		this.SetRoomsChanged (level);
	}

	private void SetRoomsChanged(RoomLevel level){
		this.OnRoomItemsChanged (level, this.contentPanel);
	}

	/// <summary>
	/// Players at or above the configured VIP level get the reusable not-enough-money popup with
	/// Free chip and Buy chip choices; everyone else gets a fresh notice whose OK opens the
	/// free-chip panel.
	/// </summary>
	private void ShowPopupNotEnoughMoney()
	{
		if(ServerConnection.Instance.GetUserVip() >= LobbyManager.Instance.UserConfig.user_vip_bommau){
			this.popupNotEnoughMoney.SetActive(true);
			this.popupNotEnoughMoney.GetComponent<PopupCommonScript> ().SetMessage (LanguageHelper.GetText (LanguageHelper.BUY_CHIP_TO_CONTINUE, "Buy chip to continue"));
			this.popupNotEnoughMoney.GetComponent<PopupCommonScript> ().SetNegativeLabel(LanguageHelper.GetText(LanguageHelper.FREE_CHIP,"Free chip"));
			this.popupNotEnoughMoney.GetComponent<PopupCommonScript> ().SetPositiveLabel(LanguageHelper.GetText(LanguageHelper.BUY_CHIP,"Buy chip"));
			this.popupNotEnoughMoney.GetComponent<PopupCommonScript> ().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE,"Notice"));
			// The popup object is reparented to the main canvas and placed at the world origin
			// each time it is shown.
			this.popupNotEnoughMoney.transform.parent = this.canvasMain.transform;
			this.popupNotEnoughMoney.transform.position = Vector3.zero;
			// The negative button opens the free-chip panel and the positive one goes through
			// OpenBomMau; either way the popup is then deactivated for reuse.
			this.popupNotEnoughMoney.GetComponent<PopupCommonScript> ().SetEventCallback ((evtType) => {
				switch(evtType){
				case(PopupCommonScript.EventType.NEGATIVE):
					this.panelFreeChip.GetComponent<FreeChipMain>().open();
					break;
				case(PopupCommonScript.EventType.POSITIVE):
					this.OpenBomMau();
					break;
				}
				popupNotEnoughMoney.SetActive(false);
			});
		}else{
			GameObject popupErrObj = Instantiate (popupNoticePrefab) as GameObject;
			popupErrObj.GetComponent<PopupErrorScript>().SetTitle (LanguageHelper.GetText(LanguageHelper.NOTICE,"Notice"));
			popupErrObj.GetComponent<PopupErrorScript>().SetMessage("Get more chips to continue");
			popupErrObj.GetComponent<PopupErrorScript>().SetOnCallback(() => {
				this.panelFreeChip.GetComponent<FreeChipMain>().open();
			});
			popupErrObj.transform.SetAsLastSibling();
			popupErrObj.transform.SetParent(this.canvasMain.transform, false);
		}
	}
}
