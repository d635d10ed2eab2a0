/*
 * Runs one table of a SmartFoxServer card game on the client. Awake takes the shared connection
 * and registers handlers for room entry, room exit and extension responses. Update pumps the
 * connection's event queue every frame, so those handlers run on Unity's main thread. Server
 * commands reach onExtensionResponse, are dispatched by their "cmd" string and passed to the
 * Game9K2 component, which owns seats, cards and the money display. Player actions such as Fold,
 * Call and Raise go the other way as extension requests, gated by the isMyTurn flag that the
 * "begin" command sets, while a round counter picks between two start routines and is reset on
 * "finish".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System.Collections.Generic;

/// <summary>
/// These attributes make Unity add Game9K2 and DistributeCard2 to the same object, so the
/// GetComponent calls in Awake find them; Game9KAnimation is not covered by them.
/// </summary>
[RequireComponent(typeof(Game9K2))]
[RequireComponent(typeof(DistributeCard2))]
public class Main9K2 : MonoBehaviour
{
    public Slider SliderMoneyRaise;
    public Text TextMoneyRaise;
    public Button ButtonCall;
    public Button buttonRaise;
    public Canvas CanvasButtons;
    public Canvas CanvasPopup;
    /// <summary>
    /// Command names shared with the server extension: incoming responses are matched against them
    /// in onExtensionResponse, and cancel, follow, raise and tip are also sent as request names.
    /// </summary>
    private const string CMD_START = "start";
    private const string CMD_RECEIVE_CARDS = "recvcards";
    private const string CMD_BEGIN = "begin";
    private const string CMD_FINISH = "finish";
    private const string CMD_RAISE = "raise";
    private const string CMD_CANCEL = "cancel";
    private const string CMD_FOLLOW = "follow";
    private const string CMD_TIP = "tip";
    private const string CMD_END_CIRCLE = "endCircle";
    public ChatController chatController;
    public GameObject ingameNotifyPrefab;

    /// <summary>
    /// Names of user variables; UV_PLAYER_INFO is the one matched against the changed-variable list
    /// in onUserVariablesUpdate.
    /// </summary>
    public static string UV_FULLNAME = "fullName";
    public static string UV_USERID = "userId";
    public static string UV_MONEY = "money";
    public static string UV_AVATAR = "avatar";
    public static string UV_AVATARTYPE = "avatarType";
    public static string UV_VIP = "vip";
    public static string UV_PLAYER_INFO = "playerInfo";
    public static string UV_PLAYER_INFO_MONEY_INGAME = "moneyIngame";

    public Game9KSound game9KSound;
    private Game9KAnimation game9KAnimation;
    public GameObject popup;
    private Game9K2 game9K2;
    private SmartFox sfs;
    private DistributeCard2 distributeCard;
    /// <summary>
    /// The hand dealt to this client; rebuilt on each "recvcards" and passed to Game9K2 on "start".
    /// </summary>
    private List<int> myCardIndex;

    private List<Vector3> listPosOther;//list seat

    private int betMoneyRoom;

    /// <summary>
    /// True only after a "begin" names this client's player id; reset on "start" and when "begin"
    /// names someone else. Fold, Call and Raise do nothing while it is false.
    /// </summary>
    private bool isMyTurn;
    private bool isRaise;
    /// <summary>
    /// Counts "start" commands since the last "finish": 1 calls startGame, 2 calls startGame2, and
    /// any higher value matches neither branch until "finish" resets it to 0.
    /// </summary>
    private int round;
    /// <summary>
    /// Holds the card type from the latest "recvcards", so the "start" that follows passes that
    /// value to Game9K2.
    /// </summary>
    private string typeCard = string.Empty;

    private Vector3 positionIconWinner = new Vector3(1, -2, 0);

    public Text TextFlow;

    /// <summary>
    /// If the connection is not initialized, the login scene is loaded and sfs stays null; Start,
    /// Update and OnDestroy all check sfs for that case. The three listeners added here are the
    /// ones DisposeSFS removes.
    /// </summary>
    public void Awake()
    {
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {

            SceneManager.LoadScene("LoginScene");
            return;
        }
        distributeCard = GetComponent<DistributeCard2>();
        this.game9KAnimation = this.GetComponent<Game9KAnimation>();
        game9K2 = GetComponent<Game9K2>();
        myCardIndex = new List<int>();
        listPosOther = new List<Vector3>();

        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        ServerConnection.Instance.AddConnectionListener();
    }

    /// <summary>
    /// Removes exactly the handlers Awake added and clears sfs, which stops Update from pumping
    /// events and keeps OnDestroy from running this twice.
    /// </summary>
    private void DisposeSFS()
    {
        sfs.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        this.sfs = null;
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            DisposeSFS();
        }
    }

    /// <summary>
    /// Copies the room's "moneyReq" variable and its MaxUsers (used as the seat count) into Game9K2
    /// before viewUserOnDeck lays out the seats. A spectator gets the waiting animation, which the
    /// next "recvcards" stops.
    /// </summary>
    void Start()
    {
        if (sfs == null)
        {
            return;
        }
        // The lambda ignores the float it receives; the handler reads the slider's value itself.
        SliderMoneyRaise.onValueChanged.AddListener((float value) => { SliderMoneyRaiseValueChange(); });
        Room room = sfs.LastJoinedRoom;

        betMoneyRoom = room.GetVariable("moneyReq").GetIntValue();
        List<User> playerList = room.PlayerList;//danh sách người chơi của room

        User mySelf = sfs.MySelf;

        game9K2.betMoneyRoom = this.betMoneyRoom;
        game9K2.TotalSeat = room.MaxUsers;
        game9K2.viewUserOnDeck(mySelf, playerList);

        if (!game9K2.IsMePlay)
        {
            this.game9KAnimation.startWaiting();
        }

    }

    /// <summary>
    /// The SmartFox client queues incoming events; ProcessEvents dispatches them here, so every
    /// handler in this class runs during Update.
    /// </summary>
    void Update()
    {
        if (this.sfs != null)
        {
            this.sfs.ProcessEvents();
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
        User user = evt.Params["user"] as User;
        List<string> changedVars = (List<string>)evt.Params["changedVars"];
        if (changedVars.Contains(UV_PLAYER_INFO))
        {
            if (user == sfs.MySelf)
            {
            }
        }
        bool isUpdateListview = false;
    }

    /// <summary>
    /// Exits from non-game rooms are ignored. When the leaving user is this client, the lobby scene
    /// is loaded; for anyone else their seat object is destroyed, removed from MapUserOther, their
    /// user id is recorded against their player id, and they are removed from the chat and from
    /// Game9K2.
    /// </summary>
    private void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
        if (!room.IsGame)
        {
            return;
        }
        if (user.IsItMe)
        {
            SceneManager.LoadScene("HiloLobbyScene");
        }
        else
        {

            if (game9K2.MapUserOther.ContainsKey(user.PlayerId))
            {
                GameObject otherPlayer = game9K2.MapUserOther[user.PlayerId];
                if (otherPlayer != null)
                {
                    PlayerController playerController = otherPlayer.GetComponent<PlayerController>();
                    // The seat index is read before the object is destroyed.
                    int indexSeat = playerController.IndexSeat;

                    if (otherPlayer != null)
                    {
                        Destroy(otherPlayer);
                    }

                    game9K2.MapUserOther.Remove(user.PlayerId);
                }
            }

            int userId = user.GetVariable("userId").GetIntValue();

            // Updating an existing key instead of always calling Add avoids the ArgumentException
            // that Dictionary.Add throws for a duplicate key.
            if (game9K2.PlayerIdMapUserId.ContainsKey(user.PlayerId))
            {
                game9K2.PlayerIdMapUserId[user.PlayerId] = userId;
            }
            else
            {
                game9K2.PlayerIdMapUserId.Add(user.PlayerId, userId);
            }

            chatController.removeUserOnDeck(user.Id);
            game9K2.UserExitRoom(user.PlayerId);

        }

    }

    /// <summary>
    /// Only other users get a seat view here; this client's own seat is laid out in Start. The same
    /// update-or-add step keeps PlayerIdMapUserId at one entry per player id.
    /// </summary>
    private void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];

        if (!user.IsItMe)
        {
            int index = game9K2.getSeatIndexByPlayerId(user.PlayerId);
            game9K2.cloneViewOtherPlayer(index, user);

            int userId = user.GetVariable("userId").GetIntValue();

            if (game9K2.PlayerIdMapUserId.ContainsKey(user.PlayerId))
            {
                game9K2.PlayerIdMapUserId[user.PlayerId] = userId;
            }
            else
            {
                game9K2.PlayerIdMapUserId.Add(user.PlayerId, userId);
            }

        }


    }

    /// <summary>
    /// Each response carries "err_code", "err_msg" and a nested "data" object; only responses with
    /// err_code 0 are acted on, and others are dropped without any change. responseObject is the
    /// nested "data", while OnExtAutoNotifyIngame and the suggest handler receive the whole
    /// envelope.
    /// </summary>
    void onExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject dataObject = (SFSObject)evt.Params["params"];
        SFSObject responseObject = (SFSObject)dataObject.GetSFSObject("data");//data object
        int err_code = dataObject.GetInt("err_code");//0. isSuccess
        string err_msg = dataObject.GetUtfString("err_msg");//error detail
        if (err_code == 0)
        {
            if (cmd == CMD_START)
            {
                int banker = responseObject.GetInt("d");//player bat dau tu dong player nao

                Room room = sfs.LastJoinedRoom;
                List<User> playerList = room.PlayerList;//danh sách người chơi của room

                // Resets the Call label to its plain text, since the "raise" branch appends an
                // amount to it.
                this.ButtonCall.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.CALL, "Call");

                isMyTurn = false;

                round++;
                if (round == 1)
                {
                    game9K2.startGame(banker, myCardIndex, playerList, this.typeCard);
                }
                else if (round == 2)
                {
                    game9K2.startGame2(banker, myCardIndex, playerList, this.typeCard);
                }
            }

            else if (cmd == CMD_RECEIVE_CARDS)
            {
                //The cards you have
                //receive card private
                this.typeCard = responseObject.GetUtfString("typecards");
                SFSArray cardIndexArray = (SFSArray)responseObject.GetSFSArray("cards");

                // Cleared first so the previous hand does not remain ahead of the new cards.
                myCardIndex.Clear();

                for(int i=0;i<cardIndexArray.Size();i++) {
                    myCardIndex.Add(cardIndexArray.GetInt(i));
                }

                this.game9KAnimation.stopWaiting();
            }

            else if (cmd == CMD_BEGIN)
            {//begin turn play
             //The player in turn will be informed to be followed and raise
                int userId = responseObject.GetInt("userId");
                int playerId = responseObject.GetInt("playerId");
                string userName = responseObject.GetUtfString("userName");
                int time = responseObject.GetInt("time");

                // When the turn is this client's and an auto mode is set, the matching request is
                // sent at once and beginStep is skipped; otherwise beginStep shows the turn,
                // receiving MySelf for this client and null for others.
                if (game9K2.MyPlayerId == playerId)
                {
                    isMyTurn = true;
                    game9K2.IsMyTurn = true;
                    // Any MyAuto value above AUTO_NOT counts as auto mode; a value matching none
                    // of the three branches sends nothing but still switches the left toggle off.
                    if (game9K2.MyAuto > game9K2.AUTO_NOT)
                    {

                        if (game9K2.MyAuto == game9K2.AUTO_FOLD)
                        {
                            AutoFold();
                        }
                        else if (game9K2.MyAuto == game9K2.AUTO_CALL)
                        {
                            AutoCall();
                        }
                        else if (game9K2.MyAuto == game9K2.AUTO_ALL_IN)
                        {
                            AutoAllIn();
                        }
                        game9K2.ToggleButtonLeftOff();
                    }
                    else
                    {
                        game9K2.beginStep(sfs.MySelf, playerId, time);
                    }
                }
                else
                {
                    isMyTurn = false;
                    game9K2.beginStep(null, playerId, time);
                }
            }

            else if (cmd == CMD_FOLLOW)
            {//when a user call tiep tuc thi nhan duoc commands nay
                int playerId = responseObject.GetInt("playerId");
                int userId = responseObject.GetInt("userId");
                long raiseMoney = responseObject.GetLong("raiseMoney");
                
                game9K2.follow(playerId, userId, raiseMoney, sfs.LastJoinedRoom.PlayerList);
            }

            else if (cmd == CMD_RAISE)
            {
                int playerId = responseObject.GetInt("playerId");
                int userId = responseObject.GetInt("userId");
                long raiseMoney = responseObject.GetLong("raiseMoney");
                game9K2.raiseMoney(playerId, userId, raiseMoney, sfs.LastJoinedRoom.PlayerList);
                // For someone else's raise, the Call label shows the amount this client would have
                // to put in, capped at its in-game money from the playerInfo variable: a raise of
                // 500 with 300 in hand reads "Call 300" in TextUtils.FormatMoney's format.
                if (game9K2.MyPlayerId != playerId)
                {
                    SFSObject playerInfo = (SFSObject)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
                    long myMoney = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
                    if (raiseMoney > myMoney)
                    {
                        raiseMoney = myMoney;
                    }
                    this.ButtonCall.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.CALL, "Call") + " " + TextUtils.FormatMoney(raiseMoney);
                }
            }

            else if (cmd == CMD_CANCEL)
            {
                int playerId = responseObject.GetInt("playerId");
                int userId = responseObject.GetInt("userId");
                game9K2.cancel(playerId, userId);
            }
            else if(cmd == CMD_END_CIRCLE) {
                // Tells Game9K2 that a betting circle has ended; the response carries no fields
                // that are read here.
                game9K2.endCircle();
            }
            else if (cmd == CMD_FINISH)
            {
                // The winner is read from the "winer" key. Resetting round to 0 makes the next
                // "start" use startGame again.
                int winId = responseObject.GetInt("winer");
                long winMoney = responseObject.GetLong("winMoney");
                SFSArray cardsForUser = (SFSArray)responseObject.GetSFSArray("cardsForUser");
                SFSArray moneyRefund = (SFSArray)responseObject.GetSFSArray("moneyRefund");
                Room room = sfs.LastJoinedRoom;
                List<User> playerList = room.PlayerList;//danh sách người chơi của room

                game9K2.finishGame(winId, winMoney, cardsForUser, moneyRefund, playerList);
                round = 0;
            }

            else if (cmd == CMD_TIP)
            {
                int playerId = responseObject.GetInt("playerId");
                int userId = responseObject.GetInt("userId");
                long money = responseObject.GetLong("money");
                // Game9K2 receives MySelf so it can compare the tipping player against this
                // client; userId is read but not passed on.
                game9K2.sendTip(playerId, money, sfs.MySelf);
            }

            else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
            {
                OnExtAutoNotifyIngame(dataObject);
            }

            else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
            {
                InviteController.Instance.onGetUserSuggest(dataObject);
            }
        }//end if code 0

    }


    //action
    public void Fold()
    {
        this.game9KSound.startSoundFold();
        if (!isMyTurn)
        {
            return;
        }
        PlayerController playerView = game9K2.Player.GetComponent<PlayerController>();
        playerView.stopCountDown(0);
        sfs.Send(new ExtensionRequest(CMD_CANCEL, new SFSObject(), sfs.LastJoinedRoom));
    }

    /// <summary>
    /// Called from the "begin" handler when auto-fold is on; it has no turn guard and does not stop
    /// the countdown.
    /// </summary>
    public void AutoFold()
    {
        sfs.Send(new ExtensionRequest(CMD_CANCEL, new SFSObject(), sfs.LastJoinedRoom));
    }

    /// <summary>
    /// Like Fold, but the click sound only plays after the turn check; the server answers with
    /// "follow".
    /// </summary>
    public void Call()
    {
        if (!isMyTurn)
        {
            return;
        }
        this.game9KSound.startSoundClick();

        PlayerController playerView = game9K2.Player.GetComponent<PlayerController>();
        playerView.stopCountDown(0);

        sfs.Send(new ExtensionRequest(CMD_FOLLOW, new SFSObject(), sfs.LastJoinedRoom));
    }

    public void AutoCall()
    {
        sfs.Send(new ExtensionRequest(CMD_FOLLOW, new SFSObject(), sfs.LastJoinedRoom));
    }

    /// <summary>
    /// The slider value is truncated to a long and capped at the in-game money from playerInfo. For
    /// example, a slider at 1200.7 with 1000 in hand sends 1000. A value of 0 sends nothing, and
    /// the countdown keeps running.
    /// </summary>
    public void Raise()
    {
        if (!isMyTurn)
        {
            return;
        }
        this.game9KSound.startSoundClick();

        SFSObject requestData = new SFSObject();

        long moneyRaise = (long)this.SliderMoneyRaise.value;

        SFSObject playerInfo = (SFSObject)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
        long myMoney = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
        if (moneyRaise > myMoney)
        {
            moneyRaise = myMoney;
        }

        if (moneyRaise > 0)
        {
            requestData.PutLong("money", moneyRaise);

            sfs.Send(new ExtensionRequest(CMD_RAISE, requestData, sfs.LastJoinedRoom));

            // Setting the slider back to 0 also fires SliderMoneyRaiseValueChange, which resets
            // the amount text and label.
            this.SliderMoneyRaise.value = 0;
            game9K2.updateMoneyUserOndeck(sfs.LastJoinedRoom.PlayerList);
            PlayerController playerView = game9K2.Player.GetComponent<PlayerController>();
            playerView.stopCountDown(0);
        }

        // Runs whether or not a raise was sent, so the Raise label never keeps an amount after a
        // press.
        this.buttonRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.RAISE, "Raise");
    }

    /// <summary>
    /// Goes all in by raising game9K2.MyMoney, not the playerInfo amount Raise uses, and sends
    /// nothing when that is 0 or less.
    /// </summary>
    public void AutoAllIn()
    {
        SFSObject requestData = new SFSObject();
        if (game9K2.MyMoney > 0)
        {
            requestData.PutLong("money", game9K2.MyMoney);

            sfs.Send(new ExtensionRequest(CMD_RAISE, requestData, sfs.LastJoinedRoom));

            game9K2.updateMoneyUserOndeck(sfs.LastJoinedRoom.PlayerList);
        }
    }

    public void EndDragSlider()
    {

    }

    public void Invite()
    {

    }

    /// <summary>
    /// Asks for confirmation before leaving. "Yes" sends LeaveRoomRequest; the server's
    /// USER_EXIT_ROOM for this client then loads the lobby in OnUserExitRoom. The popup is hidden
    /// after either choice.
    /// </summary>
    public void Back()
    {
        this.game9KSound.startSoundClick();
        popup.SetActive(true);
        popup.transform.position = Vector3.zero;
        popup.GetComponent<PopupCommonScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
        popup.GetComponent<PopupCommonScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.DO_YOU_WANT_EXIT_ROOM, "You'll lose all money. Do you want to exit? "));
        popup.GetComponent<PopupCommonScript>().SetNegativeLabel(LanguageHelper.GetText(LanguageHelper.NO, "No"));
        popup.GetComponent<PopupCommonScript>().SetPositiveLabel(LanguageHelper.GetText(LanguageHelper.YES, "Yes"));
        popup.GetComponent<PopupCommonScript>().SetEventCallback((PopupCommonScript.EventType evtType) =>
           {
               switch (evtType)
               {
                   case PopupCommonScript.EventType.NEGATIVE:
                       break;
                   case PopupCommonScript.EventType.POSITIVE:
                       sfs.Send(new LeaveRoomRequest());
                       break;
               }
               popup.SetActive(false);
           });
    }

    /// <summary>
    /// Sends an empty "tip" request; unlike the other requests it passes no room. The result
    /// arrives as the "tip" response.
    /// </summary>
    public void Tip()
    {
        SFSObject requestData = new SFSObject();
        sfs.Send(new ExtensionRequest(CMD_TIP, requestData));
    }

    /// <summary>
    /// "{0:n0}" rounds to a whole number with group separators in the current culture, so 1234.6
    /// shows as "$1,235" under en-US. The Raise label shows the amount only when it is above 0.
    /// </summary>
    private void SliderMoneyRaiseValueChange()
    {

        this.TextMoneyRaise.text = "$" + string.Format("{0:n0}", this.SliderMoneyRaise.value);
        if (this.SliderMoneyRaise.value > 0)
        {
            buttonRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.RAISE, "Raise") + " $" + string.Format("{0:n0}", this.SliderMoneyRaise.value);
        }
        else
        {
            buttonRaise.GetComponentInChildren<Text>().text = LanguageHelper.GetText(Language9K.RAISE, "Raise");
        }
    }

    #region EXT_GAME_NOTIFY
	/// <summary>
	/// Shows a server text notice: data without a "content" key, or no "data" at all, shows
	/// nothing. The prefab is placed under CanvasPopup with worldPositionStays false, so it takes
	/// its place from the canvas's layout and not from its world position.
	/// </summary>
	private void OnExtAutoNotifyIngame(SFSObject dataObject)
	{

		SFSObject data = (SFSObject)dataObject.GetSFSObject("data");

		if (data != null)
		{

			if (data.ContainsKey("content"))
			{
				string content = data.GetUtfString("content");
				
				GameObject ingameNotifyOb = Instantiate(ingameNotifyPrefab);
				ingameNotifyOb.GetComponent<IngameNotifyController>().Show(content, 1);
				ingameNotifyOb.transform.SetParent(CanvasPopup.transform, false);
			}
		}
	}
	#endregion


}
