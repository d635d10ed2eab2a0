/*
 * Places and tracks the avatars of everyone in the joined SmartFox game room, and answers position
 * and per-player requests for other table code. Awake picks the 5, 7 or 9 seat panel from the
 * room's MaxUsers. It builds a PlayerId-to-local-seat map that puts the local user at seat 0, then
 * creates an avatar for each other user, keyed by SmartFox user Id. Join and exit events add and
 * remove avatars afterwards, and Update pumps the SmartFox event queue that delivers them. The
 * remaining public methods walk the room's player list, read each user's playerInfo variable and
 * forward countdown, dimming and money updates to the matching PlayerController.
 */
using System;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Sfs2X.Requests;

namespace samgong
{
    public class SamgongPlayerManager : MonoBehaviour
    {


        /// <summary>
        /// Taken from the shared connection in Awake. It stays null when no connection exists,
        /// which makes Update send the user to the login scene.
        /// </summary>
        private SmartFox sfs;
        /// <summary>
        /// The local user's avatar, already in the scene. It is reused rather than instantiated,
        /// and its seat index in mapPlayerIdWithSeat is 0.
        /// </summary>
        public GameObject player;
        public GameObject playerPrefab;
        /// <summary>
        /// Avatar anchors for other players on the 9-seat table, read with a 1-based seat index.
        /// The 7 and 5 lists serve the smaller tables.
        /// </summary>
        public List<Transform> listTransformSeat;
        public List<Transform> listTransformSeat7;
        public List<Transform> listTransformSeat5;
        //bank
        public List<Transform> listTranformBank;
        /// <summary>
        /// The bank, card and chip anchor lists take the 0-based seat index, so entry 0 belongs to
        /// the local player. Each list must cover every seat of its table size, or the lookup falls
        /// back to the zero vector.
        /// </summary>
        public List<Transform> listTranformBank7;
        public List<Transform> listTranformBank5;

        //card
        public List<Transform> listTranformCard;
        public List<Transform> listTranformCard7;
        public List<Transform> listTranformCard5;
        //chips
        public List<Transform> listTranformChip;
        public List<Transform> listTranformChip7;
        public List<Transform> listTranformChip5;

        public GameObject panelSeat9;
        public GameObject panelSeat7;
        public GameObject panelSeat5;

        public Transform tranformMainChip;
        /// <summary>
        /// Maps a SmartFox PlayerId to the seat index as seen from this client. 0 is the local
        /// user, and 1 and up go round the table from there.
        /// </summary>
        private Dictionary<int, int> mapPlayerIdWithSeat;

        /// <summary>
        /// Avatars of other users keyed by SmartFox user Id, not PlayerId. Entries are added on
        /// join and removed on exit.
        /// </summary>
        private Dictionary<int, GameObject> mapUserOther;

        public ChatController chatController;

        /// <summary>
        /// Seat count of the table. The default 5 is replaced by the room's MaxUsers in Awake, and
        /// it drives the panel choice, the seat wrapping and the anchor lists.
        /// </summary>
        private int maxUserOnDeck = 5;

        // Use this for initialization
        void Awake()
        {
            if(SmartFoxConnection.IsInitialized)
            {
                sfs = SmartFoxConnection.Connection;
            }
            else
            {
                // Without a live connection there is no room to show. The return skips the rest of
                // setup, so the maps stay null and no listeners are added.
                SceneManager.LoadScene("LoginScene");
                return;
            }
            maxUserOnDeck = sfs.LastJoinedRoom.MaxUsers;
            // Exactly 5 or 7 picks that panel. Any other MaxUsers value shows the 9-seat panel.
            if (maxUserOnDeck == 5)
            {
                panelSeat5.SetActive(true);
                panelSeat7.SetActive(false);
                panelSeat9.SetActive(false);
            }else if(maxUserOnDeck == 7)
            {
                panelSeat5.SetActive(false);
                panelSeat7.SetActive(true);
                panelSeat9.SetActive(false);
            }
            else
            {
                panelSeat5.SetActive(false);
                panelSeat7.SetActive(false);
                panelSeat9.SetActive(true);
            }
            mapPlayerIdWithSeat = new Dictionary<int, int>();
            mapUserOther = new Dictionary<int, GameObject>();

            // These listeners keep the avatars in sync with later joins and exits, after the
            // initial draw below.
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

            ServerConnection.Instance.AddConnectionListener();

            viewUserOnDeck();
        }

