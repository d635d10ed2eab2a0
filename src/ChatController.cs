/*
 * Handles table chat: canned text lines, emojis shown over an avatar, and emojis thrown from one
 * player to another. Local clicks draw the effect at once and send a public message. Its SFSObject
 * carries "type" (0 emoji, 1 text, 2 thrown) and "value" (the list index), plus "sendto" for type
 * 2. Messages received from other users replay the same effect. Avatars are looked up by user id
 * in mapUserPosition, which the seating controller fills through addUserToDeck. The chat box opens
 * and closes through an Animator bool, and a tap on empty space closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X;
using Sfs2X.Entities;

public class ChatController : MonoBehaviour
{

    /// <summary>
    /// Set in Awake to the latest instance. The thrown-emoji buttons reach the controller only
    /// through this field.
    /// </summary>
    public static ChatController Instance;

    /* List emoji prefabs*/
    public List<GameObject> listEmojiPrefab;

    /* List Emoji prefab need move from user A to user B*/
    public List<GameObject> listEmojiMoveOrefab;

    public GameObject player;

    /* Controller show chat box*/
    public Animator animatorShow;

    /* speed move animation*/
    public float speedMove = 0.5f;

    /* position for show chat box*/
    private Vector3 posShowChat = new Vector3(-14, -5, 0);

    /* position for hide chat box*/
    private Vector3 posHideChat = new Vector3(-30, -5, 0);


    /// <summary>
    /// Holds the local user's last plain emoji. It is destroyed before a new one is spawned, so
    /// only one sits over the avatar at a time.
    /// </summary>
    private GameObject emojiCurrent;

    /* map user with walk susccess*/
    private Dictionary<int, GameObject> mapUserPosition;

    /// <summary>
    /// Mirrors the Animator's isShow bool so toggling knows which way to switch.
    /// </summary>
    private bool isShow;

    private IEnumerator animationMove;

    private SmartFox sfs;

    /// <summary>
    /// Instance is set even without a connection. In that case no message listener is added and sfs
    /// stays null.
    /// </summary>
    void Awake()
    {
        Instance = this;
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, onPublicMessage);
        }
        onCreateMapPosition();
    }

    /// <summary>
    /// Creates the map lazily, so addUserToDeck works whether or not this object's Awake has
    /// already run.
    /// </summary>
    private void onCreateMapPosition()
    {
        if (mapUserPosition == null)
        {
            mapUserPosition = new Dictionary<int, GameObject>();
        }
    }


    public void addUserToDeck(int userId, GameObject userGameObject)
    {
        onCreateMapPosition();
        // A repeated id keeps the object registered first.
        if (!mapUserPosition.ContainsKey(userId))
        {
            mapUserPosition.Add(userId, userGameObject);
        }
    }

    public void removeUserOnDeck(int userId)
    {
        // Removing an id that was never added does nothing.
        if (mapUserPosition.ContainsKey(userId))
        {
            mapUserPosition.Remove(userId);
        }
    }
    

    // Use this for initialization
    void Start()
    {
   
    }

    // Update is called once per frame
    void Update()
    {
       // A touch counts only on the first touch's Began phase, and only when its deltaTime exceeds
       // half the frame time.
       if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began && Input.touches[0].deltaTime > Time.deltaTime / 2) {
            processTouchOnDown(Input.touches[0].position);
        }



        // A mouse press goes through the same hide-on-empty-space check as a touch.
        if(Input.GetMouseButtonDown(0)) {
            Vector2 posTouch = Input.mousePosition;
            processTouchOnDown(posTouch);
        }
    }

    /// <summary>
    /// The local user's own messages are skipped because the effect was already drawn on click. A
    /// message without a data object, with an out-of-range index, or from an unregistered sender
    /// shows nothing.
    /// </summary>
    public void onPublicMessage(BaseEvent evt)
    {
        Room room = (Room)evt.Params["room"];
        string message = (string)evt.Params["message"];
        User user = (User)evt.Params["sender"];

        // it not me
        if (!user.IsItMe)
        {
            SFSObject dataObject = (SFSObject)evt.Params["data"];
            if (dataObject != null)
            {
                // show emoticon & chat text & emojimove
                int type = dataObject.GetInt("type");
                int index = dataObject.GetInt("value");

                if (type == 0)
                {
                    // value = index emoji
                    if (index >= 0 && index < listEmojiPrefab.Count)
                    {
                        if (mapUserPosition.ContainsKey(user.Id))
                        {
                            GameObject emoji = Instantiate(listEmojiPrefab[index]);
                            // The emoji spawns at the sender's avatar image at double scale. No
                            // reference is kept, unlike the local emojiCurrent.
                            emoji.transform.position = mapUserPosition[user.Id].GetComponent<PlayerController>().img_avatar.transform.position;
                            emoji.transform.localScale = new Vector3(2f, 2f, 2f);
                        }
                    }
                }
                else if (type == 1)
                {
                    // The text is rebuilt from the index into ChatConstantData.listContentChat,
                    // not from the message string, so sender and receiver must hold the same list
                    // in the same order.
                    if (index >= 0 && index < ChatConstantData.listContentChat.Count)
                    {

                        // check id user exit
                        if (mapUserPosition.ContainsKey(user.Id))
                        {
                            GameObject player = mapUserPosition[user.Id];
                            PlayerController playerController = player.GetComponent<PlayerController>();
                            string content = ChatConstantData.listContentChat[index];
                            playerController.viewChatMsg(content);
                        }

                    }
                }
                else if (type == 2)
                {
                    // id user send default me
                    int sendto = dataObject.GetInt("sendto");

                    // base on index = type emoji
                    if (index >= 0 && index < listEmojiMoveOrefab.Count)
                    {
                        // check id user exit
                        if (mapUserPosition.ContainsKey(user.Id) && mapUserPosition.ContainsKey(sendto))
                        {
                            // Both sender and target must be registered. The emoji starts at the
                            // sender's avatar and EmojiMoveController moves it to the target, with
                            // z set to 0 on both points.
                            GameObject emojiMove = Instantiate(listEmojiMoveOrefab[index]);
                            Vector3 posStart = mapUserPosition[user.Id].GetComponent<PlayerController>().img_avatar.transform.position;
                            posStart.z = 0;
                            emojiMove.transform.position = posStart;
                            emojiMove.transform.localScale = new Vector3(2f, 2f, 2f);

                            Vector3 posTarget = mapUserPosition[sendto].GetComponent<PlayerController>().img_avatar.transform.position;
                            posTarget.z = 0;
                            EmojiMoveController emojiMover = emojiMove.GetComponent<EmojiMoveController>();
                            emojiMover.onMoveEmoji(posTarget);
                        }
                    }
                }
            }
        }
    }

    /**
   * ON CLICK BUTTON CHAT TEXT
   * event when user click icon chat on account-panel
   * */
    public void onClickShowChat()
    {
        onChangeShowHideChatbox();
    }

    /// <summary>
    /// Sets the Animator bool and the isShow flag together so they never disagree.
    /// </summary>
    private void onChangeShowHideChatbox()
    {
        if (isShow)
        {
            animatorShow.SetBool("isShow", false);
            isShow = false;
        }
        else
        {
            animatorShow.SetBool("isShow", true);
            isShow = true;
        }
    }

    /**
   * ON CLICK ITEM CHAT TEXT
   * **/
    private void onHideChatBox()
    {
        // Closes the box only if it is open, so repeated calls from taps or item clicks do
        // nothing.
        if (isShow)
        {
            animatorShow.SetBool("isShow", false);
            isShow = false;
        }
    }

    private IEnumerator animationMoveChatbox(Vector3 posDes)
    {
        float time = 0f;
        while (time <= 1)
        {
            time += Time.deltaTime;
            Vector3 pos = Vector3.MoveTowards(transform.position, posDes, speedMove * Time.deltaTime);
            transform.position = pos;

            yield return new WaitForEndOfFrame();
        }
    }

    /**
  * on click item chat from popup
  * index: index emoji
  * **/
    public void onClickChatItem(int index)
    {
        // The line appears on the local avatar immediately. The message text is the chat line
        // itself, and the data object carries type 1 and the index that receivers use.
        if (index >= 0 && index < ChatConstantData.listContentChat.Count)
        {
            // send request to sever
            string content = ChatConstantData.listContentChat[index];
            PlayerController playerController = player.GetComponent<PlayerController>();
            playerController.viewChatMsg(content);

            // send request to server
            // value = content index
            // type = 1 chat text
            // sendto not use

            SFSObject dataSend = new SFSObject();
            dataSend.PutInt("type", 1);
            dataSend.PutInt("value", index);

            sfs.Send(new PublicMessageRequest(content, dataSend, sfs.LastJoinedRoom));

            // The box is closed only after a valid item, so an out-of-range index leaves it open.
            onHideChatBox();
        }
    }

    /**
    * ON CLICK ITEM CHAT EMOJI
    * index: index emoji
    * **/
    public void onClickEmoji(int index)
    {
        // check ok range
        if (index >= 0 && index < listEmojiPrefab.Count)
        {
            // send request to sever 
            // value = index emoji
            // type = 0
            // sendto not use
            SFSObject dataSend = new SFSObject();
            dataSend.PutInt("type", 0);
            dataSend.PutInt("value", index);

            // The message text is the fixed word "emoji". Receivers act only on the data object.
            sfs.Send(new PublicMessageRequest("emoji", dataSend, sfs.LastJoinedRoom));

            if (emojiCurrent != null)
            {
                Destroy(emojiCurrent);
            }

            // Spawned at double scale over the local avatar, matching how receivers show the same
            // emoji.
            emojiCurrent = Instantiate(listEmojiPrefab[index]);
            emojiCurrent.transform.position = player.GetComponent<PlayerController>().img_avatar.transform.position;
            emojiCurrent.transform.localScale = new Vector3(2f, 2f, 2f);
            onHideChatBox();
        }
    }

    /**
   * ON CLICK ITEM EMOJI MOVE
   * index: index emoji
   * **/
    public void onClickEmojiMove(int index)
    {
        // check ok range    
        if (index >= 0 && index < listEmojiMoveOrefab.Count)
        {
            // send request to sever 
            // value = index emoji
            // type = 2
            // sendto id user select
            int sendtoId = UserInfo.Instance.IdSFSUserSelect;

            // The target is the user picked in the UserInfo popup. The message is sent even if
            // that id is not registered here, but the local animation runs only when it is.
            SFSObject dataSend = new SFSObject();
            dataSend.PutInt("type", 2);
            dataSend.PutInt("value", index);
            dataSend.PutInt("sendto", sendtoId);
            sfs.Send(new PublicMessageRequest("emojimove", dataSend, sfs.LastJoinedRoom));

            
            // default me
            if (mapUserPosition.ContainsKey(sendtoId))
            {
                GameObject emojiMove = Instantiate(listEmojiMoveOrefab[index]);
                // The start point is always the local avatar, because this user is the thrower.
                Vector3 posStart = player.GetComponent<PlayerController>().img_avatar.transform.position;
                posStart.z = 0;
                emojiMove.transform.position = posStart;
                emojiMove.transform.localScale = new Vector3(2f, 2f, 2f);

                // start move = popup show posTrans
                Vector3 posTarget = mapUserPosition[sendtoId].GetComponent<PlayerController>().img_avatar.transform.position;
                posTarget.z = 0;
                EmojiMoveController emojiMover = emojiMove.GetComponent<EmojiMoveController>();
                emojiMover.onMoveEmoji(posTarget);
            }

            // close popup
            UserInfo.Instance.close();
        }
    }

    /**
   * CONTROL CHAT BOX
   * **/
    private void processTouchOnDown(Vector2 posTouch)
    {
        // Converts the screen point to world space and tests for any 2D collider there, using a
        // one-slot buffer. A hit leaves the box as it is, so only taps on empty space close it.
        Vector2 position = Camera.main.ScreenToWorldPoint(posTouch);
        Collider2D[] collider = new Collider2D[1];
        int result = Physics2D.OverlapPointNonAlloc(position, collider);
        if (result > 0)
        {
        }
        else
        {
            // not collider --> hide ItemChat popup
            onHideChatBox();
        }
    }

}
