/*
 * Runs the client side of a card-table round over a SmartFoxServer connection. It listens for
 * extension responses, branches on the command string, and turns each server message into calls on
 * the sibling components fetched in Awake: player manager, card distributor, chip manager, button
 * controller and the ShanFunction helper. The current phase is kept in a gameState field, which is
 * updated from state-change and dealing messages and read back through getGameState, where a room
 * variable takes priority. Dealing, betting, payout, dealer change and break run as coroutines so
 * their steps can wait on animations and timers. The button handlers check the phase and the
 * player's role before sending requests to the server. Awake must find a live connection; if it
 * doesn't, it loads another scene and leaves sfs null, and Start and Update both check for that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine.SceneManagement;

/// <summary>
/// Expects to share its GameObject with PokdengPlayerManager, PokdengDistributeCard,
/// ShanButtonController, ShanFunction and PokdengChipManager, because Awake fetches them with
/// GetComponent. dealerBank, ingameNotifyPrefab and CanvasPopup must also be assigned in the
/// inspector.
/// </summary>
public class PokdengGameState : MonoBehaviour
{
    //-------------service sever
    private SmartFox sfs;
    /// <summary>
    /// Marker moved to the dealer's seat. It must carry a SpriteRenderer and a
    /// DealerBankController, because onViewTableInfo and changeDealer fetch both with GetComponent.
    /// </summary>
    public GameObject dealerBank;
    private PokdengPlayerManager pokdengPlayerManager;
    private PokdengDistributeCard pokdengDistributeCard;
    private ShanButtonController shanButtonController;
    private ShanFunction shanFunction;
    private PokdengChipManager pokdengChipManager;
    /// <summary>
    /// Ids of players whose hand was revealed early through showShanUser in this round.
    /// showWinLoseUser skips these ids, and ResetRound clears the list.
    /// </summary>
    private List<int> listPlayerIdShowed = new List<int>();
    private Dictionary<int, GameObject> mapStackCardUser;
    /// <summary>
    /// Last phase taken from the server. getGameState uses it only when the room has no gameState
    /// variable or that variable reads -1.
    /// </summary>
    private int gameState;
    /// <summary>
    /// Stays -1 until a table-info or change-dealer message names the dealer. onDealerBet skips the
    /// dealer money refresh while the value is negative.
    /// </summary>
    private int playerIdDealer = -1;
    /// <summary>
    /// Own hand total, set when cards are dealt and when an extra card is drawn. -1 means no total
    /// yet this round, and ResetRound puts it back to -1.
    /// </summary>
    private int pointCardPlayerMe = -1;
    public GameObject ingameNotifyPrefab;
    public Canvas CanvasPopup;
    /// <summary>
    /// Set by every CMD_DECK_IN_TURN message: it is true only when that turn's playerId is this
    /// client's. For a non-dealer, drawing and cancelling are also gated on it.
    /// </summary>
    private bool isMyTurn;
    void Awake()
    {
        // Without a live connection the scene is replaced and none of the components below are
        // fetched.
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            //We're in the InGameExample scene but SmartFoxServer is not connected.
            //Could happen while designing the scene or when debugging.
            //Let's go back to the Login scene!
            SceneManager.LoadScene("AwakeScene");
            // Leaving here keeps sfs null, which Start and Update test before touching anything.
            return;
        }
        mapStackCardUser = new Dictionary<int, GameObject>();
        pokdengPlayerManager = GetComponent<PokdengPlayerManager>();
        pokdengDistributeCard = GetComponent<PokdengDistributeCard>();
        shanButtonController = GetComponent<ShanButtonController>();
        shanFunction = GetComponent<ShanFunction>();
        pokdengChipManager = GetComponent<PokdengChipManager>();
        // The listener is attached before the table-info request goes out. That way the
        // CMD_DECK_TABLEINFO reply already has a handler when Update dispatches queued events.
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.Send(new ExtensionRequest(PokdengUtils.SEND_DECK_GETTABLEINFO, new SFSObject(), sfs.LastJoinedRoom));
    }

    void Start()
    {
        if (sfs == null)
        {
            return;
        }
        // An empty GameObject placed at the main chip position serves as the chip manager's dealer
        // anchor.
        pokdengChipManager.ChipDealer = new GameObject();
        Vector3 posMainChip = pokdengPlayerManager.getPosMainChip();
        pokdengChipManager.ChipDealer.transform.position = posMainChip;
    }

    // Update is called once per frame
    void Update()
    {
        // Dispatch all available SmartFoxServer events
        if (sfs != null) sfs.ProcessEvents();
    }

    // called when a response for an extension call is received
    private void OnExtensionResponse(BaseEvent evt)
    {
        // Every response carries cmd and params, and params must hold err_code. Any non-zero code
        // drops the message before dispatch, with no log. Most branches then read a nested "data"
        // object.
        string cmd = (string)evt.Params["cmd"];
        SFSObject dataObject = (SFSObject)evt.Params["params"];
        int errCode = dataObject.GetInt("err_code");

        if (errCode != 0)
        {
            return;
        }
        if (cmd == PokdengUtils.CMD_DECK_CHANGESTATE)
        {
            SFSObject sfsObject = (SFSObject)dataObject.GetSFSObject("data");
            int gameState = sfsObject.GetInt(PokdengUtils.PARAM_GAMESTATE);
            int downTime = sfsObject.GetInt(PokdengUtils.PARAM_DOWNTIME);
            // The phase is stored before branching, so the getGameState fallback already sees the
            // new value inside the handlers below.
            this.gameState = gameState;
            if (gameState == PokdengUtils.STATE_MSG_STARTGAME)
            {
                // start game + view countdown dealer
                Debug.Log("start Game with time:" + downTime);
                StartCoroutine(startGame());
            }
            else if (gameState == PokdengUtils.STATE_MSG_DEALER_BET)
            {
                Debug.Log("dealer bet with time:" + downTime);
                StartCoroutine(onDealerBet());
            }
            else if (gameState == PokdengUtils.STATE_MSG_PLAYER_BET)
            {
                // all more user bet
                Debug.Log("player bet with time:" + downTime);
                // The server's downTime becomes the betting timer; onPlayerBet shortens it by half
                // a second.
                StartCoroutine(onPlayerBet(downTime));
            }
            else if (gameState == PokdengUtils.STATE_MSG_STOPGAME)
            {
                Debug.Log("Stop game with time:" + downTime);
                StartCoroutine(endGame());
            }
            else if (gameState == PokdengUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
            {
                Debug.Log("deler draw with time:" + downTime);
                // start count down for dealer
                pokdengPlayerManager.startCountDownUserDealer(downTime);
                if (shanFunction.isDealer(sfs.MySelf))
                {
                    if (pokdengDistributeCard.isAllUser2Card())
                    {
                        shanButtonController.onHideShow3Card();
                    }
                    if (pokdengDistributeCard.isAllUser3Card(playerIdDealer))
                    {
                        shanButtonController.onHideShow3Card();
                    }
                    // If the dealer had already chosen a button, that choice is sent now that the
                    // phase allows it. A draw still passes through isAllowGetMoreCard, while
                    // show-all is sent directly.
                    if (shanButtonController.getIndexButtonSelect() == ShanPanelBtDealer.BT_GET_MORE_CARD)
                    {
                        if (isAllowGetMoreCard())
                        {
                            sendDealerGetMoreCardToServer();
                        }
                    }
                    else if (shanButtonController.getIndexButtonSelect() == ShanPanelBtDealer.BT_SHOW_ALL)
                    {
                        sendShowHandAll();
                    }
                }
                else
                {
                    // hide button get more card update UI
                    shanButtonController.onHideGetMoreCardPlayer();
                }
            }
            // After every state change the card buttons are refreshed for the phase from
            // getGameState. That value comes from the room variable when one exists, not
            // necessarily from the field set above.
            onHideButtonStateChange();
        }
        else if (cmd == PokdengUtils.CMD_DECK_DEALING)
        {
            // The phase field is set here rather than by a state-change message. With no room
            // variable, getGameState then falls back to the dealing phase.
            gameState = PokdengUtils.STATE_MSG_DEALCARDS;
            StartCoroutine(distributeCard(dataObject));
        }
        else if (cmd == PokdengUtils.CMD_DECK_NEXTCARD)
        {
            // Batch form: the payload lists every player who drew. CMD_DECK_IN_TURN_MORE_CARD
            // below uses the single-id overload.
            addOneMoreCard(dataObject);
        }
        else if (cmd == PokdengUtils.CMD_DECK_CHANGE_DEALER)
        {
            StartCoroutine(changeDealer(dataObject));
        }
        else if (cmd == PokdengUtils.CMD_DECK_ALL_PLAYER_BET)
        {
            // Draws chips for each listed player whose bet is not yet in mapPlayerMoneyBetDrawed.
            // A bet already drawn from a CMD_DECK_PLAYER_BET message is therefore not drawn twice,
            // while the money label is refreshed for every entry.
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            SFSArray arrBet = (SFSArray)data.GetSFSArray("arrBet");
            for (int i = 0; i < arrBet.Size(); i++)
            {
                SFSObject objTemp = (SFSObject)arrBet.GetElementAt(i);
                int playerId = objTemp.GetInt("playerId");
                long moneyBet = objTemp.GetLong("amount");
                if (!pokdengChipManager.mapPlayerMoneyBetDrawed.ContainsKey(playerId))
                {
                    onDrawChipBetPlayer(playerId, moneyBet);
                }
                pokdengPlayerManager.updateMoneyUser(playerId);
            }
            // Once the bets are known, the chip buttons are hidden according to the stored phase.
            shanButtonController.onHideBtChipChangeState(gameState);
        }
        else if (cmd == PokdengUtils.CMD_DECK_PLAYER_BET)
        {
            // Single-bet form of the message above, using the same duplicate guard.
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int playerId = data.GetInt("playerId");
            long moneyBet = data.GetLong("amount");
            if (!pokdengChipManager.mapPlayerMoneyBetDrawed.ContainsKey(playerId))
            {
                onDrawChipBetPlayer(playerId, moneyBet);
            }
            pokdengPlayerManager.updateMoneyUser(playerId);
        }
        else if (cmd == PokdengUtils.CMD_DECK_EXCEPTION)
        {
            Debug.Log("error:" + dataObject.ToJson());
        }
        else if (cmd == PokdengUtils.CMD_DECK_TABLEINFO)
        {
            //view table info when player got room
            onViewTableInfo(dataObject);
        }
        else if (cmd == PokdengUtils.CMD_DECK_SHOW_ALL)
        {
            Debug.Log("show all user");
            showAllUserAndPayback(dataObject);
        }
        else if (cmd == PokdengUtils.CMD_DECK_SHOW_SHAN)
        {
            StartCoroutine(showShanUser(dataObject));
        }
        else if (cmd == PokdengUtils.CMD_USER_CONNECTION_STATE)
        {
            // Connection-state notices are ignored on this screen.
            return;
        }
        else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
        {
            OnExtAutoNotifyIngame(dataObject);
        }
        else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
        {
            // Player suggestions are matched with a HiloUtils constant and passed on to the
            // InviteController singleton.
            InviteController.Instance.onGetUserSuggest(dataObject);
        }
        else if (cmd == PokdengUtils.CMD_DECK_COUNTDOWN_DEALER)
        {
            onCountDownDealer(dataObject);
        }
        else if (cmd == PokdengUtils.CMD_DECK_STOP_COUNTDOWN_DEALER)
        {
            onStopCountDown();
        }
        else if (cmd == PokdengUtils.CMD_DECK_BREAK_GAME)
        {
            StartCoroutine(onBreakGame(dataObject));
        }
        else if (cmd == PokdengUtils.CMD_DECK_IN_TURN)
        {
            // The turn passes to a non-dealer. Every client restarts that player's countdown, and
            // isMyTurn records whether the turn is this client's.
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int playerIdNonDealerDraw = data.GetInt("playerId");
            int downTime = data.GetInt(PokdengUtils.PARAM_DOWNTIME);
            if (sfs.MySelf.PlayerId == playerIdNonDealerDraw)
            {
                isMyTurn = true;
            }
            else
            {
                isMyTurn = false;
            }
            pokdengPlayerManager.startCountDownUserNotDealer(playerIdNonDealerDraw, downTime);
            //check if player 8 9 9 stop count down
            if (pointCardPlayerMe >= 0)
            {
                if (pointCardPlayerMe == 8 || pointCardPlayerMe == 9)
                {
                    pokdengPlayerManager.stopCountDown(sfs.MySelf);
                }
            }
            if (!shanFunction.isDealer(sfs.MySelf))
            {
                // A choice made before the turn arrived is sent automatically. A draw must still
                // pass isAllowGetMoreCard, which needs isMyTurn set just above.
                if (shanButtonController.getIndexButtonSelect() == ShanPanelBtUserNormal.BT_GET_MORE_CARD)
                {
                    if (isAllowGetMoreCard())
                    {
                        sendPlayerGetMoreCardToServer();
                    }
                }
                else if (shanButtonController.getIndexButtonSelect() == ShanPanelBtUserNormal.BT_CANCEL)
                {
                    sendCancelGetCard();
                }
            }
        }
        else if (cmd == PokdengUtils.CMD_DECK_IN_TURN_MORE_CARD)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int playerIdPlayerGotCard = data.GetInt("playerId");
            // One named player drew; the single-id overload animates the card and stops that
            // player's timer.
            addOneMoreCard(playerIdPlayerGotCard);
        }
        else if (cmd == PokdengUtils.CMD_DECK_IN_TURN_CANCEL)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int playerIdPlayerGotCard = data.GetInt("playerId");
            // The player declined a card, so only their countdown stops.
            pokdengPlayerManager.stopCountDownByPlayerId(playerIdPlayerGotCard);
        }
        else if (cmd == PokdengUtils.CMD_DECK_CLEAR_GAME)
        {
            // Only the card display is cleared here. Chips and buttons are left to ResetRound at
            // the next start.
            pokdengDistributeCard.Reset();
        }
    }

    /// <summary>
    /// Handles an abandoned round. Cards are cleared first. If the server returned bank money to
    /// the dealer (dealerWithdrawMoney &gt; 0), chips fly from the bank to the dealer seat, but
    /// only when the seat position is known, since Vector3.zero is read as unknown. The dealer's
    /// money and the bank label are then updated and the dealer countdown is hidden. All chip state
    /// is reset one second later.
    /// </summary>
    private IEnumerator onBreakGame(SFSObject dataObject)
    {
        pokdengDistributeCard.Reset();
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int dealerId = data.GetInt("dealerId");
        long moneyBack = data.GetLong("dealerWithdrawMoney");
        if (moneyBack > 0)
        {
            Vector3 posDes = pokdengPlayerManager.getPosPlayerByPlayerId(dealerId);
            if (posDes != Vector3.zero)
            {
                pokdengChipManager.onDrawMoneyBankBackToDealer(moneyBack, posDes);
            }
            pokdengPlayerManager.updateMoneyUser(dealerId);
            CountDownDealer.Instance.onHideCountDown();
            shanButtonController.onViewMoneyBank(0);
            // Bank chips are cleared at the end of the frame, after the withdraw animation has
            // been started in this frame.
            yield return new WaitForEndOfFrame();
            pokdengChipManager.clearChipBank();
        }
        yield return new WaitForSeconds(1f);
        pokdengChipManager.Reset();
    }

    private void onStopCountDown()
    {
        // Ends only the dealer's countdown; non-dealer timers are left running.
        pokdengPlayerManager.stopCountDownUserDealer();
    }

    private void onCountDownDealer(SFSObject dataObject)
    {
        // The server supplies the dealer's countdown length in downTime.
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int downTime = data.GetInt(PokdengUtils.PARAM_DOWNTIME);
        pokdengPlayerManager.startCountDownUserDealer(downTime);
    }


    /// <summary>
    /// Reveals another player's hand before the showdown. Card values come from the "value" field
    /// of each card object. The player's id is recorded so that showWinLoseUser later skips their
    /// result label. The point label waits one second for the reveal animation. Messages about this
    /// client's own hand are ignored.
    /// </summary>
    private IEnumerator showShanUser(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int playerId = data.GetInt("playerId");
        if (playerId != sfs.MySelf.PlayerId)
        {
            int pointCard = data.GetInt("total");
            string typeCard = data.GetUtfString("playerCardsRank");
            SFSArray cardsArray = (SFSArray)data.GetSFSArray("cards");
            List<int> listCardIndex = new List<int>();
            for (int i = 0; i < cardsArray.Size(); i++)
            {
                SFSObject c = (SFSObject)cardsArray.GetElementAt(i);
                int value = c.GetInt("value");
                listCardIndex.Add(value);
            }

            bool isMe = false;
            Vector3 posPlayer = pokdengPlayerManager.getPosPlayerByPlayerId(playerId);
            pokdengDistributeCard.animationShowCardNew(playerId, listCardIndex, posPlayer, isMe);
            listPlayerIdShowed.Add(playerId);
            yield return new WaitForSeconds(1);
            pokdengDistributeCard.viewPointCard(posPlayer, pointCard, false, playerId, typeCard);
        }
    }

    /// <summary>
    /// Parses endGameArrInfo into entities and drops entries flagged isError or with playerId 0.
    /// The dealer is kept apart from the rest; if several entries are flagged as dealer, the last
    /// one wins. payBackAllUser reads playerDealer.playerId, so the payload is expected to hold a
    /// dealer entry.
    /// </summary>
    private void showAllUserAndPayback(SFSObject dataObject)
    {
        shanButtonController.onHideGetMoreCard();
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray endGameArrInfo = (SFSArray)data.GetSFSArray("endGameArrInfo");
        long moneyBackDealer = data.GetLong("dealerWithdrawMoney");
        List<PokdengPlayerEndInfoEntity> listEndInfo = new List<PokdengPlayerEndInfoEntity>();
        PokdengPlayerEndInfoEntity playerDealer = null;
        for (int i = 0; i < endGameArrInfo.Size(); i++)
        {
            SFSObject endInfo = (SFSObject)endGameArrInfo.GetElementAt(i);
            PokdengPlayerEndInfoEntity playerEndInfo = new PokdengPlayerEndInfoEntity(endInfo);
            if (!playerEndInfo.isError && playerEndInfo.playerId != 0)
            {
                if (playerEndInfo.isDealer)
                {
                    playerDealer = playerEndInfo;
                }
                else
                {
                    listEndInfo.Add(playerEndInfo);
                }
            }
        }
        // Every countdown is stopped before the reveal sequence starts.
        pokdengPlayerManager.stopCountDownAll();
        //show card all user and check win or lose-
        StartCoroutine(payBackAllUser(listEndInfo, playerDealer, moneyBackDealer));
 
    }


    /// <summary>
    /// Runs the settlement timeline. The dealer's hand is revealed first; one second later all
    /// other hands are revealed in parallel and their win/lose labels start. After another second,
    /// players are settled one by one, one second each. Example: with three non-dealers and
    /// moneyBackDealer &gt; 0, the dealer's withdraw starts after 1 + 1 + 3 + 1 = 6 seconds.
    /// </summary>
    private IEnumerator payBackAllUser(List<PokdengPlayerEndInfoEntity> listEndInfo, PokdengPlayerEndInfoEntity playerDealer, long moneyBackDealer)
    {
        Vector3 posPlayer = pokdengPlayerManager.getPosPlayerByPlayerId(playerDealer.playerId);
        StartCoroutine(showCardUser(playerDealer, posPlayer));
        yield return new WaitForSeconds(1f);
        shanButtonController.onHideGetMoreCard();
        foreach (PokdengPlayerEndInfoEntity playerEndInfo in listEndInfo)
        {
            posPlayer = pokdengPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
            // Reveals run as separate coroutines, so they do not wait for one another.
            StartCoroutine(showCardUser(playerEndInfo, posPlayer));
        }
        //when show card and then wait some seconds and return win, lose , draw
        //show WIN LOOSE DRAW
        foreach (PokdengPlayerEndInfoEntity playerEndInfo in listEndInfo)
        {
            // start coroutine ==> do not care about order
            posPlayer = pokdengPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
            StartCoroutine(showWinLoseUser(playerEndInfo, posPlayer));
        }
        yield return new WaitForSeconds(1f);
        foreach (PokdengPlayerEndInfoEntity playerEndInfo in listEndInfo)
        {
            posPlayer = pokdengPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
            // The sign of isPlayerWin picks the chip flow. A win returns the bet and pays out
            // money, a loss sends the bet to the dealer, and zero returns the bet.
            if (playerEndInfo.isPlayerWin > 0)
            {
                pokdengChipManager.onDrawChipBetBackToUser(playerEndInfo.playerId, posPlayer);
                pokdengChipManager.onPayBackToUser(posPlayer, playerEndInfo.money);
            }
            else if (playerEndInfo.isPlayerWin < 0)
            {
                pokdengChipManager.onDrawChipBetToDealer(playerEndInfo.playerId);
                long moneyDraw = playerEndInfo.money * -1;
            }
            else
            {
                //player draw
                pokdengChipManager.onDrawChipBetBackToUser(playerEndInfo.playerId, posPlayer);
            }
            // After each player is settled, the bank label shows that entry's bankMoney.
            shanButtonController.onViewMoneyBank(playerEndInfo.bankMoney);
            pokdengPlayerManager.updateMoneyUser(playerEndInfo.playerId);
            yield return new WaitForSeconds(1f);
        }
        // The dealer's withdrawal is animated only when the server reports a positive amount. The
        // seat must also be known; the money label is refreshed either way.
        if (moneyBackDealer > 0)
        {
            yield return new WaitForSeconds(1f);
            Vector3 posDes = pokdengPlayerManager.getPosPlayerByPlayerId(playerDealer.playerId);
            if (posDes != Vector3.zero)
            {
                pokdengChipManager.onDrawMoneyBankBackToDealer(moneyBackDealer, posDes);
            }
            pokdengPlayerManager.updateMoneyUser(playerDealer.playerId);
            shanButtonController.onViewMoneyBank(0);
        }
        yield return null;
    }

    // show all user
    private IEnumerator showWinLoseUser(PokdengPlayerEndInfoEntity playerEndInfo, Vector3 posPlayer)
    {
        if (!listPlayerIdShowed.Contains(playerEndInfo.playerId))
        {
            bool isMe = false;
            if (playerEndInfo.playerId == sfs.MySelf.PlayerId)
            {
                isMe = true;
            }
            if (playerEndInfo.isPlayerWin > 0)
            {
                if (isMe)
                {
                    ShanAnimationController.Instance.startAniMeWin(); ;
                }
                else
                {
                    if (posPlayer != Vector3.zero)
                    {
                        //view win
                        pokdengDistributeCard.viewYouWin(posPlayer, isMe);
                    }
                }
            }
            else if (playerEndInfo.isPlayerWin < 0)
            {
                if (isMe)
                {
                    // view me lose                    
                    ShanAnimationController.Instance.startAniMeLose();
                    pokdengDistributeCard.viewMeLose();
                }
                else
                {
                    if (posPlayer != Vector3.zero)
                    {
                        //view lose
                        pokdengDistributeCard.viewYouLose(posPlayer, playerEndInfo.playerId, isMe);
                    }
                }
            }
            else
            {
                if (isMe)
                {
                    ShanAnimationController.Instance.startAniMeDraw();
                }
                else
                {
                    if (posPlayer != Vector3.zero)
                    {
                        pokdengDistributeCard.viewYouDraw(posPlayer, isMe);
                    }
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// This client's cards animate to its card position from getPosCardByPlayerId, while other
    /// players use the seat position passed in. After TimeAnimaShowCard, other players also get the
    /// point label and the countNhanWin multiplier; this client's point label was already shown
    /// during dealing.
    /// </summary>
    private IEnumerator showCardUser(PokdengPlayerEndInfoEntity playerEndInfo, Vector3 posPlayer)
    {
        bool isMe = false;
        if (playerEndInfo.playerId == sfs.MySelf.PlayerId)
        {
            isMe = true;
        }
        if (isMe)
        {
            Vector3 posPlayerMe = pokdengPlayerManager.getPosCardByPlayerId(playerEndInfo.playerId);
            pokdengDistributeCard.animationShowCardNew(playerEndInfo.playerId, playerEndInfo.listCardIndex, posPlayerMe, isMe);
        }
        else
        {

            pokdengDistributeCard.animationShowCardNew(playerEndInfo.playerId, playerEndInfo.listCardIndex, posPlayer, isMe);
        }
        yield return new WaitForSeconds(pokdengDistributeCard.TimeAnimaShowCard);
        //if player other mark, if me not
        if (playerEndInfo.playerId != sfs.MySelf.PlayerId)
        {
            if (posPlayer != Vector3.zero)
            {
                pokdengDistributeCard.viewPointCard(posPlayer, playerEndInfo.pointCard, false, playerEndInfo.playerId, playerEndInfo.playerCardsRank);
                //view x bet
                pokdengDistributeCard.viewXCountChip(posPlayer, isMe, playerEndInfo.countNhanWin);
            }
        }
        yield return null;
    }

    /// <summary>
    /// Opens a new round. Per-round state is reset and the start animation plays. The waiting
    /// animation stops if this client is in the round. The dealer countdown badge is shown only for
    /// values 1 to 3; for example 0 or 4 hides it.
    /// </summary>
    private IEnumerator startGame()
    {

        ResetRound();
        ShanAnimationController.Instance.startAniStartGame();
        if (shanFunction.isMePlaying(sfs.MySelf))
        {
            ShanAnimationController.Instance.stopAniWaiting();
        }
        int countDownDealer = shanFunction.getCountDownDealer(sfs.LastJoinedRoom);
        if (countDownDealer >= 1 && countDownDealer <= 3)
        {
            CountDownDealer.Instance.onShowCountDown(countDownDealer);
        }

        else
        {
            CountDownDealer.Instance.onHideCountDown();
        }
        yield return null;
    }

    private IEnumerator endGame()
    {
        yield return null;
    }

    /// <summary>
    /// Waits for the start animation's length, then draws the room's bank money as chips at the
    /// dealer's position. The dealer's money is refreshed if the dealer is known, and the bank
    /// label appears half a second later.
    /// </summary>
    private IEnumerator onDealerBet()
    {
        if (shanFunction.isMePlaying(sfs.MySelf))
        {
            ShanAnimationController.Instance.stopAniWaiting();
        }
        yield return new WaitForSeconds(ShanAnimationController.Instance.timeStartGame);
        long moneyBank = shanFunction.getMoneyBank(sfs.LastJoinedRoom);
        Vector3 posDealer = pokdengPlayerManager.getPosDealer();
        pokdengChipManager.onDrawMoneyDealerBet(moneyBank, posDealer);
        if (playerIdDealer >= 0)
        {
            pokdengPlayerManager.updateMoneyUser(playerIdDealer);
        }
        yield return new WaitForSeconds(0.5f);
        shanButtonController.onViewMoneyBank(moneyBank);
    }

    /// <summary>
    /// Non-dealers get bet buttons built from the deck stake and their quick-bet settings, and only
    /// they see those buttons. The bank chips are drawn for everyone.
    /// </summary>
    private IEnumerator onPlayerBet(float timeCountDown)
    {
        if (shanFunction.isMePlaying(sfs.MySelf))
        {
            ShanAnimationController.Instance.stopAniWaiting();
        }
        long moneyBank = shanFunction.getMoneyBank(sfs.LastJoinedRoom);
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            long moneyDeck = shanFunction.getMoneyDeck(sfs.LastJoinedRoom);
            long moneyPlayer = shanFunction.getMoneyUser(sfs.MySelf);
            samgong.SamgongQuickBet shanQuickBet = shanFunction.getQuickBet(sfs.MySelf);
            shanButtonController.setButtonBet(moneyDeck, shanQuickBet);
        }
        pokdengChipManager.onDrawMoneyBank(moneyBank);
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            // only no Dealer can bet
            shanButtonController.onShowButonBet();
        }
        //wait player bet money
        float timeBet = timeCountDown - 0.5f;
        pokdengPlayerManager.startCountDownUserNotDealer(timeBet);
        // Realtime waiting keeps this timer independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(timeBet);
        shanButtonController.onHideButtonBet();
        yield return null;
    }

    /// <summary>
    /// Syncs the table once on joining, from the CMD_DECK_TABLEINFO reply. It sets the dealer id
    /// and the role flag on the button controller and copies the phase. The waiting animation shows
    /// if this client is not in the current round. The dealer marker snaps to the dealer's bank
    /// spot, and the bank money is drawn as chips and shown on the label.
    /// </summary>
    private void onViewTableInfo(SFSObject dataObject)
    {
        //view table that user got at init when enter room
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        playerIdDealer = data.GetInt("dealerPlayerId");
        if (playerIdDealer == sfs.MySelf.PlayerId)
        {
            shanButtonController.IsDealer = true;
        }
        else
        {
            shanButtonController.IsDealer = false;
        }
        gameState = data.GetInt("gameState");
        if (!shanFunction.isMePlaying(sfs.MySelf))
        {
            //start animation waiting next round
            ShanAnimationController.Instance.startAniWaiting();
        }
        else
        {
            //stop animation waiting
            ShanAnimationController.Instance.stopAniWaiting();
        }
        SpriteRenderer spriteRendererDealerBank = dealerBank.GetComponent<SpriteRenderer>();
        // The marker's sprite is switched on the first time a dealer is known.
        if (!spriteRendererDealerBank.enabled)
        {
            spriteRendererDealerBank.enabled = true;
        }

        Vector3 posDealer = pokdengPlayerManager.getPosBankByPlayerId(playerIdDealer);
        dealerBank.transform.position = posDealer;
        long moneyBank = data.GetLong("bankAccount");
        pokdengChipManager.onDrawMoneyBank(moneyBank);
        shanButtonController.onViewMoneyBank(moneyBank);
        // processDimUserOnDeck is applied again here, once the dealer and phase are known.
        pokdengPlayerManager.processDimUserOnDeck();
    }

    /// <summary>
    /// Same role update as onViewTableInfo, but the dealer marker is moved by
    /// DealerBankController.moveDealerBank instead of being placed directly.
    /// </summary>
    private IEnumerator changeDealer(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        playerIdDealer = data.GetInt("dealerId");
        if (playerIdDealer == sfs.MySelf.PlayerId)
        {
            shanButtonController.IsDealer = true;
        }
        else
        {
            shanButtonController.IsDealer = false;
        }
        SpriteRenderer spriteRendererDealerBank = dealerBank.GetComponent<SpriteRenderer>();
        if (!spriteRendererDealerBank.enabled)
        {
            spriteRendererDealerBank.enabled = true;
        }

        Vector3 posDes = pokdengPlayerManager.getPosBankByPlayerId(playerIdDealer);
        DealerBankController dealerBankController = dealerBank.GetComponent<DealerBankController>();
        dealerBankController.moveDealerBank(posDes);
        yield return null;
    }

  
    /// <summary>
    /// The dealing message carries only this client's cards and total. Other seats get card
    /// animations at their positions in the same order as listPlayerId. Every playing user's count
    /// is set to 2, and the addOneMoreCard overloads check that count. The method then waits until
    /// IsDistributeDone, offers the draw button unless the total is 8 or 9, and shows this client's
    /// point label.
    /// </summary>
    private IEnumerator distributeCard(SFSObject dataObject)
    {
        ShanAnimationController.Instance.stopAniWaiting();
        pokdengPlayerManager.stopCountDownAll();
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray listCard = (SFSArray)data.GetSFSArray("cards");
        int pointPlayer = data.GetInt("total");
        string typeCard = data.GetUtfString("playerCardsRank");
        pointCardPlayerMe = pointPlayer;
        List<int> listCardIndex = new List<int>();
        for (int i = 0; i < listCard.Size(); i++)
        {
            SFSObject c = (SFSObject)listCard.GetElementAt(i);
            int value = c.GetInt("value");
            listCardIndex.Add(value);
        }
        // Playing users are those whose playerInfo variable has isPlaying true.
        List<User> listUserPlaying = getListUserPlaying();
        List<int> listPlayerId = new List<int>();
        // The same call fills listPlayerId, so positions and ids line up by index.
        List<Vector3> listPosUserOther = getListPosUserOther(listUserPlaying, listPlayerId);
        Vector3 posDesPlayerMe = pokdengPlayerManager.getPosCardByPlayerId(sfs.MySelf.PlayerId);
        pokdengDistributeCard.animationDistributeCardNew(listCardIndex, posDesPlayerMe, listPosUserOther, listPlayerId);
        pokdengDistributeCard.setCountCardUser(sfs.MySelf.PlayerId, 2);
        foreach (int playerId in listPlayerId)
        {
            pokdengDistributeCard.setCountCardUser(playerId, 2);
        }
        yield return new WaitUntil(() => pokdengDistributeCard.IsDistributeDone == true);
        //check to show hand
        if (pointPlayer != 8 && pointPlayer != 9)
        {
            shanButtonController.onShowGetMoreCard();
        }
        pokdengDistributeCard.viewPointCard(posDesPlayerMe, pointPlayer, true, sfs.MySelf.PlayerId, typeCard);

        yield return null;
    }


    /// <summary>
    /// The dealer may draw only in the dealer-choose phase. A non-dealer may draw only in the draw
    /// phase and on their own turn. Every other case, including a dealer in another phase, returns
    /// false.
    /// </summary>
    private bool isAllowGetMoreCard()
    {
        User myself = sfs.MySelf;
        int gameState = getGameState();
        if (shanFunction.isDealer(myself))
        {
            if (gameState == PokdengUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
            {
                return true;
            }
        }
        // check if is turn of player 
        else if (gameState == PokdengUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD && isMyTurn)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Animates a third card only when the player holds exactly 2, so a repeated message adds
    /// nothing twice. This client's own card comes from the user variables totalCardsValue,
    /// playerCardsRank and cards, and the animation runs only if that list already holds 3 or more.
    /// The player's countdown is stopped whatever the count, and this client's draw button is
    /// hidden.
    /// </summary>
    private void addOneMoreCard(int playerId)
    {
        if (pokdengDistributeCard.getCountCardCurrentUser(playerId) == 2)
        {
            Vector3 posDesPlayer = pokdengPlayerManager.getPosCardByPlayerId(playerId);
            User me = sfs.MySelf;
            if (sfs.MySelf.PlayerId == playerId)
            {
                int pointCardPlayer = (int)me.GetVariable("totalCardsValue").Value;
                string typeCard = (string)me.GetVariable("playerCardsRank").Value;
                pointCardPlayerMe = pointCardPlayer;
                SFSArray playercards = (SFSArray)me.GetVariable("cards").Value;
                List<int> listCardIndex = new List<int>();
                for (int i = 0; i < playercards.Size(); i++)
                {
                    int value = (int)playercards.GetElementAt(i);
                    listCardIndex.Add(value);
                }
                if (listCardIndex.Count >= 3)
                {
                    pokdengDistributeCard.animationOneMoreCardMeNew(listCardIndex, pointCardPlayer, playerId, posDesPlayer, typeCard);
                }
            }
            else
            {
                pokdengDistributeCard.animationOneMoreCardOtherNew(playerId);
            }
            pokdengDistributeCard.setCountCardUser(playerId, 3);
        }
        //stop count down
        List<User> listUsers = sfs.LastJoinedRoom.PlayerList;
        foreach (User u in listUsers)
        {
            if (playerId == u.PlayerId)
            {
                pokdengPlayerManager.stopCountDown(u);
                if (u.IsItMe)
                {
                    shanButtonController.onHideGetMoreCard();
                }
            }
        }
    }


    /// <summary>
    /// Batch form of the overload above. Only players who held exactly 2 cards go into
    /// listPlayerIdDraw, and only they get their countdown stopped. Example: for the list [5, 7]
    /// where player 7 already has 3 cards, only player 5 animates and has their timer stopped.
    /// </summary>
    private void addOneMoreCard(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray listPlayerDrawMoreCard = (SFSArray)data.GetSFSArray("listPlayerDrawMoreCard");
        List<int> listPlayerIdDraw = new List<int>();
        // Each element of the SFSArray is read as an int player id.
        foreach (int playerId in listPlayerDrawMoreCard)
        {
            if (pokdengDistributeCard.getCountCardCurrentUser(playerId) == 2)
            {
                listPlayerIdDraw.Add(playerId);
                Vector3 posDesPlayer = pokdengPlayerManager.getPosCardByPlayerId(playerId);
                User me = sfs.MySelf;
                if (sfs.MySelf.PlayerId == playerId)
                {
                    int pointCardPlayer = (int)me.GetVariable("totalCardsValue").Value;
                    string typeCard = (string)me.GetVariable("playerCardsRank").Value;
                    pointCardPlayerMe = pointCardPlayer;
                    SFSArray playercards = (SFSArray)me.GetVariable("cards").Value;
                    List<int> listCardIndex = new List<int>();
                    for (int i = 0; i < playercards.Size(); i++)
                    {
                        int value = (int)playercards.GetElementAt(i);
                        listCardIndex.Add(value);
                    }
                    if (listCardIndex.Count >= 3)
                    {
                        pokdengDistributeCard.animationOneMoreCardMeNew(listCardIndex, pointCardPlayer, playerId, posDesPlayer, typeCard);
                    }
                }
                else
                {
                    pokdengDistributeCard.animationOneMoreCardOtherNew(playerId);
                }
                pokdengDistributeCard.setCountCardUser(playerId, 3);
            }
        }
        //stop count down
        List<User> listUsers = sfs.LastJoinedRoom.PlayerList;
        foreach (User u in listUsers)
        {
            if (listPlayerIdDraw.Contains(u.PlayerId))
            {
                pokdengPlayerManager.stopCountDown(u);
                if (u.IsItMe)
                {
                    shanButtonController.onHideGetMoreCard();
                }
            }
        }
    }

    //not include me
    private List<Vector3> getListPosUserOther(List<User> listUser, List<int> listPlayerId)
    {
        List<Vector3> list = new List<Vector3>();
        foreach (User u in listUser)
        {
            if (!u.IsItMe)
            {
                Vector3 posDesUser = pokdengPlayerManager.getPosCardByPlayerId(u.PlayerId);
                list.Add(posDesUser);
                listPlayerId.Add(u.PlayerId);
            }
        }
        return list;
    }

    private void onHideButtonStateChange()
    {
        int gameState = getGameState();
        // Button visibility follows the room's phase when available, not just the field.
        shanButtonController.onHideBtCardChangeState(gameState);
    }

    private List<User> getListUserPlaying()
    {
        List<User> listUser = sfs.LastJoinedRoom.PlayerList;
        List<User> listReturn = new List<User>();
        foreach (User u in listUser)
        {
            // Users without a playerInfo variable count as not playing.
            if (u.ContainsVariable("playerInfo"))
            {
                SFSObject playerInfo = (SFSObject)u.GetVariable("playerInfo").Value;
                bool isPlaying = playerInfo.GetBool("isPlaying");
                if (isPlaying)
                {
                    listReturn.Add(u);
                }
            }
        }
        return listReturn;
    }

    /// <summary>
    /// The room variable wins over the field. A missing variable and a stored value of -1 both fall
    /// back to the locally tracked phase.
    /// </summary>
    private int getGameState()
    {
        int gameState = -1;
        Room room = sfs.LastJoinedRoom;
        if (room.ContainsVariable("gameState"))
        {
            gameState = (int)room.GetVariable("gameState").Value;
        }

        if (gameState == -1)
        {
            gameState = this.gameState;
        }
        return gameState;
    }

    private void onDrawChipBetPlayer(int playerId, long moneyBet)
    {
        Vector3 posPlayer = pokdengPlayerManager.getPosPlayerByPlayerId(playerId);
        Vector3 posDescChip = pokdengPlayerManager.getPosChipByPlayerId(playerId);
        // Vector3.zero stands for an unknown seat or chip spot; the chip flight is drawn only when
        // both positions are known.
        if (posPlayer != Vector3.zero && posDescChip != Vector3.zero)
        {
            pokdengChipManager.onDrawMoneyBet(playerId, moneyBet, posPlayer, posDescChip);
        }
    }

    // send request to sever
    private void sendPlayerGetMoreCardToServer()
    {
        // Each send helper here hides the draw button and stops this client's countdown as soon as
        // the request is sent, without waiting for a reply. The request carries an empty parameter
        // object.
        SFSObject param = new SFSObject();
        sfs.Send(new ExtensionRequest(PokdengUtils.SEND_DECK_PLAYER_GET_MORE_CARD, param, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        pokdengPlayerManager.stopCountDown(sfs.MySelf);
    }

    private void sendDealerGetMoreCardToServer()
    {
        SFSObject param = new SFSObject();
        sfs.Send(new ExtensionRequest(PokdengUtils.SEND_DECK_DEALER_GET_MORE_CARD, param, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        pokdengPlayerManager.stopCountDown(sfs.MySelf);
    }

    private void sendCancelGetCard()
    {
        SFSObject param = new SFSObject();
        sfs.Send(new ExtensionRequest(PokdengUtils.SEND_DECK_PLAYER_CANCEL_CARD, param, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        pokdengPlayerManager.stopCountDown(sfs.MySelf);
    }

    private void sendShowHandAll()
    {
        SFSObject param = new SFSObject();
        sfs.Send(new ExtensionRequest(PokdengUtils.SEND_DECK_DEALER_SHOW_HAND_ALL, param, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        pokdengPlayerManager.stopCountDown(sfs.MySelf);
    }

    private void sendBetToServer(long money)
    {
        SFSObject param = new SFSObject();
        // The amount goes out as a long under "amount". Hiding the bet buttons is left to the
        // callers.
        param.PutLong("amount", money);
        sfs.Send(new ExtensionRequest(PokdengUtils.SEND_DECK_PLAYER_BET, param, sfs.LastJoinedRoom));
        pokdengPlayerManager.stopCountDown(sfs.MySelf);
    }
    //=========================================================================
    // onclick button
    //=========================================================================

    public void onDealerClickGetMoreCard()
    {
        // A refused draw lights up the button again instead of sending. The click sound plays in
        // both cases.
        if (isAllowGetMoreCard())
        {
            sendDealerGetMoreCardToServer();
        }
        else
        {
            // animation when invalid after can click again
            shanButtonController.onLightOnGetMoreCard();
        }
        ShanAudioManager.Instance.startSoundActionClickBTOneShot();
    }

    public void onPlayerClickGetMoreCard()
    {
        if (isAllowGetMoreCard())
        {
            sendPlayerGetMoreCardToServer();
        }
        else
        {
            // animation when invalid after can click again
            shanButtonController.onLightOnGetMoreCard();
        }
        ShanAudioManager.Instance.startSoundActionClickBTOneShot();
    }

    /// <summary>
    /// Clicks from the dealer are ignored, with no sound. Cancelling needs the draw phase and this
    /// client's own turn.
    /// </summary>
    public void onClickCancel()
    {
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            int gameState = getGameState();
            if (gameState == PokdengUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD && isMyTurn)
            {
                sendCancelGetCard();
            }
            else
            {
                // animation when invalid after can click again
                shanButtonController.onLightOnShowCancel();
            }
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }

    }

    public void onClickBetRaiseButton()
    {
        // Sends only when isBtRaiseIsBetSummit allows it. Unlike the preset buttons below, there
        // is no dealer check here.
        if (shanButtonController.isBtRaiseIsBetSummit())
        {
            long money = shanButtonController.getMoneyRaiseSelect();
            sendBetToServer(money);
            shanButtonController.onHideButtonBet();
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }

    /// <summary>
    /// Preset bet buttons do nothing for the dealer. Each reads its amount from the button
    /// controller, sends it, then hides the bet buttons.
    /// </summary>
    public void onClickBTDefaultSmallBet()
    {
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            long money = shanButtonController.getMoneyBtMin();
            sendBetToServer(money);
            shanButtonController.onHideButtonBet();
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }

    public void onClickBTDefaultMediumBet()
    {
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            long money = shanButtonController.getMoneyBtMedium();
            sendBetToServer(money);
            shanButtonController.onHideButtonBet();
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }

    public void onClickBTDefaultBigBet()
    {
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            long money = shanButtonController.getMoneyBtBig();
            sendBetToServer(money);
            shanButtonController.onHideButtonBet();
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }

    public void onClickBTBetMax()
    {
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            long money = shanButtonController.getMoneyMax();
            sendBetToServer(money);
            shanButtonController.onHideButtonBet();
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }

    /// <summary>
    /// Show-all belongs to the dealer and is accepted only in the dealer-choose phase. Otherwise
    /// the button is lit up again.
    /// </summary>
    public void onClickShowHandAll()
    {
        if (shanFunction.isDealer(sfs.MySelf))
        {
            int gameState = getGameState();
            if (gameState == PokdengUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
            {
                sendShowHandAll();
            }
            else
            {
                // animation when invalid after can click again
                shanButtonController.onLightOnShowAll();
            }
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }

    /// <summary>
    /// Clears per-round state at the start of a round: cards, chips, this client's total, the
    /// early-reveal list, button choices and the turn flag. The bank label is then redrawn from the
    /// room's bank money.
    /// </summary>
    private void ResetRound()
    {
        pokdengDistributeCard.Reset();
        pokdengChipManager.Reset();
        long moneyBank = shanFunction.getMoneyBank(sfs.LastJoinedRoom);
        shanButtonController.onViewMoneyBank(moneyBank);
        pointCardPlayerMe = -1;
        listPlayerIdShowed.Clear();
        shanButtonController.onHideGetMoreCard();
        shanButtonController.onHideButtonBet();
        shanButtonController.resetButtonSelect();
        pokdengPlayerManager.processDimUserOnDeck();
        isMyTurn = false;
    }

    /// <summary>
    /// Each notice with a "content" string creates a new instance of the notify prefab. It is
    /// parented to the popup canvas with worldPositionStays false, so it keeps its own local
    /// layout. Messages without "data" or "content" are ignored.
    /// </summary>
    private void OnExtAutoNotifyIngame(SFSObject dataObject)
    {
        SFSObject dataCmd = (SFSObject)dataObject.GetSFSObject("data");
        if (dataCmd != null)
        {
            if (dataCmd.ContainsKey("content"))
            {
                string content = dataCmd.GetUtfString("content");
                GameObject ingame = Instantiate(ingameNotifyPrefab);
                IngameNotifyController inController = ingame.GetComponent<IngameNotifyController>();
                inController.Show(content, 1);
                ingame.transform.SetParent(CanvasPopup.transform, false);
            }
        }
    }
}
