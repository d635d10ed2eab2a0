/*
 * Drives the friends screen. It rebuilds the friend list and the request list from entity lists
 * that arrive through BuddyHandleResponeEvent, wires each row's buttons back to that handler, and
 * switches between the friends panel, the request panel and a one-to-one chat panel. Unread state
 * lives in ServerConnection.Instance.BuddiesMessage, keyed by userId, and it decides the red dots,
 * the eventNewMgs value and LobbyManager's notice flag. Opening a chat clears that buddy's unread
 * flag and asks the handler to refresh the buddies, which leads back into a list rebuild.
 * BuddyOnChat holds the open chat partner, so status and message updates only show while a chat is
 * open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class BuddySceneScript : MonoBehaviour {

    /// <summary>
    /// Sibling component fetched in Awake. Every server request from this screen goes through it,
    /// so the GameObject must carry both components.
    /// </summary>
    BuddyHandleResponeEvent handleResEvent;

    //Request
    public GameObject requestItemPrefab;
    public Transform requestContentPanel;
    public InputField inputFieldSearchId;

    //Buddy list
    public GameObject buddyItemPrefab;
    public Transform buddyContentPanel;

    public GameObject panelFriendGroup;
    public GameObject panelFriends;
    public GameObject scrollViewFriends;
    public GameObject buttonFriend;

    public GameObject imageRequestRedDot;
    public GameObject panelRequest;
    public GameObject scrollViewRequest;
    public GameObject buttonRequest;


    //Chat panel
    public GameObject chatBuddyAvatar;
    public Text textChatBuddyName;
    public Text textChatBuddyStatus;
    public GameObject panelChat;
    public GameObject msgItemPrefab;
    public InputField inputFieldMsgChat;
    public Transform messageChatBox;
    
    /// <summary>
    /// Raised after each buddy list rebuild: true when at least one friend row has unread messages,
    /// false otherwise.
    /// </summary>
    public BuddyEvent eventNewMgs;

    /// <summary>
    /// Tab sprites: index 1 marks the selected tab and index 0 the unselected one, so the list
    /// needs at least two entries.
    /// </summary>
    public List<Sprite> BtnSprites;

    public GameObject ingameNotifyPrefab;
    public Transform canvasMain;
    public GameObject popupNotice;

    private void Awake()
    {
        handleResEvent = GetComponent<BuddyHandleResponeEvent>();
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void OnButtonBackClicked()
    {
        string prevScene = LobbyManager.Instance.GetPreviousScene();
        if ( !string.IsNullOrEmpty( prevScene ) )
        {
            SceneLoader.LoadScene( prevScene );
        }
    }

    public void OnButtonSearchClicked()
    {
        if ( inputFieldSearchId != null )
        {
            string id = inputFieldSearchId.text;
            if ( !string.IsNullOrEmpty( id ) )
            {
                // Text that is not a whole number within int range, such as "12a", sends nothing.
                int idInt;
                if ( int.TryParse( id, out idInt ) )
                {
                    handleResEvent.SearchPlayerId(idInt);
                }
            }
        }
    }

    public void OnButtonAddFriendClicked()
    {
        if ( inputFieldSearchId != null )
        {
            string id = inputFieldSearchId.text;
            if ( !string.IsNullOrEmpty( id ) )
            {
                int idInt;
                if ( int.TryParse( id, out idInt ) )
                {
                    handleResEvent.AddFriendRequest( idInt );
                }
            }
        }
    }

    private void OnSearchIdOnValueChange( InputField input )
    {
        if ( input.text.Length > 0 )
        {

        }
        else if ( input.text.Length == 0 )
        {
        }
    }

    #region Buddy
    /// <summary>
    /// Buddy whose chat panel is open, or null when no chat is shown. The Send listener reads it at
    /// click time, so a message goes to whoever is current when Send is pressed.
    /// </summary>
    public BuddyEntity BuddyOnChat { get; set; }

    /// <summary>
    /// Rebuilds the buddy list
    /// </summary>
    public void OnUpdateBuddyList( List<BuddyEntity> buddyEntities )
    {
        if ( buddyEntities != null && buddyContentPanel != null )
        {
            int numNewMsg = 0;

            // Destroy takes effect at the end of the frame, so enumerating the children while
            // destroying them visits every old row, and the old rows' listeners go with them.
            foreach ( Transform child in buddyContentPanel.transform )
            {
                GameObject.Destroy( child.gameObject );
            }

            foreach ( BuddyEntity ent in buddyEntities )
            {
                // Every rebuild makes fresh rows, so each listener added below is attached once
                // per row instance.
                GameObject itemInstant = Instantiate( buddyItemPrefab ) as GameObject;
                BuddyItemScript itemController = itemInstant.GetComponent<BuddyItemScript>();

                // Unread state survives rebuilds because it is kept in the connection's per-user
                // message store, not in the row.
                if ( ServerConnection.Instance.BuddiesMessage.ContainsKey(ent.userId)
                    && ServerConnection.Instance.BuddiesMessage[ent.userId].hasNewMessage )
                {
                    itemController.imageRedDot.gameObject.SetActive(true);
                    numNewMsg++;
                }

                itemController.textName.text = ent.fullName;

                // Only Friend entries get the chat and delete buttons. Other entry types show only
                // a name and a status.
                if ( ent.buddyType == BuddyEntity.BuddyType.Friend )
                {
                    if ( ent.isOnline )
                    {
                        itemController.buttonChat.GetComponent<Button>().interactable = true;

                        // The lambda captures this iteration's ent, because foreach gives a fresh
                        // variable each pass. Each row therefore opens the chat with its own
                        // buddy.
                        itemController.buttonChat.GetComponent<Button>().onClick.AddListener( () =>
                        {
                            if ( panelFriends != null && panelChat != null )
                            {
                                // Clears the previous conversation's bubbles before the new
                                // buddy's messages are drawn.
                                foreach ( Transform child in messageChatBox.transform )
                                {
                                    GameObject.Destroy( child.gameObject );
                                }

                                panelFriends.gameObject.SetActive( false );
                                panelChat.gameObject.SetActive( true );

                                chatBuddyAvatar.GetComponent<AvatarScript>().LoadAvatar( ent.avatar, ent.avatarType);
                                textChatBuddyName.text = ent.fullName;

                                BuddyOnChat = ent;

                                // The button must be a direct child of panelChat named exactly
                                // "ButtonSend". RemoveAllListeners stops repeated chat openings
                                // from stacking handlers that would send one message several
                                // times.
                                Button buttonSend = panelChat.transform.Find( "ButtonSend" ).gameObject.GetComponent<Button>();
                                buttonSend.onClick.RemoveAllListeners();
                                buttonSend.onClick.AddListener( () =>
                                {
                                    string msg = inputFieldMsgChat.text;
                                    if ( !string.IsNullOrEmpty( msg ) )
                                    {
                                        handleResEvent.OnSendMessage(BuddyOnChat.accountName, msg);

                                        inputFieldMsgChat.text = string.Empty;
                                    }
                                } );

                                // Must come after BuddyOnChat is set, because
                                // OnUpdateBuddyChatStatus ignores the call when BuddyOnChat is
                                // null or has a different account name.
                                OnUpdateBuddyChatStatus(ent.accountName, ent.isOnline);
                                
                                    if ( ServerConnection.Instance.BuddiesMessage.ContainsKey( ent.userId ) )
                                    {
                                        // OnUpdateBuddyChat draws only while panelChat is active,
                                        // which is why the panel is switched on earlier in this
                                        // handler.
                                        OnUpdateBuddyChat(ServerConnection.Instance.BuddiesMessage[ent.userId].Messages);
                                        ServerConnection.Instance.BuddiesMessage[ent.userId].hasNewMessage = false;
                                    }

                                // Triggers a list refresh so the red dot disappears now that the
                                // unread flag is cleared. The rebuild destroys this row, including
                                // the button whose listener is running.
                                handleResEvent.UpdateBuddies();
                            }
                        } );


                        // The avatar is loaded only for online friends. Offline friends and
                        // non-friend entries keep the prefab's image.
                        itemController.avatar.GetComponent<AvatarScript>().LoadAvatar( ent.avatar, ent.avatarType );

                    }

                    else
                    {
                        itemController.buttonChat.GetComponent<Button>().interactable = false;
                    }

                    itemController.buttonDelete.SetActive( true );
                    itemController.buttonDelete.GetComponent<Button>().onClick.AddListener( () =>
                    {

                        // A userId of -1 sends no remove request.
                        if ( ent.userId != -1 )
                        {
                            handleResEvent.OnRemoveFriend(ent.userId, ent.accountName);
                        }

                    } );

                }

               
                // The status label is set for every entry type, not just friends.
                if ( ent.isOnline )
                {
                    itemController.textStatus.text = TextDefined.TEXT_LABEL_ONLINE;
                    itemController.textStatus.color = Color.green;

                }
                else
                {
                    itemController.textStatus.text = TextDefined.TEXT_LABEL_OFFLINE;
                    itemController.textStatus.color = Color.gray;
                }

                itemInstant.transform.SetParent( buddyContentPanel, false );
            }

            // Example: with three friends, two of them with unread messages, numNewMsg is 2, so
            // true is raised and the notice flag is set.
            if ( numNewMsg > 0 )
            {
                eventNewMgs.Invoke(true);
                // OnUpdateRequestList writes the same flag, so whichever list updates last decides
                // its value.
                LobbyManager.Instance.IsNewBuddyNotice = true;
            }
            else
            {
                eventNewMgs.Invoke(false);
                LobbyManager.Instance.IsNewBuddyNotice = false;
            }
        }

    }

    /// <summary>
    /// Rebuilds the friend request list
    /// </summary>
    public void OnUpdateRequestList(List<BuddyEntity> requestList)
    {
        // A null list leaves the panel unchanged. An empty list clears the rows and hides the red
        // dot.
        if (requestList != null )
        {
            if ( requestList.Count > 0 )
            {
                imageRequestRedDot.SetActive( true );
                LobbyManager.Instance.IsNewBuddyNotice = true;
            }
            else
            {
                imageRequestRedDot.SetActive( false );
                LobbyManager.Instance.IsNewBuddyNotice = false;
            }

            foreach ( Transform child in requestContentPanel.transform )
            {
                GameObject.Destroy( child.gameObject );
            }

            foreach ( BuddyEntity ent in requestList )
            {
                GameObject itemInstant = Instantiate( requestItemPrefab ) as GameObject;
                RequestItemScript itemController = itemInstant.GetComponent<RequestItemScript>();

                itemController.textName.text = ent.fullName;
                itemController.avatar.GetComponent<AvatarScript>().LoadAvatar( ent.avatar, ent.avatarType );

                // Accept and Deny only send the userId. The row stays until the handler pushes a
                // new list.
                itemController.buttonAccept.GetComponent<Button>().onClick.AddListener( () =>
                {
                    handleResEvent.OnAccepted(ent.userId);
                } );

                itemController.buttonDeny.GetComponent<Button>().onClick.AddListener( () =>
                {
                    handleResEvent.OnDenied(ent.userId);
                } );

                itemInstant.transform.SetParent( requestContentPanel, false );
            }
        }

    }

    IEnumerator DownloadAvatar( string url, Image image )
    {
        WWW www = new WWW( url );
        yield return www;

        image.sprite = Sprite.Create( www.texture, new Rect( 0, 0, www.texture.width, www.texture.height ), new Vector2( 0, 0 ) );

    }

    public void OnButtonFriendsClicked()
    {
        // Tab switch: hides the request panel, shows the friend group and swaps the two tab
        // sprites. OnButtonRequestClicked mirrors this.
        if ( panelRequest.gameObject.activeSelf )
        {
            panelRequest.gameObject.SetActive( false );
        }
        panelFriendGroup.gameObject.SetActive( true );
        if ( buttonFriend != null && buttonRequest != null )
        {
            buttonFriend.GetComponent<Image>().sprite = BtnSprites[1];
            buttonRequest.GetComponent<Image>().sprite = BtnSprites[0];

        }

    }
    public void OnButtonRequestClicked()
    {
        if ( panelFriendGroup.gameObject.activeSelf )
        {
            panelFriendGroup.gameObject.SetActive( false );
        }
        panelRequest.gameObject.SetActive( true );

        if ( buttonFriend != null && buttonRequest != null )
        {
            buttonRequest.GetComponent<Image>().sprite = BtnSprites[1];
            buttonFriend.GetComponent<Image>().sprite = BtnSprites[0];
        }

    }

    /// <summary>
    /// Clearing BuddyOnChat makes later status and message pushes for the old partner do nothing.
    /// The refresh at the end redraws the red dots.
    /// </summary>
    public void OnButtonCloseChatClicked()
    {
        if ( panelChat.activeSelf )
        {
            panelChat.SetActive( false );
            BuddyOnChat = null;
        }

       panelFriends.SetActive( true );

        handleResEvent.UpdateBuddies();
    }

    public void OnUpdateBuddyChatStatus( string buddyName, bool isOnline )
    {
        if ( BuddyOnChat == null )
            return;

        // Only the open chat partner is matched, by accountName. Updates for other buddies are
        // ignored.
        if ( BuddyOnChat.accountName.Equals( buddyName ) )
        {
            if ( isOnline )
            {
                textChatBuddyStatus.text = TextDefined.TEXT_LABEL_ONLINE;
                textChatBuddyStatus.color = Color.green;

            }
            else
            {
                textChatBuddyStatus.text = TextDefined.TEXT_LABEL_OFFLINE;
                textChatBuddyStatus.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Redraws the whole conversation on every call, so listMgs must hold the full message list,
    /// not only new messages. Nothing happens while the chat panel is hidden.
    /// </summary>
    public void OnUpdateBuddyChat( List<BuddyMessageEntiy> listMgs )
    {

        if ( panelChat.gameObject.activeSelf )
        {
            foreach ( Transform child in messageChatBox.transform )
            {
                GameObject.Destroy( child.gameObject );
            }

            if (listMgs != null )
            {
                foreach ( BuddyMessageEntiy ent in listMgs )
                {
                    GameObject itemInstant = Instantiate( msgItemPrefab ) as GameObject;
                    MessageItemScript itemController = itemInstant.gameObject.GetComponent<MessageItemScript>();

                    itemController.textMessage.text = ent.message;
                    // Own messages pivot right (x = 1) with a blue bubble and white text. Others
                    // pivot left (x = 0) and keep the prefab's colours.
                    if ( ent.isItMe )
                    {
                        itemController.gameObjMessage.GetComponent<RectTransform>().pivot = new Vector2( 1f, 0.5f );
                        itemController.textMessage.color = Color.white;
                        itemController.gameObjMessage.GetComponent<Image>().color = new Color32(14, 127, 254, 255);
                    }
                    else
                    {
                        itemController.gameObjMessage.GetComponent<RectTransform>().pivot = new Vector2( 0f, 0.5f );
                    }

                    itemInstant.transform.SetParent( messageChatBox, false );
                }
            }


        }
    }

    /// <summary>
    /// Spawns an info toast under canvasMain with the given text.
    /// </summary>
    public void ShowNotify( string content )
    {
        GameObject ingameNotifyInstant = Instantiate( ingameNotifyPrefab ) as GameObject;
        ingameNotifyInstant.GetComponent<IngameNotifyController>().Show( content, ( int ) LANGUAGE_NOTIFY.INFO );
        ingameNotifyInstant.transform.SetParent( canvasMain, false );
    }

    /// <summary>
    /// Title comes from the NOTICE language key. The message comes from LanguageHelper, built from
    /// the error code and the server message.
    /// </summary>
    public void ShowNoticePopup( int errorCode, string errorMsg )
    {
        GameObject noticeInstant = Instantiate( popupNotice ) as GameObject;
        noticeInstant.GetComponent<PopupErrorScript>().SetTitle( LanguageHelper.GetText( LanguageHelper.NOTICE, "NOTICE" ) );
        noticeInstant.GetComponent<PopupErrorScript>().SetMessage( LanguageHelper.GetErrText( errorCode, errorMsg ) );
        noticeInstant.transform.SetAsLastSibling();
        noticeInstant.transform.SetParent( canvasMain.transform, false );
    }

    #endregion
}
