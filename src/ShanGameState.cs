/*
 * Drives the client side of one Shan table. It listens for SmartFox extension responses, tracks
 * the round's state and the current dealer, and turns each server message into card, chip,
 * countdown and button actions on sibling components. Update calls ProcessEvents, which feeds
 * OnExtensionResponse. That method routes each command, and anything that must wait on animations
 * or timers runs in a coroutine. A round runs from the start-game state through dealer bet, player
 * bets, dealing, extra draws and showdown, and ends in a payback sequence; ResetRound clears the
 * per-round fields when a round starts. Player clicks come back through the public onClick
 * methods, which check role and game state before sending requests to the room extension.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities.Variables;

/// <summary>
/// Needs ShanPlayerManager, ShanDistributeCard, ShanButtonController, ShanFunction and
/// ShanChipManager on the same GameObject. Awake fetches them with GetComponent and the rest of the
/// class calls them directly.
/// </summary>
public class ShanGameState : MonoBehaviour
{
    /// <summary>
    /// Shared SmartFox connection. It stays null when Awake redirects to AwakeScene, and Start and
    /// Update test for that.
    /// </summary>
    private SmartFox sfs;
    /// <summary>
    /// Bank marker object. Its SpriteRenderer is switched on and it is placed at the dealer's bank
    /// position when table info or a dealer change arrives.
    /// </summary>
    public GameObject dealerBank;
    private Dictionary<int, GameObject> mapStackCardUser;
    private ShanPlayerManager shanPlayerManager;
    private ShanDistributeCard shanDistributeCard;
    private ShanButtonController shanButtonController;
    private ShanFunction shanFunction;
    private ShanChipManager shanChipManager;
    /// <summary>
    /// Ids of players whose hands were already revealed this round by a three-card show or a shan
    /// reveal. Their countdowns are stopped in the draw state and their win/lose label is not drawn
    /// again at payback. ResetRound empties it.
    /// </summary>
    private List<int> listPlayerIdShowed = new List<int>();
    /// <summary>
    /// Last known game state, set by state-change messages, dealing and table info. getGameState
    /// falls back to it when the room variable is missing or -1.
    /// </summary>
    private int gameState;
    /// <summary>
    /// Dealer's player id, taken from table info or a dealer change. It stays -1 until one of those
    /// arrives, and onDealerBet skips the dealer money refresh while it is negative.
    /// </summary>
    private int playerIdDealer = -1;
    /// <summary>
    /// My hand total from dealing or an extra draw. A value of -1 means no cards this round, so the
    /// draw-state check for a total of 8 or 9 is skipped.
    /// </summary>
    private int pointCardPlayerMe = -1;

    /* View Prefab */
    public GameObject ingameNotifyPrefab;
    /// <summary>
    /// Parent canvas for the notification popups created by OnExtAutoNotifyIngame.
    /// </summary>
    public Canvas CanvasPopup;

	/// <summary>
	/// Runs before Start. Without an initialized connection it loads AwakeScene and returns early,
	/// leaving sfs and every component reference unset.
	/// </summary>
	private void Awake()
	{
        /* Check SFS instance */
        if(SmartFoxConnection.IsInitialized)
        {
            /* Inits */
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            /* Go back login */
            SceneManager.LoadScene("AwakeScene");
            return;
        }

        mapStackCardUser = new Dictionary<int, GameObject>();
        shanPlayerManager = GetComponent<ShanPlayerManager>();
        shanDistributeCard = GetComponent<ShanDistributeCard>();
        shanButtonController = GetComponent<ShanButtonController>();
        shanFunction = GetComponent<ShanFunction>();
        shanChipManager = GetComponent<ShanChipManager>();
        // The listener is added before the table-info request goes out, so the CMD_DECK_TABLEINFO
        // reply reaches onViewTableInfo.
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_GETTABLEINFO, new SFSObject(), sfs.LastJoinedRoom));
	}

    // Use this for initialization
    void Start()
    {
        // Start still runs after the redirect in Awake, so it stops here when no connection was
        // taken.
        if (sfs == null)
        {
            return;
        }
        // Creates an empty object to serve as the dealer chip anchor and moves it to the main chip
        // position given by the player manager.
        shanChipManager.ChipDealer = new GameObject();
        Vector3 posDealerBank = shanPlayerManager.getPosMainChip();
        shanChipManager.ChipDealer.transform.position = posDealerBank;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (sfs != null)
        {
            // Dispatches queued SmartFox events, so OnExtensionResponse and every handler it
            // starts run inside Update on Unity's main thread.
            sfs.ProcessEvents();
        }
    }

    /// <summary>
    /// Routes each response by its "cmd" string. A response with a nonzero err_code is ignored
    /// entirely, and a cmd that matches no branch below does nothing.
    /// </summary>
    private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject dataObject = (SFSObject)evt.Params["params"];
        int errCode = dataObject.GetInt("err_code");
        if (errCode == 0)
        {
            if (cmd == ShanUtils.CMD_DECK_CHANGESTATE)
            {
                // The new state and its countdown in seconds come from the nested "data" object.
                // The state is stored before branching so that getGameState can fall back to it.
                SFSObject dataState = (SFSObject)dataObject.GetSFSObject("data");
                int gameStateFromServer = dataState.GetInt(ShanUtils.PARAM_GAMESTATE);
                int downTime = dataState.GetInt(ShanUtils.PARAM_DOWNTIME);
                gameState = gameStateFromServer;
                if (gameStateFromServer == ShanUtils.STATE_MSG_STARTGAME)
                {
                    StartCoroutine(startGame());
                }
                else if (gameState == ShanUtils.STATE_MSG_DEALER_BET)
                {
                    StartCoroutine(onDealerBet());
                }
                else if (gameState == ShanUtils.STATE_MSG_PLAYER_BET)
                {
                    StartCoroutine(onPlayerBet(downTime));
                }
                else if (gameStateFromServer == ShanUtils.STATE_MSG_STOPGAME)
                {
                    StartCoroutine(endGame());
                }
                else if (gameState == ShanUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD)
                {
                    // Draw phase: every non-dealer gets a countdown. If my total is 8 or 9, my own
                    // countdown stops at once, matching distributeCard, which offers no extra card
                    // for those totals. Players already revealed have their countdowns stopped
                    // too.
                    shanPlayerManager.startCountDownUserNotDealer(downTime);
                    if(pointCardPlayerMe >= 0)
                    {
                        if(pointCardPlayerMe == 8 || pointCardPlayerMe == 9)
                        {
                            shanPlayerManager.stopCountDown(sfs.MySelf);
                        }
                    }
                    foreach (int playerId in listPlayerIdShowed)
                    {
                        shanPlayerManager.stopCountDownByPlayerId(playerId);
                    }
                    // A non-dealer may have picked get-more-card or cancel before this state
                    // opened. Whatever button getIndexButtonSelect reports is acted on now, and
                    // the draw is still gated by isAllowGetMoreCard.
                    if (!shanFunction.isDealer(sfs.MySelf))
                    {
                        if(shanButtonController.getIndexButtonSelect() == ShanPanelBtUserNormal.BT_GET_MORE_CARD)
                        {
                            if(isAllowGetMoreCard())
                            {
                                sendGetMoreCardToServer();
                            }
                        }
                        else if(shanButtonController.getIndexButtonSelect() == ShanPanelBtUserNormal.BT_CANCEL)
                        {
                            sendCancelGetCard();
                        }
                    }
                }
                else if (gameState == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
                {
                    // Dealer phase: the dealer countdown starts on every client. On the dealer's
                    // own client, the three-card button is hidden when all hands hold two cards or
                    // all hold three. Then a preselected draw, three-card show or show-all is
                    // sent.
                    shanPlayerManager.startCountDownUserDealer(downTime);
                    if (shanFunction.isDealer(sfs.MySelf))
                    {
                        if(shanDistributeCard.isAllUser2Card())
                        {
                            shanButtonController.onHideShow3Card();
                        }
                        if(shanDistributeCard.isAllUser3Card(playerIdDealer))
                        {
                            shanButtonController.onHideShow3Card();
                        }
                        if (shanButtonController.getIndexButtonSelect() == ShanPanelBtDealer.BT_GET_MORE_CARD)
                        {
                            if(isAllowGetMoreCard())
                            {
                                sendGetMoreCardToServer();
                            }
                        }
                        else if (shanButtonController.getIndexButtonSelect() == ShanPanelBtDealer.BT_SHOW_3_CARD)
                        {
                            sendShowUser3Card();
                        }
                        else if (shanButtonController.getIndexButtonSelect() == ShanPanelBtDealer.BT_SHOW_ALL)
                        {
                            sendShowHandAll();
                        }
                    }
                    else
                    {
                        // Non-dealers lose their get-more-card control once the dealer's phase
                        // begins.
                        shanButtonController.onHideGetMoreCardPlayer();
                    }
                }
                // Runs after every state change, including states with no branch above, so the
                // card buttons always follow the current state.
                onHideButtonStateChange();
            }
            else if (cmd == ShanUtils.CMD_DECK_DEALING)
            {
                // The dealing command sets the stored state to STATE_MSG_DEALCARDS locally before
                // the deal coroutine starts, so getGameState can fall back to it.
                gameState = ShanUtils.STATE_MSG_DEALCARDS;
                StartCoroutine(distributeCard(dataObject));
            }
            else if (cmd == ShanUtils.CMD_DECK_NEXTCARD)
            {
                addOneMoreCard(dataObject);
            }
            else if (cmd == ShanUtils.CMD_DECK_CHANGE_DEALER)
            {
                StartCoroutine(changeDealer(dataObject));
            }
            else if (cmd == ShanUtils.CMD_DECK_ALL_PLAYER_BET)
            {
                // Bulk bet summary. Chips are drawn only for players not yet present in
                // mapPlayerMoneyBetDrawed, so a bet already drawn is not drawn twice, but every
                // listed player's money is refreshed.
                SFSObject inforMoney = (SFSObject)dataObject.GetSFSObject("data");
                SFSArray arrayBet = (SFSArray)inforMoney.GetSFSArray("arrBet");
                for (int i = 0; i < arrayBet.Size(); i++)
                {
                    SFSObject objectPlayer = (SFSObject)arrayBet.GetElementAt(i);
                    int playerId = objectPlayer.GetInt("playerId");
                    long amountBet = objectPlayer.GetLong("amount");
                    if (!shanChipManager.mapPlayerMoneyBetDrawed.ContainsKey(playerId))
                    {
                        onDrawChipBetPlayer(playerId, amountBet);
                    }
                    shanPlayerManager.updateMoneyUser(playerId);
                }
                // After the summary, the bet-chip buttons are hidden according to the stored
                // state.
                shanButtonController.onHideBtChipChangeState(gameState);
            }
            else if (cmd == ShanUtils.CMD_DECK_PLAYER_BET)
            {
                // A single player's bet, handled like one entry of the bulk summary.
                SFSObject inforMoney = (SFSObject)dataObject.GetSFSObject("data");
                int playerId = inforMoney.GetInt("playerId");
                long amountBet = inforMoney.GetLong("amount");
                if (!shanChipManager.mapPlayerMoneyBetDrawed.ContainsKey(playerId))
                {
                    onDrawChipBetPlayer(playerId, amountBet);
                }
                shanPlayerManager.updateMoneyUser(playerId);
            }
            else if (cmd == ShanUtils.CMD_DECK_EXCEPTION)
            {
                // Server-reported exceptions are only logged, as JSON.
                Debug.Log("error:" + dataObject.ToJson());
            }
            else if (cmd == ShanUtils.CMD_DECK_TABLEINFO)
            {
                onViewTableInfo(dataObject);
            }
            else if (cmd == ShanUtils.CMD_DECK_SHOW_USER_3CARD)
            {
                StartCoroutine(startShow3Card(dataObject));
            }
            else if (cmd == ShanUtils.CMD_DECK_SHOW_ALL)
            {
                showAllUserAndPayback(dataObject);
            }
            else if (cmd == ShanUtils.CMD_DECK_SHOW_SHAN)
            {
                StartCoroutine(showShanUser(dataObject));
            }
            else if (
                cmd == ShanUtils.CMD_USER_CONNECTION_STATE
            )
            {

            }
            else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
            {
                OnExtAutoNotifyIngame(dataObject);
            }
            else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
            {
                // User suggestions for invites go to the shared InviteController, matched on a
                // HiloUtils command constant.
                InviteController.Instance.onGetUserSuggest(dataObject);
            }else if (cmd == ShanUtils.CMD_DECK_COUNTDOWN_DEALER)
            {
                onCountDownDealer(dataObject);
            }
            else if(cmd == ShanUtils.CMD_DECK_STOP_COUNTDOWN_DEALER)
            {
                onStopCountDown();
            }
            else if (cmd == ShanUtils.CMD_DECK_BREAK_GAME)
            {
                StartCoroutine(onBreakGame(dataObject));
            }
            else if(cmd == ShanUtils.CMD_DECK_CLEAR_GAME)
            {
                // A clear command resets only the dealt cards; chips and buttons stay as they are.
                shanDistributeCard.Reset();
            }
        }
    }
    /// <summary>
    /// Handles a round the server breaks off. Cards are cleared first. If the dealer withdraws a
    /// positive amount, the bank chips go to the dealer's seat (skipped when that position is the
    /// zero vector), the dealer's money and countdown are updated, the bank label shows 0, and the
    /// bank chips are cleared one frame later. In every case chips are reset after one second.
    /// </summary>
    private IEnumerator onBreakGame(SFSObject dataObject)
    {
        shanDistributeCard.Reset();
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int dealerId = data.GetInt("dealerId");
        long moneyBack = data.GetLong("dealerWithdrawMoney");
        if(moneyBack > 0)
        {
            Vector3 posDes = shanPlayerManager.getPosPlayerByPlayerId(dealerId);
            if(posDes != Vector3.zero)
            {
                shanChipManager.onDrawMoneyBankBackToDealer(moneyBack, posDes);
            }
            shanPlayerManager.updateMoneyUser(dealerId);
            CountDownDealer.Instance.onHideCountDown();
            shanButtonController.onViewMoneyBank(0);
            yield return new WaitForEndOfFrame();
            shanChipManager.clearChipBank();
        }
        yield return new WaitForSeconds(1f);
        shanChipManager.Reset();
    }

    /// <summary>
    /// Reaction to CMD_DECK_STOP_COUNTDOWN_DEALER: stops only the dealer-side countdown.
    /// </summary>
    private void onStopCountDown()
    {
        shanPlayerManager.stopCountDownUserDealer();
    }

    /// <summary>
    /// Restarts the dealer countdown with the downtime seconds carried in the message data.
    /// </summary>
    private void onCountDownDealer(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int downTime = data.GetInt(ShanUtils.PARAM_DOWNTIME);
        shanPlayerManager.startCountDownUserDealer(downTime);
    }
    
    /// <summary>
    /// Reveals another player's shan hand. The card values are read in order, the cards animate at
    /// the player's seat, the id joins listPlayerIdShowed, and the total appears one second later.
    /// A message about my own id does nothing, because distributeCard already drew my total.
    /// </summary>
    private IEnumerator showShanUser(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int playerId = data.GetInt("playerId");
        if(playerId != sfs.MySelf.PlayerId)
        {
            int pointCard = data.GetInt("total");
            SFSArray cardsArray = (SFSArray)data.GetSFSArray("cards");
            List<int> listCardIndex = new List<int>();
            for (int j = 0; j < cardsArray.Size(); j++)
            {
                SFSObject c = (SFSObject)cardsArray.GetElementAt(j);
                int cardValue = c.GetInt("value");
                listCardIndex.Add(cardValue);
            }
            bool isMe = false;
            Vector3 posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerId);
            shanDistributeCard.animationShowCardNew(playerId, listCardIndex, posPlayer, isMe);
            listPlayerIdShowed.Add(playerId);
            yield return new WaitForSeconds(1f);
            shanDistributeCard.viewPointCard(posPlayer, pointCard, false, playerId);
        }
    }
    /// <summary>
    /// Builds the showdown result. Entries flagged isError or carrying playerId 0 are dropped, and
    /// the dealer entry is kept apart from the rest; if several entries claim the dealer, the last
    /// one wins. All countdowns stop before payBackAllUser runs.
    /// </summary>
    private void showAllUserAndPayback(SFSObject dataObject)
    {
        shanButtonController.onHideGetMoreCard();
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray endGameArrInfo = (SFSArray)data.GetSFSArray("endGameArrInfo");
        long moneyBackDealer = data.GetLong("dealerWithdrawMoney");
        List<PlayerEndInfoEntity> listEndInfo = new List<PlayerEndInfoEntity>();
        PlayerEndInfoEntity playerDealer = null;

        for(int i = 0; i < endGameArrInfo.Size(); i++)
        {
            SFSObject objectInfo = (SFSObject)endGameArrInfo.GetElementAt(i);
            PlayerEndInfoEntity playerEndInfo = new PlayerEndInfoEntity(objectInfo);
            if (playerEndInfo.isError == false && playerEndInfo.playerId != 0)
            {
                if(playerEndInfo.isDealer)
                {
                    playerDealer = playerEndInfo;
                }
                else
                {
                    listEndInfo.Add(playerEndInfo);
                }
            }
        }
        shanPlayerManager.stopCountDownAll();
        StartCoroutine(payBackAllUser(listEndInfo, playerDealer, moneyBackDealer));
    }
    /// <summary>
    /// Sequences the payback on a one-second beat. Example with three non-dealer players and a
    /// positive withdrawal: the dealer's hand shows at 0 s, the other hands and win/lose labels at
    /// 1 s, the players settle at 2 s, 3 s and 4 s, and the dealer's withdrawal moves at 6 s.
    /// </summary>
    private IEnumerator payBackAllUser(List<PlayerEndInfoEntity> listEndInfo, PlayerEndInfoEntity playerDealer, long moneyBackDealer)
    {
        Vector3 posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerDealer.playerId);
        StartCoroutine(showCardUser(playerDealer, posPlayer));
        yield return new WaitForSeconds(1f);
        shanButtonController.onHideGetMoreCard();
        foreach (PlayerEndInfoEntity playerEndInfo in listEndInfo)
        {
            posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
            StartCoroutine(showCardUser(playerEndInfo, posPlayer));
        }
        foreach (PlayerEndInfoEntity playerEndInfo in listEndInfo)
        {
            posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
            StartCoroutine(showWinLoseUser(playerEndInfo, posPlayer));
        }
        yield return new WaitForSeconds(1f);
        // A winner gets their bet chips back plus a payout; a loser's chips go to the bank. The
        // bank label is set from each entry's bankMoney, so it changes once per settled player.
        foreach (PlayerEndInfoEntity playerEndInfo in listEndInfo)
        {
            posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
            if (playerEndInfo.isPlayerWin)
            {
                shanChipManager.onDrawChipBetBackToUser(playerEndInfo.playerId, posPlayer);
                shanChipManager.onPayBackToUser(posPlayer, playerEndInfo.money);
            }
            else
            {
                shanChipManager.onDrawChipBetToBank(playerEndInfo.playerId);
            }
            shanButtonController.onViewMoneyBank(playerEndInfo.bankMoney);
            shanPlayerManager.updateMoneyUser(playerEndInfo.playerId);
            yield return new WaitForSeconds(1f);
            
        }
        // Only a positive dealer withdrawal moves bank chips to the dealer. The dealer's own
        // client also plays the chip-fail animation, and the bank label ends at 0.
        if(moneyBackDealer > 0)
        {
            yield return new WaitForSeconds(1f);
            Vector3 posDes = shanPlayerManager.getPosPlayerByPlayerId(playerDealer.playerId);
            if (posDes != Vector3.zero)
            {
                shanChipManager.onDrawMoneyBankBackToDealer(moneyBackDealer, posDes);
            }
            if(shanFunction.isDealer(sfs.MySelf))
            {
                ShanAnimationController.Instance.startAniChipFail();
            }
            shanPlayerManager.updateMoneyUser(playerDealer.playerId);
            shanButtonController.onViewMoneyBank(0);
        }
        yield return null;
    }
    /// <summary>
    /// Shows one player's result unless they are in listPlayerIdShowed. My own result plays the
    /// ShanAnimationController win or lose animation; other players get a label at their seat,
    /// skipped when that position is the zero vector.
    /// </summary>
    private IEnumerator showWinLoseUser(PlayerEndInfoEntity playerEndInfo, Vector3 posPlayer)
    {
        if (listPlayerIdShowed.Contains(playerEndInfo.playerId) == false)
        {
            bool isMe = false;
            if (playerEndInfo.playerId == sfs.MySelf.PlayerId)
            {
                isMe = true;
            }
            if (playerEndInfo.isPlayerWin)
            {
                if(isMe)
                {
                    ShanAnimationController.Instance.startAniMeWin();
                }
                else
                {
                    if (posPlayer != Vector3.zero)
                    {
                        shanDistributeCard.viewYouWin(posPlayer, isMe);
                    }
                }
            }
            else
            {
                if(isMe)
                {
                    ShanAnimationController.Instance.startAniMeLose();
                    shanDistributeCard.viewMeLose();
                }
                else
                {
                    if (posPlayer != Vector3.zero)
                    {
                        shanDistributeCard.viewYouLose(posPlayer, playerEndInfo.playerId, isMe);

                    }
                }

            }
        }
        yield return null;
    }
    /// <summary>
    /// Turns one hand face up. My cards animate at my card position and other players' cards at
    /// their player position. After TimeAnimaShowCard seconds, other players with a known position
    /// also get their total and their countNhanWin figure.
    /// </summary>
    private IEnumerator showCardUser(PlayerEndInfoEntity playerEndInfo, Vector3 posPlayer)
    {
        bool isMe = false;
        if (playerEndInfo.playerId == sfs.MySelf.PlayerId)
        {
            isMe = true;
        }
        if (isMe)
        {
            Vector3 posCard = shanPlayerManager.getPosCardByPlayerId(playerEndInfo.playerId);
            shanDistributeCard.animationShowCardNew(playerEndInfo.playerId, playerEndInfo.listCardIndex, posCard, isMe);
        }
        else
        {
            shanDistributeCard.animationShowCardNew(playerEndInfo.playerId, playerEndInfo.listCardIndex, posPlayer, isMe);

        }
        yield return new WaitForSeconds(shanDistributeCard.TimeAnimaShowCard);
        if (playerEndInfo.playerId != sfs.MySelf.PlayerId && posPlayer != Vector3.zero)
        {
            shanDistributeCard.viewPointCard(posPlayer, playerEndInfo.pointCard, false, playerEndInfo.playerId);
            shanDistributeCard.viewXCountChip(posPlayer, isMe, playerEndInfo.countNhanWin);
        }
        yield return null;
    }
    /// <summary>
    /// Handles the dealer showing one player's three cards. The hand animates only when at least
    /// three values arrived and the seat position is known, with the total following after
    /// TimeAnimaShowCard. The win/lose result is shown either way, and the id joins
    /// listPlayerIdShowed.
    /// </summary>
    private IEnumerator startShow3Card(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int playerId = data.GetInt("playerId");
        int pointCard = data.GetInt("total");
        SFSArray listCardSFSarray = (SFSArray)data.GetSFSArray("playerCards");
        List<int> listCardIndex = new List<int>();
        for (int j = 0; j < listCardSFSarray.Size(); j++)
        {
            SFSObject c = (SFSObject)listCardSFSarray.GetElementAt(j);
            int cardValue = c.GetInt("value");
            listCardIndex.Add(cardValue);
        }
        bool isPlayerWin = data.GetBool("isPlayerWin");
        bool isMe = false;
        if (playerId == sfs.MySelf.PlayerId)
        {
            isMe = true;
        }
        Vector3 posShowCard = shanPlayerManager.getPosPlayerByPlayerId(playerId);
        //animation card for player

        if(listCardIndex.Count >= 3 && posShowCard != Vector3.zero)
        {
            shanDistributeCard.animationShowCardNew(playerId, listCardIndex, posShowCard, isMe);
            yield return new WaitForSeconds(shanDistributeCard.TimeAnimaShowCard);
            shanDistributeCard.viewPointCard(posShowCard, pointCard, false, playerId);
        }
        if(isPlayerWin)
        {
            if(isMe)
            {
                ShanAnimationController.Instance.startAniMeWin();
            }
            else
            {
                shanDistributeCard.viewYouWin(posShowCard, isMe);
            }
        }
        else
        {
            if (isMe)
            {
                ShanAnimationController.Instance.startAniMeLose();
                shanDistributeCard.viewMeLose();
            }
            else
            {
                shanDistributeCard.viewYouLose(posShowCard, playerId, isMe);
            }
        }
        listPlayerIdShowed.Add(playerId);
        // When "dealerCards" is present, the dealer's hand is shown at the seat of playerIdDealer.
        // That field must already hold the current dealer from table info or a dealer change.
        if (data.ContainsKey("dealerCards"))
        {
            SFSArray listCardSFSarrayDealer = (SFSArray)data.GetSFSArray("dealerCards");
            int totalDealer = data.GetInt("totalDealer");
            List<int> listCardIndexDealer = new List<int>();
            for (int j = 0; j < listCardSFSarrayDealer.Size(); j++)
            {
                SFSObject c = (SFSObject)listCardSFSarrayDealer.GetElementAt(j);
                int cardValue = c.GetInt("value");
                listCardIndexDealer.Add(cardValue);
            }
            Vector3 posShowCardDealer = shanPlayerManager.getPosPlayerByPlayerId(playerIdDealer);
            bool isMeDealer = false;
            if (playerIdDealer == sfs.MySelf.PlayerId)
            {
                isMeDealer = true;
            }
            if(posShowCardDealer != Vector3.zero)
            {
                shanDistributeCard.animationShowCardNew(playerIdDealer, listCardIndexDealer, posShowCardDealer, isMeDealer);
                shanDistributeCard.viewPointCard(posShowCardDealer, totalDealer, false, playerIdDealer);
            }
            
        }

        yield return null;
    }
    
    /// <summary>
    /// Opens a round. It clears the previous round, plays the start animation, and stops the
    /// waiting animation for seated players. The dealer countdown is shown only for values 1 to 3
    /// and hidden otherwise, for example 0 or 4.
    /// </summary>
    private IEnumerator startGame()
    {
        ResetRound();
        ShanAnimationController.Instance.startAniStartGame();
        if(shanFunction.isMePlaying(sfs.MySelf))
            ShanAnimationController.Instance.stopAniWaiting();
        int countDownDealer = shanFunction.getCountDownDealer(sfs.LastJoinedRoom);
        if(countDownDealer >= 1 && countDownDealer <= 3)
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
    /// Waits timeStartGame so the start animation plays first. It then draws the room's bank money
    /// as chips at the dealer and shows the bank amount half a second later.
    /// </summary>
    private IEnumerator onDealerBet()
    {
        if (shanFunction.isMePlaying(sfs.MySelf))
            ShanAnimationController.Instance.stopAniWaiting();
        yield return new WaitForSeconds(ShanAnimationController.Instance.timeStartGame);
        long moneyBank = shanFunction.getMoneyBank(sfs.LastJoinedRoom);
        Vector3 posDealer =  shanPlayerManager.getPosDealer();
        shanChipManager.onDrawMoneyDealerBet(moneyBank, posDealer);
        if(playerIdDealer >= 0)
        {
            shanPlayerManager.updateMoneyUser(playerIdDealer);
        }
        yield return new WaitForSeconds(0.5f);
        shanButtonController.onViewMoneyBank(moneyBank);

    }
    
    /// <summary>
    /// Bet window. Non-dealers get bet buttons set from the room's deck money and their quick-bet
    /// values, when those exist. The window closes half a second before the server's countdown: for
    /// a downtime of 10, both the countdown and the wait last 9.5 s. WaitForSecondsRealtime keeps
    /// the wait independent of Time.timeScale.
    /// </summary>
    private IEnumerator onPlayerBet(float timeCountDown)
    {
        if (shanFunction.isMePlaying(sfs.MySelf))
            ShanAnimationController.Instance.stopAniWaiting();
        // ve so tien con trong ngan hang
        long moneyBank = shanFunction.getMoneyBank(sfs.LastJoinedRoom);
        // ve 3 button player dang chon
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            long moneyDeck = shanFunction.getMoneyDeck(sfs.LastJoinedRoom);
            long moneyPlayer = shanFunction.getMoneyUser(sfs.MySelf);
            samgong.SamgongQuickBet quickBet = shanFunction.getQuickBet(sfs.MySelf);
            if (quickBet != null)
            {
                shanButtonController.setButtonBet(moneyDeck, quickBet);
            }

        }
        shanChipManager.onDrawMoneyBank(moneyBank);
        if (!shanFunction.isDealer(sfs.MySelf))
            shanButtonController.onShowButonBet();
        float timeBet = timeCountDown - 0.5f;
        shanPlayerManager.startCountDownUserNotDealer(timeBet);
        yield return new WaitForSecondsRealtime(timeBet);
        shanButtonController.onHideButtonBet();

        yield return null;
    }

    private void onViewTableInfo(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        int bankerPlayerId = data.GetInt("dealerPlayerId");
        playerIdDealer = bankerPlayerId;
        if (bankerPlayerId == sfs.MySelf.PlayerId)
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
            ShanAnimationController.Instance.startAniWaiting();
        }
        else
        {
            ShanAnimationController.Instance.stopAniWaiting();
        }
        SpriteRenderer spriteRendererDealerBank = dealerBank.GetComponent<SpriteRenderer>();
        if (!spriteRendererDealerBank.enabled)
        {
            spriteRendererDealerBank.enabled = true;
        }
        Vector3 posBank = shanPlayerManager.getPosBankByPlayerId(bankerPlayerId);
        dealerBank.transform.position = posBank;
        long bankMoney = data.GetLong("bankAccount");
        shanChipManager.onDrawMoneyBank(bankMoney);
        shanButtonController.onViewMoneyBank(bankMoney);
        shanPlayerManager.processDimUserOnDeck();
    }
    
    /// <summary>
    /// Same dealer bookkeeping as onViewTableInfo, but the bank marker moves through
    /// DealerBankController.moveDealerBank instead of being placed directly.
    /// </summary>
    private IEnumerator changeDealer(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        playerIdDealer = data.GetInt("dealerId");
        if (playerIdDealer == sfs.MySelf.PlayerId)
        {
            shanButtonController.IsDealer = true;
        }else
        {
            shanButtonController.IsDealer = false;
        }
        SpriteRenderer spriteRendererDealerBank = dealerBank.GetComponent<SpriteRenderer>();
        if (!spriteRendererDealerBank.enabled)
        {
            spriteRendererDealerBank.enabled = true;
        }
        Vector3 posDes = shanPlayerManager.getPosBankByPlayerId(playerIdDealer);
        DealerBankController dealerBankController = dealerBank.GetComponent<DealerBankController>();
        dealerBankController.moveDealerBank(posDes);
        yield return null;
    }
    /// <summary>
    /// Deals the opening hands. Only my own card values arrive, and every player in play is marked
    /// as holding two cards. The coroutine waits on IsDistributeDone before offering an extra card
    /// (not for totals 8 or 9) and showing my total.
    /// </summary>
    private IEnumerator distributeCard(SFSObject dataObject)
    {
        ShanAnimationController.Instance.stopAniWaiting();
        shanPlayerManager.stopCountDownAll();
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray listCard = (SFSArray)data.GetSFSArray("cards");
        int pointPlayer = data.GetInt("total");
        pointCardPlayerMe = pointPlayer;
        List<int> listCardIndex = new List<int>();
        for (int j = 0; j < listCard.Size(); j++)
        {
            SFSObject c = (SFSObject)listCard.GetElementAt(j);
            int cardValue = c.GetInt("value");
            listCardIndex.Add(cardValue);
        }
        List<User> listUserPlaying = getListUserPlaying();
        Vector3 posDesPlayerMe = shanPlayerManager.getPosCardByPlayerId(sfs.MySelf.PlayerId);
        Dictionary<int, Vector3> mapPlayerAndPosCard = getMapPosUserDistribute(listUserPlaying);
        // The seat order comes from getMapPosUserDistribute, which places the dealer last.
        shanDistributeCard.animationDistributeCardSort(listCardIndex, sfs.MySelf.PlayerId, mapPlayerAndPosCard);
        foreach(int playerId in mapPlayerAndPosCard.Keys)
        {
            shanDistributeCard.setCountCardUser(playerId, 2);
        }
        yield return new WaitUntil(() => shanDistributeCard.IsDistributeDone == true);
        if (pointPlayer != 8 && pointPlayer != 9)
        {
            shanButtonController.onShowGetMoreCard();
        }
        shanDistributeCard.viewPointCard(posDesPlayerMe, pointPlayer, true, sfs.MySelf.PlayerId);
        yield return null;
    }
    /// <summary>
    /// True only for the dealer in the dealer-showdown state, or for a non-dealer in the draw
    /// state. It reads getGameState, so the room variable takes priority over the stored field.
    /// </summary>
    private bool isAllowGetMoreCard()
    {
        User user = sfs.MySelf;        
        int gameState = getGameState();
        if (shanFunction.isDealer(user))
        {
            if (gameState == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
            {
                return true;
            }
        }
        else
        {
            if (gameState == ShanUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD)
            {
                return true;
            }
        }
        return false;
    }
    private void addOneMoreCard(SFSObject dataObject)
    {
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        SFSArray playerDrawCard = (SFSArray)data.GetSFSArray("listPlayerDrawMoreCard");
        List<int> listPlayerIdDrawCard = new List<int>();
       
        foreach (int playerIdDrawCard in playerDrawCard)
        {
            if (shanDistributeCard.getCountCardCurrentUser(playerIdDrawCard) == 2)
            {
                listPlayerIdDrawCard.Add(playerIdDrawCard);
                Vector3 posCardPlayer = shanPlayerManager.getPosCardByPlayerId(playerIdDrawCard);
                User player = sfs.MySelf;
                if (sfs.MySelf.PlayerId == playerIdDrawCard)
                {
                    int pointCardTotal = (int)player.GetVariable("totalCardsValue").Value;
                    pointCardPlayerMe = pointCardTotal;
                    SFSArray arrayCard = (SFSArray)player.GetVariable("cards").Value;
                    List<int> listCardNumber = new List<int>();
                    for(int i = 0; i < arrayCard.Size(); i++)
                    {
                        int cardValue = (int)arrayCard.GetElementAt(i);
                        listCardNumber.Add(cardValue);
                    }
                    if (listCardNumber.Count >= 3)
                    {
                        shanDistributeCard.animationOneMoreCardMeNew(listCardNumber, pointCardTotal, playerIdDrawCard);
                    }
                }
                else
                {
                    shanDistributeCard.animationOneMoreCardOtherNew(playerIdDrawCard);
                }
                shanDistributeCard.setCountCardUser(playerIdDrawCard, 3);
            }
        }
        List<User> userPlaying = sfs.LastJoinedRoom.PlayerList;
        foreach (User user in userPlaying)
        {
            if (listPlayerIdDrawCard.Contains(user.PlayerId))
            {
                shanPlayerManager.stopCountDown(user);
                if (user.IsItMe)
                {
                    shanButtonController.onHideGetMoreCard();
                }
            }
        }
    }
    //Tra ve vi tri hien tai nguoi choi theo thu tu phat bai
    private Dictionary<int, Vector3> getMapPosUserDistribute(List<User> listUser)
    {
        // Collects each playing user's card position and finds the dealer's id. A player id
        // repeated in listUser would make Dictionary.Add throw.
        Dictionary<int, Vector3> mapPlayerPosCard = new Dictionary<int, Vector3>();
        int dealerPlayerId = -1;
        // ghi lai 
        foreach (User user in listUser)
        {
            Vector3 posCard = shanPlayerManager.getPosCardByPlayerId(user.PlayerId);
            mapPlayerPosCard.Add(user.PlayerId, posCard);
            if (shanFunction.isDealer(user))
            {
                dealerPlayerId = user.PlayerId;
            }
        }

        int indexPlayerSeatDealer = shanPlayerManager.getSeatIndexByPlayerId(dealerPlayerId);

        Dictionary<int, int> mapIndexPlayer = new Dictionary<int, int>();
        foreach (int playerId in mapPlayerPosCard.Keys)
        {
            int seatIndex = shanPlayerManager.getSeatIndexByPlayerId(playerId);
            // Seat indices must be distinct here too, since a repeated seat index would also make
            // Add throw.
            mapIndexPlayer.Add(seatIndex, playerId);
        }
        List<int> listIndexSelect = new List<int>();
        // Walks seats starting after the dealer's and wraps around. For MaxUserOnDeck 5 with the
        // dealer at seat 2, the candidates are 3, 4, 0, 1, 2; with players at seats 0, 2 and 4,
        // the order becomes 4, 0, 2, so the dealer comes last.
        for (int i = 0; i < shanPlayerManager.MaxUserOnDeck; i++)
        {
            int indexSelect = indexPlayerSeatDealer + i + 1;
            if (indexSelect >= shanPlayerManager.MaxUserOnDeck)
            {
                indexSelect = indexSelect - shanPlayerManager.MaxUserOnDeck;
            }
            if(mapIndexPlayer.ContainsKey(indexSelect) &&  ! listIndexSelect.Contains(indexSelect))
            {
                listIndexSelect.Add(indexSelect);
            }
        }
        Dictionary<int, Vector3> mapPlayerPosSelect = new Dictionary<int, Vector3>();
        for (int i = 0; i < listIndexSelect.Count; i++)
        {
            int seatIndex = listIndexSelect[i];
            int playerId = mapIndexPlayer[seatIndex];
            Vector3 posCardPlayer = mapPlayerPosCard[playerId];
            mapPlayerPosSelect.Add(playerId, posCardPlayer);
        }
        return mapPlayerPosSelect;
    }
    /// <summary>
    /// Syncs card-button visibility with the state from getGameState.
    /// </summary>
    private void onHideButtonStateChange()
    {
        int gameState = getGameState();
        shanButtonController.onHideBtCardChangeState(gameState);
    }
    //Tra ve danh sach nhung nguoi choi dang trong danh sach choi
    private List<User> getListUserPlaying()
    {
        // Keeps only users whose "playerInfo" variable reports isPlaying; users without that
        // variable are left out.
        List<User> listPlayerInDeck = sfs.LastJoinedRoom.PlayerList;
        List<User> listUser = new List<User>();
        foreach (User user in listPlayerInDeck)
        {
            if (user.ContainsVariable("playerInfo"))
            {
                SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                bool isPlaying = playerInfo.GetBool("isPlaying");
                if (isPlaying)
                {
                    listUser.Add(user);
                }
            }
        }
        return listUser;
    }
    //Tra ve gameState
    private int getGameState()
    {
        // Prefers the room's "gameState" variable. When that variable is missing or equals -1, the
        // value stored from messages is used instead.
        int gameStateCurrent = -1;
        Room room = sfs.LastJoinedRoom;
        if (room.ContainsVariable("gameState"))
        {
            gameStateCurrent = (int)room.GetVariable("gameState").Value;
        }
        if (gameStateCurrent == -1)
        {
            gameStateCurrent = gameState;
        }
        return gameStateCurrent;
    }
    /// <summary>
    /// Draws a bet only when both the player's position and their chip spot are known; a zero
    /// vector for either skips the draw.
    /// </summary>
    private void onDrawChipBetPlayer(int playerId, long moneyBet)
    {
        Vector3 posPlayerbet = shanPlayerManager.getPosPlayerByPlayerId(playerId);
        Vector3 posChipbet = shanPlayerManager.getPosChipByPlayerId(playerId);
        if (posPlayerbet != Vector3.zero && posChipbet != Vector3.zero)
        {
            shanChipManager.onDrawMoneyBet(playerId, moneyBet, posPlayerbet, posChipbet);
        }
    }
    /// <summary>
    /// Sends an empty request and, without waiting for a reply, hides the draw button and stops my
    /// countdown. sendCancelGetCard and sendShowHandAll do the same for their own commands, while
    /// sendShowUser3Card only hides its button.
    /// </summary>
    private void sendGetMoreCardToServer()
    {
        ISFSObject data = new SFSObject();
        sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_GETMORECARD, data, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        shanPlayerManager.stopCountDown(sfs.MySelf);
    }
    private void sendCancelGetCard()
    {
        ISFSObject data = new SFSObject();
        sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_PLAYER_CANCEL_CARD, data, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        shanPlayerManager.stopCountDown(sfs.MySelf);
    }
    private void sendShowUser3Card()
    {
        ISFSObject data = new SFSObject();
        sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_SHOWUSER_3CARD, data, sfs.LastJoinedRoom));
        shanButtonController.onHideShow3Card();
    }
    private void sendShowHandAll()
    {
        ISFSObject data = new SFSObject();
        sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_SHOWHAND_ALL, data, sfs.LastJoinedRoom));
        shanButtonController.onHideGetMoreCard();
        shanPlayerManager.stopCountDown(sfs.MySelf);
    }
    /// <summary>
    /// Sends the amount as a long under "amount" and stops my countdown; each caller hides the bet
    /// buttons itself.
    /// </summary>
    private void sendBetToServer(long money)
    {
        ISFSObject data = new SFSObject();
        data.PutLong("amount", money);
        sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_PLAYER_BET, data, sfs.LastJoinedRoom));
        shanPlayerManager.stopCountDown(sfs.MySelf);
    }
    /// <summary>
    /// Public entry point for the draw button. Outside the allowed state, the click goes to
    /// onLightOnGetMoreCard instead of the server, and the state-change handler later acts on
    /// whatever getIndexButtonSelect reports. The click sound plays in both cases.
    /// </summary>
    public void onClickGetMoreCard()
    {
        if(isAllowGetMoreCard())
        {
            sendGetMoreCardToServer();
        }
        else
        {
            shanButtonController.onLightOnGetMoreCard();
        }
        ShanAudioManager.Instance.startSoundActionClickBTOneShot();
    }
    /// <summary>
    /// Reacts only for non-dealers. Outside the draw state, the cancel goes to onLightOnShowCancel
    /// instead of the server. The sound plays only when the role check passes.
    /// </summary>
    public void onClickCancel()
    {
        if (!shanFunction.isDealer(sfs.MySelf))
        {
            int gameState = getGameState();
            if (gameState == ShanUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD)
            {
                sendCancelGetCard();
            }else
            {
                shanButtonController.onLightOnShowCancel();
            }
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }
    /// <summary>
    /// Dealer-only counterpart of onClickCancel for the three-card show, gated on the
    /// dealer-showdown state.
    /// </summary>
    public void onClickShowUser3Card()
    {
        if (shanFunction.isDealer(sfs.MySelf))
        {
            int gameState = getGameState();
            if (gameState == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
            {
                sendShowUser3Card();
            }
            else
            {
                shanButtonController.onLightOnShow3Card();
            }
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }
    /// <summary>
    /// Sends the selected raise amount only when isBtRaiseIsBetSummit returns true; otherwise the
    /// click does nothing here.
    /// </summary>
    public void onClickBetRaiseButton()
    {
        bool isBetSummit = shanButtonController.isBtRaiseIsBetSummit();
        if (isBetSummit)
        {
            long money = shanButtonController.getMoneyRaiseSelect();
            sendBetToServer(money);
            shanButtonController.onHideButtonBet();
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }
    /// <summary>
    /// The fixed bet buttons (small, medium, big and max) share one pattern. A non-dealer sends the
    /// amount the button controller holds for that button, and the bet buttons close; the dealer's
    /// clicks are ignored. None of them checks the game state.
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
    /// Dealer-only request to show every hand, gated on the dealer-showdown state like
    /// onClickShowUser3Card.
    /// </summary>
    public void onClickShowHandAll()
    {
        if(shanFunction.isDealer(sfs.MySelf))
        {
            int gameState = getGameState();
            if (gameState == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
            {
                sendShowHandAll();
            }
            else
            {
                shanButtonController.onLightOnShowAll();
            }
            ShanAudioManager.Instance.startSoundActionClickBTOneShot();
        }
    }
    /// <summary>
    /// Clears per-round data before a new round. Cards and chips are reset, the bank label shows
    /// the room's bank money, my total returns to -1 and the shown list empties. The bet and draw
    /// buttons are hidden and their selection is reset.
    /// </summary>
    private void ResetRound()
    {
        shanDistributeCard.Reset();
        shanChipManager.Reset();
        long bankMoney = shanFunction.getMoneyBank(sfs.LastJoinedRoom);
        shanButtonController.onViewMoneyBank(bankMoney);
        pointCardPlayerMe = -1;
        listPlayerIdShowed.Clear();
        shanButtonController.onHideGetMoreCard();
        shanButtonController.onHideButtonBet();
        shanButtonController.resetButtonSelect();
        shanPlayerManager.processDimUserOnDeck();
    }

    /// <summary>
    /// Shows a server text notice: the "content" string goes to a new popup made from
    /// ingameNotifyPrefab. The popup is parented to CanvasPopup with worldPositionStays set to
    /// false, so it keeps its local layout relative to the canvas. Messages without data or content
    /// are ignored.
    /// </summary>
    private void OnExtAutoNotifyIngame(SFSObject dataObject)
    {
        /*  Get DATA  */
        SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
        if (data != null && data.ContainsKey("content"))
        {
            string msg = data.GetUtfString("content");
            /*  Show notify  */
            GameObject notifyInGame = Instantiate(ingameNotifyPrefab);
            IngameNotifyController ingameController = notifyInGame.GetComponent<IngameNotifyController>();
            ingameController.Show(msg, 1);
            notifyInGame.transform.SetParent(CanvasPopup.transform, false);
        }
    }
}
