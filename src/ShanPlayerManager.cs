/*
 * Places and tracks the player avatars at a Shan table for the room last joined on the SmartFox
 * connection. Awake picks the 5-, 7- or 9-seat panel from the room's user limit. It then builds a
 * map from server player id to on-screen seat, with the local player at seat 0, and creates an
 * avatar object for every other user. The join and exit room events keep the avatar map and the
 * chat controller in step. Update calls ProcessEvents every frame, and that is where queued
 * SmartFox events reach those handlers. The public methods look users up by player id to return
 * seat-based positions, or to drive countdowns, money, VIP and dimming on each PlayerController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine.SceneManagement;

public class ShanPlayerManager : MonoBehaviour {
	SmartFox sfs;
	public GameObject player;
	public GameObject playerPrefab;
	/// <summary>
	/// Seat anchors for the other players in the 9-seat layout, followed by the 7 and 5 variants.
	/// These lists hold no entry for the local player, so getPosPlayerOther reads seat n from
	/// position n-1.
	/// </summary>
	public List<Transform> listTransformSeat;
	public List<Transform> listTransformSeat7;
	public List<Transform> listTransformSeat5;

	/// <summary>
	/// Unlike the seat anchors, the bank, card and chip anchors are indexed by seat directly, so
	/// position 0 belongs to the local player.
	/// </summary>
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
	/// Set from the room's MaxUsers in Awake. It selects the panel and the anchor lists, and it
	/// bounds the seat map.
	/// </summary>
	private int maxUserOnDeck = 5;

	/// <summary>
	/// Maps server player id to local seat index. genMapPlayerIdWithSeat fills it once.
	/// </summary>
	Dictionary<int, int> mapPlayerIdWithSeat;
	/// <summary>
	/// Maps SmartFox user id (not player id) to the avatar object made for each other user. The
	/// local player's object is never stored here.
	/// </summary>
	Dictionary<int, GameObject> mapUserOther;

	public int MaxUserOnDeck {
		get {
			return maxUserOnDeck;
		}

		set {
			maxUserOnDeck = value;
		}
	}

	public ChatController chatController;

	void Awake() {
		// Without an initialized connection the scene returns to login and sfs stays null. Start
		// then skips its work, and Update keeps requesting the login scene.
		if (SmartFoxConnection.IsInitialized) {
			sfs = SmartFoxConnection.Connection;
		} else {
			SceneManager.LoadScene("LoginScene");
			return;
		}

        //get max User
		maxUserOnDeck = sfs.LastJoinedRoom.MaxUsers;
		// A limit of exactly 5 or 7 shows that panel; any other limit shows the 9-seat panel.
		if(maxUserOnDeck == 5) {
			panelSeat5.SetActive(true);
			panelSeat7.SetActive(false);
			panelSeat9.SetActive(false);
		} else if(maxUserOnDeck == 7) {
			panelSeat5.SetActive(false);
			panelSeat7.SetActive(true);
			panelSeat9.SetActive(false);
		} else {
			panelSeat5.SetActive(false);
			panelSeat7.SetActive(false);
			panelSeat9.SetActive(true);
		}
		
		// Both maps must exist before the listeners are added and before viewUserOnDeck runs,
		// because viewUserOnDeck fills them.
		mapPlayerIdWithSeat = new Dictionary<int, int>();
		mapUserOther = new Dictionary<int, GameObject>();
		// Register callback delegate for message
		sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
		sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

		// send message add listen conncet lost
		ServerConnection.Instance.AddConnectionListener();

		viewUserOnDeck();
	}

	void Start() {
		if(sfs != null) {
			// Start runs after Awake, so the connection check has already happened. This registers
			// the local player's avatar with the chat controller under its user id.
			chatController.addUserToDeck(sfs.MySelf.Id, player);
		}
	}

	void Update() {
		if(sfs != null) {
			// SmartFox queues incoming events, and this call is where the join and exit handlers
			// registered in Awake are invoked.
			sfs.ProcessEvents();
		} else {
			processSFSNull();
		}
	}

	public void onClickSettingDeck() {
		DeckMenu.Instance.showHidePanel();
	}

	public void OnClickExitRoom() {		
		// If DeckMenu reports no reserved quit, the client sends the cancel-exit request;
		// otherwise it sends the exit request. Both go to the room extension with an empty
		// payload.
		if(!DeckMenu.Instance.IsReserveQuit) {			
			sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_REQUEST_CANCEL_EXIT_ROOM, new SFSObject(), sfs.LastJoinedRoom));
		} else {			
			sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_REQUEST_EXIT_ROOM, new SFSObject(), sfs.LastJoinedRoom));
		}
	}

	private void OnUserExitRoom(BaseEvent evt) {
		User user = (User)evt.Params["user"];
		// Only when the local player leaves a game room do they go to the lobby; leaving any other
		// kind of room does nothing here.
		if(user.IsItMe) {
			//exit room
			Room room = (Room)evt.Params["room"];
			if(room.IsGame) {
				SceneManager.LoadScene("HiloLobbyScene");
			}			

		} else {
			// remove obj
			if(mapUserOther.ContainsKey(user.Id)) {
				GameObject objRemove = mapUserOther[user.Id];
				if(objRemove != null) {
					PlayerController player = objRemove.GetComponent<PlayerController>();
					int seatRemove = player.IndexSeat;
					if(objRemove != null) {
						Destroy(objRemove);
					}
					mapUserOther.Remove(user.Id);
					chatController.removeUserOnDeck(user.Id);
				}
			}
		}
	}

	/// <summary>
	/// Returns null for the local player and for any user who has no avatar, so callers must check
	/// the result.
	/// </summary>
	public GameObject getGameObjectUserOtherById(int id) {
		if(mapUserOther.ContainsKey(id)) {
			return mapUserOther[id];
		}
		return null;
	}

	public GameObject getGameObjectPlayerMe() {
		return player;
	}

	private void OnUserJoinRoom(BaseEvent evt) {
		User user = (User)evt.Params["user"];
		if(!user.IsItMe) {
			Room room = sfs.LastJoinedRoom;
			// The seat comes from the map built around the local player's player id. A player id
			// that is not in the map yields seat 0.
			int index = getSeatIndexByPlayerId(user.PlayerId);
			cloneViewOtherPlayer(index, user);
		}
	}

	private void onConnectionLost(BaseEvent e) {
		string reason = (string)e.Params["reason"];
		// A manual disconnection is left alone. Any other reason clears every listener on the
		// shared connection and then loads the login scene.
		if(reason != ClientDisconnectionReason.MANUAL) {
			sfs.RemoveAllEventListeners();
			// Return to login scene
			SceneManager.LoadScene("LoginScene");
			return;
		}
	}

	private void processSFSNull() {
		SceneManager.LoadScene("LoginScene");
	}

	private void viewUserOnDeck() {
		Room room = sfs.LastJoinedRoom;
		List<User> userList = room.PlayerList;
		
		for (int i = 0; i < userList.Count; i++) {
			User sfsUser = userList[i];
           
			// The local player must be found first, because the seat map is built around their
			// player id and the second loop reads that map.
			if(sfsUser.IsItMe) {
				PlayerController playerController = player.GetComponent<PlayerController>();
				playerController.isMoneyInDeck = true;
				playerController.PlayerSmartFox = sfsUser;
				playerController.viewInfo();
				player.SetActive(true);
				genMapPlayerIdWithSeat(sfsUser.PlayerId);
				// The loop stops at the first user flagged as the local player.
				break;
			}
		}
		
        for (int i = 0; i < userList.Count; i++) {
			User sfsUser = userList[i];
			if(!sfsUser.IsItMe) {
				int index =  getSeatIndexByPlayerId(sfsUser.PlayerId);
				cloneViewOtherPlayer(index, sfsUser);
			}
		}
	}
	
	/// <summary>
	/// Assigns seat 0 to the local player and seats 1 to maxUserOnDeck-1 to the player ids that
	/// follow, wrapping from maxUserOnDeck back to 1. For example, with player id 3 and 5 seats the
	/// map is 3→0, 4→1, 5→2, 1→3, 2→4. Dictionary.Add throws on a repeated key, so this must run
	/// only once per map.
	/// </summary>
	private void genMapPlayerIdWithSeat(int playerIdUserMe) {
		mapPlayerIdWithSeat.Add(playerIdUserMe, 0);
		for(int i = 1; i < maxUserOnDeck; i++) {
			if(playerIdUserMe == maxUserOnDeck) {
				playerIdUserMe = 0;
			}
			mapPlayerIdWithSeat.Add( ++playerIdUserMe, i);
		}		
	}

	public int getSeatIndexByPlayerId(int playerId) {
		int seat = 0;
		// TryGetValue leaves seat at 0 when the id is missing, which is the same seat as the local
		// player.
		mapPlayerIdWithSeat.TryGetValue(playerId, out seat);
		return seat;
	}
	
	private void cloneViewOtherPlayer(int indexSeat, User userOther) {
		// A user who already has an avatar is skipped, so a repeated join event does not create a
		// second one.
		if(!mapUserOther.ContainsKey(userOther.Id)) {
			// hien thi player khac trong deck
			GameObject objOtherPlayerInDeck = Instantiate(playerPrefab);
			objOtherPlayerInDeck.name = "player_other_" + userOther.Id;
			// vi tri theo ghden
			objOtherPlayerInDeck.transform.position = getPosPlayerOther(indexSeat);

			objOtherPlayerInDeck.transform.localScale = HiloUtils.Scale_Player_Other;			
			
			PlayerController playerController = objOtherPlayerInDeck.GetComponent<PlayerController>();
			playerController.isMoneyInDeck = true;
			playerController.IndexSeat = indexSeat;
			playerController.PlayerSmartFox = userOther;
			playerController.viewInfo();
			mapUserOther.Add(userOther.Id, objOtherPlayerInDeck);
			chatController.addUserToDeck(userOther.Id, objOtherPlayerInDeck);
		}
	}

	/// <summary>
	/// Seat 0 is the local player, so seat n reads list position n-1, and seats outside 1..Count
	/// return Vector3.zero. The anchor is moved down by HiloUtils.Delta_Y_Avatar and flattened to z
	/// = 0.
	/// </summary>
	private Vector3 getPosPlayerOther(int index) {
		Vector3 pos = Vector3.zero;
		List<Transform> listTransformSeatTemp = listTransformSeat5;
		// A limit of 9 or 7 picks that list; any other value falls back to the 5-seat list.
		if(maxUserOnDeck == 9) {
			listTransformSeatTemp = listTransformSeat;
		} else if(maxUserOnDeck == 7) {
			listTransformSeatTemp = listTransformSeat7;
		}
		if(index >= 1 && index <= listTransformSeatTemp.Count) {
				pos = listTransformSeatTemp[index - 1].position;
				pos.y = pos.y - HiloUtils.Delta_Y_Avatar;
				pos.z = 0;
		}

		return pos;
	}

	/// <summary>
	/// Returns the bank anchor for a player's seat with z set to 0. It returns Vector3.zero when
	/// the seat is beyond the current layout's list.
	/// </summary>
	public Vector3 getPosBankByPlayerId(int playerId) {
		int seat = getSeatIndexByPlayerId(playerId);
		Vector3 pos = Vector3.zero;
		List<Transform> listTransformSeatTemp = listTranformBank5;
		if(maxUserOnDeck == 9) {
			listTransformSeatTemp = listTranformBank;
		} else if(maxUserOnDeck == 7) {
			listTransformSeatTemp = listTranformBank7;
		}
		if(seat >= 0 && seat < listTransformSeatTemp.Count) {
				pos = listTransformSeatTemp[seat].position;
				pos.z = 0;
		}

		return pos;
	}

	/// <summary>
	/// Uses the same seat lookup and layout choice as the bank position, applied to the card
	/// anchors.
	/// </summary>
	public Vector3 getPosCardByPlayerId(int playerId) {
		int seat = getSeatIndexByPlayerId(playerId);
		Vector3 pos = Vector3.zero;
		List<Transform> listTransformSeatTemp = listTranformCard5;
		if(maxUserOnDeck == 9) {
			listTransformSeatTemp = listTranformCard;
		} else if(maxUserOnDeck == 7) {
			listTransformSeatTemp = listTranformCard7;
		}
		if(seat >= 0 && seat < listTransformSeatTemp.Count) {
				pos = listTransformSeatTemp[seat].position;
				pos.z = 0;
		}

		return pos;
	}
	
	/// <summary>
	/// Uses the same seat lookup and layout choice as the bank position, applied to the chip
	/// anchors.
	/// </summary>
	public Vector3 getPosChipByPlayerId(int playerId) {
		int seat = getSeatIndexByPlayerId(playerId);
		Vector3 pos = Vector3.zero;
		List<Transform> listTransformSeatTemp = listTranformChip5;
		if(maxUserOnDeck == 9) {
			listTransformSeatTemp = listTranformChip;
		} else if(maxUserOnDeck == 7) {
			listTransformSeatTemp = listTranformChip7;
		}
		if(seat >= 0 && seat < listTransformSeatTemp.Count) {
				pos = listTransformSeatTemp[seat].position;
				pos.z = 0;
		}
		return pos;
	}

	/// <summary>
	/// Starts the countdown on every playing user who is not the dealer. Users without a playerInfo
	/// variable are skipped, and other users who have no avatar are passed over.
	/// </summary>
	public void startCountDownUserNotDealer(float time) {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{						
			if(!userInList.ContainsVariable("playerInfo")) {
				continue;
			}
			SFSObject playerInfo = (SFSObject) userInList.GetVariable("playerInfo").Value;
			bool isDealer = playerInfo.GetBool("isDealer");
			bool isPlaying = playerInfo.GetBool("isPlaying");
			if(!isDealer) {
					if(isPlaying) {
						if(userInList.IsItMe) {
							PlayerController playerController = player.GetComponent<PlayerController>();
							playerController.loadCountDown(time);
						} else {
							GameObject objUserOther = getGameObjectUserOtherById(userInList.Id);
							if(objUserOther != null) {
								PlayerController playerController = objUserOther.GetComponent<PlayerController>();
								playerController.loadCountDown(time);
							}
						}
					}
			}
		}
	}

	/// <summary>
	/// Starts the countdown only on the first playing dealer found, then stops looking.
	/// </summary>
	public void startCountDownUserDealer(float time) {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{			
			if(userInList.ContainsVariable("playerInfo")) {
				SFSObject playerInfo = (SFSObject) userInList.GetVariable("playerInfo").Value;
				bool isDealer = playerInfo.GetBool("isDealer");
				bool isPlaying = playerInfo.GetBool("isPlaying");
				if(isDealer) {
						if(isPlaying) {
							if(userInList.IsItMe) {
								PlayerController playerController = player.GetComponent<PlayerController>();
								playerController.loadCountDown(time);
							} else {
								GameObject objUserOther = getGameObjectUserOtherById(userInList.Id);
								PlayerController playerController = objUserOther.GetComponent<PlayerController>();
								playerController.loadCountDown(time);
							}
							break;
						}
				}
			}
		}
	}

	/// <summary>
	/// Stops the countdown of the first user marked as dealer, whether or not they are playing.
	/// </summary>
	public void stopCountDownUserDealer() {
        List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{			
			if(userInList.ContainsVariable("playerInfo")) {
				SFSObject playerInfo = (SFSObject) userInList.GetVariable("playerInfo").Value;
				bool isDealer = playerInfo.GetBool("isDealer");	
				if(isDealer) {
						if(userInList.IsItMe) {
							PlayerController playerController = player.GetComponent<PlayerController>();
							playerController.stopCountDown();
						} else {
							GameObject objUserOther = getGameObjectUserOtherById(userInList.Id);
							PlayerController playerController = objUserOther.GetComponent<PlayerController>();
							playerController.stopCountDown();
						}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Sends the call to the local player's controller, or to the other user's avatar found by user
	/// id.
	/// </summary>
	public void stopCountDown(User user) {
		if(user.IsItMe) {
			PlayerController playerController = player.GetComponent<PlayerController>();
			playerController.stopCountDown();
		} else {
			GameObject objUserOther = getGameObjectUserOtherById(user.Id);
			PlayerController playerController = objUserOther.GetComponent<PlayerController>();
			playerController.stopCountDown();
		}
	}

	/// <summary>
	/// Searches the room's players one by one and returns null when no one holds that player id.
	/// </summary>
	private User getUserByPlayerId(int playerId) {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{
			if(userInList.PlayerId == playerId) {
				return userInList;
			}
		}
		return null;
	}

	public void stopCountDownByPlayerId(int playerId) {
		User user = getUserByPlayerId(playerId);
		if(user != null) {
			stopCountDown(user);
		}
	}

	/// <summary>
	/// Stops the countdown on every user in the room's player list.
	/// </summary>
	public void stopCountDownAll() {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{
			stopCountDown(userInList);
		}
	}

	public Vector3 getPosMainChip() {
		Vector3 pos = tranformMainChip.position;
		pos.z = 0;
		return pos;
	}

	/// <summary>
	/// Returns the avatar position of the playing dealer. The loop does not break, so if several
	/// users qualify the last one wins, and Vector3.zero means none was found.
	/// </summary>
	public Vector3 getPosDealer() {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		Vector3 pos = Vector3.zero;
		foreach (User userInList in userList)
		{			
			if(userInList.ContainsVariable("playerInfo")) {
				SFSObject playerInfo = (SFSObject) userInList.GetVariable("playerInfo").Value;
				bool isDealer = playerInfo.GetBool("isDealer");
				bool isPlaying = playerInfo.GetBool("isPlaying");
				if(isDealer) {
						if(isPlaying) {
							if(userInList.IsItMe) {
								pos = player.transform.position;
							} else {
								GameObject objUserOther = getGameObjectUserOtherById(userInList.Id);
								pos = objUserOther.transform.position;
							}
						}
				}
			}
		}
		return pos;
	}

	/// <summary>
	/// Returns Vector3.zero when the player id is absent or when the other user has no avatar.
	/// </summary>
	public Vector3 getPosPlayerByPlayerId(int playerId) {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		Vector3 pos = Vector3.zero;
		foreach (User userInList in userList)
		{			
			if(playerId == userInList.PlayerId) {
				if(userInList.IsItMe) {
					pos = player.transform.position;
				} else {
					GameObject objUserOther = getGameObjectUserOtherById(userInList.Id);
					if(objUserOther != null) {
						pos = objUserOther.transform.position;
					}
				}
				break;
			}
		}
		return pos;
	}

	/// <summary>
	/// Reads moneyIngame from the user's playerInfo and the VIP user variable, then animates the
	/// money and updates the VIP on that user's avatar. Only the first user with the player id is
	/// updated.
	/// </summary>
	public void updateMoneyUser(int playerId) {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{			
			if(userInList.PlayerId == playerId) {
				SFSObject playerInfo = (SFSObject) userInList.GetVariable("playerInfo").Value;
				long money = playerInfo.GetLong("moneyIngame");
				int vip = (int) userInList.GetVariable(ConstantData.USER_VARIABLE_VIP).Value;

				if(userInList.IsItMe) {
					PlayerController playerController = player.GetComponent<PlayerController>();
					playerController.updateMoneyWithAnimation(money);
					playerController.updateVip(vip);
				} else {
					GameObject objUserOther = getGameObjectUserOtherById(userInList.Id);
					if(objUserOther != null) {
						PlayerController playerController = objUserOther.GetComponent<PlayerController>();
						playerController.updateMoneyWithAnimation(money);
						playerController.updateVip(vip);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Dims users whose playerInfo says they are not playing and undims those who are. Users
	/// without playerInfo keep their current look.
	/// </summary>
	public void processDimUserOnDeck() {
		List<User> userList = sfs.LastJoinedRoom.PlayerList;
		foreach (User userInList in userList)
		{			
			if(!userInList.ContainsVariable("playerInfo")) {
				continue;
			}
			SFSObject playerInfo = (SFSObject) userInList.GetVariable("playerInfo").Value;
			bool isPlaying = playerInfo.GetBool("isPlaying");
			if(!isPlaying) {
				dimPlayer(userInList);				
			} else {
				unDimPlayer(userInList);
			}
		}
	}

	private void dimPlayer(User user) {
		if(user != null) {
			if(user.IsItMe) {
				PlayerController playerController = player.GetComponent<PlayerController>();
				playerController.onDimPlayer();
			} else {
				GameObject objUserOther = getGameObjectUserOtherById(user.Id);
				if(objUserOther != null) {
					PlayerController playerController = objUserOther.GetComponent<PlayerController>();
					playerController.onDimPlayer();
				}
			}
		}		
	}

	private void unDimPlayer(User user) {
		if(user != null) {			
			if(user.IsItMe) {
				PlayerController playerController = player.GetComponent<PlayerController>();
				playerController.onUnDimPlayer();
			} else {
				GameObject objUserOther = getGameObjectUserOtherById(user.Id);
				if(objUserOther != null) {
					PlayerController playerController = objUserOther.GetComponent<PlayerController>();
					playerController.onUnDimPlayer();
				}
			}
		}		
	}

	public void ResetRound() {
	}

}
