/*
 * Places every user of the joined SmartFox game room at a table seat and keeps their on-screen
 * player objects in step with the room. Awake picks the 5-, 7- or 9-seat panel from the room's
 * MaxUsers. It then builds a seat map that puts the local player at seat 0 and the following
 * player ids after it, wrapping around. It shows the local player and clones the prefab for every
 * other user, and later enter and exit events add or destroy those clones. Other scripts ask it
 * for seat anchor positions by player id, and use it to drive countdowns, money, VIP level and
 * dimming from each user's playerInfo variable.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine.SceneManagement;

public class PokdengPlayerManager : MonoBehaviour {

	/// <summary>
	/// Stays null when no connection was initialized. Start and Update check for that, but the
	/// public methods assume a live connection.
	/// </summary>
	private SmartFox sfs;
	public GameObject player;
	public GameObject playerPrefab;

	public List<Transform> listTransformSeat;
	public List<Transform> listTransformSeat7;
	public List<Transform> listTransformSeat5;

	public List<Transform> listTranformBank;
	public List<Transform> listTranformBank7;
	public List<Transform> listTranformBank5;

	public List<Transform> listTranformCard;
	public List<Transform> listTranformCard7;
	public List<Transform> listTranformCard5;

	public List<Transform> listTranformChip;
	public List<Transform> listTranformChip7;
	public List<Transform> listTranformChip5;

	public GameObject panelSeat9;
	public GameObject panelSeat7;
	public GameObject panelSeat5;

	public Transform tranformMainChip;

	/// <summary>
	/// Replaced in Awake by the room's MaxUsers. The position getters map 9 to the unsuffixed
	/// lists, 7 to the lists ending in 7, and any other value to the lists ending in 5.
	/// </summary>
	private int maxUserOnDeck = 5;


	// mapper player id user with seat deck
	private Dictionary<int, int> mapPlayerIdWithSeat;

	// map user other, not control by user me
	private Dictionary<int, GameObject> mapUserOther;

	public ChatController chatController;

	/// <summary>
	/// Order matters here: both maps are created before the listeners are added and before
	/// viewUserOnDeck fills them. Without a connection it returns early, so sfs stays null and
	/// Update keeps loading LoginScene.
	/// </summary>
	void Awake(){
		// connect sv
		if (SmartFoxConnection.IsInitialized) {
			sfs = SmartFoxConnection.Connection;
		} else {
			UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
			return;
		}

		// Only 5 and 7 have their own panels; any other MaxUsers value shows the 9-seat panel.
		maxUserOnDeck = sfs.LastJoinedRoom.MaxUsers;
		// init seat deck
		if(maxUserOnDeck == 5){
			panelSeat5.SetActive(true);
			panelSeat7.SetActive(false);
			panelSeat9.SetActive(false);
		}else if(maxUserOnDeck == 7){
			panelSeat5.SetActive(false);
			panelSeat7.SetActive(true);
			panelSeat9.SetActive(false);
		}else{
			panelSeat5.SetActive(false);
			panelSeat7.SetActive(false);
			panelSeat9.SetActive(true);
		}

		mapPlayerIdWithSeat = new Dictionary<int, int>();
		mapUserOther = new Dictionary<int, GameObject> ();

		sfs.AddEventListener (SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
		sfs.AddEventListener (SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);


		ServerConnection.Instance.AddConnectionListener();

		viewUserOnDeck ();
	}

	// Use this for initialization
	void Start () {
		if (sfs != null) {
			// Registers the local player's object with the chat controller under its own user id;
			// other users are registered as they are cloned.
			chatController.addUserToDeck (sfs.MySelf.Id, player);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (sfs != null) {
			// Queued SmartFox events, including the enter and exit handlers added in Awake, are
			// dispatched from this call each frame.
			sfs.ProcessEvents ();
		} else {
			// Runs on every frame for as long as sfs is null.
			processSFSNull ();
		}
	}

	public void onClickSettingDeck(){
		DeckMenu.Instance.showHidePanel ();
	}

	public void OnClickExitRoom()
	{
		// IsReserveQuit false sends the cancel request and true sends the exit request. Both carry
		// an empty SFSObject addressed to the last joined room.
		if (!DeckMenu.Instance.IsReserveQuit) {
			sfs.Send (new ExtensionRequest (PokdengUtils.SEND_DECK_REQUEST_CANCEL_EXIT_ROOM, new SFSObject (), sfs.LastJoinedRoom));
		} else {
			sfs.Send (new ExtensionRequest (PokdengUtils.SEND_DECK_REQUEST_EXIT_ROOM, new SFSObject (), sfs.LastJoinedRoom));
		}



	}

	void OnUserExitRoom(BaseEvent evt){
		
		User user = (User)evt.Params["user"];
		// When the local user leaves, the scene changes only if the room left is a game room. For
		// other users, only ids tracked in mapUserOther are removed.
		if (user.IsItMe) {
			// my self remove deck
			Room room = (Room)evt.Params ["room"];
			if (room.IsGame) {
				UnityEngine.SceneManagement.SceneManager.LoadScene ("HiloLobbyScene");
			}
		} else {
			// remove deck user other
			if(mapUserOther.ContainsKey(user.Id)){
				GameObject objRemove = mapUserOther [user.Id];
				if (objRemove != null) {
					PlayerController playerCtrl = objRemove.GetComponent<PlayerController> ();
					int seatIndex = playerCtrl.IndexSeat;

					if (objRemove != null) {
						// Destroying the object and dropping the map entry together lets a later
						// rejoin by the same id clone afresh, because cloneViewOtherPlayer skips
						// ids already in the map.
						Destroy (objRemove);
					}
					mapUserOther.Remove (user.Id);

					// remove on deck chat controller
					chatController.removeUserOnDeck (user.Id);
				}
			}
		}
	}

	/// <summary>
	/// Returns null for the local player's id and for any untracked id, so callers must check the
	/// result.
	/// </summary>
	public GameObject getGameObjectUserOtherById(int id){
		if (mapUserOther.ContainsKey (id)) {
			return mapUserOther[id];
		}

		return null;
	}

	public GameObject getGameObjectPlayerMe(){
		return player;
	}

	void OnUserJoinRoom(BaseEvent evt){
		User user = (User)evt.Params ["user"];
		// The local user's own entry is ignored, because its object was already set up by
		// viewUserOnDeck in Awake.
		if (!user.IsItMe) {
			// other player clone deck 
			Room room = sfs.LastJoinedRoom;
			int indexSeat = getSeatIndexByPlayerId (user.PlayerId);
			cloneViewOtherPlayer (indexSeat, user);
		}
	}

	void onConnectionLost(BaseEvent e)
	{
		string reason = (string)e.Params["reason"];
		// Only a disconnect not marked MANUAL clears all listeners and returns to login.
		if(reason != ClientDisconnectionReason.MANUAL)
		{
			// Remove SFS2X listeners
			sfs.RemoveAllEventListeners();
			// Return to login scene
			UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
		}
	}

	private void processSFSNull(){
		// return login screen
		UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
	}

	private void viewUserOnDeck(){
		Room room = sfs.LastJoinedRoom;

		List<User> listUser = room.PlayerList;
		for (int i = 0; i < listUser.Count; i++) {
			User user = listUser [i];
			// This first pass must run before the second one: it builds the seat map. Otherwise
			// getSeatIndexByPlayerId would return 0 for every other user and place them all on the
			// local seat slot.
			if (user.IsItMe) {
				PlayerController playerCtrl = player.GetComponent<PlayerController> ();
				playerCtrl.isMoneyInDeck = true;
				playerCtrl.PlayerSmartFox = user;
				playerCtrl.viewInfo ();
				player.SetActive (true);

				genMapPlayerIdWithSeat (user.PlayerId);
				break;
			}
		}

		// clone user other 
		for (int i = 0; i < listUser.Count; i++) {
			User user = listUser [i];
			if (!user.IsItMe) {
				int indexSeat = getSeatIndexByPlayerId (user.PlayerId);
				cloneViewOtherPlayer (indexSeat, user);
			}
		}
	}

	// gen map player id with seat index
	private void genMapPlayerIdWithSeat(int playerIdUserMe){
		// Seat 0 is the local player; the next ids take seats 1 to maxUserOnDeck-1, wrapping past
		// maxUserOnDeck back to 1. Example with 5 seats and own id 4: 4→0, 5→1, 1→2, 2→3, 3→4.
		// Dictionary.Add throws on a duplicate key, so this must run only once per manager.
		mapPlayerIdWithSeat.Add (playerIdUserMe, 0);
		for (int i = 1; i < maxUserOnDeck; i++) {

			if (playerIdUserMe == maxUserOnDeck) {
				playerIdUserMe = 0;
			}

			mapPlayerIdWithSeat.Add ( ++playerIdUserMe, i);
		}
	}

	public int getSeatIndexByPlayerId(int playerId){
		int seatIndex = 0;
		// TryGetValue leaves seatIndex at 0 for an unmapped id, so unknown player ids resolve to
		// the local player's seat.
		mapPlayerIdWithSeat.TryGetValue (playerId, out seatIndex);
		return seatIndex;
	}

	// clone player other 
	private void cloneViewOtherPlayer(int indexSeat, User userOther){
		// Skips a user already cloned, so a user listed in viewUserOnDeck and also reported by an
		// enter event gets only one object.
		if (!mapUserOther.ContainsKey (userOther.Id)) {
			GameObject playerOtherCloned = Instantiate (playerPrefab);
			playerOtherCloned.name = "player_other_" + userOther.Id;
			playerOtherCloned.transform.position = getPosPlayerOther (indexSeat);
			// scale player other little to fix for deck
			playerOtherCloned.transform.localScale = HiloUtils.Scale_Player_Other;

			PlayerController playerController = playerOtherCloned.GetComponent<PlayerController> ();
			playerController.isMoneyInDeck = true;
			playerController.IndexSeat = indexSeat;
			playerController.PlayerSmartFox = userOther;
			playerController.viewInfo ();

			mapUserOther.Add (userOther.Id, playerOtherCloned);

			chatController.addUserToDeck (userOther.Id, playerOtherCloned);
		}

	}

	// get pos player other by index seat
	private Vector3 getPosPlayerOther(int index){
		Vector3 pos = Vector3.zero;

		List<Transform> listCurrentSeat = listTransformSeat5;
		if (maxUserOnDeck == 9) {
			listCurrentSeat = listTransformSeat;
		} else if (maxUserOnDeck == 7) {
			listCurrentSeat = listTransformSeat7;
		}
		// The seat lists for other players hold no entry for the local seat, so seat n reads
		// element n-1. For example, seat 3 in a 7-seat room reads listTransformSeat7[2]. Seat 0 or
		// an out-of-range seat leaves the world origin.
		if (index >= 1 && index <= listCurrentSeat.Count) {
			pos = listCurrentSeat [index - 1].position;
			// The avatar sits Delta_Y_Avatar below its anchor, and z is flattened to 0.
			pos.y -= HiloUtils.Delta_Y_Avatar;
			pos.z = 0;
		}


		return pos;
	}

	// get vector3 bank position by player id
	public Vector3 getPosBankByPlayerId(int playerId){
		int indexSeat = getSeatIndexByPlayerId (playerId);
		Vector3 pos = Vector3.zero;

		List<Transform> listCurrentSeat = listTranformBank5;
		if (maxUserOnDeck == 9) {
			listCurrentSeat = listTranformBank;
		} else if (maxUserOnDeck == 7) {
			listCurrentSeat = listTranformBank7;
		}
		// Bank anchors are indexed by seat directly, with element 0 for the local seat. An
		// out-of-range seat returns Vector3.zero.
		if (indexSeat >= 0 && indexSeat < listCurrentSeat.Count) {
			pos = listCurrentSeat [indexSeat].position;
			pos.z = 0;
		}

		return pos;
	}

	// get vector3 card position by player id
	public Vector3 getPosCardByPlayerId(int playerId){
		// Uses the same layout choice and bounds as getPosBankByPlayerId, but reads the card
		// anchors.
		int indexSeat = getSeatIndexByPlayerId (playerId);
		Vector3 pos = Vector3.zero;

		List<Transform> listCurrentSeat = listTranformCard5;
		if (maxUserOnDeck == 9) {
			listCurrentSeat = listTranformCard;
		} else if (maxUserOnDeck == 7) {
			listCurrentSeat = listTranformCard7;
		}
		if (indexSeat >= 0 && indexSeat < listCurrentSeat.Count) {
			pos = listCurrentSeat [indexSeat].position;
			pos.z = 0;
		}

		return pos;
	}

	// get vector3 chip position by player id
	public Vector3 getPosChipByPlayerId(int playerId){
		// Uses the same layout choice and bounds as getPosBankByPlayerId, but reads the chip
		// anchors.
		int indexSeat = getSeatIndexByPlayerId (playerId);
		Vector3 pos = Vector3.zero;

		List<Transform> listCurrentSeat = listTranformChip5;
		if (maxUserOnDeck == 9) {
			listCurrentSeat = listTranformChip;
		} else if (maxUserOnDeck == 7) {
			listCurrentSeat = listTranformChip7;
		}
		if (indexSeat >= 0 && indexSeat < listCurrentSeat.Count) {
			pos = listCurrentSeat [indexSeat].position;
			pos.z = 0;
		}

		return pos;
	}


	// start count down
	public void startCountDownUserNotDealer(float time){
		// find user has playerinfo is not dealer and isPlaying
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			// Users without playerInfo are skipped. Only non-dealers with isPlaying true start a
			// countdown, and other users with no clone are passed over silently.
			if (!user.ContainsVariable ("playerInfo")) {
				continue;
			}
			SFSObject objStatus = (SFSObject)user.GetVariable("playerInfo").Value;
			bool isDealer = objStatus.GetBool ("isDealer");
			bool isPlaying = objStatus.GetBool ("isPlaying");
			if (!isDealer) {
				if (isPlaying) {
					if (user.IsItMe) {
						// start count down by player 
						PlayerController playerCtrl = player.GetComponent<PlayerController> ();
						playerCtrl.loadCountDown (time);
					} else {
						GameObject userOther = getGameObjectUserOtherById (user.Id);
						if (userOther != null) {
							PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
							playerCtrl.loadCountDown (time);
						}
					}
				}
			}
		}
	}

	// start count down user player id
	public void startCountDownUserNotDealer(int playerId, float time){
		// Looks the user up by PlayerId, not by user Id; an unknown PlayerId returns with no
		// effect.
		User user = getUserByPlayerId (playerId);
		if (user == null) {
			return;
		}
		SFSObject objStatus = (SFSObject)user.GetVariable("playerInfo").Value;
		bool isDealer = objStatus.GetBool ("isDealer");
		bool isPlaying = objStatus.GetBool ("isPlaying");
		if (!isDealer) {
			if (isPlaying) {
				if (user.IsItMe) {
					// start count down by player 
					PlayerController playerCtrl = player.GetComponent<PlayerController> ();
					playerCtrl.loadCountDown (time);
				} else {
					GameObject userOther = getGameObjectUserOtherById (user.Id);
					if (userOther != null) {
						PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
						playerCtrl.loadCountDown (time);
					}
				}
			}
		}
	}

	// start count down user dealer
	public void startCountDownUserDealer(float time){
		// find user has playerinfo is dealer and isPlaying
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			if (user.ContainsVariable ("playerInfo")) {
				SFSObject objStatus = (SFSObject)user.GetVariable ("playerInfo").Value;
				bool isDealer = objStatus.GetBool ("isDealer");
				bool isPlaying = objStatus.GetBool ("isPlaying");
				// Breaks at the first playing dealer, so at most one dealer countdown is started.
				if (isDealer) {
					if (isPlaying) {
						if (user.IsItMe) {
							// start count down by player 
							PlayerController playerCtrl = player.GetComponent<PlayerController> ();
							playerCtrl.loadCountDown (time);
						} else {
							GameObject userOther = getGameObjectUserOtherById (user.Id);
							PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
							playerCtrl.loadCountDown (time);
						}
						break;
					}
				}
			}
		}
	}

	// stop count down user dealer
	public void stopCountDownUserDealer (){
		// find user has playerinfo is dealer
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			if (user.ContainsVariable ("playerInfo")) {
				SFSObject objStatus = (SFSObject)user.GetVariable ("playerInfo").Value;
				bool isDealer = objStatus.GetBool ("isDealer");
				// Matches on the dealer flag alone, without checking isPlaying, and stops at the
				// first match.
				if (isDealer) {
					if (user.IsItMe) {
						// stop count down by player 
						PlayerController playerCtrl = player.GetComponent<PlayerController> ();
						playerCtrl.stopCountDown ();
					} else {
						GameObject userOther = getGameObjectUserOtherById (user.Id);
						PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
						playerCtrl.stopCountDown ();
					}
					break;
				}
			}
		}
	}

	// stop count down user
	public void stopCountDown(User user){
		// Routes to the local player object or to the clone stored under the user's Id.
		if (user.IsItMe) {
			// stop count down by player 
			PlayerController playerCtrl = player.GetComponent<PlayerController> ();
			playerCtrl.stopCountDown ();
		} else {
			GameObject userOther = getGameObjectUserOtherById (user.Id);
			PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
			playerCtrl.stopCountDown ();
		}
	}

	/// <summary>
	/// Scans the current PlayerList linearly and returns null when no user holds that PlayerId.
	/// </summary>
	private User getUserByPlayerId(int playerId){
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			if (user.PlayerId == playerId) {
				return user;
			}
		}
		return null;
	}

	// stop count down user playerid
	public void stopCountDownByPlayerId(int playerId){
		User user = getUserByPlayerId (playerId);
		if (user != null) {
			stopCountDown (user);
		}
	}

	// stop count down all user
	public void stopCountDownAll(){
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			// Stops the countdown for every user in PlayerList, whether playing or not.
			stopCountDown (user);
		}
	}

	// get Vector3 position for main bank chip
	public Vector3 getPosMainChip(){
		// z is set to 0 to match the other position getters.
		Vector3 pos = this.tranformMainChip.position;
		pos.z = 0;
		return pos;
	}

	// get pos dealer
	public Vector3 getPosDealer(){
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		Vector3 pos = Vector3.zero;
		foreach (User user in listUser) {
			if (user.ContainsVariable ("playerInfo")) {
				SFSObject objStatus = (SFSObject)user.GetVariable ("playerInfo").Value;
				bool isDealer = objStatus.GetBool ("isDealer");
				bool isPlaying = objStatus.GetBool ("isPlaying");
				// There is no break here, so if several users are marked as a playing dealer, the
				// last one in PlayerList wins. If none is, the result is Vector3.zero. The
				// position is the object's own transform, with z not flattened.
				if (isDealer) {
					if (isPlaying) {
						if (user.IsItMe) {
							pos = player.transform.position;
						} else {
							GameObject userOther = getGameObjectUserOtherById (user.Id);
							pos = userOther.transform.position;
						}
					}
				}
			}
		}

		return pos;
	}

	// get pos player by player id
	public Vector3 getPosPlayerByPlayerId(int playerId){

		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		Vector3 pos = Vector3.zero;
		foreach (User user in listUser) {
			if (playerId == user.PlayerId) {
				if (user.IsItMe) {
					pos = player.transform.position;
				} else {
					GameObject userOther = getGameObjectUserOtherById (user.Id);
					if (userOther != null) {
						pos = userOther.transform.position;
					}
				}
				// The first matching user ends the search; a missing clone leaves Vector3.zero.
				break;
			}
		}

		return pos;
	}

	// update money by player id
	public void updateMoneyUser(int playerId){
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			if (user.PlayerId == playerId) {
				// Reads the long moneyIngame from playerInfo and the VIP user variable as an int,
				// then applies both to the same PlayerController.
				SFSObject objStatus = (SFSObject)user.GetVariable ("playerInfo").Value;
				long moneyIngame = objStatus.GetLong ("moneyIngame");

				int vip = (int)user.GetVariable(ConstantData.USER_VARIABLE_VIP).Value;
				if (user.IsItMe) {
					PlayerController playerCtrl = player.GetComponent<PlayerController> ();
					playerCtrl.updateMoneyWithAnimation (moneyIngame);
					playerCtrl.updateVip (vip);
				} else {
					GameObject userOther = getGameObjectUserOtherById (user.Id);
					if (userOther != null) {
						PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
						playerCtrl.updateMoneyWithAnimation (moneyIngame);
						playerCtrl.updateVip (vip);
					}
				}
				break;
			}
		}
	}

	// check dim lock user has isplaying = true
	// other dont playing dim
	public void processDimUserOnDeck(){
		List<User> listUser = sfs.LastJoinedRoom.PlayerList;
		foreach (User user in listUser) {
			if (!user.ContainsVariable ("playerInfo")) {
				continue;
			}
			SFSObject objStatus = (SFSObject)user.GetVariable("playerInfo").Value;
			bool isPlaying = objStatus.GetBool("isPlaying");
			// Users without playerInfo keep their current look. isPlaying false dims and true
			// undims, so one call refreshes the whole table.
			if (!isPlaying) {
				dimPlayer (user);
			}else{
				unDimPlayer (user);
			}
		}
	}

	// dim lock player
	private void dimPlayer(User user){
		// A null user is ignored, and users without a clone are skipped.
		if (user != null) {
			if (user.IsItMe) {
				PlayerController playerCtrl = player.GetComponent<PlayerController> ();
				playerCtrl.onDimPlayer ();
			} else {
				GameObject userOther = getGameObjectUserOtherById (user.Id);
				if (userOther != null) {
					PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
					playerCtrl.onDimPlayer ();
				}
			}
		}
	}

	// undim player
	private void unDimPlayer(User user){
		if (user != null) {
			if (user.IsItMe) {
				PlayerController playerCtrl = player.GetComponent<PlayerController> ();
				playerCtrl.onUnDimPlayer ();
			} else {
				GameObject userOther = getGameObjectUserOtherById (user.Id);
				if (userOther != null) {
					PlayerController playerCtrl = userOther.GetComponent<PlayerController> ();
					playerCtrl.onUnDimPlayer ();
				}
			}
		}
	}

	public void ResetRound(){
	}
}
