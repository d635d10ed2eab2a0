/*
 * Holds the game's SmartFoxServer client in a singleton that survives scene loads, and turns its
 * events into user-profile updates, GUI notifications and scene changes. The client object is
 * assigned from outside. AddConnectionListener must be called after that so connection, ping,
 * user-variable, buddy and extension events reach this class, and Update pumps queued events only
 * while sfs is set. Extension responses are routed by command name to handlers that parse the
 * payload and pass results to other managers. A lost connection, or TIMEOUT seconds without a
 * ping-pong event, clears the client and loads the login scene.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Sfs2X.Requests;
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Entities;
using UnityEngine.Networking;

public class ServerConnection : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to awaken becomes the shared one.
    /// </summary>
    private static ServerConnection s_Instance;
    public SmartFox sfs;
    public static ServerConnection Instance
    {
        get
        {
            // AddComponent runs Awake on the new component at once, which assigns s_Instance, so
            // the first access already returns the new instance.
            if (s_Instance == null)
            {
                GameObject gameObject = new GameObject("ServerConnection");
                gameObject.AddComponent<ServerConnection>();
            }
            return s_Instance;
        }
    }

    void Awake()
    {
        // Keeps this object, its coroutines and its event pumping alive across scene loads.
        DontDestroyOnLoad(gameObject);
        s_Instance = this;
    }

    void Start()
    {

    }

    void Update()
    {
        // sfs is null before a client is assigned and after DisposeSFS, and in both cases no
        // events are pumped.
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
    }

    /***********************
     * 
     * SmartFox Event 
     * 
     *************************/

    public void AddConnectionListener()
    {
        if (sfs == null)
        {
            return;
        }
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
        sfs.AddEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume);
        sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariableUpdate);
        sfs.AddEventListener(SFSEvent.PING_PONG, OnPingPong);
        // Buddy events
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_MESSAGE, OnBuddyMessage);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    }

    public void GetRewardAds()
    {
        if (sfs == null)
        {
            return;
        }
        // Both reward requests send an empty payload, and the answers come back through
        // OnExtensionResponse under the same command names.
        ISFSObject data = new SFSObject();
        sfs.Send(new ExtensionRequest(ConstantData.EXT_REWARD_VIDEO_ADS_REMAINING, data));
    }

    public void RewardsVideoFinished()
    {
        if (sfs == null)
        {
            return;
        }
        ISFSObject data = new SFSObject();
        sfs.Send(new ExtensionRequest(ConstantData.EXT_REWARD_VIDEO_ADS_FINISHED, data));
    }


    private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject dataObject = (SFSObject)evt.Params["params"];
        if (cmd.Equals("notiReqBuddy"))
        {
            // A buddy-request notice uses no payload: it raises the GUI event and sets the flag on
            // LobbyManager.
            GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_BUDDY_NEW_REQUEST, null);
            LobbyManager.Instance.IsNewBuddyNotice = true;

        }
        else if (cmd.Equals(ConstantData.EXT_LIFE_TIME_FREE_CHIP))
        {
            int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
            // Error code 0 means success, and any other code is dropped without telling the GUI;
            // the GUI event also needs both totals in data.
            if (errorCode == 0)
            {
                ISFSObject data = dataObject.GetSFSObject("data");
                if (data != null && data.ContainsKey("totalChipsReceived") && data.ContainsKey("totalRemaining"))
                {
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_LIFE_TIME_FREE_CHIP, data);
                }
            }
        }
        else if (cmd.Equals(ConstantData.EXT_REWARD_VIDEO_ADS_REMAINING)) {
            OnExtRewardAdsRemaining(dataObject);
        }
        else if (cmd.Equals(ConstantData.EXT_REWARD_VIDEO_ADS_FINISHED))
        {
            ISFSObject data = dataObject.GetSFSObject("data");
            // When ListGameManager.Instance is null the finished-video reward update is dropped.
            if(data!=null && data.ContainsKey("money") && data.ContainsKey("totalRemaining") && ListGameManager.Instance != null)
            {
                ListGameManager.Instance.onUpdateFreeChipFromVideoAd((SFSObject)data);
            }

        }
        else if (cmd.Equals(ConstantData.EXT_BOMMAU_GET_LIST)) {
            OnExtGetBomMauList(dataObject);
        }
        else if (cmd.Equals(ConstantData.EXT_SAFE_GET_FROM_FRIEND))
        {
            OnExtGetSafeFromFriend(dataObject);
        }
        
    }


    private void OnExtGetSafeFromFriend(ISFSObject dataObject) {
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == 0)
        {
            ISFSObject data = dataObject.GetSFSObject("data");
            // The list is created before the key check, so a success reply without listSafe still
            // tells the GUI an inbox count of 0 and sends an empty list.
            List<MailEntity> listMail = new List<MailEntity>();
            if (data != null && data.ContainsKey("listSafe"))
            {
                ISFSArray safeObject = data.GetSFSArray("listSafe");
                for (int i = 0; i < safeObject.Size(); i++)
                {
                    listMail.Add(MailEntity.Create(safeObject.GetSFSObject(i)));
                }
            }

            // The inbox counter is set to the number of entries received, then the list itself is
            // sent.
            GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, listMail.Count);
            GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_REVEIVED_LIST_MAIL, listMail);
        }
    }

    private void OnExtGetBomMauList(ISFSObject dataObject) {
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == 0)
        {
            ISFSObject data = dataObject.GetSFSObject("data");
            int cateId = -1;
            // Both pm and cateId must be present, or nothing is updated.
            if (data != null && data.ContainsKey("pm") && data.ContainsKey("cateId"))
            {
                SFSArray pmObject = (SFSArray)data.GetSFSArray("pm");
                cateId = data.GetInt("cateId");
                List<BomMauItemEntity> listPayment = new List<BomMauItemEntity>();
                for (int i = 0; i < pmObject.Size(); i++)
                {
                    ISFSObject itemdata = pmObject.GetSFSObject(i);
                    listPayment.Add(BomMauItemEntity.Create(itemdata));
                }

                // The payment list is stored on LobbyManager before purchasing is initialized.
                LobbyManager.Instance.setListItemPayment(listPayment);
                IAPManager.Instance.onInitializePurchasing();
            }
        }
    }

    private void OnExtRewardAdsRemaining(ISFSObject dataObject)
    {
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == 0)
        {
            ISFSObject data = dataObject.GetSFSObject("data");
            if (data != null && data.ContainsKey("money") && data.ContainsKey("totalRemaining"))
            {
                AdsFreeChipManager.Instance.onSetRankInDayAds(data);
            }
        }
    }

    void OnPingPong(BaseEvent evt)
    {
        // Each ping-pong event cancels the pending countdown and starts a new one, so the timeout
        // fires only after TIMEOUT seconds with no ping-pong at all.
        if (countDownEnumerator != null)
        {
            StopCoroutine(countDownEnumerator);
        }
        countDownEnumerator = CountDownTimeout();
        StartCoroutine(countDownEnumerator);
    }
   
    /// <summary>
    /// Holds the running countdown so the next ping can stop it, and stays null until the first
    /// ping-pong.
    /// </summary>
    IEnumerator countDownEnumerator;
    IEnumerator CountDownTimeout()
    {
        // A realtime wait, so a paused or slowed Time.timeScale does not stretch the timeout.
        yield return new WaitForSecondsRealtime(ConstantData.TIMEOUT);
        // The client is cleared before the scene load, so no more handlers run on the old
        // connection.
        DisposeSFS();
        Debug.Log("count down ping pong time out:" + ConstantData.TIMEOUT);
        SceneManager.LoadScene("LoginScene");
    }

    void OnUserVariableUpdate(BaseEvent evt)
    {
        List<string> changedVars = (List<string>)evt.Params["changedVars"];
        User user = (User)evt.Params["user"];
        if (changedVars != null && user != null)
        {
            // Only changes to the local user are applied, and updates about other users are
            // ignored.
            if (user.IsItMe)
            {
                // Each changed variable is copied into LobbyManager's UserProfile and then sent to
                // the GUI with the new value, and variables not named in changedVars keep their
                // old values.
                if (changedVars.Contains(UserDef.USER_MONEY_VARIABLE))
                {
                    LobbyManager.Instance.UserProfile.money = user.GetVariable(UserDef.USER_MONEY_VARIABLE).GetDoubleValue();
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, user.GetVariable(UserDef.USER_MONEY_VARIABLE).GetDoubleValue());
                }

                if (changedVars.Contains(UserDef.USER_FULL_NAME_VARIABLE))
                {
                    LobbyManager.Instance.UserProfile.fullName = user.GetVariable(UserDef.USER_FULL_NAME_VARIABLE).GetStringValue();
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_NAME, user.GetVariable(UserDef.USER_FULL_NAME_VARIABLE).GetStringValue());
                }

                if (changedVars.Contains(UserDef.USER_INBOX_NUMBER_VARIABLE))
                {
                    LobbyManager.Instance.UserProfile.inboxNumber = user.GetVariable(UserDef.USER_INBOX_NUMBER_VARIABLE).GetIntValue();
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_INBOX, user.GetVariable(UserDef.USER_INBOX_NUMBER_VARIABLE).GetIntValue());
                }

                if (changedVars.Contains(UserDef.USER_REWARDS_NUMBER_VARIABLE))
                {
                    LobbyManager.Instance.UserProfile.rewardsNumber = user.GetVariable(UserDef.USER_REWARDS_NUMBER_VARIABLE).GetIntValue();
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_REWARDS, user.GetVariable(UserDef.USER_REWARDS_NUMBER_VARIABLE).GetIntValue());
                }

                if (changedVars.Contains(UserDef.USER_VIP_VARIABLE))
                {
                    LobbyManager.Instance.UserProfile.vip = user.GetVariable(UserDef.USER_VIP_VARIABLE).GetIntValue();
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_VIP, user.GetVariable(UserDef.USER_VIP_VARIABLE).GetIntValue());
                }

                if (changedVars.Contains(UserDef.USER_AVATAR_TYPE_VARIABLE))
                {
                    LobbyManager.Instance.UserProfile.avatarType = user.GetVariable(UserDef.USER_AVATAR_TYPE_VARIABLE).GetIntValue();
                    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_AVATAR, LobbyManager.Instance.UserProfile.avatarType);
                }

                if (changedVars.Contains(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE))
                {
                    // The free-rename flag is stored in the profile but raises no GUI event.
                    LobbyManager.Instance.UserProfile.isFreeUpdateName = user.GetVariable(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE).GetBoolValue();
                }
                

            }

        }
    }

    public void OnLogout(BaseEvent evt)
    {
        string sessionId = PlayerPrefs.GetString("SELRILIA.LoginSession");
        long timecurrent = CommonUtils.getCurrentTimestamp();
        // For session S and timestamp T, sig is the MD5 of S, T and a fixed string joined in that
        // order, and the URL becomes logoutUrl?session=S&timecurrent=T&sig=that hash.
        string hash = EncodeUtils.MD5Hash(sessionId + timecurrent + "<LOGOUT_SIGN_SECRET>");
        string url = LoginConfig.GetLogoutUrl() + "?session=" + sessionId + "&timecurrent=" + timecurrent + "&sig=" + hash;

        StartCoroutine(LogoutSdk(url));
    }

    IEnumerator LogoutSdk(string url)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        // On a network or HTTP error the saved session is kept and the scene does not change; only
        // the error is logged.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("error:" + www.error);
        }
        else
        {
            string result = www.downloadHandler.text;
            // A successful reply clears the SDK profile, the saved session and the login name
            // before going back to the login scene.
            SDKManager.Instance.ProfileSDK = null;
            PlayerPrefs.SetString("SELRILIA.LoginSession", string.Empty);
            PlayerPrefs.SetString("SELRILIA.LoginName", string.Empty);
            SceneManager.LoadScene("LoginScene");
        }
    }
    #region BUDDY_MESSAGE
    public void SendInitBuddyListRequest()
    {
        // Sends only while connected, and the BUDDY_LIST_INIT handler is registered before the
        // request goes out.
        if ((sfs != null) && sfs.IsConnected)
        {
            // Add a specific listener for Buddlist initialization event
            sfs.AddEventListener(SFSBuddyEvent.BUDDY_LIST_INIT, OnBuddyListInit);
            // Send initialization request
            sfs.Send(new InitBuddyListRequest());
        }
    }

    void OnConnection(BaseEvent evt)
    {
        if ((bool)evt.Params["success"])
        {
        }
    }

    private void OnConnectionLost(BaseEvent evt)
    {
        Debug.Log("OnConnectionLost");
        string reason = (string)evt.Params["reason"];

        // A manual disconnect keeps the current scene, and any other reason clears the client and
        // returns to login.
        if (reason != ClientDisconnectionReason.MANUAL)
        {
            DisposeSFS();
            SceneManager.LoadScene("LoginScene");
        }
    }

    private void OnConnectionRetry(BaseEvent evt)
    {
        Debug.Log("OnConnectionRetry");
        GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_NOTIFY_CONNECTION_RETRY, string.Empty);
    }

    private void OnConnectionResume(BaseEvent evt)
    {
        Debug.Log("OnConnectionResume");
        GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_NOTIFY_CONNECTION_RESUME, string.Empty);
    }

    private void DisposeSFS()
    {
        // Removes every handler and drops the reference, which also stops Update from pumping
        // events, while the singleton itself stays alive.
        if (sfs != null)
            sfs.RemoveAllEventListeners();
        sfs = null;
    }

    private void OnBuddyListInit(BaseEvent evt)
    {
        // Each buddy-list init starts a new, empty message store and drops earlier conversations.
        // OnBuddyMessage expects this to have run first, since this is the only place
        // BuddiesMessage is created.
        BuddiesMessage = new Dictionary<int, BuddyMessage>();
    }

    private void OnBuddyMessage(BaseEvent evt)
    {
        // OK, let's find out who sent us this message..
        bool isItMe = (bool)evt.Params["isItMe"];
        SFSObject dataObj = (SFSObject)evt.Params["data"];
        // The actual message
        string message = (string)evt.Params["message"];
        Buddy buddy = (Buddy)evt.Params["buddy"];

        // Messages are stored per buddy user id: for the local user's own messages the id is the
        // SendToBuddy int in the data, and for incoming ones it is the buddy's $userId variable.
        if (isItMe)
        {
            int userId = dataObj.GetInt("SendToBuddy");
            BuddyMessageEntiy buddyMessage = new BuddyMessageEntiy();
            buddyMessage.message = message;
            buddyMessage.userId = userId;
            buddyMessage.isItMe = isItMe;

            if (BuddiesMessage.ContainsKey(userId))
            {
                // Each buddy's history is capped: a list holding more than 50 entries loses its
                // oldest before the add, so it grows to 51 and stays there (50, add, 51, then 51,
                // remove, 50, add, 51).
                if (BuddiesMessage[userId].Messages.Count > 50)
                {
                    BuddiesMessage[userId].Messages.RemoveAt(0);
                }
                BuddiesMessage[userId].Messages.Add(buddyMessage);
            }
            else
            {
                BuddyMessage buddyMessages = new BuddyMessage();
                buddyMessages.Messages.Add(buddyMessage);
                BuddiesMessage.Add(userId, buddyMessages);
            }
            
        }
        else
        {
            int userId = buddy.GetVariable("$userId").GetIntValue();
            BuddyMessageEntiy buddyMessage = new BuddyMessageEntiy();
            buddyMessage.message = message;
            buddyMessage.userId = userId;
            buddyMessage.isItMe = isItMe;
            if (BuddiesMessage.ContainsKey(userId))
            {
                if (BuddiesMessage[userId].Messages.Count > 50)
                {
                    BuddiesMessage[userId].Messages.RemoveAt(0);
                }
                BuddiesMessage[userId].Messages.Add(buddyMessage);
                // Incoming messages mark the conversation as unread, and messages sent by the
                // local user do not.
                BuddiesMessage[userId].hasNewMessage = true;
            }
            else
            {
                BuddyMessage buddyMessages = new BuddyMessage();
                buddyMessages.Messages.Add(buddyMessage);
                buddyMessages.hasNewMessage = true;
                BuddiesMessage.Add(userId, buddyMessages);
            }
        }

        // The GUI gets the Buddy object for messages in both directions.
        GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_BUDDY_MESSAGE, buddy);
    }
    #endregion


    public Dictionary<int, BuddyMessage> BuddiesMessage { get; set; }


    bool CheckIsValid(String name)
    {
        // A getter reads a variable only when the client exists, the local user has that variable
        // and a profile is loaded.
        return sfs != null && sfs.MySelf.ContainsVariable(name) && LobbyManager.Instance.UserProfile != null;
    }

    /// <summary>
    /// The getters below share one pattern: when CheckIsValid passes they read the local user's
    /// variable, cache it in LobbyManager's UserProfile and return it. Otherwise they return a
    /// default and leave the profile alone: false for flags, -1 for user id and avatar, 0 for money
    /// and counters, and an empty string for the country code.
    /// </summary>
    public bool IsFreeChangeName()
    {
        bool isFreeUpdateName = false;
        if (CheckIsValid(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE))
        {
            isFreeUpdateName = sfs.MySelf.GetVariable(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE).GetBoolValue();
            LobbyManager.Instance.UserProfile.isFreeUpdateName = isFreeUpdateName;
        }

        return isFreeUpdateName;
    }

    public int GetUserID()
    {
        int userId = -1;
        if (CheckIsValid(UserDef.USER_ID_VARIABLE))
        {
            userId = sfs.MySelf.GetVariable(UserDef.USER_ID_VARIABLE).GetIntValue();
            LobbyManager.Instance.UserProfile.userId = userId;
        }
        return userId;
    }
    public int GetAvatarType()
    {
        int avatarType = -1;
        if (CheckIsValid(UserDef.USER_AVATAR_TYPE_VARIABLE))
        {
            avatarType = sfs.MySelf.GetVariable(UserDef.USER_AVATAR_TYPE_VARIABLE).GetIntValue();
            LobbyManager.Instance.UserProfile.avatarType = avatarType;
        }

        return avatarType;
    }

    public double GetMoney()
    {
        double money = 0;
        if (CheckIsValid(UserDef.USER_MONEY_VARIABLE))
        {
            money = sfs.MySelf.GetVariable(UserDef.USER_MONEY_VARIABLE).GetDoubleValue();
            LobbyManager.Instance.UserProfile.money = money;
        }

        return money;

    }

    public int GetRewardNumber()
    {
        int number = 0;
        if(CheckIsValid(UserDef.USER_REWARDS_NUMBER_VARIABLE))
        {
            number = sfs.MySelf.GetVariable(UserDef.USER_REWARDS_NUMBER_VARIABLE).GetIntValue();
            LobbyManager.Instance.UserProfile.rewardsNumber = number;
        }

        return number;

    }


    public int GetInboxNumber()
    {
        int number = 0;
        if (CheckIsValid(UserDef.USER_INBOX_NUMBER_VARIABLE))
        {
            number = sfs.MySelf.GetVariable(UserDef.USER_INBOX_NUMBER_VARIABLE).GetIntValue();
            LobbyManager.Instance.UserProfile.inboxNumber = number;
        }

        return number;

    }

    public int GetUserVip()
    {
        int number = 0;
        if (CheckIsValid(UserDef.USER_VIP_VARIABLE))
        {
            number = sfs.MySelf.GetVariable(UserDef.USER_VIP_VARIABLE).GetIntValue();
            LobbyManager.Instance.UserProfile.vip = number;
        }
        
        return number;

    }

    public string GetCountryCode() {

        string countryCode = string.Empty;
        if (CheckIsValid(UserDef.USER_COUNTRY_CODE))
        {
            countryCode = sfs.MySelf.GetVariable(UserDef.USER_COUNTRY_CODE).GetStringValue();
            LobbyManager.Instance.UserProfile.countryCode = countryCode;
        }

        return countryCode;
    }

    public int GetVAP() {
        int vAP = 0;
        if (CheckIsValid(UserDef.USER_VAP))
        {
            vAP = sfs.MySelf.GetVariable(UserDef.USER_VAP).GetIntValue();
            LobbyManager.Instance.UserProfile.vAP = vAP;
        }

        return vAP;
    }

    public void GetMail() {

        ISFSObject objOut = new SFSObject();
        // Sends an empty payload, and OnExtGetSafeFromFriend handles the reply.
        sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_GET_FROM_FRIEND, objOut));
    }

    public bool GetIsMau()
    {
        bool isMau = false;
        if (CheckIsValid(UserDef.USER_IS_MAU))
        {
            isMau = sfs.MySelf.GetVariable(UserDef.USER_IS_MAU).GetBoolValue();
            LobbyManager.Instance.UserProfile.isMau = isMau;
        }

        return isMau;
    }

    public bool IsLastJoinedRoom { get; set; }


    public bool IsCountryCodeMM() {
        // True for either "MM" or "HK", and the empty code returned when the variable is missing
        // gives false.
        return GetCountryCode().Equals("MM") || GetCountryCode().Equals("HK");
  }

    public void sendGetListPayment()
    {
        // Always asks for category 0, and OnExtGetBomMauList parses the reply.
        int cateId = 0;
        ISFSObject objOut = new SFSObject();
        objOut.PutInt("cateId", cateId);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_BOMMAU_GET_LIST, objOut));
    }
}
