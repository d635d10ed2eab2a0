/*
 * Runs the client side of one dice-betting table round over a SmartFox connection. Server
 * extension responses arrive in OnExtensionResponse, which Update pumps through ProcessEvents each
 * frame. Those responses move the round through bump, running and payback phases in stateInt and
 * open or close betting with isAllowPit. Bets are drawn as chip clones flying from a seat to a
 * gate. At round end the chips are sent to the dealer, paid back onto winning gates and returned
 * to seats, then Reset destroys them all. Every chip clone is registered in mapChipClone by gate,
 * and the other two chip maps only index the same objects by user or by gate and user.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HiloGameState : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so any other scene code that reaches this class through
    /// it gets the most recently awakened table.
    /// </summary>
    public static HiloGameState Instance;

    private SmartFox sfs;
    /// <summary>
    /// True only while bets may be placed; set when the running phase begins and cleared when
    /// StartGame's 18 second timer ends or EndGame starts.
    /// </summary>
    bool isAllowPit;
    public GameObject chipPrefab;
    private HiloMustyManager hiloMustyManager;
    /// <summary>
    /// Every chip clone created on the table, keyed by gate index; Reset destroys exactly these
    /// objects.
    /// </summary>
    private Dictionary<int, List<GameObject>> mapChipClone;
    /// <summary>
    /// Payback chips keyed by the receiving user's USERID variable value; processChipToUser moves
    /// each list to that user's seat.
    /// </summary>
    private Dictionary<int, List<GameObject>> mapUserWithChipClone;
    /// <summary>
    /// Bet chips keyed by the string "gate|userId", for example "2|1057"; used to skip duplicate
    /// redraws, to hide my chips and to return winning bets to their owners.
    /// </summary>
    private Dictionary<string, List<GameObject>> mapUserGateChipClone;
    public List<GameObject> listGateWin;
    public List<GameObject> listGate;
    public Transform seatDealer;
    public GameObject bowl;
    BowlController bowlController;
    BetFastController betFastController;
    private bool isPointerDown;
    /// <summary>
    /// Holds one of the HiloUtils.STATE_GAME_* values; Update, processViewChip and the round
    /// coroutines read it to choose what to draw.
    /// </summary>
    private int stateInt;
    /// <summary>
    /// My own USERID variable value, compared against the userId fields the server sends to tell my
    /// bets from other players' bets.
    /// </summary>
    private int userIdItMe;
    HiloGameController hiloGameController;
    public GameObject img_history;
    public ClockController clockController;
    /// <summary>
    /// Seconds to wait after the bowl starts its start-of-round move before betting opens.
    /// </summary>
    private float timeAnimationBump = 3f;
    HiloAnimaController hiloAnimaController;
    public InviteController inviteController;
    public Text txNoti;
    public AudioHiloManager audioHiloManager;
    public GameObject ingameNotifyPrefab;
    public Canvas CanvasPopup;
    /// <summary>
    /// Limit on bet requests per round, compared to betFastController.CountBet; the server's
    /// max_bet in the status response overwrites this default.
    /// </summary>
    private int maxBet = 20;

    void Awake()
    {
        Instance = this;

        // Without an initialized connection the scene cannot work, so the app goes to AwakeScene
        // and sfs stays null; Start, Update and OnDestroy check for that null.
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
        bowlController = bowl.GetComponent<BowlController>();
        betFastController = GetComponent<BetFastController>();
        hiloGameController = GetComponent<HiloGameController>();
        hiloAnimaController = GetComponent<HiloAnimaController>();
        // The listener is registered before the status and history requests are sent, so their
        // replies are handled when Update next calls ProcessEvents.
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.Send (new ExtensionRequest (HiloUtils.CMD_DECK_GETSTATUS, new SFSObject(), sfs.LastJoinedRoom));
        sfs.Send (new ExtensionRequest (HiloUtils.CMD_DECK_HISTORY, new SFSObject(), sfs.LastJoinedRoom));
        // Cached once here, so my own bets are recognized even when the server sends only numeric
        // ids.
        userIdItMe = (int)sfs.MySelf.GetVariable (ConstantData.USER_VARIABLE_USERID).Value;

        // Draws other players' bets that were placed before this client joined, once the status
        // reply has had a second to arrive.
        StartCoroutine(processViewChip());
    }

    void Start()
    {
        if (sfs == null)
        {
            return;
        }
        // The money variable is read as a double and truncated to long before it is handed to the
        // chip selector.
        double moneyCurrent = (double)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
        hiloMustyManager.processMustyByChip((long)moneyCurrent);
    }

    // Update is called once per frame
    void Update()
    {
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }

        // During the bump phase no chips should be on the table, so any leftovers from the last
        // round are cleared as soon as they are seen.
        if (stateInt == HiloUtils.STATE_GAME_BUMPS)
        {
            if (mapChipClone.Count > 0)
            {
                Reset();
            }
        }
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        }
    }

    /// <summary>
    /// Waits one second, then draws chips for other players' current bets only if the round is in
    /// the running phase. Each player's bettingInfo user variable is grouped by door. A gate is
    /// skipped when a "gate|userId" key already exists, so bets that came in through onBettingUser
    /// are not drawn twice. This runs after Awake and again from StartGame once betting opens.
    /// </summary>
    IEnumerator processViewChip()
    {
        yield return new WaitForSeconds(1f);
        if(stateInt == HiloUtils.STATE_GAME_RUNNING)
        {
            List<User> userList = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in userList)
            {
                if (!user.IsItMe)
                {
                    if (user.ContainsVariable("bettingInfo"))
                    {
                        SFSArray bettingInfo = (SFSArray)user.GetVariable("bettingInfo").Value;
                        int userId = (int)user.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
                        Dictionary<int, List<BettingInfoEntity>> gateBetting = new Dictionary<int, List<BettingInfoEntity>>();
                        for (int i = 0; i < bettingInfo.Size(); i++)
                        {
                            SFSObject bettingInfoObject = (SFSObject)bettingInfo.GetElementAt(i);
                            BettingInfoEntity bettingInfoEntity = new BettingInfoEntity(bettingInfoObject);
                            if (gateBetting.ContainsKey(bettingInfoEntity.door))
                            {
                                gateBetting[bettingInfoEntity.door].Add(bettingInfoEntity);
                            }
                            else
                            {
                                List<BettingInfoEntity> value = new List<BettingInfoEntity>();
                                value.Add(bettingInfoEntity);
                                gateBetting.Add(bettingInfoEntity.door, value);
                            }
                        }

                        // Refreshes the displayed money for every seated player; here it runs once
                        // per other player that has a bettingInfo variable.
                        hiloGameController.updateMoneyUserOndeck();

                        foreach (int gate in gateBetting.Keys)
                        {
                            string key = gate + "|" + userId;
                            if (mapUserGateChipClone.ContainsKey(key))
                            {
                                continue;
                            }
                            else
                            {

                                List<BettingInfoEntity> betInfoList = gateBetting[gate];
                                foreach (BettingInfoEntity betInfoEntity in betInfoList)
                                {
                                    // Each entry is drawn with its own count, so an entry with
                                    // count 3 puts three chips on that gate.
                                    drawBetOtherUser(betInfoEntity.money, betInfoEntity.door, betInfoEntity.count, user);


                                }
                            }
                        }
                    }
                }
            }
        }
    }

   

    /// <summary>
    /// Dispatches each extension reply by its cmd string. Replies with a non-zero err_code are
    /// ignored entirely. Round start and end run as coroutines because they wait on animations, and
    /// the other commands are handled at once.
    /// </summary>
    private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject data = (SFSObject)evt.Params["params"];
        int errCode = data.GetInt("err_code");
        if (errCode == 0)
        {
            if (cmd == HiloUtils.CMD_DECK_STARTGAME)
            {
                StartCoroutine(StartGame(data));
            }
            else if (cmd == HiloUtils.CMD_DECK_FINISHGAME)
            {
                StartCoroutine(EndGame(data));
            }
            else if (cmd == HiloUtils.CMD_DECK_GETSTATUS)
            {
                onProcessStatusDeck(data);
            }
            else if (cmd == HiloUtils.CMD_DECK_SENDBETINFO)
            {
                onBettingUser(data);
            }
            else if (cmd == HiloUtils.CMD_DECK_HISTORY)
            {
                viewHistory(data);
            }
            else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
            {
                inviteController.onGetUserSuggest(data);
            }
            else if (cmd == HiloUtils.CMD_DECK_TODRAWBETINFO)
            {
            }
            else if (cmd == HiloUtils.CMD_DECK_DOUBLEBET)
            {
                onDoubleBet(data);
            }
            else if (cmd == HiloUtils.CMD_DECK_ALLINBET)
            {
                onBettingAllIn(data);
            }
            else if(cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
            {
                OnExtAutoNotifyIngame(data);
            } else if(cmd.Equals(HiloUtils.CMD_DECK_REQUEST_EXIT_ROOM))
            {
                hiloGameController.userMeExitRoom(data);
            }
        }
    }

    /// <summary>
    /// An all-in is drawn as a single chip with index -1 from the player's seat, whatever the money
    /// and count fields hold. My own bet display is refreshed from my user variables, and every
    /// seat's money is redrawn.
    /// </summary>
    private void onBettingAllIn(SFSObject dataObject)
    {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        int door = dataResponse.GetInt("door");
        long money = dataResponse.GetLong("money");
        int count = dataResponse.GetInt("count");
        int userId = dataResponse.GetInt("userId");

        User userBet = findUserByUserId(userId);
        if (userBet != null)
        {
            drawAllIn(door, userBet);
        }
        if (userIdItMe == userId)
        {
            HiloMoneyBetManager.Instance.updateMoneyBet(sfs.MySelf);
        }

        hiloGameController.updateMoneyUserOndeck();
    }

    /// <summary>
    /// Parses a list of dice rolls, each an array of ints. Only the newest roll, the last element,
    /// is handed to the history view. An empty history changes nothing.
    /// </summary>
    private void viewHistory(SFSObject dataObject)
    {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray history = (SFSArray)dataResponse.GetSFSArray("history");
        List<List<int>> listHist = new List<List<int>>();
        for (int i = 0; i < history.Size(); i++)
        {
            SFSArray diceArray = (SFSArray)history.GetElementAt(i);
            List<int> values = new List<int>();
            for (int j = 0; j < diceArray.Size(); j++)
            {
                int diceValue = (int)diceArray.GetElementAt(j);
                values.Add(diceValue);
            }
            listHist.Add(values);
        }

        if (listHist.Count > 0)
        {
            HistoryManager historyManager = img_history.GetComponent<HistoryManager>();
            historyManager.ListValueDiceCurrent = listHist[listHist.Count - 1];
            historyManager.togleShowHis();
        }

    }

    /// <summary>
    /// Sets the phase for a client that joins mid-round. When the round has started and more than
    /// 17 seconds remain, the bump phase is shown until the countdown reaches 17; otherwise betting
    /// opens at once. When the round has not started, the table goes to payback and shows the
    /// waiting animation.
    /// </summary>
    private void onProcessStatusDeck(SFSObject dataObject)
    {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        bool isStart = dataResponse.GetBool("isStart");
        maxBet = dataResponse.GetInt ("max_bet");
        if (isStart)
        {
            int ccTimeBetting = dataResponse.GetInt("ccTimeBetting");
            if (ccTimeBetting > 17)
            {
                stateInt = HiloUtils.STATE_GAME_BUMPS;
                StartCoroutine(onViewBumpsWithStatus(ccTimeBetting));
            }
            else
            {
                clockController.isShowCount = true;
                stateInt = HiloUtils.STATE_GAME_RUNNING;
                isAllowPit = true;
            }
            // The clock counts down in both started branches; only whether betting is open
            // differs.
            clockController.countDown(ccTimeBetting);
        }
        else
        {
            stateInt = HiloUtils.STATE_GAME_PAYBACK;
            hiloAnimaController.startWaiting();
        }
    }

    /// <summary>
    /// Counts the remaining seconds down to 17 in real time, unaffected by Time.timeScale, then
    /// opens betting. For example, time 20 waits three seconds.
    /// </summary>
    IEnumerator onViewBumpsWithStatus(int time)
    {
        while (time > 17)
        {
            yield return new WaitForSecondsRealtime(1f);
            time--;
        }

        clockController.isShowCount = true;
        hiloAnimaController.startBetNow();
        isAllowPit = true;
        stateInt = HiloUtils.STATE_GAME_RUNNING;
    }

    /// <summary>
    /// Handles the server's reply to a double request for every player whose bets were doubled.
    /// Each entry in the betingInfo array, with the key spelled as received, is drawn as count
    /// chips from my seat or from the other player's position. Entries for players no longer in the
    /// room are skipped.
    /// </summary>
    private void onDoubleBet(SFSObject dataObject)
    {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");

        SFSArray bettingInfo = (SFSArray)dataResponse.GetSFSArray("betingInfo");
        for (int index = 0; index < bettingInfo.Size(); index++)
        {
            SFSObject bettingObject = (SFSObject)bettingInfo.GetElementAt(index);
            int door = bettingObject.GetInt("door");
            long money = bettingObject.GetLong("money");
            int count = bettingObject.GetInt("count");
            int userId = bettingObject.GetInt("userId");

            //draw user
            if (userId == userIdItMe)
            {
                drawBetUserMe(money, door, count);
            }
            else
            {
                User userBet = findUserByUserId(userId);
                if (userBet != null)
                {
                    drawBetOtherUser(money, door, count, userBet);
                }
            }

            // Runs once per entry, so a reply with four entries refreshes the seat money four
            // times.
            hiloGameController.updateMoneyUserOndeck();
        }
    }



    /// <summary>
    /// Draws one bet confirmed by the server. For me, the chips come from my player view and my
    /// displayed money is set from my money variable. For another player, their seat money is
    /// refreshed before the chips are drawn; if that player is not in the room, nothing happens.
    /// </summary>
    private void onBettingUser(SFSObject dataObject)
    {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        //lay du lieu
        int userId = dataResponse.GetInt("userId");
        if (userIdItMe == userId)
        {
            long money = dataResponse.GetLong("money");
            int door = dataResponse.GetInt("door");
            int count = dataResponse.GetInt("count");
            drawBetUserMe(money, door, count);
            double moneyMe = (double)sfs.MySelf.GetVariable("money").Value;
            hiloGameController.updateMoneyUserMe((long)moneyMe);

            HiloMoneyBetManager.Instance.updateMoneyBet(sfs.MySelf);
        }
        else
        {
            //otherUser
            User userBet = findUserByUserId(userId);
            if (userBet != null)
            {
                long money = dataResponse.GetLong("money");
                int door = dataResponse.GetInt("door");
                int count = dataResponse.GetInt("count");
                hiloGameController.updateMoneyUserOther(userBet);
                drawBetOtherUser(money, door, count, userBet);
            }
        }
    }

    /// <summary>
    /// The all-in chip is registered under "gate|userId" like any bet. If the player has no seat
    /// view, no chip is drawn, unlike drawBetOtherUser, which falls back to the group position.
    /// </summary>
    private void drawAllIn(int gate, User userBet)
    {
        int userIdBet = (int)userBet.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
        int indexMusty = -1;
        GameObject userView = hiloGameController.getUserById(userBet.Id);
        if (userView != null)
        {
            audioHiloManager.startSoundBetChip();
            GameObject betChipClone = betChipUserAnimation(userView.transform.position, indexMusty, gate, true);
            string key = gate + "|" + userIdBet;
            if (mapUserGateChipClone.ContainsKey(key))
            {
                mapUserGateChipClone[key].Add(betChipClone);
            }
            else
            {
                List<GameObject> value = new List<GameObject>();
                value.Add(betChipClone);
                mapUserGateChipClone.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Creates count chips of the denomination that HiloUtils.getIndexMusty picks for money, flying
    /// from my player view to the gate. Each chip is indexed under "gate|myUserId" so cancel and
    /// rebet can hide them. Nothing is drawn while my player view is null.
    /// </summary>
    private void drawBetUserMe(long money, int gate, int count)
    {
        int userIdBet = userIdItMe;
        int indexMusty = HiloUtils.getIndexMusty(money);
        GameObject userView = hiloGameController.player;
        if (userView != null)
        {
            audioHiloManager.startSoundBetChip();
            for (int index = 0; index < count; index++)
            {
                GameObject betChipClone = betChipUserAnimation(userView.transform.position, indexMusty, gate, true);
                string key = gate + "|" + userIdBet;
                if (mapUserGateChipClone.ContainsKey(key))
                {
                    mapUserGateChipClone[key].Add(betChipClone);
                }
                else
                {
                    List<GameObject> value = new List<GameObject>();
                    value.Add(betChipClone);
                    mapUserGateChipClone.Add(key, value);
                }
            }

            HiloMoneyBetManager.Instance.updateMoneyBet(sfs.MySelf);
        }
    }

    /// <summary>
    /// Creates count chips for another player. They start from that player's seat, or from the
    /// shared group position when getPosUserById returns Vector3.zero, meaning the player has no
    /// seat view. The bet sound plays once per call, not once per chip.
    /// </summary>
    private void drawBetOtherUser(long money, int gate, int count, User userBet)
    {
        int userIdBet = (int)userBet.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
        int indexMusty = HiloUtils.getIndexMusty(money);
        Vector3 posView = hiloGameController.getPosUserById(userBet.Id);
        if (posView == Vector3.zero)
        {
            posView = hiloGameController.getPosGroupUser();
        }
        audioHiloManager.startSoundBetChip();
        for (int index = 0; index < count; index++)
        {
            GameObject betChipClone = betChipUserAnimation(posView, indexMusty, gate, true);
            string key = gate + "|" + userIdBet;
            if (mapUserGateChipClone.ContainsKey(key))
            {
                mapUserGateChipClone[key].Add(betChipClone);
            }
            else
            {
                List<GameObject> value = new List<GameObject>();
                value.Add(betChipClone);
                mapUserGateChipClone.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Matches on the USERID user variable, not the SmartFox User.Id, and returns null when no
    /// player in the room has that value.
    /// </summary>
    private User findUserByUserId(int userId)
    {
        List<User> userList = sfs.LastJoinedRoom.PlayerList;
        foreach (User user in userList)
        {
            int userIdTmp = (int)user.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
            if (userIdTmp == userId)
            {
                return user;
            }
        }
        return null;
    }

    /// <summary>
    /// Drives the start of a round. The server time is in milliseconds, so 30000 becomes a 30
    /// second countdown. Leftover chips are cleared before the bump phase. After the start
    /// animation and bowl move, betting opens and other players' bets are redrawn. Betting closes
    /// 18 real seconds later. Every wait uses real time.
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

        yield return new WaitForSecondsRealtime(hiloAnimaController.timeStartGame);
        bowlController.startMoveStartGame();
        yield return new WaitForSecondsRealtime(timeAnimationBump);
        clockController.isShowCount = true;
        hiloAnimaController.startBetNow();
        isAllowPit = true;
        stateInt = HiloUtils.STATE_GAME_RUNNING;
        StartCoroutine(processViewChip());
        yield return new WaitForSecondsRealtime(18f);
        isAllowPit = false;
        stateInt = HiloUtils.STATE_GAME_PAYBACK;
        yield return null;
    }

    /// <summary>
    /// Plays the end of a round. Betting closes at once. After the end-bet animation, the dice, the
    /// winning doors with their rates and every player's bets are read. Then the dice are shown, my
    /// win or loss is animated, losing chips go to the dealer, payouts go onto winning gates, and
    /// all chips go back to players. Finally the history and chip selector are refreshed, and Reset
    /// clears the table three seconds later. The waits here use scaled time.
    /// </summary>
    IEnumerator EndGame(SFSObject dataObject)
    {

        isAllowPit = false;
        stateInt = HiloUtils.STATE_GAME_PAYBACK;
        clockController.countDown(0);
        hiloAnimaController.startEndBetAnima();
        yield return new WaitForSeconds(hiloAnimaController.timeEndBet);
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");

        //lấy dice và những door thắng ra

        SFSArray dicesArray = (SFSArray)data.GetSFSArray("cdices");
        List<int> listDiceValue = new List<int>();
        for (int j = 0; j < dicesArray.Size(); j++)
        {
            int diceValue = (int)dicesArray.GetElementAt(j);
            listDiceValue.Add(diceValue);
        }

        SFSArray gateWinArray = (SFSArray)data.GetSFSArray("doorWin");
        Dictionary<int, int> mapGateWinWithRate = new Dictionary<int, int>();
        for (int i = 0; i < gateWinArray.Size(); i++)
        {
            SFSObject gateObject = (SFSObject)gateWinArray.GetElementAt(i);
            int gate = gateObject.GetInt("door");
            int rate = gateObject.GetInt("rate");
            // Dictionary.Add throws on a repeated key, so each door may appear only once in
            // doorWin.
            mapGateWinWithRate.Add(gate, rate);
        }

        SFSArray endBetArray = (SFSArray)data.GetSFSArray("endBet");
        List<BettingInfoEntity> bettingInfoList = new List<BettingInfoEntity>();

        long sumMoneyUserEnd = 0;

        List<BettingInfoEntity> bettingInfoMe = new List<BettingInfoEntity>();

        for (int i = 0; i < endBetArray.Size(); i++)
        {
            SFSObject itemData = (SFSObject)endBetArray.GetElementAt(i);
            int userIdEnd =
                itemData.GetInt(ConstantData.USER_VARIABLE_USERID);
            long moneyEarn =
                itemData.GetLong("moneyEarn");
            SFSArray bettingInfo =
                (SFSArray)itemData.GetSFSArray("bettingInfo");
            for (int j = 0; j < bettingInfo.Size(); j++)
            {
                SFSObject bettingInfoObject = (SFSObject)bettingInfo.GetElementAt(j);
                BettingInfoEntity bettingInfoEntity = new BettingInfoEntity();
                bettingInfoEntity.userId = bettingInfoObject.GetInt("userId");
                bettingInfoEntity.door = bettingInfoObject.GetInt("door");
                bettingInfoEntity.money = bettingInfoObject.GetLong("money");
                bettingInfoEntity.count = bettingInfoObject.GetInt("count");
                bettingInfoList.Add(bettingInfoEntity);
                if (userIdEnd == userIdItMe)
                {
                    bettingInfoMe.Add(bettingInfoEntity);
                    // My result is taken from my endBet item; it is set only when that item has at
                    // least one bet entry, otherwise it stays 0.
                    sumMoneyUserEnd = moneyEarn;
                }
            }
        }
        // Kept so that onClickReBet can repeat my bets from this round in the next one.
        betFastController.ListBettingInfo = bettingInfoMe;

        bowlController.showDice(listDiceValue);
        bowlController.startMoveEndGame();

        yield return new WaitForSeconds(3f);

        // A result of exactly 0 plays neither the win nor the lose animation.
        if(sumMoneyUserEnd < 0)
        {
            hiloAnimaController.startYouLoseAnima(sumMoneyUserEnd);
        }
        else if(sumMoneyUserEnd > 0)
        {
            hiloAnimaController.startYouWinAnima(sumMoneyUserEnd);
        }

        //process view chip win gate
        foreach (int gateKey in mapGateWinWithRate.Keys)
        {
            viewGateWin(gateKey);
        }

        //process chip dealer
        processChipSumChip(mapGateWinWithRate);

        yield return new WaitForSeconds(0.5f);
        //process payback
        processPayBack(mapGateWinWithRate, bettingInfoList);

        yield return new WaitForSeconds(0.5f);
        //process gate->user
        HiloMoneyBetManager.Instance.hideAllBetView();
        processChipToUser(mapGateWinWithRate);

        hiloGameController.updateMoneyUserOndeck();

        HistoryManager historyManager = img_history.GetComponent<HistoryManager>();
        historyManager.ListValueDiceCurrent = listDiceValue;
        historyManager.togleShowHis();

        double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
        hiloMustyManager.processReviewMusty((long)moneyCurrent);

        yield return new WaitForSeconds(3f);
        Reset();
        yield return null;
    }

    /// <summary>
    /// Sends chips to each user who received a payback: the payback chips plus that user's own bet
    /// chips on every winning gate. Users found in the room go to their seat, or to the group
    /// position when they have no seat view. Users no longer in the room go straight to the group
    /// position.
    /// </summary>
    private void processChipToUser(Dictionary<int, int> mapGateWinWithRate)
    {
        foreach (int userId in mapUserWithChipClone.Keys)
        {
            int idView = findIdByUserId(sfs.LastJoinedRoom, userId);
            //view user
            if (idView >= 0)
            {
                Vector3 posView = hiloGameController.getPosUserById(idView);
                if (posView == Vector3.zero)
                {
                    posView = hiloGameController.getPosGroupUser();
                }
                StartCoroutine(moveListChip(mapUserWithChipClone[userId], posView));
                //user bet chip
                foreach (int gateKey in mapGateWinWithRate.Keys)
                {
                    string key = gateKey + "|" + userId;
                    if (mapUserGateChipClone.ContainsKey(key))
                    {
                        StartCoroutine(moveListChip(mapUserGateChipClone[key], posView));
                    }
                }
            }
            else
            {
                //view group
                Vector3 posView = hiloGameController.getPosGroupUser();
                StartCoroutine(moveListChip(mapUserWithChipClone[userId], posView));
                foreach (int gateKey in mapGateWinWithRate.Keys)
                {
                    string key = gateKey + "|" + userId;
                    if (mapUserGateChipClone.ContainsKey(key))
                    {
                        StartCoroutine(moveListChip(mapUserGateChipClone[key], posView));
                    }
                }
            }

        }
    }

    /// <summary>
    /// Converts a USERID variable value into the SmartFox User.Id that the seat lookups expect, or
    /// -1 when no player in the room matches.
    /// </summary>
    private int findIdByUserId(Room roomCurrent, int userId)
    {
        List<User> userList = roomCurrent.PlayerList;

        foreach (User user in userList)
        {
            int userIdTmp = (int)user.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
            if (userId == userIdTmp)
            {
                return user.Id;
            }
        }
        return -1;
    }

    /// <summary>
    /// Moves the chips on every gate that did not win to the dealer seat.
    /// </summary>
    private void processChipSumChip(Dictionary<int, int> mapGateWinWithRate)
    {
        foreach (int gateKey in mapChipClone.Keys)
        {
            if (!mapGateWinWithRate.ContainsKey(gateKey))
            {
                List<GameObject> chipList = mapChipClone[gateKey];
                StartCoroutine(moveListChip(chipList, seatDealer.position));
            }
        }
    }

    /// <summary>
    /// Creates payout chips for every bet on a winning door and merges them into one list per gate.
    /// Each list is then animated from the dealer seat to that gate's position in listGate. Bets on
    /// losing doors add nothing.
    /// </summary>
    private void processPayBack(Dictionary<int, int> mapGateWinWithRate, List<BettingInfoEntity> listBettingInfo)
    {
        Dictionary<int, List<GameObject>> mapGateChipPaybacked = new Dictionary<int, List<GameObject>>();
        foreach (BettingInfoEntity bettingEntity in listBettingInfo)
        {
            if (mapGateWinWithRate.ContainsKey(bettingEntity.door))
            {
                Dictionary<int, List<GameObject>> mapGatePayback = payBackToGate(mapGateWinWithRate, bettingEntity);
                foreach (int key in mapGatePayback.Keys)
                {
                    if (mapGateChipPaybacked.ContainsKey(key))
                    {
                        foreach (GameObject chipObject in mapGatePayback[key])
                        {
                            mapGateChipPaybacked[key].Add(chipObject);
                        }
                    }
                    else
                    {
                        mapGateChipPaybacked.Add(key, mapGatePayback[key]);
                    }
                }
            }
        }


        foreach (int key in mapGateChipPaybacked.Keys)
        {
            GameObject gate = listGate[key];
            StartCoroutine(moveListChip(mapGateChipPaybacked[key], gate.transform.position));
        }
    }

    /// <summary>
    /// Creates count times rate payout chips at the dealer seat, without animation. For example,
    /// count 2 at rate 3 gives six chips. Each chip is indexed by door in the returned map and by
    /// the bettor's userId in mapUserWithChipClone, and cloneChipNotAnimation also registers it in
    /// mapChipClone. The door must be a key in mapGateWinWithRate.
    /// </summary>
    private Dictionary<int, List<GameObject>> payBackToGate(Dictionary<int, int> mapGateWinWithRate, BettingInfoEntity bettingEntity)
    {
        Dictionary<int, List<GameObject>> mapGateChip = new Dictionary<int, List<GameObject>>();

        for (int i = 0; i < bettingEntity.count; i++)
        {
            int indexMusty = HiloUtils.getIndexMusty(bettingEntity.money);
            for (int j = 0; j < mapGateWinWithRate[bettingEntity.door]; j++)
            {
                GameObject chipClone = cloneChipNotAnimation(seatDealer.transform.position, indexMusty, bettingEntity.door);
                //map chip loi theo gate
                if (mapGateChip.ContainsKey(bettingEntity.door))
                {
                    mapGateChip[bettingEntity.door].Add(chipClone);
                }
                else
                {
                    List<GameObject> value = new List<GameObject>();
                    value.Add(chipClone);
                    mapGateChip.Add(bettingEntity.door, value);

                }
                if (mapUserWithChipClone.ContainsKey(bettingEntity.userId))
                {
                    mapUserWithChipClone[bettingEntity.userId].Add(chipClone);
                }
                else
                {
                    List<GameObject> value = new List<GameObject>();
                    value.Add(chipClone);
                    mapUserWithChipClone.Add(bettingEntity.userId, value);
                }
            }
        }

        return mapGateChip;

    }

    /// <summary>
    /// Moves chips one after another so large piles stream rather than jump. A list over 300 pauses
    /// 0.05 s after every 100 chips. A list of 71 to 300 pauses after every 10, so 150 chips make
    /// 15 pauses of about 0.75 s in total. A list of 21 to 70 pauses 0.005 s per chip, and 20 or
    /// fewer pause 0.05 s per chip.
    /// </summary>
    IEnumerator moveListChip(List<GameObject> listChip, Vector3 posDes)
    {
        float timeDelay = 0.05f;

        if (listChip.Count > 70)
        {
            int chipsPerPause = 10;
            if (listChip.Count > 300)
            {
                chipsPerPause = 100;
            }

            int count = 0;
            foreach (GameObject chipClone in listChip)
            {
                ChipController chipController = chipClone.GetComponent<ChipController>();
                chipController.move_speed = 4f;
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
            if (listChip.Count > 20)
            {
                timeDelay = 0.005f;
            }
            foreach (GameObject chipClone in listChip)
            {
                ChipController chipController = chipClone.GetComponent<ChipController>();
                chipController.move_speed = 4f;
                chipController.moveToDes(posDes);
                yield return new WaitForSeconds(timeDelay);
            }
        }

    }

    private void viewGateWin(int gate)
    {
        // Gates without a win marker in listGateWin are ignored instead of indexed.
        if (gate < listGateWin.Count)
        {
            SpriteRenderer winRenderer = listGateWin[gate].GetComponent<SpriteRenderer>();
            winRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Destroys every chip clone, clears all three chip maps and hides every win marker. It also
    /// stops the waiting animation, clears the notice text and resets the bet counters in
    /// BetFastController and HiloMoneyBetManager. Update calls it during the bump phase, StartGame
    /// calls it before bumping and EndGame calls it after payout.
    /// </summary>
    public void Reset()
    {
        // Destroying only mapChipClone is enough, because every chip in the other two maps was
        // also added here by cloneChipNotAnimation or betChipUserAnimation.
        foreach (int key in mapChipClone.Keys)
        {
            List<GameObject> value = mapChipClone[key];
            for (int index = 0; index < value.Count; index++)
            {
                GameObject chipClone = value[index];
                Destroy(chipClone);
            }
        }

        mapChipClone.Clear();
        mapUserWithChipClone.Clear();
        mapUserGateChipClone.Clear();

        for (int i = 0; i < listGateWin.Count; i++)
        {
            GameObject gateItem = listGateWin[i];
            SpriteRenderer winRenderer = gateItem.GetComponent<SpriteRenderer>();
            winRenderer.enabled = false;
        }

        hiloAnimaController.stopWaiting();

        txNoti.text = string.Empty;
        betFastController.Reset();
        HiloMoneyBetManager.Instance.Reset();
    }

    public void onClickPit(int gate)
    {
        betChip(gate);
    }

    /// <summary>
    /// Holding the pointer on a gate keeps betting until onPointerUp clears isPointerDown.
    /// </summary>
    public void onPointerDown(int gate)
    {
        isPointerDown = true;
        StartCoroutine(processPit(gate));
    }

    public void onPointerUp()
    {
        isPointerDown = false;
    }

    /// <summary>
    /// Waits 0.01 s, then places one bet every 0.1 s for as long as the pointer stays down. Each
    /// bet still goes through betChip's checks, so repeating stops placing bets once the limit or
    /// the money runs out.
    /// </summary>
    IEnumerator processPit(int gate)
    {
        yield return new WaitForSeconds(0.01f);
        while (isPointerDown)
        {
            betChip(gate);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Creates a chip in place, used for payouts, and registers it under the gate. Its sorting
    /// order equals the gate's chip count, so the fifth chip on a gate gets order 5 and draws above
    /// the ones before it.
    /// </summary>
    private GameObject cloneChipNotAnimation(Vector3 posCreate, int indexMusty, int gate)
    {
        //instance
        GameObject chipClone = Instantiate(chipPrefab);
        chipClone.transform.position = posCreate;
        //script
        ChipController chipScriptClone = chipClone.GetComponent<ChipController>();
        chipScriptClone.indexView = indexMusty;
        chipScriptClone.ToggleFace();

        if (mapChipClone.ContainsKey(gate))
        {
            mapChipClone[gate].Add(chipClone);
        }
        else
        {
            List<GameObject> value = new List<GameObject>();
            value.Add(chipClone);
            mapChipClone.Add(gate, value);
        }
        SpriteRenderer render = chipClone.GetComponent<SpriteRenderer>();
        render.sortingOrder = mapChipClone[gate].Count;

        return chipClone;
    }

    /// <summary>
    /// Creates a chip at posCreate and sends it flying to the gate's position. It uses the same
    /// gate registration and sorting order as cloneChipNotAnimation. Every caller in this class
    /// passes isFast true, so the prefab's default speed is kept.
    /// </summary>
    private GameObject betChipUserAnimation(Vector3 posCreate, int indexMusty, int gate, bool isFast)
    {
        //instance
        GameObject chipClone = Instantiate(chipPrefab);
        chipClone.transform.position = posCreate;
        //script
        ChipController chipScriptClone = chipClone.GetComponent<ChipController>();
        chipScriptClone.indexView = indexMusty;
        chipScriptClone.ToggleFace();
        //move to gate
        GameObject gateItem = listGate[gate];
        if (!isFast)
        {
            chipScriptClone.move_speed = 1f;
        }
        chipScriptClone.moveToDes(gateItem.transform.position);

        SpriteRenderer render = chipClone.GetComponent<SpriteRenderer>();

        if (mapChipClone.ContainsKey(gate))
        {
            mapChipClone[gate].Add(chipClone);
        }
        else
        {
            List<GameObject> value = new List<GameObject>();
            value.Add(chipClone);
            mapChipClone.Add(gate, value);
        }
        render.sortingOrder = mapChipClone[gate].Count;

        return chipClone;
    }

    /// <summary>
    /// Places one bet on a gate while betting is open and fewer than maxBet requests have been
    /// sent. When selector index 4 is chosen, the whole current money is bet as an all-in, allowed
    /// once per round. The displayed money drops locally at once, before the server confirms the
    /// bet. At the request limit, a notice popup shows maxBet.
    /// </summary>
    private void betChip(int gate)
    {
        if (isAllowPit && isAllowMaxCountBet())
        {
            long moneyBet = hiloMustyManager.moneySelectCurrent;
            if (hiloMustyManager.indexBTSelect == 4)
            {
                double moneyUserMe = (double)sfs.MySelf.GetVariable("money").Value;
                moneyBet = (long)moneyUserMe;
            }
            
            if (isEnoughMoney(moneyBet))
            {
                if (hiloMustyManager.indexBTSelect == 4)
                {
                    if (betFastController.CountAllIn == 0)
                    {
                        sendBetAllinToServer(gate);
                    }
                    else
                    {
                        // A second all-in in the same round returns here, so no request is sent
                        // and the displayed money stays as it is.
                        return;
                    }
                }
                else
                {
                    sendBetToServer(moneyBet, gate, 1);
                }

                double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
                double moneyView = moneyCurrent - moneyBet;
                hiloGameController.updateMoneyUserMe((long)moneyView);
            }
        }
        else if (!isAllowMaxCountBet() && isAllowPit)
        {
            HiloPopupManager.Instance.OnPopupNoticeMaxBet(maxBet);
        }
    }

    /// <summary>
    /// Repeats last round's bets once per round while betting is open. The TODRAWBETINFO request is
    /// sent and my chips are hidden first. Then each stored entry is sent with its count, and the
    /// displayed money subtracts a running total. For example, entries of 100 by 2 and 50 by 1 show
    /// the money minus 200, then minus 250.
    /// </summary>
    public void onClickReBet()
    {
        if (betFastController.ListBettingInfo.Count > 0 && isAllowPit && betFastController.CountRebet < 1)
        {
            sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_TODRAWBETINFO, new SFSObject(), sfs.LastJoinedRoom));
            //reset UI deck
            betFastController.CountRebet += 1;
            for (int i = 0; i < listGate.Count; i++)
            {
                string key = i + "|" + userIdItMe;
                if (mapUserGateChipClone.ContainsKey(key))
                {
                    List<GameObject> list = mapUserGateChipClone[key];
                    foreach (GameObject chipClone in list)
                    {
                        // Chips are only hidden, not destroyed; they stay in the maps until Reset.
                        chipClone.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
            HiloMoneyBetManager.Instance.hideAllBetView();
            audioHiloManager.startSoundBetChip();
            long moneyRebet = 0;
            foreach (BettingInfoEntity bettingInfo in betFastController.ListBettingInfo)
            {
                int gate = bettingInfo.door;
                sendBetToServer(bettingInfo.money, gate, bettingInfo.count);
                moneyRebet = moneyRebet + (bettingInfo.money * bettingInfo.count);
                double moneyCurrent = (double)sfs.MySelf.GetVariable("money").Value;
                double moneyView = moneyCurrent - moneyRebet;
                hiloGameController.updateMoneyUserMe((long)moneyView);
            }


        }
    }

    /// <summary>
    /// While betting is open, sends TODRAWBETINFO and gives back the money of all my current bets
    /// on the display. The refund is the sum of money times count for each entry in my bettingInfo
    /// variable. My chips are hidden and CountBet returns to 0, so the full bet limit is available
    /// again. The all-in and double counters are left unchanged.
    /// </summary>
    public void onClickCancel()
    {
        if (isAllowPit)
        {
            User mySelf = sfs.MySelf;
            SFSArray bettingInfo = (SFSArray)mySelf.GetVariable("bettingInfo").Value;
            List<BettingInfoEntity> listBettingInfo = new List<BettingInfoEntity>();
            for (int i = 0; i < bettingInfo.Size(); i++)
            {
                SFSObject bettingInfoObject = (SFSObject)bettingInfo.GetElementAt(i);
                BettingInfoEntity bettingInfoEntity = new BettingInfoEntity(bettingInfoObject);
                listBettingInfo.Add(bettingInfoEntity);
            }
            HiloMoneyBetManager.Instance.hideAllBetView();

            sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_TODRAWBETINFO, new SFSObject(), sfs.LastJoinedRoom));
            long moneyAdd = 0;
            foreach (BettingInfoEntity bettingInfo2 in listBettingInfo)
            {
                moneyAdd += bettingInfo2.money * bettingInfo2.count;
            }
            //update userMe
            double moneyMe = (double)sfs.MySelf.GetVariable("money").Value;
            double moneyTmp = moneyMe + moneyAdd;
            hiloGameController.updateMoneyUserMe((long)moneyTmp);
            //update tren deck
            for (int i = 0; i < listGate.Count; i++)
            {
                string key = i + "|" + userIdItMe;
                if (mapUserGateChipClone.ContainsKey(key))
                {
                    List<GameObject> list = mapUserGateChipClone[key];
                    foreach (GameObject chipClone in list)
                    {
                        chipClone.GetComponent<Renderer>().enabled = false;
                    }
                }
            }

            betFastController.CountBet = 0;
        }
    }

    /// <summary>
    /// Asks the server to double all my current bets, once per round, and only when my money covers
    /// their total of money times count. No chips are drawn here; they appear when the DOUBLEBET
    /// reply reaches onDoubleBet.
    /// </summary>
    public void onClickDouble()
    {
        if (isAllowPit && betFastController.CountMaxDouble == 0)
        {
            User mySelf = sfs.MySelf;
            SFSArray bettingInfo = (SFSArray)mySelf.GetVariable("bettingInfo").Value;
            List<BettingInfoEntity> listBettingInfo = new List<BettingInfoEntity>();
            long moneyNeedDouble = 0;
            for (int i = 0; i < bettingInfo.Size(); i++)
            {
                SFSObject bettingInfoObject = (SFSObject)bettingInfo.GetElementAt(i);
                BettingInfoEntity bettingInfoEntity = new BettingInfoEntity(bettingInfoObject);
                listBettingInfo.Add(bettingInfoEntity);
                moneyNeedDouble += bettingInfoEntity.money * bettingInfoEntity.count;
            }

            double moneyUserMe = (double)sfs.MySelf.GetVariable("money").Value;
            if (moneyNeedDouble <= moneyUserMe)
            {

                sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_DOUBLEBET, new SFSObject(), sfs.LastJoinedRoom));
                double moneyTmp = moneyUserMe - moneyNeedDouble;
                hiloGameController.updateMoneyUserMe((long)moneyTmp);
                betFastController.CountMaxDouble += 1;
                //phat sound
                audioHiloManager.startSoundBetChip();
            }
        }
    }

    /// <summary>
    /// True when my current money, read as a double, is at least the bet amount, so a bet of
    /// exactly my balance is allowed.
    /// </summary>
    private bool isEnoughMoney(long moneyBet)
    {
        double moneyCurrent = (double)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
        if (moneyCurrent >= moneyBet)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sends one bet request with money, door and count. CountBet rises by one per request whatever
    /// the count, so a rebet of three entries uses three of the maxBet requests.
    /// </summary>
    private void sendBetToServer(long money, int gate, int count)
    {
        SFSObject dataObject = new SFSObject();
        dataObject.PutLong("money", money);
        dataObject.PutInt("door", gate);
        dataObject.PutInt("count", count);
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_SENDBETINFO, dataObject, sfs.LastJoinedRoom));
        betFastController.CountBet += 1;
    }

    /// <summary>
    /// The all-in request carries only the door. It counts toward both the per-round request limit
    /// and the once-per-round all-in limit.
    /// </summary>
    private void sendBetAllinToServer(int gate)
    {
        SFSObject dataObject = new SFSObject();
        dataObject.PutInt("door", gate);
        sfs.Send(new ExtensionRequest(HiloUtils.CMD_DECK_ALLINBET, dataObject, sfs.LastJoinedRoom));
        betFastController.CountBet += 1;
        betFastController.CountAllIn += 1;
    }

    /// <summary>
    /// True while the number of bet requests sent this round is below maxBet; with maxBet 20, the
    /// 21st request is refused.
    /// </summary>
    private bool isAllowMaxCountBet()
    {
        if (betFastController.CountBet < maxBet)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows a server notice as a popup when the reply carries a content string. The notice is
    /// parented to the popup canvas with worldPositionStays false, so it keeps its prefab layout
    /// inside that canvas.
    /// </summary>
    void OnExtAutoNotifyIngame(SFSObject dataObject)
    {
        SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
        if (dataResponse != null && dataResponse.ContainsKey("content"))
        {
            string content = dataResponse.GetUtfString("content");
            GameObject itemNoti = Instantiate(ingameNotifyPrefab);
            IngameNotifyController ingameNotifyController = itemNoti.GetComponent<IngameNotifyController>();
            ingameNotifyController.Show(content, 1);
            itemNoti.transform.SetParent(CanvasPopup.transform, false);
        }
    }
}
