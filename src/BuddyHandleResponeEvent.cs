using UnityEngine;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Entities.Variables;


/// <summary>
/// Class BuddyHandleResponeEvent.
/// </summary>
public class BuddyHandleResponeEvent : MonoBehaviour
{
    /// <summary>
    /// The sfs
    /// </summary>
    private SmartFox sfs;
    
    /// <summary>
    /// The buddy scene script
    /// </summary>
    private BuddySceneScript buddySceneScript;
    
    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        if (SmartFoxConnection.IsInitialized){
            sfs = SmartFoxConnection.Connection;
        }else{
            UnityEngine.SceneManagement.SceneManager.LoadScene("AwakeScene");
            return;
        }

        buddySceneScript = this.GetComponent<BuddySceneScript>();
    }

    /// <summary>
    /// Renders the start completed.
    /// </summary>
    private void Start()
    {
        if (sfs == null)
            return;
        RegisterSFSEvent();
        UpdateBuddies();
        SendReqGetListReqBuddy();
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    private void Update()
    {
        if (sfs != null)
            sfs.ProcessEvents();
    }

    /// <summary>
    /// Registers the sfs event.
    /// </summary>
    public void RegisterSFSEvent(){
        sfs.RemoveAllEventListeners();
        GUIManager.Instance.RemoveAllGUIEventListener();
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ADD, HandleResponseEvent);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_REMOVE, HandleResponseEvent);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, HandleResponseEvent);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ERROR, HandleResponseEvent);
        ServerConnection.Instance.AddConnectionListener();
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_BUDDY_MESSAGE, OnHandleGUINotifyEvent);
    }

    void OnDisable()
    {
        GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_BUDDY_MESSAGE, OnHandleGUINotifyEvent);
    }

    /// <summary>
    /// Handles the response event.
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void HandleResponseEvent(BaseEvent evt){
        string evtType = evt.Type;
        if (string.IsNullOrEmpty(evtType))
        {
            return;
        };
        if (evtType.Equals(SFSEvent.EXTENSION_RESPONSE)){
            OnExtensionResponse(evt);
        }else if (evtType.Equals(SFSBuddyEvent.BUDDY_ADD)){
            OnBuddyAdd(evt);
        }else if (evtType.Equals(SFSBuddyEvent.BUDDY_REMOVE)){
            OnBuddyRemove(evt);
        }else if (evtType.Equals(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE)){
            OnBuddyOnlineStateUpdate(evt);
        }else if (evtType.Equals(SFSBuddyEvent.BUDDY_ERROR)){
            OnBuddyError(evt);
        }
    }

    /// <summary>
    /// Called when [buddy add].
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void OnBuddyAdd(BaseEvent evt){
        UpdateBuddies();
    }

    /// <summary>
    /// Called when [buddy remove].
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void OnBuddyRemove(BaseEvent evt){
        UpdateBuddies();
    }

    /// <summary>
    /// Called when [buddy vars update].
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void OnBuddyVarsUpdate(BaseEvent evt){
        Buddy buddy = (Buddy)evt.Params["buddy"];
        bool isItMe = (bool)evt.Params["isItMe"];
        List<string> changedVars = (List<string>)evt.Params["changedVars"];
        if (isItMe)
        {
        }
    }

    /// <summary>
    /// Called when [buddy online state update].
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void OnBuddyOnlineStateUpdate(BaseEvent evt){
        UpdateBuddies();
        bool isItMe = (bool)evt.Params["isItMe"];
        Buddy buddy = (Buddy)evt.Params["buddy"];
        if (!isItMe){
            buddySceneScript.OnUpdateBuddyChatStatus(buddy.Name, buddy.IsOnline);
        }
    }

    /// <summary>
    /// Called when [buddy error].
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void OnBuddyError(BaseEvent evt){
       
    }

    /// <summary>
    /// Called when [extension response].
    /// </summary>
    /// <param name="evt">The evt.</param>
    private void OnExtensionResponse(BaseEvent evt){
        string cmd = (string)evt.Params["cmd"];
        ISFSObject dataObject = (SFSObject)evt.Params["params"];
        if (cmd.Equals("getReqBuddy")){
            OnGetListReqBuddy(dataObject);
        }else if(cmd.Equals("findUserById")){
            OnGetFindUserById(dataObject);
        }else if(cmd.Equals("notiReqBuddy")){
            OnNotifyRequestBuddy(dataObject);
        }else if(cmd.Equals("acceptBuddy")){
            OnAcceptBuddy(dataObject);
        }else if(cmd.Equals("cancleReqBuddy")){
            OnCancelBuddy(dataObject);
        }else if(cmd.Equals("removeBuddy")){
            OnRemoveBuddy(dataObject);
        }else if(cmd.Equals("addBuddy")){
            OnAddBuddy(dataObject);
        }else if(cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME)){
            OnExtAutoNotifyIngame(dataObject);
        }
    }

    /// <summary>
    /// Called when [ext automatic notify ingame].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnExtAutoNotifyIngame(ISFSObject dataObject){
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == 0){
            ISFSObject dataObj = dataObject.GetSFSObject("data");
            if (dataObj != null && dataObj.ContainsKey("content"))
            {
                string autoNotifyIngame = dataObj.GetUtfString("content");
                buddySceneScript.ShowNotify(autoNotifyIngame);

            }
        }
    }
   
    /// <summary>
    /// Sends the req get list req buddy.
    /// </summary>
    private void SendReqGetListReqBuddy(){
       
        if (sfs.IsConnected){
            ISFSObject dataObject = new SFSObject();
            sfs.Send(new ExtensionRequest("getReqBuddy", dataObject));
        }
    }

    /// <summary>
    /// Called when [get list req buddy].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnGetListReqBuddy(ISFSObject dataObject){
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == 0)
        {
            ISFSObject dataObj = dataObject.GetSFSObject("data");
            
            ISFSArray listReqBuddy = dataObj.GetSFSArray("listReqFriend");
            if (listReqBuddy != null)
            {
                List<BuddyEntity> lstItem = new List<BuddyEntity>();
                for (int i = 0; i < listReqBuddy.Size(); i++)
                {
                    SFSObject sfsItemReq = (SFSObject)listReqBuddy.GetSFSObject(i);
                    if (sfsItemReq != null)
                    {
                        BuddyEntity item = BuddyEntity.Create(sfsItemReq);
                        lstItem.Add(item);
                    }
                }
                buddySceneScript.OnUpdateRequestList(lstItem);
            }
        }
    }

    /// <summary>
    /// Called when [get find user by identifier].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnGetFindUserById(ISFSObject dataObject){
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == 0)
        {
            ISFSObject dataObj = dataObject.GetSFSObject("data");
            List<Buddy> lstBuddy = sfs.BuddyManager.BuddyList;

            if (dataObj.ContainsKey("listReqFriend"))
            {
                ISFSArray buddySearch = dataObj.GetSFSArray("listReqFriend");
                if (buddySearch != null && buddySearch.Size() > 0)
                {
                    List<BuddyEntity> lstItem = new List<BuddyEntity>();
                    for (int i = 0; i < buddySearch.Size(); i++)
                    {
                        SFSObject sfsItemReq = (SFSObject)buddySearch.GetSFSObject(i);
                        if (sfsItemReq != null)
                        {
                            BuddyEntity item = BuddyEntity.Create(sfsItemReq);
                            if (lstBuddy.Count > 0) {
                                for (int j = 0; j < lstBuddy.Count; j++){
                                    if (item.userId == lstBuddy[j].GetVariable("$userId").GetIntValue())
                                        item.buddyType = BuddyEntity.BuddyType.Friend;
                                }
                            }
                            lstItem.Add(item);
                        }
                    }
                    buddySceneScript.OnUpdateBuddyList(lstItem);
                }
            }
        }
    }

    /// <summary>
    /// Updates the buddies.
    /// </summary>
    public void UpdateBuddies(){
        List<Buddy> buddyList = sfs.BuddyManager.BuddyList;
        List<BuddyEntity> lstBuddy = new List<BuddyEntity>();
        if (buddyList != null)
        {
            foreach (Buddy item in buddyList)
            {
                BuddyEntity tmp = BuddyEntity.Create(item);
                lstBuddy.Add(tmp);
            }
            buddySceneScript.OnUpdateBuddyList(lstBuddy);
        }
    }

    /// <summary>
    /// Called when [notify request buddy].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnNotifyRequestBuddy(ISFSObject dataObject){
        SendReqGetListReqBuddy();
    }

    /// <summary>
    /// Called when [accept buddy].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnAcceptBuddy(ISFSObject dataObject){
        SendReqGetListReqBuddy();
        UpdateBuddies();
    }

    /// <summary>
    /// Called when [cancel buddy].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnCancelBuddy(ISFSObject dataObject){
        SendReqGetListReqBuddy();
    }

    /// <summary>
    /// Called when [remove buddy].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnRemoveBuddy(ISFSObject dataObject){
        UpdateBuddies();
    }

    /// <summary>
    /// Called when [add buddy].
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    private void OnAddBuddy(ISFSObject dataObject)
    {
        int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
        string errorMsg = dataObject.GetUtfString(ConstantData.EXT_ERROR_MSG);
        buddySceneScript.ShowNoticePopup(errorCode, errorMsg);    
    }
    
    /// <summary>
    /// Searches the player identifier.
    /// </summary>
    /// <param name="playerId">The player identifier.</param>
    public void SearchPlayerId(int playerId){
        ISFSObject dataObject = new SFSObject();
        dataObject.PutInt("userId", playerId);
        sfs.Send(new ExtensionRequest("findUserById", dataObject));
    }

    /// <summary>
    /// Adds the friend request.
    /// </summary>
    /// <param name="playerId">The player identifier.</param>
    public void AddFriendRequest(int playerId){
        ISFSObject dataObject = new SFSObject();
        dataObject.PutInt("userId", playerId);
        sfs.Send(new ExtensionRequest("addBuddy", dataObject));
    }

    /// <summary>
    /// Called when [accepted].
    /// </summary>
    /// <param name="playerId">The player identifier.</param>
    public void OnAccepted(int playerId){
        ISFSObject dataObject = new SFSObject();
        dataObject.PutInt("userId", playerId);
        sfs.Send(new ExtensionRequest("acceptBuddy", dataObject));
    }

    /// <summary>
    /// Called when [denied].
    /// </summary>
    /// <param name="playerId">The player identifier.</param>
    public void OnDenied(int playerId){
        ISFSObject dataObject = new SFSObject();
        dataObject.PutInt("userId", playerId);
        sfs.Send(new ExtensionRequest("cancleReqBuddy", dataObject));
    }

    /// <summary>
    /// Called when [remove friend].
    /// </summary>
    /// <param name="playerId">The player identifier.</param>
    public void OnRemoveFriend(int playerId, string accountName){
        ISFSObject dataObject = new SFSObject();
        dataObject.PutInt("userId", playerId);
        dataObject.PutUtfString("name", accountName);
        sfs.Send(new ExtensionRequest("removeBuddy", dataObject));
    }

    /// <summary>
    /// Called when [remove friend by name].
    /// </summary>
    /// <param name="name">The name.</param>
    public void OnRemoveFriendByName(string name){
        sfs.Send(new RemoveBuddyRequest(name));
    }

    /// <summary>
    /// Called when [send message].
    /// </summary>
    /// <param name="accountName">Name of the account.</param>
    /// <param name="message">The message.</param>
    public void OnSendMessage(string accountName, string message){
        Buddy buddy = sfs.BuddyManager.GetBuddyByName(accountName);
        if (buddy != null)
        {
            ISFSObject messageParams = new SFSObject();
            messageParams.PutInt("SendToBuddy", buddy.GetVariable("$userId").GetIntValue());
            sfs.Send(new BuddyMessageRequest(message, buddy, messageParams));
        }
    }

    /// <summary>
    /// Called when [handle game gui notify].
    /// </summary>
    /// <param name="eventType">Type of the event.</param>
    /// <param name="obj">The object.</param>
    public void OnHandleGUINotifyEvent(string eventType, object obj)
    {
        if (eventType.Equals(GUIEvent.GUI_BUDDY_MESSAGE))
        {
            Buddy buddy = (Buddy)obj;
            if (buddy == null)
            {
               buddySceneScript.OnUpdateBuddyChat(ServerConnection.Instance.BuddiesMessage[buddySceneScript.BuddyOnChat.userId].Messages);
            }
            else if (buddySceneScript.BuddyOnChat != null && buddy.Name.Equals(buddySceneScript.BuddyOnChat.accountName))
            {
                buddySceneScript.OnUpdateBuddyChat(ServerConnection.Instance.BuddiesMessage[buddySceneScript.BuddyOnChat.userId].Messages);
                ServerConnection.Instance.BuddiesMessage[buddySceneScript.BuddyOnChat.userId].hasNewMessage = false;
            }
            else
            {
                UpdateBuddies();
            }
        }
    }
    
}
