/*
 * Runs the client side of a dice-betting table over a SmartFoxServer connection: it sends
 * extension requests, receives the replies and draws every chip that players stake or win. Awake
 * registers OnExtensionResponse and asks for the table status and history; Update pumps the
 * connection, so each reply is handled on the main thread by the matching handler. The phase lives
 * in stateInt and isAllowPit: StartGame moves it from the bump animation to a 21-second betting
 * window and then to payback, and EndGame settles the round and calls Reset. Chip instances are
 * tracked in three dictionaries that share the same GameObjects: by gate, by user id for payout
 * chips, and by a "gate|userId" key for stakes. Player actions (bet, hold-to-bet, rebet, cancel,
 * double) check the phase and per-round counters in BetFastController, send a request, and update
 * the shown balance before the server confirms.
 */
using Facebook.Unity;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Expects HiloMustyManager, BetFastController, PlayerBauCuaController and HiloAnimaController on
/// the same GameObject, and a BowlBaucuaController on the bowl object.
/// </summary>
public class BauCuaGameState : MonoBehaviour
{


    /// <summary>
    /// Shared connection from SmartFoxConnection; stays null when Awake sends the player back to
    /// AwakeScene, and Start, Update and OnDestroy check for that.
    /// </summary>
    SmartFox sfs;
    /// <summary>
    /// Every chip instance on the table, grouped by gate index, whether it is a stake or a payout.
    /// Reset destroys exactly the objects held here, so any chip that is not added to this map
    /// would outlive the round.
    /// </summary>
    private Dictionary<int, List<GameObject>> mapChipClone;
    /// <summary>
    /// Payout chips made in payBackToGate, keyed by the server user id variable (not SFS User.Id).
    /// processChipToUser walks this map, so only players who won something get their chips moved to
    /// them.
    /// </summary>
    private Dictionary<int, List<GameObject>> mapUserWithChipClone;
    /// <summary>
    /// Stake chips per player per gate under a string key, e.g. gate 2 and user 1057 give "2|1057".
    /// It holds references to the same objects as mapChipClone, so clearing it destroys nothing.
    /// </summary>
    private Dictionary<string, List<GameObject>> mapUserGateChipClone;
    private PlayerBauCuaController playerBauCuaController;
    private HiloAnimaController hiloAnimaController;
    private HiloMustyManager hiloMustyManager;
    private BowlBaucuaController bowlController;
    private BetFastController betFastController;
    /// <summary>
    /// Stays -1 until a status reply or a start message sets a phase; Update's reset check depends
    /// on this.
    /// </summary>
    private int stateInt = -1;
    /// <summary>
    /// True only during the betting window; betChip, onClickReBet, onClickCancel and onClickDouble
    /// all require it.
    /// </summary>
    private bool isAllowPit = false;
    private float timeAnimationBump = 3;
    /// <summary>
    /// Loop flag for processPit: set on pointer down, cleared on pointer up.
    /// </summary>
    private bool isPointerDown = false;
    /// <summary>
    /// Per-round limit on bet requests, compared with BetFastController.CountBet; 20 until a status
    /// reply supplies max_bet.
    /// </summary>
    private int maxBet = 20;
    /// <summary>
    /// Own server user id, read once in Awake and compared with the userId fields in server
    /// payloads to tell own bets from others.
    /// </summary>
    private int userIdItMe;

    public ClockController clockController;
    public List<GameObject> listGateWin;
    public List<GameObject> listGate;
    public GameObject bowl; // Gameobject chen xung
    public AudioHiloManager audioHiloManager;
    public GameObject chipPrefab;
    public Transform seatDealer;

    public GameObject img_history;
    public InviteController inviteController;
    public GameObject ingameNotifyPrefab;
    public Canvas CanvasPopup;

    private void Awake()
    {

        // When no connection exists the scene is swapped and the method returns with every map
        // still null. stateInt stays -1, so the && in Update stops before it reads mapChipClone.
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("AwakeScene");
            return;
        }

        mapChipClone = new Dictionary<int, List<GameObject>>();
        mapUserWithChipClone = new Dictionary<int, List<GameObject>>();
        mapUserGateChipClone = new Dictionary<string, List<GameObject>>();
        hiloMustyManager = GetComponent<HiloMustyManager>();
        // Throws if the bowl object has no BowlBaucuaController.
        bowlController = bowl.GetComponent<BowlBaucuaController>();
        betFastController = GetComponent<BetFastController>();
        playerBauCuaController = GetComponent<PlayerBauCuaController>();
        hiloAnimaController = GetComponent<HiloAnimaController>();

        // The listener is added before the two requests so their replies are caught; replies
        // arrive only when Update calls ProcessEvents.
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

