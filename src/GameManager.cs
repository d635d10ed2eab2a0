/*
 * Sets up a SmartFox game room scene. Awake takes the shared connection, or loads "LoginScene" and
 * stops if there is none. It then registers event handlers, shows the room's bet level, table id
 * and waiting notice, and places the local user and the other players. Start sends a "ready"
 * extension request to the last joined room. Server replies come back through OnExtensionResponse,
 * where "sendCards" refreshes the notice. Objects named "User", "tx_room_type", "tx_room_id" and
 * "tx_noti" must exist in the scene, because they are looked up by name.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{


    SmartFox sfs;
    public GameObject playerPrefab;
    /// <summary>
    /// Spawned player objects, keyed by user name.
    /// </summary>
    private Dictionary<string, GameObject> listPlayer;
    public List<Transform> listPosPlayer;
    private UserController userController;

    // Use this for initialization
    void Awake()
    {
        listPlayer = new Dictionary<string, GameObject>();
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else // Reload login scene
        {
            // Returning here leaves sfs null and no handlers registered; Start checks for that
            // before sending.
            SceneManager.LoadScene("LoginScene");
            return;
        }
        this.userController = GameObject.Find("User").GetComponent<UserController>();

        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);

        //load room info
        this.viewRoomInfo(sfs.LastJoinedRoom);
        //load user
        viewUserOndeck(sfs.LastJoinedRoom);
        changeNotiRoom(sfs.LastJoinedRoom);


    }

    // Use this for initialization
    void Start()
    {
        if (sfs == null)
        {
            return;
        }
        ExtensionRequest readyRequest = new ExtensionRequest("ready", new SFSObject(), sfs.LastJoinedRoom);
        sfs.Send(readyRequest);
    }
    // Update is called once per frame
    void Update()
    {

    }
    private void OnRoomVariablesUpdate(BaseEvent evt)
    {
    }
    private void OnUserExitRoom(BaseEvent evt)
    {
        var roomCurrent = sfs.LastJoinedRoom;
        Debug.Log("user exit room");
    }
    private void OnUserEnterRoom(BaseEvent evt)
    {
        var roomCurrent = sfs.LastJoinedRoom;
        Debug.Log("user join room");
    }
    public void OnExtensionResponse(BaseEvent evt)
    {

        // Only the three listed commands are matched; any other cmd is ignored.
        string cmd = (string)evt.Params["cmd"];
        ISFSObject dataObj = (SFSObject)evt.Params["params"];
        switch (cmd)
        {
            case "sendCards":
                {
                    this.chiaBai();
                    break;
                }
            case "start":
                {
                    Debug.Log("gamestart!");
                    break;
                }
            case "ready":
                {

                    break;
                }
        }
    }

    private void chiaBai()
    {

        this.changeNotiRoom(sfs.LastJoinedRoom);

    }

    void viewRoomInfo(Room roomCurrent)
    {
        //view room info
        RoomVariable moneyVariable = roomCurrent.GetVariable(ConstantData.ROOM_VARIABLE_MONEY);
        // The money room variable must hold an int, or this cast throws.
        int currentMoney = (int)moneyVariable.Value;
        Text txMuc = GameObject.Find("tx_room_type").GetComponent<Text>();
        txMuc.text = "Cược : " + currentMoney;
        //name
        int roomId = roomCurrent.Id;
        Text txTableName = GameObject.Find("tx_room_id").GetComponent<Text>();
        txTableName.text = "Bàn : " + roomId;

        changeNotiRoom(roomCurrent);
    }
    void changeNotiRoom(Room roomCurrent)
    {

        Text txNoti = GameObject.Find("tx_noti").GetComponent<Text>();
        // Any state other than GAMESTATE_WAIT_USER clears the notice.
        string gameState = (string)roomCurrent.GetVariable(ConstantData.ROOM_VARIABLE_GAMESTATE).Value;
        if (gameState == ConstantData.GAMESTATE_WAIT_USER)
        {
            txNoti.text = "Xin đợi người khác vào chơi!";
        }
        else
        {
            txNoti.text = string.Empty;
        }

    }
    /// <summary>
    /// Shows the local user's info, then adds the other players in seat order, starting after the
    /// local user and wrapping round. With four players and the local user at index 2, seats 3, 0
    /// and 1 are added and seat 2 is skipped. If no entry is the local user, index stays 0 and
    /// every player is added, starting from seat 1.
    /// </summary>
    void viewUserOndeck(Room roomCurrent)
    {
        List<User> listPlayer = roomCurrent.PlayerList;
        Dictionary<int, User> dicPlayer = new Dictionary<int, User>();
        int index = 0;
        for (int i = 0; i < listPlayer.Count; i++)
        {
            User userCheck = listPlayer[i];
            if (userCheck.IsItMe)
            {
                userController.viewUserInfo(userCheck);
                index = i;
            }
            dicPlayer.Add(i, userCheck);

        }
        //add player khác
        for (int i = 0; i < dicPlayer.Keys.Count; i++)
        {
            // Wraps past the end of the list back to seat 0.
            int wantNext = index + 1 + i;
            if (wantNext >= listPlayer.Count)
            {
                wantNext -= listPlayer.Count;
            }
            if (dicPlayer[wantNext].IsItMe == false)
            {
                addPlayer(dicPlayer[wantNext]);

            }
        }
    }

    public void addPlayer(User playerSmart)
    {
        string name = playerSmart.Name;
        // A name that is already present is ignored.
        if (!this.listPlayer.ContainsKey(name))
        {
            GameObject instancePlayer = Instantiate(this.playerPrefab);
            int countIndex = this.listPlayer.Count;
            // Positions are filled in the order players are added. If there are more players than
            // positions, the extra object is still created and stored, but it stays where it
            // spawned and gets no user info.
            if (this.listPosPlayer.Count > countIndex)
            {
                instancePlayer.transform.position = this.listPosPlayer[countIndex].transform.position;
                PlayerController playerController = instancePlayer.GetComponent<PlayerController>();
                playerController.PlayerSmartFox = playerSmart;
                playerController.viewInfo();
            }
            this.listPlayer.Add(name, instancePlayer);
        }

    }

}
