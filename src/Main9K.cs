/*
 * Drives one card-game table over a SmartFox connection. Awake takes the shared connection, or
 * returns to the login scene, and registers handlers for room entry, room exit and extension
 * responses. Update pumps ProcessEvents, so those handlers run on Unity's main thread.
 * onExtensionResponse dispatches server commands by name to Game9K, Game9KAnimation and the button
 * captions. The button handlers send fold, follow, raise and tip requests and are gated by
 * isMyTurn, which the "begin" command sets. "recvcards" fills myCardIndex and typeCard, and
 * "start" consumes them, so the server must send the cards first.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
/// <summary>
/// These attributes guarantee Game9K and DistributeCard exist. Game9KAnimation is fetched in Awake
/// without that guarantee, so it must be added to the same GameObject by hand.
/// </summary>
[RequireComponent(typeof(Game9K))]
[RequireComponent(typeof(DistributeCard))]
public class Main9K : MonoBehaviour
{

    /// <summary>
    /// Names of user variables read from SmartFox User objects.
    /// </summary>
    public static string UV_FULLNAME = "fullName";
    public static string UV_USERID = "userId";
    public static string UV_MONEY = "money";
    public static string UV_AVATAR = "avatar";
    public static string UV_AVATARTYPE = "avatarType";
    public static string UV_VIP = "vip";
    public static string UV_PLAYER_INFO = "playerInfo";
    public static string UV_PLAYER_INFO_MONEY_INGAME = "moneyIngame";

    private Game9KAnimation game9KAnimation;

    public Slider SliderMoneyRaise;
    public Text TextMoneyRaise;
    public Button ButtonCall;
    public Button buttonRaise;
    public Canvas CanvasButtons;
    public Canvas CanvasPopup;
    public ChatController chatController;
    public Game9KSound game9KSound;
    public GameObject popupNoticePrefab;
    public GameObject ingameNotifyPrefab;

    public GameObject popup;

    private Game9K game9K;
    private SmartFox sfs;
    private DistributeCard distributeCard;
    /// <summary>
    /// Refilled by each "recvcards" response and passed to Game9K.startGame on "start".
    /// </summary>
    private List<int> myCardIndex;
    private string typeCard = string.Empty;
    private List<Vector3> listPosOther;
    // params room game
    private int betMoneyRoom;

    /// <summary>
    /// Set only by the "begin" command and cleared by "start"; Fold, Call and Raise return early
    /// while it is false.
    /// </summary>
    private bool isMyTurn;
    private bool isRaise;
    private Vector3 positionIconWinner = new Vector3(1, -2, 0f);

    // 9K action command
    private const string CMD_START = "start";
    /// <summary>
    /// Extension command names; these must match the server extension's names exactly for both
    /// sending and dispatch.
    /// </summary>
    private const string CMD_RECEIVE_CARDS = "recvcards";
    private const string CMD_BEGIN = "begin";
    private const string CMD_FINISH = "finish";
    private const string CMD_RAISE = "raise";
    private const string CMD_CANCEL = "cancel";
    private const string CMD_FOLLOW = "follow";
    private const string CMD_TIP = "tip";

    private const string CMD_END_CIRCLE = "endCircle";

    public Text TextFlow;

    public void Awake()
    {
        // Without an initialized connection, the method returns before any listener is registered
        // and sfs stays null. Start, Update and OnDestroy all check for that.
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("LoginScene");
            return;
        }
        distributeCard = GetComponent<DistributeCard>();
        game9KAnimation = GetComponent<Game9KAnimation>();
        game9K = GetComponent<Game9K>();
        myCardIndex = new List<int>();
        listPosOther = new List<Vector3>();
        // Register callback delegate
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        // Delegates connection-level listeners to ServerConnection rather than registering them
        // here.
        ServerConnection.Instance.AddConnectionListener();
    }

    void DisposeSFS()
    {
        sfs.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        // Clearing sfs stops Update from pumping events and keeps a later OnDestroy from removing
        // the listeners twice.
        sfs = null;
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            DisposeSFS();
        }
    }
    // Use this for initialization
    void Start()
    {
        if (sfs == null)
        {
            return;
        }
        // Every slider change, including one set from code, rewrites the amount text and the Raise
        // caption.
        SliderMoneyRaise.onValueChanged.AddListener(delegate { SliderMoneyRaiseValueChange(); });
        // load info room, and list user.
        Room lastRoom = sfs.LastJoinedRoom;
        // Reads the room's "moneyReq" variable; a room without it makes GetVariable return null
        // and this line throw.
        betMoneyRoom = lastRoom.GetVariable("moneyReq").GetIntValue();
        List<User> listUserInGame = lastRoom.PlayerList;
        User mySelf = sfs.MySelf;
        game9K.betMoneyRoom = betMoneyRoom;
        // The table size comes from the room's MaxUsers.
        game9K.TotalSeat = lastRoom.MaxUsers;
        game9K.viewUserOnDeck(mySelf, listUserInGame);
    }

    // Update is called once per frame
    void Update()
    {
        if (sfs != null)
        {
            // SmartFox queues incoming events; the handlers registered in Awake run only when this
            // call dispatches them.
            sfs.ProcessEvents();
        }
    }

    public void OnApplicationQuit()
    {
        if (sfs != null)
        {
            sfs.Disconnect();
        }
    }
    private void onUserVariablesUpdate(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        List<string> changedVars = (List<string>)evt.Params["changedVars"];
        if (changedVars.Contains(Main9K.UV_PLAYER_INFO))
        {
            if (user == sfs.MySelf)
            {
            }
        }
        bool isUpdateListview = false;
    }

    private void Reset()
    {
        // Clears this player's cards and the other players' card stacks through DistributeCard.
        distributeCard.ClearMe();
        distributeCard.ClearOtherStackCard();
    }

    private void OnUserExitRoom(BaseEvent evt)
    {
        User userExit = (User)evt.Params["user"];
        Room roomObj = (Room)evt.Params["room"];
        // Exits from non-game rooms are ignored.
        if (!roomObj.IsGame) return;

        if (userExit.IsItMe)
        {
            // Leaving on purpose through Back ends up here once the server confirms, and switches
            // to the lobby scene.
            SceneManager.LoadScene("HiloLobbyScene");
        }
        else
        {
            // other player exit room
            if (game9K.MapUserOther.ContainsKey(userExit.PlayerId))
            {
                // The entry is removed only when the stored view is non-null; a null entry stays
                // in the map.
                GameObject otherPlayer = game9K.MapUserOther[userExit.PlayerId];
                if (otherPlayer != null)
                {
                    PlayerController playerController = otherPlayer.GetComponent<PlayerController>();
                    int indexSeat = playerController.IndexSeat;
                    if (otherPlayer != null)
                    {
                        Destroy(otherPlayer);
                    }
                    game9K.MapUserOther.Remove(userExit.PlayerId);
                }
            }
            // cache playerId map userId
            int userId = userExit.GetVariable("userId").GetIntValue();
            // The PlayerId-to-userId mapping is kept even after the player leaves, updated in
            // place if present and added otherwise.
            if (game9K.PlayerIdMapUserId.ContainsKey(userExit.PlayerId))
            {
                game9K.PlayerIdMapUserId[userExit.PlayerId] = userId;
            }
            else
            {
                game9K.PlayerIdMapUserId.Add(userExit.PlayerId, userId);
            }
            // The chat list is keyed by the SmartFox user Id, not by PlayerId.
            chatController.removeUserOnDeck(userExit.Id);
            // update info room.
            game9K.UserExitRoom(userExit.PlayerId);
        }
    }
    private void OnUserEnterRoom(BaseEvent evt)
    {
        User userEnter = (User)evt.Params["user"];
        // This player's own seat is built in Start through viewUserOnDeck, so the own entry event
        // is ignored.
        if (userEnter.IsItMe) return;
        // The seat comes from PlayerId, so a newcomer appears in the seat matching the server's
        // player slot.
        int seatIndex = game9K.getSeatIndexByPlayerId(userEnter.PlayerId);
        game9K.cloneViewOtherPlayer(seatIndex, userEnter);
        // cache playerId map userId
        int userId = userEnter.GetVariable("userId").GetIntValue();
        if (game9K.PlayerIdMapUserId.ContainsKey(userEnter.PlayerId))
        {
            game9K.PlayerIdMapUserId[userEnter.PlayerId] = userId;
        }
        else
        {
            game9K.PlayerIdMapUserId.Add(userEnter.PlayerId, userId);
        }
    }
    private void onExtensionResponse(BaseEvent evt)
    {
        // Every response carries "params" holding "data", "err_code" and "err_msg". A non-zero
        // err_code drops the response with no visible effect.
        string cmd = (string)evt.Params["cmd"];
        SFSObject sfsObject = (SFSObject)evt.Params["params"];
        SFSObject dataObject = (SFSObject)sfsObject.GetSFSObject("data");
        int errCode = sfsObject.GetInt("err_code");
        string errMsg = sfsObject.GetUtfString("err_msg");
        if (errCode == 0)
        {

            if (cmd == CMD_START)
            {
                int dealerPlayerId = dataObject.GetInt("d");
                Room roomObj = sfs.LastJoinedRoom;
                List<User> listUser = roomObj.PlayerList;
                // This uses the cards and type stored by the latest "recvcards"; if "start"
                // arrives without one, the previous hand's values or an empty list are passed.
                game9K.startGame(dealerPlayerId, myCardIndex, listUser, typeCard);
                // Back default call button after dealer deal card
                ButtonCall.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.CALL, "Call");
                isMyTurn = false;
            }
            else if (cmd == CMD_RECEIVE_CARDS)
            {
                typeCard = dataObject.GetUtfString("typecards");
                ISFSArray cardsMessage = dataObject.GetSFSArray("cards");
                // Clearing first keeps cards from the previous hand from accumulating.
                myCardIndex.Clear();
                for (int i = 0; i < cardsMessage.Size(); i++)
                {
                    myCardIndex.Add(cardsMessage.GetInt(i));
                }
                // Receiving cards ends the waiting state shown between hands.
                game9KAnimation.stopWaiting();
            }
            else if (cmd == CMD_BEGIN)
            {
                int userIdTurn = dataObject.GetInt("userId");
                int playerIdTurn = dataObject.GetInt("playerId");
                string displayName = dataObject.GetUtfString("userName");
                int timeLimit = dataObject.GetInt("time");
                if (game9K.MyPlayerId == playerIdTurn)
                {
                    isMyTurn = true;
                    game9K.IsMyTurn = true;
                    // Any auto mode above AUTO_NOT answers the turn immediately without the
                    // countdown from beginStep. For example, with MyAuto equal to AUTO_CALL, a
                    // follow request goes out as soon as the turn begins and the action buttons
                    // are switched off.
                    if (game9K.MyAuto > game9K.AUTO_NOT)
                    {
                        if (game9K.MyAuto == game9K.AUTO_FOLD)
                        {
                            AutoFold();
                        }
                        else if (game9K.MyAuto == game9K.AUTO_CALL)
                        {
                            AutoCall();
                        }
                        else if (game9K.MyAuto == game9K.AUTO_ALL_IN)
                        {
                            AutoAllIn();
                        }
                        // call turn off all button
                        game9K.ToggleButtonLeftOff();
                    }
                    else
                    {
                        game9K.beginStep(sfs.MySelf, playerIdTurn, timeLimit);
                    }
                }
                else
                {
                    isMyTurn = false;
                    // A null user tells beginStep that the turn belongs to someone else.
                    game9K.beginStep(null, playerIdTurn, timeLimit);
                }
            }
            else if (cmd == CMD_FOLLOW)
            {
                int playerIdTurn = dataObject.GetInt("playerId");
                int userIdFollow = dataObject.GetInt("userId");
                long raiseMoney = dataObject.GetLong("raiseMoney");
                // do follow.
                game9K.follow(playerIdTurn, userIdFollow, raiseMoney, sfs.LastJoinedRoom.PlayerList);
            }
            else if (cmd == CMD_RAISE)
            {
                int playerId = dataObject.GetInt("playerId");
                int userId = dataObject.GetInt("userId");
                long moneyRaise = dataObject.GetLong("raiseMoney");
                game9K.raiseMoney(playerId, userId, moneyRaise, sfs.LastJoinedRoom.PlayerList);
                // When another player raises, the Call caption shows the amount to match, capped
                // by this player's in-game money. A raise of 5000 against 3000 in game shows the
                // formatted 3000.
                if (game9K.MyPlayerId != playerId)
                {
                    // update text button call
                    SFSObject playerInfo = (SFSObject)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
                    long moneyIngame = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
                    if (moneyRaise > moneyIngame)
                    {
                        moneyRaise = moneyIngame;
                    }
                    ButtonCall.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.CALL, "Call") + " " + TextUtils.FormatMoney(moneyRaise);
                }
            }
            else if (cmd == CMD_CANCEL)
            {
                int playerId = dataObject.GetInt("playerId");
                int userId = dataObject.GetInt("userId");
                game9K.cancel(playerId, userId);
            }
            else if (cmd == CMD_END_CIRCLE)
            {
                // Marks the end of a betting round; Game9K decides what that means for the table.
                game9K.endCircle();
            }
            else if (cmd == CMD_FINISH)
            {
                int winner = dataObject.GetInt("winer");
                long winMoney = dataObject.GetLong("winMoney");
                ISFSArray cardsFinish = dataObject.GetSFSArray("cardsForUser");
                ISFSArray userMoneyFinish = dataObject.GetSFSArray("moneyRefund");
                Room roomObj = sfs.LastJoinedRoom;
                // The finish is skipped if no room is joined anymore.
                if (roomObj != null)
                {
                    List<User> listUserInGame = roomObj.PlayerList;
                    game9K.finishGame(winner, winMoney, (SFSArray)cardsFinish, (SFSArray)userMoneyFinish, listUserInGame);
                }
            }
            else if (cmd == CMD_TIP)
            {
                int playerIdTurn = dataObject.GetInt("playerId");
                int userId = dataObject.GetInt("userId");
                long money = dataObject.GetLong("money");
                // The tip is shown with the tipping player's id and amount; the current user is
                // passed as well.
                game9K.sendTip(playerIdTurn, money, sfs.MySelf);

            }
            else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
            {
                // Server notices are routed on the full params object, and OnExtAutoNotifyIngame
                // then digs out "data" itself.
                OnExtAutoNotifyIngame(sfsObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
            {
                // Invite suggestions are passed to the InviteController singleton, which reads
                // them from the full params object.
                InviteController.Instance.onGetUserSuggest(sfsObject);
            }
        }

    }

    public void Fold()
    {
        // The fold sound plays even when it is not this player's turn, because it comes before the
        // turn check.
        game9KSound.startSoundFold();
        if (!isMyTurn)
        {
            return;
        }
        PlayerController playerController = game9K.Player.GetComponent<PlayerController>();
        // Stops this player's turn timer before the request goes out.
        playerController.stopCountDown(0);

        // The fold request carries an empty payload and targets the last joined room.
        sfs.Send(new ExtensionRequest(CMD_CANCEL, new SFSObject(), sfs.LastJoinedRoom));
    }
    /// <summary>
    /// Used by the "begin" handler for auto-fold. It skips the turn check, the sound and the
    /// countdown stop.
    /// </summary>
    public void AutoFold()
    {
        sfs.Send(new ExtensionRequest(CMD_CANCEL, new SFSObject(), sfs.LastJoinedRoom));
    }
    public void Call()
    {
        if (!isMyTurn)
        {
            return;
        }
        game9KSound.startSoundClick();
        PlayerController playerController = game9K.Player.GetComponent<PlayerController>();
        playerController.stopCountDown(0);
        sfs.Send(new ExtensionRequest(CMD_FOLLOW, new SFSObject(), sfs.LastJoinedRoom));
    }
    /// <summary>
    /// Auto-play counterpart of Call, without the turn check or the sound.
    /// </summary>
    public void AutoCall()
    {
        sfs.Send(new ExtensionRequest(CMD_FOLLOW, new SFSObject(), sfs.LastJoinedRoom));
    }
    public void Raise()
    {
        if (!isMyTurn)
        {
            return;
        }
        game9KSound.startSoundClick();
        SFSObject requestData = new SFSObject();
        // The slider value is truncated to a whole amount and capped at in-game money. For
        // example, 7500.6 with 5000 in game sends 5000. A value of 0 or less sends nothing, but
        // the caption below is still reset.
        long sliderMaxMoney = (long)(SliderMoneyRaise.value);
        SFSObject mySelfPlayerInfo = (SFSObject)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
        long moneyIngame = mySelfPlayerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
        if (sliderMaxMoney > moneyIngame)
        {
            sliderMaxMoney = moneyIngame;
        }
        if (sliderMaxMoney > 0)
        {
            requestData.PutLong("money", sliderMaxMoney);
            sfs.Send(new ExtensionRequest(CMD_RAISE, requestData, sfs.LastJoinedRoom));
            // Setting the slider fires onValueChanged, which also resets the amount text.
            SliderMoneyRaise.value = 0;
            game9K.updateMoneyUserOndeck(sfs.LastJoinedRoom.PlayerList);
            PlayerController playerController = game9K.Player.GetComponent<PlayerController>();
            playerController.stopCountDown(0);
        }
        buttonRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.RAISE, "Raise");
    }
    /// <summary>
    /// Sends the whole of Game9K.MyMoney as a raise. This skips the cap against the player-info
    /// variable that Raise applies.
    /// </summary>
    public void AutoAllIn()
    {
        SFSObject requestData = new SFSObject();
        if (game9K.MyMoney > 0)
        {
            requestData.PutLong("money", game9K.MyMoney);
            sfs.Send(new ExtensionRequest(CMD_RAISE, requestData, sfs.LastJoinedRoom));
            game9K.updateMoneyUserOndeck(sfs.LastJoinedRoom.PlayerList);
        }
    }

    public void EndDragSlider()
    {
    }

    public void Invite()
    {
    }

    /// <summary>
    /// Asks for confirmation before leaving. Yes sends LeaveRoomRequest, and the resulting
    /// self-exit event loads the lobby in OnUserExitRoom.
    /// </summary>
    public void Back()
    {
        game9KSound.startSoundClick();
        popup.SetActive(true);

        // The shared popup is moved to the world origin each time it opens.
        popup.transform.position = new Vector3(0, 0, 0);
        popup.GetComponent<PopupCommonScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
        popup.GetComponent<PopupCommonScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.DO_YOU_WANT_EXIT_ROOM, "You'll lose all money. Do you want to exit? "));
        popup.GetComponent<PopupCommonScript>().SetNegativeLabel(LanguageHelper.GetText(LanguageHelper.NO, "No"));
        popup.GetComponent<PopupCommonScript>().SetPositiveLabel(LanguageHelper.GetText(LanguageHelper.YES, "Yes"));
        popup.GetComponent<PopupCommonScript>().SetEventCallback(delegate (PopupCommonScript.EventType evtType)
        {
            switch (evtType)
            {
                case PopupCommonScript.EventType.NEGATIVE:
                    break;
                case PopupCommonScript.EventType.POSITIVE:
                    // leave room
                    sfs.Send(new Sfs2X.Requests.LeaveRoomRequest());
                    break;
            }
            // The popup is hidden after either choice.
            popup.SetActive(false);
        });
    }

    public void Tip()
    {
        // Unlike the other requests, the tip is sent without a room argument.
        sfs.Send(new ExtensionRequest(CMD_TIP, new SFSObject()));
    }

    private void SliderMoneyRaiseValueChange()
    {
        // "{0:n0}" adds digit grouping and drops decimals, so 12345 shows as "$12,345" under an
        // English culture.
        TextMoneyRaise.text = "$" + string.Format("{0:n0}", SliderMoneyRaise.value);
        if (SliderMoneyRaise.value > 0)
        {
            buttonRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.RAISE, "Raise") + " $" + string.Format("{0:n0}", SliderMoneyRaise.value);
        }
        else
        {
            buttonRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.RAISE, "Raise");

        }

    }

    public void Rule()
    {
        // Builds a fresh notice popup on each call and parents it beside the shared popup.
        GameObject popupNotice = Instantiate(popupNoticePrefab);
        popupNotice.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
        popupNotice.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.COMING_SOON, "Coming soon"));
        popupNotice.transform.SetParent(popup.transform.parent, false);
    }

    private void OnExtAutoNotifyIngame(SFSObject dataObject)
    {
        // The text sits under "data" → "content"; a notice without it shows nothing.
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        if (data != null && data.ContainsKey("content"))
        {
            string content = data.GetUtfString("content");
            GameObject notifyObject = Instantiate(ingameNotifyPrefab);
            notifyObject.GetComponent<IngameNotifyController>().Show(content, 1);
            // Passing false keeps the notice's local layout when it is attached to the popup
            // canvas.
            notifyObject.transform.SetParent(CanvasPopup.transform, false);
        }
    }

    public void KillConn()
    {
        // KillConnection drops the socket abruptly rather than disconnecting cleanly the way
        // OnApplicationQuit does.
        sfs.KillConnection();
    }
}