        // get status of deck
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_GETSTATUS, new SFSObject(), sfs.LastJoinedRoom));
        // Its reply goes to viewHistory, which shows the latest round's dice.
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_HISTORY, new SFSObject(), sfs.LastJoinedRoom));
        // Cast assumes the user id variable is an int; used for the rest of the scene's life.
        userIdItMe = (int)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
        // neu dang game thi ti ve dien chip luon
        StartCoroutine(processViewChip());

    }

    private void Start()
    {
        if (sfs == null)
        {
            return;
        }
        // Balance is stored as a double in the user variable and cut to long to set up the
        // chip-value buttons.
        double money = (double)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
        hiloMustyManager.processMustyByChip((long)money);
    }

    private void Update()
    {
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
        // During the bump phase any chips still on the table are destroyed each frame, e.g. chips
        // that were drawn after StartGame already called Reset.
        if (stateInt == HiloUtils.STATE_GAME_BUMPS && mapChipClone.Count > 0)
        {
            Reset();
        }
    }

    /// <summary>
    /// Removes the handler from the shared connection so it is no longer called after this object
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        }
    }

    /// <summary>
    /// Draws bets that other players already placed before this client could see them. It waits one
    /// second so the status reply has a chance to set stateInt, and it only acts in the running
    /// phase. It is started from Awake for joining mid-round and again by StartGame once betting
    /// opens.
    /// </summary>
    IEnumerator processViewChip()
    {
        yield return new WaitForSeconds(1);
        if (stateInt == HiloUtils.STATE_GAME_RUNNING)
        {
            List<User> listUserInRoom = sfs.LastJoinedRoom.PlayerList;
            foreach (User userOther in listUserInRoom)
            {
                // Only other players who have a bettingInfo variable; own bets are drawn from live
                // replies instead.
                if (!userOther.IsItMe && userOther.ContainsVariable("bettingInfo"))
                {
                    SFSArray bettingInfoSArray = (SFSArray)userOther.GetVariable("bettingInfo").Value;
                    int userId = (int)userOther.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
                    // Groups the player's bet entries by door, e.g. entries on doors 1, 3, 1 give
                    // {1: two entries, 3: one entry}.
                    Dictionary<int, List<BettingInfoEntity>> mapGateWithBettingInfo = new Dictionary<int, List<BettingInfoEntity>>();
                    for (int i = 0; i < bettingInfoSArray.Size(); i++)
                    {
                        SFSObject bettingInfoSObject = (SFSObject)bettingInfoSArray.GetElementAt(i);
                        BettingInfoEntity bettingInfoEntity = new BettingInfoEntity(bettingInfoSObject);
                        if (mapGateWithBettingInfo.ContainsKey(bettingInfoEntity.door))
                        {
                            mapGateWithBettingInfo[bettingInfoEntity.door].Add(bettingInfoEntity);
                        }
                        else
                        {
                            List<BettingInfoEntity> listTemp = new List<BettingInfoEntity>();
                            listTemp.Add(bettingInfoEntity);
                            mapGateWithBettingInfo.Add(bettingInfoEntity.door, listTemp);
                        }
                    }
                    playerBauCuaController.updateMoneyUserOther(userOther);
                    foreach (int gate in mapGateWithBettingInfo.Keys)
                    {
                        // Gate/user pairs that already have chips, e.g. drawn by an earlier
                        // onBettingUser reply, are skipped so the same bet is not drawn twice.
                        string keyMapUserChipClone = gate + "|" + userId;
                        if (mapUserGateChipClone.ContainsKey(keyMapUserChipClone))
                        {
                            continue;
                        }
                        else
                        {
                            List<BettingInfoEntity> valueMapBetInfo = mapGateWithBettingInfo[gate];
                            foreach (BettingInfoEntity betInfoEntity in valueMapBetInfo)
                            {
                                // Each entry adds count chips of the denomination for its money.
                                drawBetOtherUser(betInfoEntity.money, betInfoEntity.door, betInfoEntity.count, userOther);
                            }
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Routes each extension reply by its cmd string. A reply with a nonzero err_code is dropped
    /// without any action, and a cmd with no branch is ignored.
    /// </summary>
    void OnExtensionResponse(BaseEvent evt)
    {

        string cmd = (string)evt.Params["cmd"];
        SFSObject dataObject = (SFSObject)evt.Params["params"];
        int errorCode = dataObject.GetInt("err_code");
        if (errorCode == 0)
        {
            if (cmd == HiloUtils.CMD_DECK_STARTGAME)
            {
                // StopAllCoroutines ends every coroutine on this behaviour, including chip
                // movement, hold-to-bet and a running StartGame or EndGame, so a new round cannot
                // overlap the previous one.
                StopAllCoroutines();
                StartCoroutine(StartGame(dataObject));

            }
            else if (cmd == HiloUtils.CMD_DECK_FINISHGAME)
            {
                // Same reason: a finish message cancels the StartGame timer, so its 21-second
                // close does not fire during settlement.
                StopAllCoroutines();
                StartCoroutine(EndGame(dataObject));
            }
            else if (cmd == HiloUtils.CMD_DECK_GETSTATUS)
            {
                onProcessStatusDeck(dataObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_SENDBETINFO)
            {
                onBettingUser(dataObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_HISTORY)
            {
                viewHistory(dataObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
            {
                inviteController.onGetUserSuggest(dataObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_TODRAWBETINFO)
            {

            }
            else if (cmd == HiloUtils.CMD_DECK_DOUBLEBET)
            {
                onDoubleBet(dataObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_ALLINBET)
            {
                onBettingAllIn(dataObject);
            }
            else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
            {
                OnExtAutoNotifyIngame(dataObject);
            }
            else if (cmd.Equals(HiloUtils.CMD_DECK_REQUEST_EXIT_ROOM))
            {
                playerBauCuaController.userMeExitRoom(dataObject);
            }

        }

    }

    /// <summary>
    /// Handles an all-in bet: one chip is drawn on the door for the bettor, found by server user
    /// id. If the bettor is no longer in the room, no chip is drawn but balances on the table are
    /// still refreshed.
    /// </summary>
    void onBettingAllIn(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int door = data.GetInt("door");
        long money = data.GetLong("money");
        int count = data.GetInt("count");
        int userId = data.GetInt("userId");
        User userBet = findUserByUserId(userId);
        if (userBet != null)
        {
            drawAllIn(door, userBet);
        }
        // For own all-in, the bet summary is refreshed from own user variables.
        if (userIdItMe == userId)
        {
            HiloMoneyBetManager.Instance.updateMoneyBet(sfs.MySelf);
        }
        playerBauCuaController.updateMoneyUserOndeck();
    }

    /// <summary>
    /// Parses the history as a list of rounds, each a list of dice values. Only the last round is
    /// handed to HistoryManager.
    /// </summary>
    void viewHistory(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray historyArray = (SFSArray)data.GetSFSArray("history");

        List<List<int>> listHistory = new List<List<int>>();
        for (int i = 0; i < historyArray.Size(); i++)
        {
            SFSArray cdicesArray = (SFSArray)historyArray.GetElementAt(i);
            List<int> listValueDice = new List<int>();
            for (int j = 0; j < cdicesArray.Size(); j++)
            {
                int diceValue = (int)cdicesArray.GetElementAt(j);
                listValueDice.Add(diceValue);
            }
            listHistory.Add(listValueDice);
        }
        // An empty history changes nothing on screen.
        if (listHistory.Count > 0)
        {
            HistoryManager historyManager = img_history.GetComponent<HistoryManager>();
            historyManager.ListValueDiceCurrent = listHistory[listHistory.Count - 1];
            historyManager.togleShowHis();
        }
    }

    /// <summary>
    /// Rebuilds the phase for a client that joined mid-game from the remaining time. More than 21
    /// seconds left means the start animation is still running, because the last 21 seconds are the
    /// betting window, as in StartGame. E.g. ccTimeBetting 25 starts the bump phase, and
    /// onViewBumpsWithStatus opens betting 4 seconds later; 15 opens betting at once.
    /// </summary>
    void onProcessStatusDeck(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        bool isStart = data.GetBool("isStart");
        // max_bet replaces the default request limit for isAllowMaxCountBet.
        maxBet = data.GetInt("max_bet");
        if (isStart)
        {
            int timeBetting = data.GetInt("ccTimeBetting");
            if (timeBetting > 21)
            {
                stateInt = HiloUtils.STATE_GAME_BUMPS;
                StartCoroutine(onViewBumpsWithStatus(timeBetting));
            }
            else
            {
                clockController.isShowCount = true;
                stateInt = HiloUtils.STATE_GAME_RUNNING;
                isAllowPit = true;
            }
            clockController.countDown(timeBetting);
        }
        else
        {
            // No round in progress: betting stays closed and the waiting animation plays until a
            // start message arrives.
            stateInt = HiloUtils.STATE_GAME_PAYBACK;
            hiloAnimaController.startWaiting();
        }
    }

    /// <summary>
    /// Counts down one real second per step until 21 is reached, e.g. time 24 loops three times,
    /// then opens betting just as StartGame does after its animation.
    /// </summary>
    IEnumerator onViewBumpsWithStatus(int time)
    {
        while (time > 21)
        {
            // Real-time waits, so Time.timeScale does not stretch the countdown.
            yield return new WaitForSecondsRealtime(1);
            time--;
        }
        clockController.isShowCount = true;
        hiloAnimaController.startBetNow();
        isAllowPit = true;
        stateInt = HiloUtils.STATE_GAME_RUNNING;
    }

    /// <summary>
    /// Draws each bet entry returned by a double request, on its own avatar or on the bettor's.
    /// Balances are refreshed after every entry.
    /// </summary>
    void onDoubleBet(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray bettingInfoSArray = (SFSArray)data.GetSFSArray("betingInfo");
        for (int i = 0; i < bettingInfoSArray.Size(); i++)
        {
            SFSObject bettingInfoSFSObject = (SFSObject)bettingInfoSArray.GetElementAt(i);
            int door = bettingInfoSFSObject.GetInt("door");
            long money = bettingInfoSFSObject.GetLong("money");
            int count = bettingInfoSFSObject.GetInt("count");
            int userId = bettingInfoSFSObject.GetInt("userId");
            if (userId == userIdItMe)
            {
                // xu ly chip cua minh, 
                drawBetUserMe(money, door, count);
            }
            else
            {
                // Entries from players no longer in the room draw nothing.
                User userBet = findUserByUserId(userId);
                if (userBet != null)
                {
                    drawBetOtherUser(money, door, count, userBet);
                }
            }
            playerBauCuaController.updateMoneyUserOndeck();
        }
    }

    /// <summary>
    /// Draws a single bet reply. Own bets also refresh the balance from the money variable and the
    /// bet summary; other players' bets refresh their shown balance first.
    /// </summary>
    void onBettingUser(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int userId = data.GetInt("userId");
        if (userIdItMe == userId)
        {
            // xu ly chip cua minh
            long money = data.GetLong("money");
            int door = data.GetInt("door");
            int count = data.GetInt("count");
            drawBetUserMe(money, door, count);
            double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
            playerBauCuaController.updateMoneyUserMe((long)moneyCurrent);
            HiloMoneyBetManager.Instance.updateMoneyBet(sfs.MySelf);
        }
        else
        {
            User userBet = findUserByUserId(userId);
            if (userBet != null)
            {
                // tối ưu tiền
                long money = data.GetLong("money");
                int door = data.GetInt("door");
                int count = data.GetInt("count");
                playerBauCuaController.updateMoneyUserOther(userBet);
                // xu ly chip user khac
                drawBetOtherUser(money, door, count, userBet);
            }
        }
    }

    /// <summary>
    /// All-in chip uses view index -1 instead of a denomination from getIndexMusty. The avatar is
    /// looked up by room User.Id, and unlike drawBetOtherUser there is no fallback, so nothing is
    /// drawn when the avatar is not on screen.
    /// </summary>
    void drawAllIn(int gate, User userBet)
    {
        int userId = (int)userBet.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
        int index = -1;
        GameObject userAvatar = playerBauCuaController.getUserById(userBet.Id);
        if (userAvatar != null)
        {
            //xu ly chip
            audioHiloManager.startSoundBetChip(); //open sound

            GameObject chipClone = betChipUserAnimation(userAvatar.transform.position, index, gate, true);
            // gui chip tu avatar user toi cua

            // luu chip vao mang chip
            string keyMapUserChipClone = gate + "|" + userId;
            // Registered under "gate|userId" so processChipToUser and the cancel/rebet hiding find
            // it.
            if (mapUserGateChipClone.ContainsKey(keyMapUserChipClone))
            {
                mapUserGateChipClone[keyMapUserChipClone].Add(chipClone);
            }
            else
            {
                List<GameObject> listChip = new List<GameObject>();
                listChip.Add(chipClone);
                mapUserGateChipClone.Add(keyMapUserChipClone, listChip);
            }
        }
    }

    /// <summary>
    /// Flies count chips from own avatar to the gate, each with the denomination derived from
    /// money, and stores them under own "gate|userId" key. Nothing is drawn if the player object is
    /// null.
    /// </summary>
    void drawBetUserMe(long money, int gate, int count)
    {
        int userId = userIdItMe;
        int indexMusty = HiloUtils.getIndexMusty(money);
        GameObject userAvatar = playerBauCuaController.player;
        if (userAvatar != null)
        {
            //process view chip draw
            audioHiloManager.startSoundBetChip(); //open sound

            for (int i = 0; i < count; i++)
            {
                GameObject chipClone = betChipUserAnimation(userAvatar.transform.position, indexMusty, gate, true);
                // gui chip tu avatar user toi cua

                // luu chip vao mang chip
                string keyMapUserChipClone = gate + "|" + userId;
                if (mapUserGateChipClone.ContainsKey(keyMapUserChipClone))
                {
                    mapUserGateChipClone[keyMapUserChipClone].Add(chipClone);
                }
                else
                {
                    List<GameObject> listChip = new List<GameObject>();
                    listChip.Add(chipClone);
                    mapUserGateChipClone.Add(keyMapUserChipClone, listChip);
                }
            }
            HiloMoneyBetManager.Instance.updateMoneyBet(sfs.MySelf);
        }
    }

    /// <summary>
    /// Flies count chips from the bettor's avatar to the gate. getPosUserById returns Vector3.zero
    /// when the avatar is not found, and the group position is used instead. The sound plays even
    /// when count is 0.
    /// </summary>
    void drawBetOtherUser(long money, int gate, int count, User userBet)
    {
        int userId = (int)userBet.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
        int indexMusty = HiloUtils.getIndexMusty(money);
        Vector3 posUserAvatarOther = playerBauCuaController.getPosUserById(userBet.Id);
        if (posUserAvatarOther == Vector3.zero)
        {
            posUserAvatarOther = playerBauCuaController.getPosGroupUser();
        }
        audioHiloManager.startSoundBetChip(); //open sound
        for (int i = 0; i < count; i++)
        {
            GameObject chipClone = betChipUserAnimation(posUserAvatarOther, indexMusty, gate, true);
            // gui chip tu avatar user toi cua

            // luu chip vao mang chip
            string keyMapUserChipClone = gate + "|" + userId;
            if (mapUserGateChipClone.ContainsKey(keyMapUserChipClone))
            {
                mapUserGateChipClone[keyMapUserChipClone].Add(chipClone);
            }
            else
            {
                List<GameObject> listChip = new List<GameObject>();
                listChip.Add(chipClone);
                mapUserGateChipClone.Add(keyMapUserChipClone, listChip);
            }
        }
    }

    /// <summary>
    /// Linear scan of the room's players matching the server user id variable; returns null when
    /// nobody matches.
    /// </summary>
    User findUserByUserId(int userId)
    {
        List<User> listUserInRoom = sfs.LastJoinedRoom.PlayerList;
        foreach (User userInRoom in listUserInRoom)
        {
            int userIdInMap = (int)userInRoom.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
            if (userIdInMap == userId)
            {
                return userInRoom;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs a round from the start message: reset, bump animation, 21-second betting window, then
    /// payback. The time arrives in milliseconds, e.g. 30000 shows 30 on the clock.
    /// </summary>
    IEnumerator StartGame(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int time = data.GetInt("time");
        time = time / 1000;
        clockController.countDown(time);
        Reset();
        stateInt = HiloUtils.STATE_GAME_BUMPS;
        hiloAnimaController.startGameAnima();
        // Betting stays closed until the start animation's length has passed in real time.
        yield return new WaitForSecondsRealtime(hiloAnimaController.timeStartGame);
        clockController.isShowCount = true;
        hiloAnimaController.startBetNow();
        isAllowPit = true;
        stateInt = HiloUtils.STATE_GAME_RUNNING;
        // Draws other players' bets one second into the window, skipping gate/user pairs already
        // drawn.
        StartCoroutine(processViewChip());
        // The close of betting is fixed on the client at 21 seconds, whatever time the server
        // sent; a finish message stops this coroutine earlier.
        yield return new WaitForSecondsRealtime(21);
        isAllowPit = false;
        stateInt = HiloUtils.STATE_GAME_PAYBACK;
        yield return null;
    }

    /// <summary>
    /// Settles a round. After the end-bet animation it parses the dice, the winning doors with
    /// their payout rate and every player's bets, then shows the dice. It then plays the win/lose
    /// result, lights the winning gates and sends losing chips to the dealer. Next it creates
    /// payout chips that fly to the winning gates, and finally sends every winner's chips to the
    /// winner. Three seconds later Reset clears the table for the next round.
    /// </summary>
    IEnumerator EndGame(SFSObject dataObject)
    {
        isAllowPit = false;
        stateInt = HiloUtils.STATE_GAME_PAYBACK;
        clockController.countDown(0);
        hiloAnimaController.startEndBetAnima();
        yield return new WaitForSeconds(hiloAnimaController.timeEndBet);
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray dicesArray = (SFSArray)data.GetSFSArray("cdices");
        List<int> listDiceValue = new List<int>();
        for (int i = 0; i < dicesArray.Size(); i++)
        {
            int diceValue = (int)dicesArray.GetElementAt(i);
            listDiceValue.Add(diceValue);
        }

        SFSArray gateWinArray = (SFSArray)data.GetSFSArray("doorWin");

        Dictionary<int, int> mapGateWinWithRate = new Dictionary<int, int>();
        for (int i = 0; i < gateWinArray.Size(); i++)
        {
            SFSObject gateWinObject = (SFSObject)gateWinArray.GetElementAt(i);
            int gate = gateWinObject.GetInt("door");
            int rate = gateWinObject.GetInt("rate");
            // Dictionary.Add throws if the same door appears twice in doorWin.
            mapGateWinWithRate.Add(gate, rate);
        }

        SFSArray endBetArray = (SFSArray)data.GetSFSArray("endBet");
        List<BettingInfoEntity> bettingInfoList = new List<BettingInfoEntity>();
        long sumMoneyUserEnd = 0;
        List<BettingInfoEntity> bettingInfoMe = new List<BettingInfoEntity>();
        for (int i = 0; i < endBetArray.Size(); i++)
        {
            SFSObject endBetObject = (SFSObject)endBetArray.GetElementAt(i);
            // Each endBet entry is one player with a net moneyEarn and the list of their bets.
            int userIdWin = endBetObject.GetInt(ConstantData.USER_VARIABLE_USERID);
            long moneyEarn = endBetObject.GetLong("moneyEarn");

            SFSArray bettingInfoSArray = (SFSArray)endBetObject.GetSFSArray("bettingInfo");

            for (int j = 0; j < bettingInfoSArray.Size(); j++)
            {
                SFSObject bettingInfoSObject = (SFSObject)bettingInfoSArray.GetElementAt(j);

                BettingInfoEntity bettingInfoEntity = new BettingInfoEntity();
                bettingInfoEntity.userId = bettingInfoSObject.GetInt("userId");
                bettingInfoEntity.door = bettingInfoSObject.GetInt("door");
                bettingInfoEntity.money = bettingInfoSObject.GetLong("money");
                bettingInfoEntity.count = bettingInfoSObject.GetInt("count");
                bettingInfoList.Add(bettingInfoEntity);
                // moneyEarn is taken only inside the bet loop, so an own entry with an empty
                // bettingInfo leaves sumMoneyUserEnd at 0 and no result animation plays.
                if (userIdWin == userIdItMe)
                {
                    bettingInfoMe.Add(bettingInfoEntity);
                    sumMoneyUserEnd = moneyEarn;
                    // show ai ket qua cuoc
                }
            }
        }
        // Only own bets are kept, as the source for onClickReBet in the next round.
        betFastController.ListBettingInfo = bettingInfoMe;
        bowlController.showDice(listDiceValue);
        bowlController.startMoveEndGame();
        yield return new WaitForSeconds(3);
        // A zero result, e.g. wins equal to losses, shows neither animation.
        if (sumMoneyUserEnd < 0)
        {
            hiloAnimaController.startYouLoseAnima(sumMoneyUserEnd);
        }
        else if (sumMoneyUserEnd > 0)
        {
            hiloAnimaController.startYouWinAnima(sumMoneyUserEnd);
        }

        foreach (int gate in mapGateWinWithRate.Keys)
        {
            viewGateWin(gate);
        }
        // chips on losing doors go to the dealer
        processChipSumChip(mapGateWinWithRate);
        yield return new WaitForSeconds(0.5f);
        // the dealer pays each winning door, and each payout is kept for its player
        processPayBack(mapGateWinWithRate, bettingInfoList);
        yield return new WaitForSeconds(0.5f);
        // chips on winning doors go to their players
        HiloMoneyBetManager.Instance.hideAllBetView();
        // Runs after the payout chips have left for the gates, so they and the stakes head to the
        // player together.
        processChipToUser(mapGateWinWithRate);
        playerBauCuaController.updateMoneyUserOndeck();
        // Show history
        HistoryManager historyManager = img_history.GetComponent<HistoryManager>();
        historyManager.ListValueDiceCurrent = listDiceValue;
        historyManager.togleShowHis();

        // Chip-value buttons are rebuilt from the balance as it stands after settlement.
        double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
        hiloMustyManager.processReviewMusty((long)moneyCurrent);
        yield return new WaitForSeconds(3);
        // Destroys all chips, including any still moving, three seconds after settlement.
        Reset();
        yield return null;
    }

    /// <summary>
    /// Walks only players who received payout chips. Their payout chips and their stake chips on
    /// every winning gate move to their avatar. The group position is used when the avatar is not
    /// on screen or the player has left the room.
    /// </summary>
    void processChipToUser(Dictionary<int, int> mapGateWinWithRate)
    {
        foreach (int userId in mapUserWithChipClone.Keys)
        {
            // Converts the server user id to the room User.Id that the avatar lookup uses; -1
            // means the player left.
            int roomUserId = findIdByUserId(sfs.LastJoinedRoom, userId);

            if (roomUserId >= 0)
            {
                Vector3 posUserAvatarOther = playerBauCuaController.getPosUserById(roomUserId);
                if (posUserAvatarOther == Vector3.zero)
                {
                    posUserAvatarOther = playerBauCuaController.getPosGroupUser();
                }
                // payout chips (win) go to the player
                StartCoroutine(moveListChip(mapUserWithChipClone[userId], posUserAvatarOther));

                // từ cửa -> user 
                foreach (int gate in mapGateWinWithRate.Keys)
                {
                    string keyMapUserGate = gate + "|" + userId;
                    if (mapUserGateChipClone.ContainsKey(keyMapUserGate))
                    {
                        StartCoroutine(moveListChip(mapUserGateChipClone[keyMapUserGate], posUserAvatarOther));
                    }
                }
            }
            else
            {
                // userId k có trong phòng
                Vector3 posUserAvatarOther = playerBauCuaController.getPosGroupUser();
                StartCoroutine(moveListChip(mapUserWithChipClone[userId], posUserAvatarOther));

                // từ cửa -> user 
                foreach (int gate in mapGateWinWithRate.Keys)
                {
                    string keyMapUserGate = gate + "|" + userId;
                    if (mapUserGateChipClone.ContainsKey(keyMapUserGate))
                    {
                        StartCoroutine(moveListChip(mapUserGateChipClone[keyMapUserGate], posUserAvatarOther));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the room User.Id of the player whose server user id matches, or -1 when none does.
    /// </summary>
    int findIdByUserId(Room roomCurrent, int userId)
    {
        List<User> listUserInRoom = roomCurrent.PlayerList;
        foreach (User userInRoom in listUserInRoom)
        {
            int userIdInMap = (int)userInRoom.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
            if (userId == userIdInMap)
            {
                return userInRoom.Id;
            }
        }
        return -1;
    }

    /// <summary>
    /// Every gate with chips that is not in the winning map sends all its chips, from all players,
    /// to the dealer seat. They stay in mapChipClone until Reset destroys them.
    /// </summary>
    void processChipSumChip(Dictionary<int, int> mapGateWinWithRate)
    {
        foreach (int gate in mapChipClone.Keys)
        {
            if (!mapGateWinWithRate.ContainsKey(gate))
            {
                List<GameObject> valueMap = mapChipClone[gate];
                StartCoroutine(moveListChip(valueMap, seatDealer.position));
            }
        }
    }

    /// <summary>
    /// Creates payout chips at the dealer for each bet on a winning door and merges them per gate,
    /// then flies each gate's batch to that gate. E.g. a bet of count 3 on a door with rate 2 adds
    /// 6 chips to that door.
    /// </summary>
    void processPayBack(Dictionary<int, int> mapGateWinWithRate, List<BettingInfoEntity> listBettingInfo)
    {
        // tam chua mapUserWithChipClone
        Dictionary<int, List<GameObject>> mapGateWithListCloneChip
          = new Dictionary<int, List<GameObject>>();

        //loop listBettingInfo if key door in mapGateWinWithRate
        foreach (BettingInfoEntity bettingEntity in listBettingInfo)
        {
            if (mapGateWinWithRate.ContainsKey(bettingEntity.door))
            {
                Dictionary<int, List<GameObject>> mapGateWithListCloneChipTemp = payBackToGate(mapGateWinWithRate, bettingEntity);
                foreach (int gate in mapGateWithListCloneChipTemp.Keys)
                {
                    if (mapGateWithListCloneChip.ContainsKey(gate))
                    {
                        foreach (GameObject cloneChip in mapGateWithListCloneChipTemp[gate])
                        {
                            mapGateWithListCloneChip[gate].Add(cloneChip);
                        }
                    }
                    else
                    {
                        mapGateWithListCloneChip.Add(gate, mapGateWithListCloneChipTemp[gate]);
                    }
                }
            }
        }
        //co danh sách chip của tất cả mọi người thằng thắng và mapUserWithChipClone

        //foreach mapGateWithListCloneChip chuyển chip từ giữa bàn đến các cửa (key mapGateWithListCloneChip)

        foreach (int gate in mapGateWithListCloneChip.Keys)
        {
            // listGate is indexed by door number, so each winning door must be a valid index.
            GameObject doorGameObject = listGate[gate];
            StartCoroutine(moveListChip(mapGateWithListCloneChip[gate], doorGameObject.transform.position));
        }
    }

    /// <summary>
    /// Creates count × rate chips for one bet, all with the same denomination as the bet's money,
    /// at the dealer seat. Each chip is recorded three times: in mapChipClone (through
    /// cloneChipNotAnimation), in the per-gate map returned to processPayBack, and under the bettor
    /// in mapUserWithChipClone.
    /// </summary>
    Dictionary<int, List<GameObject>> payBackToGate(Dictionary<int, int> mapGateWinWithRate, BettingInfoEntity bettingEntity)
    {
        // get money and count 
        // find index in ticket and clone
        // find door gate
        // add chip away listCloneChip
        // add chip away mapUserWithChipClone

        // return take listcloneChIp
        Dictionary<int, List<GameObject>> mapGateWithListCloneChip
          = new Dictionary<int, List<GameObject>>();
        for (int i = 0; i < bettingEntity.count; i++)
        {
            int indexMusty = HiloUtils.getIndexMusty(bettingEntity.money);
            // A rate of 0 creates no chips for that bet.
            for (int j = 0; j < mapGateWinWithRate[bettingEntity.door]; j++)
            {
                GameObject clone = cloneChipNotAnimation(seatDealer.transform.position, indexMusty, bettingEntity.door);
                if (mapGateWithListCloneChip.ContainsKey(bettingEntity.door))
                {
                    mapGateWithListCloneChip[bettingEntity.door].Add(clone);
                }
                else
                {
                    List<GameObject> listChip = new List<GameObject>();
                    listChip.Add(clone);
                    mapGateWithListCloneChip.Add(bettingEntity.door, listChip);
                }

                // add mapuser chip
                if (mapUserWithChipClone.ContainsKey(bettingEntity.userId))
                {
                    mapUserWithChipClone[bettingEntity.userId].Add(clone);
                }
                else
                {
                    List<GameObject> listChip = new List<GameObject>();
                    listChip.Add(clone);
                    mapUserWithChipClone.Add(bettingEntity.userId, listChip);
                }
            }
        }
        return mapGateWithListCloneChip;
    }

    /// <summary>
    /// Starts every chip toward posDes at speed 4, pacing the starts by list size. 20 chips or
    /// fewer wait 0.05 s after each chip, e.g. 10 chips take 0.5 s. 21 to 70 wait 0.005 s after
    /// each. Above 70 the pause comes every 10 chips, and above 300 every 100, e.g. 150 chips give
    /// 15 pauses.
    /// </summary>
    IEnumerator moveListChip(List<GameObject> listChip, Vector3 posDes)
    {
        float timeDelay = 0.05f;
        if (listChip.Count > 70)
        {
            // trên 70 == rất nhiều, > 300 thì 100 chip mỗi 0.05s
            int chipsPerPause = 10;
            if (listChip.Count > 300)
            {
                chipsPerPause = 100;
            }
            int count = 0;
            foreach (GameObject chipClone in listChip)
            {
                ChipController chipController = chipClone.GetComponent<ChipController>();
                chipController.move_speed = 4;
                chipController.moveToDes(posDes);
                count++;
                if (count % chipsPerPause == 0)
                {
                    yield return new WaitForSeconds(timeDelay);
                }
            }
        }
        else
        {
            // chip it thi hien thi nhanh hon
            if (listChip.Count > 20)
            {
                timeDelay = 0.005f;
            }
            foreach (GameObject chipClone in listChip)
            {
                ChipController chipController = chipClone.GetComponent<ChipController>();
                chipController.move_speed = 4;
                chipController.moveToDes(posDes);
                yield return new WaitForSeconds(timeDelay);
            }
        }
    }

    /// <summary>
    /// listGateWin is indexed by door number; a door outside the list is ignored.
    /// </summary>
    void viewGateWin(int gate)
    {
        if (gate < listGateWin.Count)
        {
            GameObject imageGateWinObject = listGateWin[gate];
            SpriteRenderer spriteRenderer = imageGateWinObject.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Destroys every chip in mapChipClone and clears all three maps, since the other two only
    /// reference the same objects. It also hides the win markers, stops the waiting animation and
    /// resets the per-round counters and bet view. Called by StartGame, EndGame and Update in the
    /// bump phase.
    /// </summary>
    public void Reset()
    {
        foreach (int gate in mapChipClone.Keys)
        {
            List<GameObject> listValue = mapChipClone[gate];
            for (int i = 0; i < listValue.Count; i++)
            {
                GameObject cloneChip = listValue[i];
                Destroy(cloneChip);
            }
        }
        mapChipClone.Clear();
        mapUserWithChipClone.Clear();
        mapUserGateChipClone.Clear();
        for (int i = 0; i < listGateWin.Count; i++)
        {
            GameObject spriteRendererObject = listGateWin[i];
            SpriteRenderer spriteRenderer = spriteRendererObject.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = false;
        }
        hiloAnimaController.stopWaiting();
        betFastController.Reset();
        HiloMoneyBetManager.Instance.Reset();
    }

    // OnClick () 
    // Button click chip in div gate
    public void onClickPit(int gate)
    {
        // game is start process bet 
        betChip(gate);
    }

    // OnPointerDown () 
    // Button click chip in div gate, if pointer down => betChip auto
    public void onPointerDown(int gate)
    {
        // Starts a repeat-bet loop that runs until onPointerUp clears the flag.
        isPointerDown = true;
        StartCoroutine(processPit(gate));
    }

    // OnPointerUp () 
    // Stop bet when pointer up
    public void onPointerUp()
    {
        isPointerDown = false;
    }

    /// <summary>
    /// Places the first bet after 0.01 s and then one every 0.1 s while the pointer is held, e.g.
    /// holding for half a second gives about five requests. Each one still passes the phase, limit
    /// and balance checks in betChip.
    /// </summary>
    IEnumerator processPit(int gate)
    {
        // delay 0.01 s
        yield return new WaitForSeconds(0.01f);
        while (isPointerDown)
        {
            betChip(gate);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Creates a chip at posCreate without moving it and files it under its gate. sortingOrder is
    /// the gate's chip count, so the fifth chip on a gate gets order 5 and draws above the first
    /// four.
    /// </summary>
    GameObject cloneChipNotAnimation(Vector3 posCreate, int indexMusty, int gate)
    {
        GameObject chipClone = Instantiate(chipPrefab);
        chipClone.transform.position = posCreate;
        ChipController chipController = chipClone.GetComponent<ChipController>();
        chipController.indexView = indexMusty;
        chipController.ToggleFace();
        if (mapChipClone.ContainsKey(gate))
        {
            mapChipClone[gate].Add(chipClone);
        }
        else
        {
            List<GameObject> listCloneChip = new List<GameObject>();
            listCloneChip.Add(chipClone);
            mapChipClone.Add(gate, listCloneChip);
        }
        SpriteRenderer spriteRenderer = chipClone.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = mapChipClone[gate].Count;
        return chipClone;
    }

    /// <summary>
    /// Creates a chip at posCreate and sends it to the gate's position, with the same gate filing
    /// and sort order as cloneChipNotAnimation. isFast false slows it to speed 1; every caller here
    /// passes true.
    /// </summary>
    GameObject betChipUserAnimation(Vector3 posCreate, int indexMusty, int gate, bool isFast)
    {
        GameObject chipClone = Instantiate(chipPrefab);
        chipClone.transform.position = posCreate;
        ChipController chipController = chipClone.GetComponent<ChipController>();
        chipController.indexView = indexMusty;
        chipController.ToggleFace();
        // An out-of-range gate throws here, after the chip is instantiated but before it is
        // registered.
        GameObject gateGameObject = listGate[gate];
        if (!isFast)
        {
            chipController.move_speed = 1;
        }
        chipController.moveToDes(gateGameObject.transform.position);
        SpriteRenderer spriteRenderer = chipClone.GetComponent<SpriteRenderer>();
        if (mapChipClone.ContainsKey(gate))
        {
            mapChipClone[gate].Add(chipClone);
        }
        else
        {
            List<GameObject> listCloneChip = new List<GameObject>();
            listCloneChip.Add(chipClone);
            mapChipClone.Add(gate, listCloneChip);
        }
        spriteRenderer.sortingOrder = mapChipClone[gate].Count;
        return chipClone;
    }


    /// <summary>
    /// Sends one bet for the selected chip value, or an all-in when selection index 4 is active,
    /// but only in the betting window and under the request limit. The all-in uses the whole
    /// balance for the money check, and only one all-in per round is sent while CountAllIn is
    /// nonzero.
    /// </summary>
    void betChip(int gate)
    {
        if (isAllowPit && isAllowMaxCountBet())
        {
            long money = hiloMustyManager.moneySelectCurrent;
            if (hiloMustyManager.indexBTSelect == 4)
            {
                // allin check o sendBetAllinToServer
                double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
                money = (long)moneyCurrent;
            }
            // The balance may equal the bet; a larger bet sends nothing.
            if (isEnoughMoney(money))
            {
                if (hiloMustyManager.indexBTSelect == 4)
                {
                    if (betFastController.CountAllIn == 0)
                    {
                        sendBetAllinToServer(gate);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    sendBetToServer(money, gate, 1);
                }

                // The shown balance drops at once by the stake, e.g. 1000 with a 100 chip shows
                // 900, or 0 for an all-in. The server reply later refreshes it from the variable.
                double moneyEndBet = (double)sfs.MySelf.GetVariable("money").Value;
                double moneyToUpdate = moneyEndBet - money;
                playerBauCuaController.updateMoneyUserMe((long)moneyToUpdate);
            }
        }
        else
        {
            // The limit popup appears only when betting is open; outside the window the press does
            // nothing.
            if (!isAllowMaxCountBet() && isAllowPit)
            {
                HiloPopupManager.Instance.OnPopupNoticeMaxBet(maxBet);
            }
        }
    }

    /// <summary>
    /// Repeats last round's own bets, once per round and only during betting. It first sends
    /// TODRAWBETINFO to withdraw current bets and hides own chips, then resends each saved entry
    /// with its count.
    /// </summary>
    public void onClickReBet()
    {
        if (betFastController.ListBettingInfo.Count > 0 && isAllowPit && betFastController.CountRebet < 1)
        {
            ISFSObject sfsObject = new SFSObject();
            sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_TODRAWBETINFO, sfsObject, sfs.LastJoinedRoom));
            betFastController.CountRebet += 1;
            /**
             *  Clear local
             */
            for (int i = 0; i < listGate.Count; i++)
            {
                string keyMapUserChipClone = i + "|" + userIdItMe;
                if (mapUserGateChipClone.ContainsKey(keyMapUserChipClone))
                {
                    List<GameObject> listChipCloneRemove = mapUserGateChipClone[keyMapUserChipClone];
                    foreach (GameObject removeObj in listChipCloneRemove)
                    {
                        // Chips are hidden, not destroyed; they stay in the maps until Reset.
                        removeObj.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
            HiloMoneyBetManager.Instance.hideAllBetView();
            audioHiloManager.startSoundBetChip(); //open sound
            long moneyRebet = 0;
            foreach (BettingInfoEntity bettingInfoEntity in betFastController.ListBettingInfo)
            {
                int gate = bettingInfoEntity.door;
                sendBetToServer(bettingInfoEntity.money, gate, bettingInfoEntity.count);
                // The shown balance subtracts the running total, e.g. saved entries 100×2 then
                // 50×1 from 1000 show 800 then 750, as long as the money variable has not changed
                // in the meantime.
                moneyRebet = moneyRebet + (bettingInfoEntity.money * bettingInfoEntity.count);

                double moneyExitUser = (double)sfs.MySelf.GetVariable("money").Value;
                double moneyToUpdate = moneyExitUser - moneyRebet;
                playerBauCuaController.updateMoneyUserMe((long)moneyToUpdate);
            }
        }
    }

    /// <summary>
    /// Withdraws all own bets during betting. The refund is summed from the bettingInfo variable,
    /// e.g. 100×2 plus 50×1 added to a balance of 700 shows 950. Own chips are hidden and CountBet
    /// is zeroed, so the request limit starts over.
    /// </summary>
    public void onClickCancel()
    {
        // remove all chip and gate , gui yeu cau rut cuoc
        // clear local
        if (isAllowPit)
        {
            User mySelf = sfs.MySelf;
            // Requires the bettingInfo variable to exist on own user; the cast fails otherwise.
            SFSArray bettingInfoSArray = (SFSArray)mySelf.GetVariable("bettingInfo").Value;
            List<BettingInfoEntity> bettingInfoEntities = new List<BettingInfoEntity>();
            for (int i = 0; i < bettingInfoSArray.Size(); i++)
            {
                SFSObject bettingInfoSObject = (SFSObject)bettingInfoSArray.GetElementAt(i);
                BettingInfoEntity bettingInfoEntity = new BettingInfoEntity(bettingInfoSObject);
                bettingInfoEntities.Add(bettingInfoEntity);
            }

            HiloMoneyBetManager.Instance.hideAllBetView();

            ISFSObject sfsObject = new SFSObject();
            sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_TODRAWBETINFO, sfsObject, sfs.LastJoinedRoom));

            long moneyDrawBet = 0;
            foreach (BettingInfoEntity bettingInfoEntity in bettingInfoEntities)
            {
                moneyDrawBet = moneyDrawBet + (bettingInfoEntity.money * bettingInfoEntity.count);
            }
            double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
            double moneyToUpdate = moneyCurrent + moneyDrawBet;
            playerBauCuaController.updateMoneyUserMe((long)moneyToUpdate);

            /**
             * Clear local
             */
            for (int i = 0; i < listGate.Count; i++)
            {
                string keyMapUserChipClone = i + "|" + userIdItMe;
                if (mapUserGateChipClone.ContainsKey(keyMapUserChipClone))
                {
                    List<GameObject> listChipCloneRemove = mapUserGateChipClone[keyMapUserChipClone];
                    foreach (GameObject removeObj in listChipCloneRemove)
                    {
                        removeObj.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
            betFastController.CountBet = 0;
        }
    }

    /// <summary>
    /// Asks the server to double all own current bets, at most once per round. The total stake must
    /// fit in the balance, e.g. a stake of 300 with 500 shows 200, while 250 sends nothing. Chips
    /// are drawn later from the onDoubleBet reply.
    /// </summary>
    public void onClickDouble()
    {
        if (isAllowPit && betFastController.CountMaxDouble == 0)
        {
            User mySelf = sfs.MySelf;
            SFSArray bettingInfoSArray = (SFSArray)mySelf.GetVariable("bettingInfo").Value;
            List<BettingInfoEntity> bettingInfoEntities = new List<BettingInfoEntity>();
            long sumMoney = 0;
            for (int i = 0; i < bettingInfoSArray.Size(); i++)
            {
                SFSObject bettingInfoSObject = (SFSObject)bettingInfoSArray.GetElementAt(i);
                BettingInfoEntity bettingInfoEntity = new BettingInfoEntity(bettingInfoSObject);
                bettingInfoEntities.Add(bettingInfoEntity);
                sumMoney = sumMoney + (bettingInfoEntity.money * bettingInfoEntity.count);
            }
            double moneyCurrent = (double)mySelf.GetVariable("money").Value;
            if (sumMoney <= moneyCurrent)
            {
                ISFSObject sfsObject = new SFSObject();
                sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_DOUBLEBET, sfsObject, sfs.LastJoinedRoom));

                double moneyToUpdate = moneyCurrent - sumMoney;
                playerBauCuaController.updateMoneyUserMe((long)moneyToUpdate);
                betFastController.CountMaxDouble += 1;
            }
        }
    }

    /// <summary>
    /// True when the balance is at least the bet, so a bet equal to the whole balance passes.
    /// </summary>
    bool isEnoughMoney(long moneyBet)
    {
        double money = (double)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
        if (money >= moneyBet)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// One request counts as one bet toward maxBet whatever count it carries, so a rebet entry with
    /// count 3 adds only 1.
    /// </summary>
    void sendBetToServer(long money, int gate, int count)
    {
        ISFSObject sfsObject = new SFSObject();
        sfsObject.PutLong("money", money);
        sfsObject.PutInt("door", gate);
        sfsObject.PutInt("count", count);
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_SENDBETINFO, sfsObject, sfs.LastJoinedRoom));
        betFastController.CountBet += 1;
    }

    /// <summary>
    /// An all-in counts toward the request limit and blocks further all-ins this round.
    /// </summary>
    void sendBetAllinToServer(int gate)
    {

        ISFSObject sfsObject = new SFSObject();
        sfsObject.PutInt("door", gate);
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_ALLINBET, sfsObject, sfs.LastJoinedRoom));
        betFastController.CountBet += 1;
        betFastController.CountAllIn += 1;
    }

    /// <summary>
    /// Strictly below maxBet, so with 20 exactly 20 requests are allowed.
    /// </summary>
    bool isAllowMaxCountBet()
    {
        if (betFastController.CountBet < maxBet)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows a server notice only when data carries a content string, placing the notice under
    /// CanvasPopup. SetParent with worldPositionStays false keeps the prefab's own canvas-local
    /// layout.
    /// </summary>
    void OnExtAutoNotifyIngame(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        if (data != null && data.ContainsKey("content"))
        {
            string content = data.GetUtfString("content");
            GameObject notifyGameObj = Instantiate(ingameNotifyPrefab);
            IngameNotifyController ingameNotifyController = notifyGameObj.GetComponent<IngameNotifyController>();
            ingameNotifyController.Show(content, 1);
            notifyGameObj.transform.SetParent(CanvasPopup.transform, false);
        }
    }
}
