/*
 * Connects a Unity scene to SmartFoxServer through one fixed chain: Start either loads a config
 * file or connects to ServerIP and ServerPort, a successful connection sends a login, a successful
 * login joins RoomName, and the join sends one public chat message. Each step is started from the
 * previous step's event handler, so the chain stops at the first failed event, and failures are
 * only logged.
 */
using UnityEngine;
using Sfs2X.Core;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

//Connect to Smart FoxServer

public class SFS2X_Connect : MonoBehaviour
{
    public string ConfigFile = "Script/network/sfsConfig.xml";
    public string ServerIP = "127.0.0.1";
    public int ServerPort = 9933;
    public string ZoneName = "tienlen";
    public string UserName = "";
    public string RoomName = "lobby";
    public bool UseConfigFile = false;
    SmartFox sfs;
    // Use this for initialization
    void Start()
    {
        sfs = new SmartFox();
        // With thread-safe mode on, server events are queued instead of raised on the network
        // thread, and they reach the handlers below only when Update calls ProcessEvents.
        sfs.ThreadSafeMode = true;
        //Add Event Listener
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.CONFIG_LOAD_SUCCESS, onConfigLoad);
        sfs.AddEventListener(SFSEvent.CONFIG_LOAD_FAILURE, onConfigFail);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomError);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        // With a config file the connection waits for onConfigLoad, and the path is built under
        // Application.dataPath, so ConfigFile must be relative to the data folder.
        if (UseConfigFile)
        {
            Debug.Log(Application.dataPath + "/" + ConfigFile);
            sfs.LoadConfig(Application.dataPath + "/" + ConfigFile);
        }
        else
            sfs.Connect(ServerIP, ServerPort);

    }

   

    void onConfigLoad(BaseEvent e)
    {
        Debug.Log("Config loaded");
        // Host and port come from the loaded config here, so the ServerIP and ServerPort fields
        // play no part on this path.
        sfs.Connect(sfs.Config.Host, sfs.Config.Port);
    }

    void onConfigFail(BaseEvent e)
    {
        Debug.Log("Failed load file Config");
    }

    

    // Update is called once per frame
    void Update()
    {
        sfs.ProcessEvents();
    }

    //==============Event response=============
    void OnLogin(BaseEvent e)
    {
        Debug.Log("Loged In :" + e.Params["user"]);     
        ISFSObject objOut = new SFSObject();
        objOut.PutInt("n1", 4);
        objOut.PutInt("n2", 5);
        sfs.Send(new JoinRoomRequest(RoomName));
    }

    void OnExtensionResponse(BaseEvent e)
    {
        string cmd = (string)e.Params["cmd"];
        ISFSObject dataObject = (SFSObject)e.Params["params"];
        // Only the "sum" command is handled, and any other extension response is ignored.
        if (cmd == "sum")
        {
            Debug.Log("Sum:"+dataObject.GetInt("res"));
        }
    }

    void OnJoinRoom(BaseEvent e)
    {
        Debug.Log("joined room:"+e.Params["room"]);
        sfs.Send(new PublicMessageRequest("Hello tester"));
    }

    //public message in room
    void OnPublicMessage(BaseEvent e)
    {
        Room room = (Room)e.Params["room"];
        User sender = (User)e.Params["sender"];
        Debug.Log("[" + room.Name + "]" + sender.Name + ":" + e.Params["message"]);
    }

    void OnJoinRoomError(BaseEvent e)
    {
        Debug.Log("join room error:" + e.Params["errorCode"] + "  msg:" + e.Params["errorMessage"]);
    }

	void OnLoginError(BaseEvent e)
    {
        Debug.Log("Log Error:" + e.Params["errorCode"] + " msg:" + e.Params["errorMessage"]);
    }

    void OnConnection(BaseEvent e)
    {
        if ((bool)e.Params["success"])
        {
            Debug.Log("connected!");
            // The config's zone replaces the ZoneName field before login, so zone and host come
            // from the same source.
            if (UseConfigFile)
                ZoneName = sfs.Config.Zone;
            // Logs in with an empty password and UserName as it stands.
            sfs.Send(new LoginRequest(UserName, "", ZoneName));
        }
        else
        {
            Debug.Log("fail!");
        }
    }
    //=======================
    void OnApplicationQuit()
    {
        // Disconnect is called only on a live connection.
        if (sfs.IsConnected) {
            sfs.Disconnect();
        }
    }
}
