/*
 * Seats the players of the last joined SmartFox room at the table and keeps their avatars in sync.
 * Awake lays out everyone already present. After that, user enter and exit room events clone
 * avatars from playerPrefab or destroy them, and Update must call ProcessEvents for those
 * callbacks to fire. Seats 1 to 8 are table positions, later seats go to an off-table point, and
 * the excess over eight is counted in tx_totalUserHide. Every avatar is also registered with
 * chatController so chat and emojis can find it, and money and position lookups go through
 * mapUserOther keyed by user id.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerBauCuaController : MonoBehaviour {

    private SmartFox sfs;

    public GameObject player;

    /** Prefab cloned for each other user*/
    public GameObject playerPrefab;

    /** List trans position seat for user*/
    public List<Transform> listTransformSeat;

    public ChatController chatController;

    public Transform transPosUserGroup;

    /**
   * map userid 
   * value: player game object
   **/
    private Dictionary<int, GameObject> mapUserOther;

    /// <summary>
    /// Seat indexes, counted from 1, that other players occupy now. getIndexSeatUser hands out the
    /// lowest index not in this list.
    /// </summary>
    private List<int> listSeatUsed;


    /// <summary>
    /// Position given to players seated beyond index 8, away from the visible seats.
    /// </summary>
    private Vector3 posUserOutDeck = new Vector3(-30, -8, 0);

    /* List user out deck*/
    private List<int> listUserOutDeck = new List<int>();

    /// <summary>
    /// Shows how many other players exceed the eight visible seats.
    /// </summary>
    public Text tx_totalUserHide;

    private void Awake()
    {
        // Without an initialized connection the scene returns to login, and no lists or listeners
        // are set up.
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("LoginScene");
            return;
        }


        listSeatUsed = new List<int>();
        mapUserOther = new Dictionary<int, GameObject>();

        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

        ServerConnection.Instance.AddConnectionListener();


        // view player on deck
        viewUserOnDeck();
    }

    // Use this for initialization
    void Start () {
        if (sfs == null)
        {
            return;
        }
        // Registers the local avatar with the chat controller under the local user id, so emojis
        // thrown at this user have a target.
        chatController.addUserToDeck(sfs.MySelf.Id, player);
	}

    void Update()
    {
        /** Handle event from extension server*/
        if (sfs != null)
        {
            // SmartFox queues callbacks until ProcessEvents runs, so the join and exit handlers
            // only fire from this per-frame call.
            sfs.ProcessEvents();
        }
    }

    private void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
            sfs.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        }
    }

    /** handle event user exit room*/
    private void OnUserExitRoom(BaseEvent evt)
    {
        // A leave by the local user is ignored here. For anyone else the seat is freed, the avatar
        // is destroyed and unregistered from chat, and the hidden count is recomputed.
        User user = (User)evt.Params["user"];

        if (user.IsItMe)
        {
        }
        else
        {
            if (mapUserOther.ContainsKey(user.Id))
            {
                GameObject playerOtherObj = mapUserOther[user.Id];
                if (playerOtherObj != null)
                {
                    PlayerController playerCon = playerOtherObj.GetComponent<PlayerController>();
                    // The seat is read before Destroy so it can go back to the free pool for the
                    // next player who joins.
                    int indexSeatRemove = playerCon.IndexSeat;

                    // free the seat for the next player
                    if (listSeatUsed.Contains(indexSeatRemove))
                    {
                        listSeatUsed.Remove(indexSeatRemove);
                    }

                    if (listUserOutDeck.Contains(user.Id))
                    {
                        listUserOutDeck.Remove(user.Id);
                    }

                    // destroy game-object player other
                    if (playerOtherObj != null)
                    {
                        Destroy(playerOtherObj);
                    }
                    // Removing the id from both maps keeps later money updates and chat lookups
                    // from reaching the destroyed object.
                    mapUserOther.Remove(user.Id);
                    chatController.removeUserOnDeck(user.Id);

                    // The hidden count is the number of players beyond eight. For example, 11
                    // remaining others shows 3, and 8 or fewer shows 0.
                    if (mapUserOther.Count > 8)
                    {
                        int hiddenCount = mapUserOther.Count - 8;
                        this.tx_totalUserHide.text = hiddenCount + "";
                    }
                    else
                    {
                        this.tx_totalUserHide.text = "0";
                    }
                }

                
            }
        }

    }

    /// <summary>
    /// Expects a nested "data" object with an int "lobby". Only the EXIT_ROOM_SCENE_LIST_GAME value
    /// loads ListGameScene, and any other value leaves the scene as it is.
    /// </summary>
    public void userMeExitRoom(SFSObject dataObject) {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        int lobbyAfter = dataResponse.GetInt("lobby");
        if (lobbyAfter == HiloUtils.EXIT_ROOM_SCENE_LIST_GAME) {
            SceneManager.LoadScene("ListGameScene");
        }
    }

    /**
   * view user on Deck
   * **/
    private void viewUserOnDeck() {
        // Walks the room's player list once. The local user fills the pre-placed player object,
        // and every other user takes the lowest free seat in list order.
        Room rm = sfs.LastJoinedRoom;
        List<User> userPlayerList = rm.PlayerList;

        for (int i = 0; i < userPlayerList.Count; i++) {
            User user = userPlayerList[i];
            if (user.IsItMe) {
                PlayerController playerCon = player.GetComponent<PlayerController>();
                // part self
                playerCon.PlayerSmartFox = user;
                playerCon.viewInfo();
                player.SetActive(true);   
            }
            else
            {
                // part other
                int indexSeat = getIndexSeatUser();
                cloneViewOtherPlayer(indexSeat, user);
            }
        }
    }

    /*
   * handle event call back user join to room
   * **/
    private void OnUserJoinRoom(BaseEvent evt)
    {
        // Only other users get a clone, because the local avatar is set up once in viewUserOnDeck.
        User user = (User)evt.Params["user"];
        if (!user.IsItMe)
        {
            // find seat and sit down
            int indexSeat = getIndexSeatUser();
            cloneViewOtherPlayer(indexSeat, user);
        }
    }

    public void onClickSettingDeck()
    {
        DeckMenu.Instance.showHidePanel();
    }

    /** Logic exit room*/
    public void OnClickExitRoom()
    {
        // The exit request goes out only when DeckMenu reports IsReserveQuit. It carries an empty
        // SFSObject and targets the last joined room.
        if (!DeckMenu.Instance.IsReserveQuit) return;
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_REQUEST_EXIT_ROOM, new SFSObject(), sfs.LastJoinedRoom));
    }

    /** find index seat null*/
    private int getIndexSeatUser()
    {
        // Returns the lowest seat from 1 to 19 that is not in listSeatUsed. If all 19 are taken it
        // returns 0, which getPosPlayerOther turns into the zero vector.
        int index = 0;

        for (int i = 1; i <= 19; i++)
        {
            if (!listSeatUsed.Contains(i))
            {
                index = i;
                break;
            }
        }
        return index;
    }

    private void cloneViewOtherPlayer(int indexSeat, User userOther)
    {
        // A user already in mapUserOther is skipped, so a repeated join leaves seats, counts and
        // objects unchanged.
        if (!mapUserOther.ContainsKey(userOther.Id))
        {
            GameObject playerOtherGameObject = Instantiate(playerPrefab);
            playerOtherGameObject.name = "player_other_" + userOther.Id;

            // calculator position
            playerOtherGameObject.transform.position = getPosPlayerOther(indexSeat);

            // This guard keeps a seat from being listed twice when the same index is handed out
            // again.
            if (!listSeatUsed.Contains(indexSeat))
            {
                listSeatUsed.Add(indexSeat);
            }

            playerOtherGameObject.transform.localScale = HiloUtils.Scale_Player_Other;

            // config view
            PlayerController playerCon = playerOtherGameObject.GetComponent<PlayerController>();
            playerCon.IndexSeat = indexSeat;
            playerCon.PlayerSmartFox = userOther;
            playerCon.viewInfo();

            // The avatar is registered in both maps so money updates, position lookups and chat
            // all resolve this user id.
            mapUserOther.Add(userOther.Id, playerOtherGameObject);
            chatController.addUserToDeck(userOther.Id, playerOtherGameObject);


            // check size user outside deck
            if (mapUserOther.Count > 8)
            {
                int hiddenCount = mapUserOther.Count - 8;
                this.tx_totalUserHide.text = hiddenCount + "";
                // Users seated off the eight visible seats are remembered here, and getPosUserById
                // returns the group marker for them instead of their off-table avatar.
                if (indexSeat < 1 || indexSeat > 8)
                {
                    listUserOutDeck.Add(userOther.Id);
                }
            }
            else
            {
                this.tx_totalUserHide.text = "0";
            }
        }
    }


    /** get position seat on deck
  * 1-8
  * **/
    private Vector3 getPosPlayerOther(int index)
    {
        // An index from 1 to 8 uses the matching seat transform, shifted down by Delta_Y_Avatar
        // with z set to 0. For example, index 3 reads listTransformSeat[2]. Indexes above 8 use
        // posUserOutDeck, and 0 or below stays at the zero vector.
        Vector3 pos = new Vector3();
        if (index >= 1 && index <= 8)
        {
            pos = listTransformSeat[index - 1].position;
            pos.y = pos.y - HiloUtils.Delta_Y_Avatar;
            pos.z = 0;
        }
        else if (index > 8)
        {
            pos = posUserOutDeck;
        }
        return pos;
    }

    /**
   * Update money User On Deck
   * **/
    public void updateMoneyUserOndeck()
    {
        // Refreshes every balance without animation from the room's player list. Others who have
        // no avatar in mapUserOther are skipped.
        Room rm = sfs.LastJoinedRoom;
        List<User> userPlayerList = rm.PlayerList;

        foreach (User u in userPlayerList)
        {
            // The money variable must hold a boxed double for this cast to succeed. It is then
            // truncated to long, so 120.7 becomes 120.
            double balance = (double)u.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;

            if (u.IsItMe)
            {
                PlayerController playerCon = player.GetComponent<PlayerController>();
                playerCon.updateMoney((long)balance);
            }
            else
            {
                // update information log get from server
                if (mapUserOther.ContainsKey(u.Id))
                {
                    GameObject playerOther = mapUserOther[u.Id];
                    PlayerController playerCon = playerOther.GetComponent<PlayerController>();
                    playerCon.updateMoney((long)balance);
                }
            }
        }
    }

    /// <summary>
    /// Takes the new amount directly and uses the animated update, unlike the bulk refresh above.
    /// </summary>
    public void updateMoneyUserMe(long moneyNew)
    {
        PlayerController playerCon = player.GetComponent<PlayerController>();
        playerCon.updateMoneyWithAnimation(moneyNew);
    }

    public void updateMoneyUserOther(User userOther)
    {
        if (mapUserOther.ContainsKey(userOther.Id))
        {
            GameObject playerOther = mapUserOther[userOther.Id];
            PlayerController playerCon = playerOther.GetComponent<PlayerController>();

            // Reads the variable named "money" and truncates it to long, the same way as
            // updateMoneyUserOndeck.
            double moneyNew = (double)userOther.GetVariable("money").Value;
           
            playerCon.updateMoneyWithAnimation((long)moneyNew);
        }
    }

    /// <summary>
    /// Other players are checked first, then the local user. An unknown id returns null.
    /// </summary>
    public GameObject getUserById(int id)
    {

        if (mapUserOther.ContainsKey(id))
        {
            return mapUserOther[id];
        }
        if (sfs.MySelf.Id == id) {
            return player;
        }
        return null;
    }

    /// <summary>
    /// Players past the eighth seat resolve to the group marker, other seated players to their
    /// avatar, and the local user to the player object. An unknown id returns Vector3.zero.
    /// </summary>
    public Vector3 getPosUserById(int id)
    {

        if (mapUserOther.ContainsKey(id))
        {
            if (listUserOutDeck.Contains(id))
            {
                Vector3 posGroup = transPosUserGroup.position;
                posGroup.z = 0;
                return posGroup;

            }
            else
            {
                return mapUserOther[id].transform.position;
            }

        }
        if (sfs.MySelf.Id == id)
        {
            return player.transform.position;
        }
        return Vector3.zero;
    }

    public Vector3 getPosGroupUser()
    {
        // z is set to 0 so the point lies on the same 2D plane as the other positions returned
        // here.
        Vector3 posGroup = transPosUserGroup.position;
        posGroup.z = 0;
        return posGroup;
    }
}
