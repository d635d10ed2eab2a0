/*
 * Keeps the table view in step with the SmartFox room the client last joined. Awake reuses the
 * shared connection, or sends the client back to the login scene, then subscribes to user enter
 * and exit events and builds one avatar per room player. The local player fills the pre-placed
 * player object. Each other user gets a prefab clone, stored in mapUserOther by user id, with its
 * seat number kept in listSeatUsed. Seats 1 to 8 sit at the seat transforms, and higher seats go
 * to a fixed off-deck position and count toward the hidden-user label. Update dispatches queued
 * SmartFox events, which is when the handlers run, and OnDestroy unsubscribes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

/// <summary>
/// Unity adds a HiloGameState to the object when this component is added, if none is there.
/// </summary>
[RequireComponent (typeof(HiloGameState))]
public class HiloGameController : MonoBehaviour
{
    // Component
    private SmartFox sfs;
    // Game Object
    public GameObject player;
    public GameObject playerPrefab;
    public List<Transform> listTransformSeat;
    public Text tx_totalUserHide;
    public Transform transPosUserGroup;
    //Variable
    private Vector3 posUserOutDeck = new Vector3(-30, -8, 0);
    private Vector3 scalePlayer = new Vector3(0.7f, 0.7f, 1);
    /// <summary>
    /// Seat numbers taken by other users' clones; a seat is freed on exit so getIndexSeatUser can
    /// hand it out again.
    /// </summary>
    private List<int> listSeatUsed;
    /// <summary>
    /// Ids of users seated outside 1 to 8, recorded only when more than eight others are present at
    /// their join.
    /// </summary>
    private List<int> listUserOutDeck = new List<int>();
    /// <summary>
    /// Clone of each other user, keyed by SmartFox user id; the local player is never stored here.
    /// </summary>
    private Dictionary<int, GameObject> mapUserOther;
    public ChatController chatController;

	// Use this for initialization
	void Awake()
    {
        // Without a connection the scene is left and sfs stays null, which Start, Update and
        // OnDestroy check before touching it.
        if(SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("LoginScene");
            return;
        }

        // create listseat used
        listSeatUsed = new List<int>();
        mapUserOther = new Dictionary<int, GameObject>();
        // init listen
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        ServerConnection.Instance.AddConnectionListener();
        viewDeckCurrent();
    }

    void Start()
    {
        if (sfs == null)
        {
            return;
        }
        // Start runs after Awake, so the local player is registered with chat once the deck is
        // built.
        chatController.addUserToDeck(sfs.MySelf.Id, player);
    }

    // Update is called once per frame
    // Forward all events from SmartFox to internal methods
    void Update()
    {
        if(null != sfs)
        {
            // Event handlers in this class run from this call, on the frame loop.
            sfs.ProcessEvents();
        }
    }

    void OnDestroy()
    {
        if(null != sfs)
        {
            // The connection outlives this scene, so handlers are removed to stop them from firing
            // on destroyed objects.
            sfs.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserJoinRoom);
            sfs.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        }
    }

    //============================ FUNCTION ==============================

    private void viewDeckCurrent()
    {
        viewUserOnDeck();
    }

    // =========================== HANDLE EVENT FROM SERVER

    // User join room
    private void OnUserJoinRoom(BaseEvent evt)
    {
        User userOther = (User)evt.Params["user"];
        // The local player's own join is ignored; its avatar is filled in viewUserOnDeck.
        if (userOther.IsItMe) { }
        else
        {
            int indexSeat = getIndexSeatUser();
            cloneViewOtherPlayer(indexSeat, userOther);
        }
    }

    // User exit room
    private void OnUserExitRoom(BaseEvent evt)
    {
        User userOut = (User)evt.Params["user"];

        if (userOut.IsItMe) { }
        else
        {
            if(mapUserOther.ContainsKey(userOut.Id))
            {
                GameObject goUserOther = mapUserOther[userOut.Id];
                if(null != goUserOther)
                {
                    PlayerController uc = goUserOther.GetComponent<PlayerController>();
                    int seat = uc.IndexSeat;
                    // The freed seat lets the next joiner take the lowest free number.
                    if(listSeatUsed.Contains(seat))
                    {
                        listSeatUsed.Remove(seat);
                    }

                    if(listUserOutDeck.Contains(userOut.Id))
                    {
                        listUserOutDeck.Remove(userOut.Id);
                    }

                    if(null != goUserOther)
                    {
                        Destroy(goUserOther);
                    }
                    mapUserOther.Remove(userOut.Id);

                    chatController.removeUserOnDeck(userOut.Id);

                    // The label shows others beyond eight, for example 10 remaining others show
                    // "2".
                    if(mapUserOther.Count > 8)
                    {
                        int hiddenCount = mapUserOther.Count - 8;
                        tx_totalUserHide.text = hiddenCount + string.Empty;
                    }
                    else
                    {
                        tx_totalUserHide.text = "0";
                    }
                }
            }
        }
    }

    public void userMeExitRoom(SFSObject dataObject)
    {
        // The payload sits under the "data" key and carries the target lobby and the exit reason.
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        int lobbyAfter = dataResponse.GetInt("lobby");
        int reason = dataResponse.GetInt("reason");
        if (reason == HiloUtils.REASON_EXIT_ROOM_USER_OUT_OF_MONEY)
        {
            // The flag is stored before any scene change so the next scene can read it.
            PlayerPrefs.SetInt("SELRILIA.showpopup_outmoney", 1);
        }
        // For any other lobby value the scene stays loaded.
        if (lobbyAfter == HiloUtils.EXIT_ROOM_SCENE_LIST_GAME)
        {
            SceneManager.LoadScene("ListGameScene");
        }
    }
    //================================================================
    private void viewUserOnDeck()
    {
        Room roomCurrent = sfs.LastJoinedRoom;

        List<User> users = roomCurrent.PlayerList;
        for (int i = 0; i < users.Count; i++)
        {
            User userDeck = users[i];
            if (userDeck.IsItMe)
            {
                PlayerController pc = player.GetComponent<PlayerController>();
                pc.PlayerSmartFox = userDeck;
                pc.viewInfo();
                player.SetActive(true);
            }
            else
            {
                // Seats follow PlayerList order, so the first other user gets seat 1, the next
                // gets seat 2, and so on.
                int indexSeat = getIndexSeatUser();
                cloneViewOtherPlayer(indexSeat, userDeck);
            }
        }
    }

    private Vector3 getPosPlayerOther(int index)
    {
        Vector3 posOther = Vector3.zero;
        // Seat 0, returned when all 19 seats are taken, matches neither branch and yields
        // Vector3.zero.
        if (index >= 1 && index <= 8)
        {
            posOther = listTransformSeat[index - 1].position;
            // The avatar is shifted down from its seat transform by HiloUtils.Delta_Y_Avatar.
            posOther.y = posOther.y - HiloUtils.Delta_Y_Avatar;
            posOther.z = 0;
        }
        else if (index > 8)
        {
            posOther = posUserOutDeck;
        }
        return posOther;
    }

    public void onClickSettingDeck()
    {
        DeckMenu.Instance.showHidePanel();
    }

    
    
    //================ FUNCTION TO REQUEST SERVER ===================

    // Reserve exit room
    public void OnClickExitRoom()
    {
        // The request is sent only when the deck menu's reserve-quit flag is set; the reply comes
        // back through userMeExitRoom.
        if(DeckMenu.Instance.IsReserveQuit)
        {
            string strCmd = HiloUtils.CMD_DECK_REQUEST_EXIT_ROOM;
            ISFSObject data = new SFSObject();
            Room lastRoom = sfs.LastJoinedRoom;
            // An empty payload is sent; the command name and the target room are all the request
            // carries.
            ExtensionRequest request = new ExtensionRequest(strCmd, data, lastRoom);
            sfs.Send(request);
        }
    }

    // Method get index seat user
    private int getIndexSeatUser()
    {
        int indexSeat = 0;
        // Returns the lowest free seat from 1 to 19; for example, with seats {1, 2, 4} in use it
        // returns 3, and with all taken it returns 0.
        for (int i = 1; i <= 19; i++)
        {
            if (!listSeatUsed.Contains(i))
            {
                indexSeat = i;
                break;
            }
        }
        return indexSeat;
    }

    // Function clone user
    private void cloneViewOtherPlayer(int indexSeat, User userOther)
    {
        // Guards against drawing the same user twice when the initial list and a join event
        // overlap.
        if(!mapUserOther.ContainsKey(userOther.Id))
        {
            GameObject playerOther = Instantiate(playerPrefab);
            playerOther.name = "player_other_" + userOther.Id;
            playerOther.transform.position = getPosPlayerOther(indexSeat);

            playerOther.transform.localScale = scalePlayer;

            // The seat is recorded even when it is 0 or above 8.
            if (!listSeatUsed.Contains(indexSeat))
            {
                listSeatUsed.Add(indexSeat);
            }

            PlayerController pc = playerOther.GetComponent<PlayerController>();
            pc.IndexSeat = indexSeat;
            pc.PlayerSmartFox = userOther;
            pc.viewInfo();

            mapUserOther.Add(userOther.Id, playerOther);

            chatController.addUserToDeck(userOther.Id, playerOther);

            // For example, the ninth other user makes the count 9 and the label "1".
            if(mapUserOther.Count > 8)
            {
                int hiddenCount = mapUserOther.Count - 8;
                tx_totalUserHide.text = hiddenCount + string.Empty;
                // Only clones outside seats 1 to 8 are marked off-deck, so getPosUserById reports
                // the group position for them.
                if (indexSeat < 1 || indexSeat > 8)
                {
                    listUserOutDeck.Add(userOther.Id);
                }
            }
            else
            {
                tx_totalUserHide.text = "0";
            }
        }
    }

    // Method update money user on deck
    public void updateMoneyUserOndeck()
    {
        Room roomCurrent = sfs.LastJoinedRoom;
        List<User> users = roomCurrent.PlayerList;
        foreach(User userD in users)
        {
            // The money variable is read as a double and cast to long, which drops any fraction,
            // so 1500.9 becomes 1500.
            double moneyUserD = (double)userD.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
            if(userD.IsItMe)
            {
                // get object player
                PlayerController pc = player.GetComponent<PlayerController>();
                pc.updateMoneyWithAnimation((long)moneyUserD);
            }
            else
            {
                // Users without a clone are skipped.
                if(mapUserOther.ContainsKey(userD.Id))
                {
                    GameObject goU = mapUserOther[userD.Id];
                    PlayerController pc = goU.GetComponent<PlayerController>();
                    pc.updateMoneyWithAnimation((long)moneyUserD);
                }
            }
        }
    }

    public void updateMoneyUserMe(long moneyNew)
    {
        PlayerController pc = player.GetComponent<PlayerController>();
        pc.updateMoneyWithAnimation(moneyNew);
    }

    public void updateMoneyUserOther(User userOther)
    {
        if(mapUserOther.ContainsKey(userOther.Id))
        {
            GameObject goU = mapUserOther[userOther.Id];
            PlayerController pc = goU.GetComponent<PlayerController>();
            double moneyUserD = (double)userOther.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
            pc.updateMoneyWithAnimation((long)moneyUserD);
        }
    }

    /// <summary>
    /// Checks other users first, then the local player's id, and returns null for an unknown id.
    /// </summary>
    public GameObject getUserById(int id)
    {
        if(mapUserOther.ContainsKey(id))
        {
            return mapUserOther[id];
        }
        else
        {
            if(sfs.MySelf.Id == id)
            {
                return player;
            }
        }
        return null;
    }

    public Vector3 getPosUserById(int id)
    {
        if(mapUserOther.ContainsKey(id))
        {
            // Users marked off-deck report the group marker's position rather than their
            // off-screen clone position.
            if(listUserOutDeck.Contains(id))
            {
                Vector3 pos = transPosUserGroup.position;
                pos.z = 0;
                return pos;
            }

            return mapUserOther[id].transform.position;
        }
        else
        {
            if (sfs.MySelf.Id == id)
            {
                return player.transform.position;
            }
        }
        return Vector3.zero;
    }

    public Vector3 getPosGroupUser()
    {
        // z is zeroed to match the seat positions used for avatars.
        Vector3 pos = transPosUserGroup.position;
        pos.z = 0;
        return pos;
    }
}