        private void Start()
        {
            if (sfs != null)
            {
                // Registers the local avatar with the chat under the user's own SmartFox Id, the
                // same kind of key cloneViewOtherPlayer uses for other players.
                chatController.addUserToDeck(sfs.MySelf.Id, player);
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            if (sfs != null)
            {
                // Dispatches the SmartFox events queued since the last frame to the listeners
                // added in Awake.
                sfs.ProcessEvents();
            }
            else
            {
                // Awake already requested the login scene in this case. This repeats the request
                // each frame until the scene switches.
                processSFSNull();
            }
        }

        public void onClickSettingDeck()
        {
            DeckMenu.Instance.showHidePanel();
        }
        public void OnClickExitRoom()
        {
            // With DeckMenu's reserve-quit flag cleared, the server is told to cancel a pending
            // exit. With the flag set, an exit is requested.
            if (!DeckMenu.Instance.IsReserveQuit)
            {
                sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_REQUEST_CANCEL_EXIT_ROOM, new SFSObject(), sfs.LastJoinedRoom));
            }
            else
            {
                sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_REQUEST_EXIT_ROOM, new SFSObject(), sfs.LastJoinedRoom));
            }
        }
 
        private void OnUserExitRoom(BaseEvent evt)
        {

            User userOther = (User)evt.Params["user"];
            // When the local user leaves a game room, the client unsubscribes from that room's
            // group and returns to the game list. Leaving a non-game room does nothing here.
            if(userOther.IsItMe)
            {
                Room room = (Room)evt.Params["room"];
                if(room.IsGame)
                {
                    String groupId = room.GroupId;
                    ISFSObject parametersAction = new SFSObject();
                    parametersAction.PutUtfString("groupId", groupId);
                    sfs.Send(new ExtensionRequest(ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE, parametersAction));
                    SceneManager.LoadScene("ListGameScene");
                }
               
            }
           else if (mapUserOther.ContainsKey(userOther.Id))
            {
                // Destroy player GameObject
                GameObject objRemove = mapUserOther[userOther.Id];
                // The avatar is destroyed and the entry is removed from both the map and the chat
                // list, so a later rejoin with the same Id creates a fresh avatar.
                if (objRemove != null)
                {
                    PlayerController playerController = objRemove.GetComponent<PlayerController>();
                    int  indexSeat = playerController.IndexSeat;


                    if (objRemove != null)
                        Destroy(objRemove);
                    mapUserOther.Remove(userOther.Id);
                    chatController.removeUserOnDeck(userOther.Id);
                }
            }
        }

        /// <summary>
        /// Returns null for unknown Ids, including the local user's, because the local avatar is
        /// kept in player instead.
        /// </summary>
        public GameObject getGameObjectUserOtherById(int id)
        {
            if (mapUserOther.ContainsKey(id))
            {
                return mapUserOther[id];
            }
            return null;
        }

        public GameObject getGameObjectPlayerMe()
        {
            return player;
        }

        //Được gọi khi người chơi khác được join deck
        // user là biến chứa thông tin người mới join
        private void OnUserJoinRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];

            // The local user was already drawn in Awake, so only other users get a cloned avatar.
            // Their seat comes from the map built around the local PlayerId.
            if (!user.IsItMe)
            {
                Room room = sfs.LastJoinedRoom;
                int indexSeat = getSeatIndexByPlayerId(user.PlayerId);
                cloneViewOtherPlayer(indexSeat, user);
            }
        }

        private void onConnectionLost(BaseEvent e)
        {
            String reason = (String)e.Params["reason"];
            // A manual disconnect is ignored. Any other reason clears every listener before
            // returning to login.
            if(reason!= ClientDisconnectionReason.MANUAL)
            {
                sfs.RemoveAllEventListeners();
                SceneManager.LoadScene("LoginScene");
            }
            
        }

        private void processSFSNull()
        {
            SceneManager.LoadScene("LoginScene");
        }
        /// <summary>
        /// Draws everyone already in the room in two passes. The first pass must find the local
        /// user and build the seat map first, because getSeatIndexByPlayerId returns 0 for every
        /// PlayerId until the map exists. Seat 0 has no anchor for other players.
        /// </summary>
        private void viewUserOnDeck()
        {
            Room room = sfs.LastJoinedRoom;
            List<User> lstUserInRoom = room.PlayerList;

            // Quét để tạo SeatIndex cho từng user dựa vào PlayerId
            for (int i = 0; i < lstUserInRoom.Count; i++)
            {
                User userMe = lstUserInRoom[i];
                if (userMe.IsItMe)
                {
                    PlayerController playerController = player.GetComponent<PlayerController>();

                    // The local avatar is set to show in-room money, and it is activated only
                    // after its info has been filled in.
                    playerController.isMoneyInDeck = true;
                    playerController.PlayerSmartFox = userMe;
                    playerController.viewInfo();

                    player.SetActive(true);
                    genMapPlayerIdWithSeat(userMe.PlayerId);

                    break;
                }
            }

            for (int i = 0; i < lstUserInRoom.Count; i++)
            {
                User userOther = lstUserInRoom[i];
                if (!userOther.IsItMe)
                {
                    int indexSeat = getSeatIndexByPlayerId(userOther.PlayerId);
                    cloneViewOtherPlayer(indexSeat, userOther);
                }
            }

        }
        private void genMapPlayerIdWithSeat(int playerIdUserMe)
        {
            // Seats go to PlayerIds in increasing order after the local user's own, wrapping from
            // maxUserOnDeck back to 1. With 5 seats and local PlayerId 3, the map becomes 3 to 0,
            // 4 to 1, 5 to 2, 1 to 3, 2 to 4. Dictionary.Add throws on a repeated key, so this
            // must run only once per map.
            mapPlayerIdWithSeat.Add(playerIdUserMe, 0);

            // Ta sẽ tạo ra 1 list số có vị trí bằng vị trí seat client về nó (trừ 1 đi vì đã bỏ mình vào list đầu tiên)
            for (int i = 1; i < maxUserOnDeck; i++)
            {
                // Nếu số lớn nhất đã tới số ghế tối đa thì quay lại từ 0
                if (playerIdUserMe == maxUserOnDeck )
                {
                    playerIdUserMe = 0;
                }

                // The reset to 0 just above, followed by this pre-increment, makes the PlayerId
                // after maxUserOnDeck become 1.
                mapPlayerIdWithSeat.Add(++playerIdUserMe, i);
            }
        }
        public int getSeatIndexByPlayerId(int playerId)
        {
            int indexSeat = 0;
            // TryGetValue leaves 0 for an unmapped PlayerId, so such a player gets the same index
            // as the local user.
            mapPlayerIdWithSeat.TryGetValue(playerId, out indexSeat);

            return indexSeat;
        }
        /// <summary>
        /// Vẽ người chơi khác xung quanh bàn, dựa theo indexSeat
        /// Số seat theo index dựa vào bàn 9,7,5 user
        /// </summary>
        /// <param name="indexSeat"></param>
        private void cloneViewOtherPlayer(int indexSeat, User userOther)
        {

            // Skips users who already have an avatar, so a repeated join event, or one overlapping
            // the initial draw, does not create a second one.
            if (!mapUserOther.ContainsKey(userOther.Id))
            {

                GameObject cloneUserOther = GameObject.Instantiate(playerPrefab);
             
                cloneUserOther.name = "player_other_" + userOther.Id;
                // For seat 0 or an out-of-range seat, getPosPlayerOther returns the zero vector.
                cloneUserOther.transform.position = getPosPlayerOther(indexSeat);
                cloneUserOther.transform.localScale = HiloUtils.Scale_Player_Other;
                PlayerController playerController = cloneUserOther.GetComponent<PlayerController>();
                playerController.isMoneyInDeck = true;
                playerController.IndexSeat = indexSeat;
                playerController.PlayerSmartFox = userOther;

                playerController.viewInfo();


                mapUserOther.Add(userOther.Id, cloneUserOther);
                chatController.addUserToDeck(userOther.Id, cloneUserOther);
            }

        }

        private Vector3 getPosPlayerOther(int index)
        {
            Vector3 posPlayer = Vector3.zero;
            // Table sizes other than 9 or 7 fall back to the 5-seat anchors.
            List<Transform> listPos = listTransformSeat5;
            if (maxUserOnDeck == 9)
                listPos = listTransformSeat;
            else if (maxUserOnDeck == 7)
                listPos = listTransformSeat7;
            // Other players' seats start at 1 because seat 0 is the local player, whose anchor is
            // not in these lists. For example, seat 2 reads listPos[1]. Any index outside 1 to
            // Count returns the zero vector.
            if (index >= 1 && index <= listPos.Count)
            {
                posPlayer = listPos[index - 1].position;
                // The avatar sits below its anchor by HiloUtils.Delta_Y_Avatar and is flattened to
                // z 0.
                posPlayer.y -= HiloUtils.Delta_Y_Avatar;
                posPlayer.z = 0;
            }

            return posPlayer;
        }
        /// <summary>
        /// Lấy vị trí trang trí bank 
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public Vector3 getPosBankByPlayerId(int playerId)
        {
            int index = getSeatIndexByPlayerId(playerId);
            Vector3 posPlayer = Vector3.zero;
            List<Transform> listPos = listTranformBank5;
            if (maxUserOnDeck == 9)
                listPos = listTranformBank;
            else if (maxUserOnDeck == 7)
                listPos = listTranformBank7;
            // Here the index is used directly, so seat 0 reads the first anchor. Unmapped
            // PlayerIds also resolve to 0 and land there.
            if (index >= 0 && index < listPos.Count)
            {
                posPlayer = listPos[index].position;
                posPlayer.z = 0;
            }

            return posPlayer;
        }
        /// <summary>
        /// Lấy vị trí trang trí card
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public Vector3 getPosCardByPlayerId(int playerId)
        {
            int index = getSeatIndexByPlayerId(playerId);
            Vector3 posPlayer = Vector3.zero;
            List<Transform> listPos = listTranformCard5;
            if (maxUserOnDeck == 9)
                listPos = listTranformCard;
            else if (maxUserOnDeck == 7)
                listPos = listTranformCard7;
            // Same 0-based lookup and zero-vector fallback as the bank anchors, with the same
            // table-size choice.
            if (index >= 0 && index < listPos.Count)
            {
                posPlayer = listPos[index].position;
                posPlayer.z = 0;
            }

            return posPlayer;
        }


        /// <summary>
        /// Lấy vị trí trang trí chip
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public Vector3 getPosChipByPlayerId(int playerId)
        {
            int index = getSeatIndexByPlayerId(playerId);
            Vector3 posPlayer = Vector3.zero;
            List<Transform> listPos = listTranformChip5;
            if (maxUserOnDeck == 9)
                listPos = listTranformChip;
            else if (maxUserOnDeck == 7)
                listPos = listTranformChip7;
            if (index >= 0 && index < listPos.Count)
            {
                posPlayer = listPos[index].position;
                posPlayer.z = 0;
            }

            return posPlayer;
        }
        public void startCountDownUserNotDealer(float time)
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                // Users without a playerInfo variable are skipped. Of the rest, only playing
                // non-dealers get the timer, and other users with no avatar are passed over.
                if (!user.ContainsVariable("playerInfo"))
                {
                    continue;
                }
                SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                bool isDealer = playerInfo.GetBool("isDealer");
                bool isPlaying = playerInfo.GetBool("isPlaying");
                if (!isDealer)
                {
                    if (isPlaying)
                    {
                        if(user.IsItMe)
                        {
                            PlayerController playerController = player.GetComponent<PlayerController>();
                            playerController.loadCountDown(time);
                        }
                        else
                        {
                            GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);

                            if (gameObjPlayer != null)
                            {
                                PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                                playerController.loadCountDown(time);
                            }
                        }
                    }
                }
            }
        }
        public void startCountDownUserDealer(float time)
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                if (user.ContainsVariable("playerInfo"))
                {
                    SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                    bool isDealer = playerInfo.GetBool("isDealer");
                    bool isPlaying = playerInfo.GetBool("isPlaying");
                    if (isDealer)
                    {
                        if (isPlaying)
                        {
                            if(user.IsItMe)
                            {
                                PlayerController playerController = player.GetComponent<PlayerController>();
                                playerController.loadCountDown(time);
                            }
                            else
                            {
                                GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);
                                PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                                playerController.loadCountDown(time);
                            }
                            // Stops at the first playing dealer, so at most one countdown starts.
                            break;
                               
                        }
                    }
                }
            }
        }

        public void stopCountDownUserDealer()
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                if (user.ContainsVariable("playerInfo"))
                {
                    SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                    bool isDealer = playerInfo.GetBool("isDealer");
                    // isPlaying is not checked here, so the first user flagged as dealer is
                    // stopped whether or not they are in the round.
                    if (isDealer)
                    {
                        if (user.IsItMe)
                        {
                            PlayerController playerController = player.GetComponent<PlayerController>();
                            playerController.stopCountDown();
                        }
                        else
                        {
                            GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);
                            PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                            playerController.stopCountDown();
                        }

                        break;

                    }
                }
            }
        }

        public void stopCountDown(User user)
        {
            if (user.IsItMe)
            {
                PlayerController playerController = player.GetComponent<PlayerController>();
                playerController.stopCountDown();
            }
            else
            {
                GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);
                PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                playerController.stopCountDown();
            }
        }

        /// <summary>
        /// Linear search of the room's player list that returns the first match. The result is null
        /// when no user holds that PlayerId, which stopCountDownByPlayerId treats as nothing to
        /// stop.
        /// </summary>
        private User getUserByPlayerId(int playerId)
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                if (user.PlayerId == playerId)
                {
                    return user;
                }
            }
            return null;
        }

        public void stopCountDownByPlayerId(int playerId)
        {
            User user = getUserByPlayerId(playerId);
            if (user != null)
            {
                stopCountDown(user);
            }
        }
        public void stopCountDownAll()
        {
            // Calls stopCountDown for every entry in the player list, the local user included.
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                stopCountDown(user);
            }
        }

        public Vector3 getPosMainChip()
        {

            Vector3 posChip = tranformMainChip.position;
            // z is zeroed, as the other position helpers in this class do.
            posChip.z = 0;
            return posChip;
        }

        public Vector3 getPosDealer()
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            Vector3 posDealer = Vector3.zero;
            // The loop has no break, so when several users are flagged as playing dealers, the
            // last one's position wins. With none, the zero vector is returned.
            foreach (User user in lstUser)
            {
                if (user.ContainsVariable("playerInfo"))
                {
                    SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                    bool isDealer = playerInfo.GetBool("isDealer");
                    bool isPlaying = playerInfo.GetBool("isPlaying");
                    if (isDealer)
                    {
                        if (isPlaying)
                        {
                            if(user.IsItMe)
                            {
                                posDealer = player.transform.position;
                            }
                            else
                            {
                                GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);
                                posDealer = gameObjPlayer.transform.position;
                            }
                        }
                    }
                }
            }
            return posDealer;
        }
        public Vector3 getPosPlayerByPlayerId(int playerId)
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            Vector3 posPlayer = Vector3.zero;
            foreach (User user in lstUser)
            {
                // Returns the zero vector when no user has that PlayerId or when the other user's
                // avatar is missing.
                if(playerId == user.PlayerId)
                {
                    if(user.IsItMe)
                    {
                        posPlayer = player.transform.position;
                    }
                    else
                    {
                        GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);
                        if (gameObjPlayer != null)
                        {
                            posPlayer = gameObjPlayer.transform.position;
                        }
                    }
                    break;
                }
            }

            return posPlayer;
        }
        public void updateMoneyUser(int playerId)
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                if (user.PlayerId == playerId)
                {
                    // Reads the in-game balance from playerInfo and the VIP level from its user
                    // variable, then animates the balance change on the matching avatar. Only the
                    // first user with that PlayerId is updated.
                    SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                    long coinInRoom = playerInfo.GetLong("moneyIngame");
                    int viplevel = (int)user.GetVariable(ConstantData.USER_VARIABLE_VIP).Value;
                    if(user.IsItMe)
                    {
                        PlayerController playerController = player.GetComponent<PlayerController>();
                        playerController.updateMoneyWithAnimation(coinInRoom);
                        playerController.updateVip(viplevel);
                    }
                    else
                    {
                        GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);

                        if (gameObjPlayer != null)
                        {
                            PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                            playerController.updateMoneyWithAnimation(coinInRoom);
                            playerController.updateVip(viplevel);
                        }
                    }
                    break;
                }
            }

        }

        public void processDimUserOnDeck()
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                if (!user.ContainsVariable("playerInfo"))
                {
                    continue;
                }
                SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                bool isPlaying = playerInfo.GetBool("isPlaying");
                // Players outside the current round are dimmed and players in it are restored.
                // Users without playerInfo keep their current look.
                if (!isPlaying)
                {
                    dimPlayer(user);
                }
                else
                {
                    unDimPlayer(user);
                }
            }

        }

        /// <summary>
        /// Same lookup as getUserByPlayerId, exposed publicly. Returns null when no user matches.
        /// </summary>
        public User getUserSFSbyPlayerId(int playerId)
        {
            List<User> lstUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in lstUser)
            {
                if (playerId == user.PlayerId)
                {
                    return user;
                }
            }
            return null;
        }
        private void dimPlayer(User user)
        {
            // A null user is ignored, and another user without an avatar is skipped as well.
            if(user!=null)                                                                                                                                      
            {
                if (user.IsItMe)
                {
                    PlayerController playerController = player.GetComponent<PlayerController>();
                    playerController.onDimPlayer();
                }
                else
                {
                    GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);

                    if (gameObjPlayer != null)
                    {
                        PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                        playerController.onDimPlayer();
                    }
                }
            }
        
        }

        private void unDimPlayer(User user)
        {
            if (user != null)
            {
                if (user.IsItMe)
                {
                    PlayerController playerController = player.GetComponent<PlayerController>();
                    playerController.onUnDimPlayer();
                }
                else
                {
                    GameObject gameObjPlayer = getGameObjectUserOtherById(user.Id);

                    if (gameObjPlayer != null)
                    {
                        PlayerController playerController = gameObjPlayer.GetComponent<PlayerController>();
                        playerController.onUnDimPlayer();
                    }
                }
            }
        }
        public void ResetRound()
        {
        }
    }
}
