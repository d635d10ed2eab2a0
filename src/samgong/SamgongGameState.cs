/*
 * Runs the client side of one card-game table. It listens for server extension responses, switches
 * on the command string, and turns each one into animations, chip movements, countdowns and button
 * changes on sibling components fetched in Awake. The round phase arrives as a number. It is kept
 * in a field and also read from the room variable by getGameState, which falls back to the field.
 * Clicks on UI buttons are checked against the phase and the dealer role before a request is sent.
 * Coroutines order card reveals and payouts with fixed waits, and ResetRound clears per-round
 * state at game start and after payback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

namespace samgong
{
    /// <summary>
    /// Must sit on a GameObject that also carries the player manager, card distributor, button
    /// controller, function helper and chip manager components, because Awake looks each of them up
    /// with GetComponent on this same object.
    /// </summary>
    public class SamgongGameState : MonoBehaviour
    {
        /// <summary>
        /// The shared connection taken from SmartFoxConnection. It stays null when the scene opened
        /// without one, and then Start and Update do nothing.
        /// </summary>
        private SmartFox sfs;

        /// <summary>
        /// Scene marker for the dealer's bank. Its SpriteRenderer is switched on and it is moved
        /// next to the dealer when table info or a dealer change arrives.
        /// </summary>
        public GameObject dealerBank;

        /// <summary>
        /// Players whose hands were already revealed this round by showShanUser or startShow3Card.
        /// Their countdowns are stopped again in the draw phase, and showWinLoseUser skips them so
        /// a result is not overlaid twice. ResetRound clears the list.
        /// </summary>
        private List<int> listPlayerIdShowed = new List<int>();

        /// <summary>
        /// Stays -1 until table info or a dealer change arrives. onDealerBet refreshes the dealer's
        /// money only when this is 0 or more.
        /// </summary>
        private int playerIdDealer = -1;

        private SamgongPlayerManager shanPlayerManager;
        private SamgongDistributeCard shanDistributeCard;
        private SamgongButtonController shanButtonController;
        private ShanFunction shanFunction;
        private ShanChipManager shanChipManager;

        /// <summary>
        /// The local player's hand total from the last deal or extra card. ResetRound sets it back
        /// to -1.
        /// </summary>
        private int pointCardPlayerMe = -1;
        /// <summary>
        /// Read and written only through CountTotalClickGetMoreCard. The three-click limit in
        /// sendGetMoreCardToServer counts on the button controller instead.
        /// </summary>
        private int countTotalClickGetMoreCard = 0;

        private Dictionary<int, GameObject> mapStackCardUser;

        /// <summary>
        /// The last phase number set by CMD_DECK_CHANGESTATE or by table info, or forced to
        /// STATE_MSG_DEALCARDS when dealing starts. getGameState uses it only when the room has no
        /// usable gameState variable.
        /// </summary>
        private int gameState;

        /// <summary>
        /// A fresh copy is instantiated for each in-game notification and parented under
        /// CanvasPopup.
        /// </summary>
        public GameObject ingameNotifyPrefab;
        public Canvas CanvasPopup;

        public int CountTotalClickGetMoreCard
        {
            get
            {
                return countTotalClickGetMoreCard;
            }

            set
            {
                countTotalClickGetMoreCard = value;
            }
        }

        /// <summary>
        /// Runs before Start. Without an initialized connection it loads AwakeScene and returns
        /// before any component lookup or listener setup, so sfs stays null and later callbacks
        /// never fire. Otherwise it caches the sibling components, registers OnExtensionResponse,
        /// and only then asks the server for table info. The CMD_DECK_TABLEINFO reply is handled by
        /// onViewTableInfo.
        /// </summary>
        void Awake()
        {
            if (SmartFoxConnection.IsInitialized)
            {
                sfs = SmartFoxConnection.Connection;
            }
            else
            {
                SceneManager.LoadScene("AwakeScene");
                return;
            }

            mapStackCardUser = new Dictionary<int, GameObject>();
            shanPlayerManager = GetComponent<SamgongPlayerManager>();
            shanDistributeCard = GetComponent<SamgongDistributeCard>();
            shanButtonController = GetComponent<SamgongButtonController>();
            shanFunction = GetComponent<ShanFunction>();
            shanChipManager = GetComponent<ShanChipManager>();

            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            // The table-info request carries no parameters and targets the last joined room.
            ISFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_GETTABLEINFO, objOut, sfs.LastJoinedRoom));
        }

        /// <summary>
        /// Creates an empty GameObject at the main chip position and hands it to the chip manager
        /// as the dealer chip anchor. It is skipped when Awake left sfs null.
        /// </summary>
        void Start()
        {
            if (sfs == null)
            {
                return;
            }
            shanChipManager.ChipDealer = new GameObject();
            Vector3 posMainChip = shanPlayerManager.getPosMainChip();
            shanChipManager.ChipDealer.transform.position = posMainChip;
        }

        /// <summary>
        /// SmartFox queues incoming events until ProcessEvents is called, so every callback in this
        /// class, OnExtensionResponse included, runs here on Unity's main thread, at most once per
        /// frame.
        /// </summary>
        void Update()
        {
            if (sfs != null)
            {
                sfs.ProcessEvents();
            }
        }

        /// <summary>
        /// Central dispatcher for every extension response. Each response must carry cmd and
        /// params, and params must hold err_code. A response with a non-zero code is dropped with
        /// no handling at all. Most branches read the nested data object and pass it to a helper or
        /// coroutine. Branches are matched by string equality against constants, mostly from
        /// ShanUtils.
        /// </summary>
        void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject dataObject = (SFSObject)evt.Params["params"];

            int errorCode = dataObject.GetInt("err_code");
            if (errorCode == 0)
            {
                if (cmd == ShanUtils.CMD_DECK_CHANGESTATE)
                {
                    // A state change carries the new phase and a countdown in seconds. The phase
                    // is stored before branching, so getGameState and the send helpers called
                    // below already see the new value.
                    SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
                    int gameStateDeck = data.GetInt(ShanUtils.PARAM_GAMESTATE);
                    int timeCountDown = data.GetInt(ShanUtils.PARAM_DOWNTIME);

                    this.gameState = gameStateDeck;

                    if (gameStateDeck == ShanUtils.STATE_MSG_STARTGAME)
                    {
                        StartCoroutine(startGame());
                    }
                    else if (this.gameState == ShanUtils.STATE_MSG_DEALER_BET)
                    {
                        StartCoroutine(onDealerBet());
                    }
                    else if (this.gameState == ShanUtils.STATE_MSG_PLAYER_BET)
                    {
                        StartCoroutine(onPlayerBet(timeCountDown));
                    }
                    else if (this.gameState == ShanUtils.STATE_MSG_DEALCARDS)
                    {
                        // handle in Cmd CMD_DECK_DEALING
                    }
                    else if (gameStateDeck == ShanUtils.STATE_MSG_STOPGAME)
                    {
                        StartCoroutine(endGame());
                    }
                    else if (this.gameState == ShanUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD)
                    {
                        // Draw phase. Every non-dealer countdown starts, and then the countdowns
                        // of players already revealed are stopped again. A non-dealer who
                        // pre-selected get-more-card or cancel before this phase began has that
                        // choice sent automatically here, and the draw is still checked by
                        // isAllowGetMoreCard.
                        shanPlayerManager.startCountDownUserNotDealer(timeCountDown);
                        foreach (int playerId in listPlayerIdShowed)
                        {
                            shanPlayerManager.stopCountDownByPlayerId(playerId);
                        }
                        if (!shanFunction.isDealer(sfs.MySelf))
                        {
                            if (shanButtonController.getIndexButtonSelect() == ShanPanelBtUserNormal.BT_GET_MORE_CARD)
                            {
                                if (isAllowGetMoreCard())
                                {
                                    sendGetMoreCardToServer();
                                }
                            }
                            else if (shanButtonController.getIndexButtonSelect() == ShanPanelBtUserNormal.BT_CANCEL)
                            {
                                sendCancelGetCard();
                            }
                        }
                    }
                    else if (this.gameState == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
                    {
                        // Dealer's turn. The dealer countdown starts. If the local player is the
                        // dealer, the show-three-card button is hidden when isAllUser2Card or
                        // isAllUser3Card reports true, and any pre-selected dealer action (draw,
                        // show three, show all) is sent. Non-dealers have their get-more-card
                        // button hidden.
                        shanPlayerManager.startCountDownUserDealer(timeCountDown);
                        if (shanFunction.isDealer(sfs.MySelf))
                        {
                            if (shanDistributeCard.isAllUser2Card())
                            {
                                shanButtonController.onHideShow3Card();
                            }

                            if (shanDistributeCard.isAllUser3Card(playerIdDealer))
                            {
                                shanButtonController.onHideShow3Card();
                            }

                            if (shanButtonController.getIndexButtonSelect() == ShanPanelBtDealer.BT_GET_MORE_CARD)
                            {
                                if (isAllowGetMoreCard())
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
                            shanButtonController.onHideGetMoreCardPlayer();
                        }
                    }
                    // Runs after every state change, whatever the phase, so the card buttons
                    // follow the phase that getGameState reports.
                    onHideButtonStateChange();
                }
                else if (cmd == ShanUtils.CMD_DECK_DEALING)
                {
                    // Dealing is driven by this command and not by the STATE_MSG_DEALCARDS state
                    // message, whose branch above does nothing. So the phase is set here by hand
                    // before the deal animation starts.
                    this.gameState = ShanUtils.STATE_MSG_DEALCARDS;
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
                    // A batch of every player's bet. A player's chips are drawn only when the chip
                    // manager's mapPlayerMoneyBetDrawed does not yet hold their id, so someone
                    // already drawn by CMD_DECK_PLAYER_BET is not drawn twice. The money label is
                    // refreshed for every entry.
                    SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
                    ISFSArray arrBet = data.GetSFSArray("arrBet");

                    for (int i = 0; i < arrBet.Size(); i++)
                    {
                        SFSObject sfsObjectResult = (SFSObject)arrBet.GetElementAt(i);
                        int playerId = sfsObjectResult.GetInt("playerId");
                        long amountMoney = sfsObjectResult.GetLong("amount");

                        if (!shanChipManager.mapPlayerMoneyBetDrawed.ContainsKey(playerId))
                        {
                            onDrawChipBetPlayer(playerId, amountMoney);
                        }
                        shanPlayerManager.updateMoneyUser(playerId);
                    }
                    // The chip buttons are then updated for the stored phase, not for the room
                    // variable.
                    shanButtonController.onHideBtChipChangeState(this.gameState);
                }
                else if (cmd == ShanUtils.CMD_DECK_PLAYER_BET)
                {
                    // A single player's bet uses the same once-per-player check as the batch
                    // above.
                    SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
                    int playerId = data.GetInt("playerId");
                    long amountMoney = data.GetLong("amount");

                    if (!shanChipManager.mapPlayerMoneyBetDrawed.ContainsKey(playerId))
                    {
                        onDrawChipBetPlayer(playerId, amountMoney);
                    }
                    shanPlayerManager.updateMoneyUser(playerId);
                }
                else if (cmd == ShanUtils.CMD_DECK_EXCEPTION)
                {
                    // Server-side exceptions are only logged and change no state.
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
                else if (cmd == ShanUtils.CMD_USER_CONNECTION_STATE)
                {
                } else if (cmd.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
                {
                    // The notify command is compared with Equals against a ConstantData constant
                    // and not a ShanUtils one.
                    OnExtAutoNotifyIngame(dataObject);
                } else if (cmd == HiloUtils.CMD_DECK_USER_SUGGEST)
                {
                    // Friend suggestions are passed straight to the shared InviteController. The
                    // command constant comes from HiloUtils.
                    InviteController.Instance.onGetUserSuggest(dataObject);
                }
                else if (cmd == ShanUtils.CMD_DECK_COUNTDOWN_DEALER)
                {
                    onCountDownDealer(dataObject);
                }
                else if (cmd == ShanUtils.CMD_DECK_STOP_COUNTDOWN_DEALER)
                {
                    onStopCountDown();
                }
                else if (cmd == ShanUtils.CMD_DECK_BREAK_GAME)
                {
                    StartCoroutine(onBreakGame(dataObject));
                }
                else if (cmd == ShanUtils.CMD_DECK_CLEAR_GAME)
                {
                    // Clears only the card visuals. Chips and labels stay until ResetRound or a
                    // break.
                    shanDistributeCard.Reset();
                }
            }
        }

        /// <summary>
        /// Handles an interrupted round. Cards are cleared at once. If the server returns money to
        /// the dealer, bank chips move to the dealer's seat when that seat has a position. The
        /// dealer's money, the countdown and the bank label (set to 0) are also updated, and the
        /// bank chips are cleared a frame later. In every case the chip manager fully resets after
        /// one more second.
        /// </summary>
        IEnumerator onBreakGame(SFSObject dataObject)
        {
            // break game
            shanDistributeCard.Reset();
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int dealerId = data.GetInt("dealerId");
            long moneyBack = data.GetLong("dealerWithdrawMoney");

            // return money for dealer
            if (moneyBack > 0)
            {
                Vector3 posDes = shanPlayerManager.getPosPlayerByPlayerId(dealerId);
                // Vector3.zero is used throughout this class to mean "no seat position for this
                // player". The animation is skipped, but labels are still refreshed.
                if (posDes != Vector3.zero)
                {
                    shanChipManager.onDrawMoneyBankBackToDealer(moneyBack, posDes);
                }

                shanPlayerManager.updateMoneyUser(dealerId);
                CountDownDealer.Instance.onHideCountDown();
                shanButtonController.onViewMoneyBank(0);

                yield return new WaitForEndOfFrame();
                shanChipManager.clearChipBank();
            }

            yield return new WaitForSeconds(1);
            shanChipManager.Reset();
        }

        void onStopCountDown()
        {
            shanPlayerManager.stopCountDownUserDealer();
        }


        /// <summary>
        /// The countdown arrives as an int and is widened to float for the player manager.
        /// </summary>
        void onCountDownDealer(SFSObject dataObject)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            float timeCountDown = data.GetInt(ShanUtils.PARAM_DOWNTIME);
            shanPlayerManager.startCountDownUserDealer(timeCountDown);
        }

        /// <summary>
        /// Reveals another player's hand as soon as the server announces it. For the local player
        /// the coroutine exits at once and records nothing. For others the cards are flipped at the
        /// seat, the id is added to listPlayerIdShowed, and after one second the total and hand
        /// type are drawn.
        /// </summary>
        IEnumerator showShanUser(SFSObject dataObject)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int playerId = data.GetInt("playerId");
            if (playerId == sfs.MySelf.PlayerId)
            {
                yield break;
            }
            int pointCard = data.GetInt("total");
            int typeCard = data.GetInt("handType");
            ISFSArray cardsArray = data.GetSFSArray("cards");
            List<int> listCardIndex = new List<int>();
            for (int i = 0; i < cardsArray.Size(); i++)
            {
                SFSObject sfsCard = (SFSObject)cardsArray.GetElementAt(i);
                int cardValue = sfsCard.GetInt("value");
                listCardIndex.Add(cardValue);
            }

            // show card
            bool isMe = false;
            Vector3 posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerId);
            shanDistributeCard.animationShowCardNew(playerId, listCardIndex, posPlayer, isMe);
            // Recording the id keeps this player's draw-phase countdown stopped and stops
            // showWinLoseUser from adding a second result marker later.
            listPlayerIdShowed.Add(playerId);

            yield return new WaitForSeconds(1);

            shanDistributeCard.viewPointCard(posPlayer, pointCard, false, playerId, typeCard);            
        }

        /// <summary>
        /// Final showdown. Entries flagged isError or with playerId 0 are dropped. The entry marked
        /// isDealer is kept apart, and all others go to listEndInfo in server order. If several
        /// entries are marked dealer, the last one read is used. All countdowns stop before payback
        /// starts.
        /// </summary>
        void showAllUserAndPayback(SFSObject dataObject)
        {
            shanButtonController.onHideGetMoreCard();

            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");

            ISFSArray endGameInfo = data.GetSFSArray("endGameArrInfo");
            long moneyBackDealer = data.GetLong("dealerWithdrawMoney");
            List<SamgongPlayerEndInfoEntity> listEndInfo = new List<SamgongPlayerEndInfoEntity>();
            SamgongPlayerEndInfoEntity playerDealer = null;
            for (int i = 0; i < endGameInfo.Size(); i++)
            {
                SFSObject sfsResult = (SFSObject)endGameInfo.GetElementAt(i);
                SamgongPlayerEndInfoEntity playerInfo = new SamgongPlayerEndInfoEntity(sfsResult);
                if (playerInfo.isError == false && playerInfo.playerId != 0)
                {
                    if (playerInfo.isDealer)
                    {
                        playerDealer = playerInfo;
                    }
                    else
                    {
                        listEndInfo.Add(playerInfo);
                    }
                }
            }

            shanPlayerManager.stopCountDownAll();
            StartCoroutine(payBackAllUser(listEndInfo, playerDealer, moneyBackDealer));
        }

        /// <summary>
        /// Payback order: the dealer's hand flips first, and one second later every other hand
        /// flips and every result shows at once. After another second each player is settled in
        /// turn, one second apart, then the dealer gets money back and the round resets. For
        /// example, with three players and money back this takes about 1+1+3+1+1 = 7 seconds, and
        /// without money back about 6 seconds.
        /// </summary>
        IEnumerator payBackAllUser(List<SamgongPlayerEndInfoEntity> listEndInfo, SamgongPlayerEndInfoEntity playerDealer, long moneyBackDealer)
        {
            Vector3 posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerDealer.playerId);
            StartCoroutine(showCardUser(playerDealer, posPlayer));
            yield return new WaitForSeconds(1);
            shanButtonController.onHideGetMoreCard();
            foreach (SamgongPlayerEndInfoEntity playerEndInfo in listEndInfo)
            {
                posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
                StartCoroutine(showCardUser(playerEndInfo, posPlayer));
            }
            foreach (SamgongPlayerEndInfoEntity playerEndInfo in listEndInfo)
            {
                posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
                StartCoroutine(showWinLoseUser(playerEndInfo, posPlayer));
            }

            yield return new WaitForSeconds(1);

            foreach (SamgongPlayerEndInfoEntity playerEndInfo in listEndInfo)
            {
                posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerEndInfo.playerId);
                // isPlayerWin 1 returns the stake and pays winnings, -1 sends the stake to the
                // bank, and any other value only returns the stake.
                if (playerEndInfo.isPlayerWin == 1)
                {
                    shanChipManager.onDrawChipBetBackToUser(playerEndInfo.playerId, posPlayer);
                    shanChipManager.onPayBackToUser(posPlayer, playerEndInfo.money);
                }
                else if (playerEndInfo.isPlayerWin == -1)
                {
                    shanChipManager.onDrawChipBetToBank(playerEndInfo.playerId);
                }
                else
                {
                    shanChipManager.onDrawChipBetBackToUser(playerEndInfo.playerId, posPlayer);
                }
                // The bank label is set from each entry's bankMoney in turn, so it ends on the
                // last settled player's value until the dealer block sets it to 0.
                shanButtonController.onViewMoneyBank(playerEndInfo.bankMoney);

                shanPlayerManager.updateMoneyUser(playerEndInfo.playerId);
                yield return new WaitForSeconds(1);
            }

            if (moneyBackDealer > 0)
            {
                // The extra second separates the last player settlement from the dealer
                // withdrawal.
                yield return new WaitForSeconds(1);

                Vector3 posDes = shanPlayerManager.getPosPlayerByPlayerId(playerDealer.playerId);
                if (posDes != Vector3.zero)
                {
                    shanChipManager.onDrawMoneyBankBackToDealer(moneyBackDealer, posDes);
                }

                shanPlayerManager.updateMoneyUser(playerDealer.playerId);
                shanButtonController.onViewMoneyBank(0);
            }
            yield return new WaitForSeconds(1);
            ResetRound();
        }

        /// <summary>
        /// Shows one player's result. The local player gets the full-screen animation, with
        /// viewMeLose added on a loss, and other players get a marker at their seat. Players
        /// already in listPlayerIdShowed are skipped. The coroutine ends after one frame.
        /// </summary>
        IEnumerator showWinLoseUser(SamgongPlayerEndInfoEntity playerEndInfo, Vector3 posPlayer)
        {
            if (!listPlayerIdShowed.Contains(playerEndInfo.playerId))
            {
                bool isMe = false;
                if (playerEndInfo.playerId == sfs.MySelf.PlayerId)
                {
                    isMe = true;
                }
                if (playerEndInfo.isPlayerWin == 1)
                {
                    if (isMe)
                    {
                        ShanAnimationController.Instance.startAniMeWin();
                    }
                    else
                    {
                        shanDistributeCard.viewYouWin(posPlayer, isMe);
                    }
                }
                else if (playerEndInfo.isPlayerWin == -1)
                {
                    if (isMe)
                    {
                        ShanAnimationController.Instance.startAniMeLose();
                        shanDistributeCard.viewMeLose();
                    }
                    else
                    {
                        shanDistributeCard.viewYouLose(posPlayer, playerEndInfo.playerId, isMe);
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
                        shanDistributeCard.viewYouDraw(posPlayer);
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// The local hand is animated at its card slot from getPosCardByPlayerId, and other hands
        /// at the seat position. After TimeAnimaShowCard, other players with a seat position get
        /// their total, hand type and the countNhanWin label. The local total is drawn by
        /// distributeCard instead.
        /// </summary>
        IEnumerator showCardUser(SamgongPlayerEndInfoEntity playerEndInfo, Vector3 posPlayer)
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
                shanDistributeCard.viewPointCard(posPlayer, playerEndInfo.pointCard, false, playerEndInfo.playerId, playerEndInfo.typeCard);
                shanDistributeCard.viewXCountChip(posPlayer, isMe, playerEndInfo.countNhanWin);
            }
            yield return null;
        }

        /// <summary>
        /// Reveals one player chosen by the dealer. Cards are animated only when at least three
        /// arrive and the seat has a position. The win or lose marker shows either way, and then
        /// the player is recorded as shown. If the payload also carries dealerCards, the dealer's
        /// hand and total are drawn at once at the dealer's seat, without waiting for the reveal
        /// time.
        /// </summary>
        IEnumerator startShow3Card(SFSObject dataObject)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int playerId = data.GetInt("playerId");
            int pointCard = data.GetInt("total");
            int typeCard = data.GetInt("handType");
            ISFSArray listCardSFSarray = data.GetSFSArray("playerCards");
            List<int> listCardIndex = new List<int>();
            for (int i = 0; i < listCardSFSarray.Size(); i++)
            {
                SFSObject sfsCard = (SFSObject)listCardSFSarray.GetElementAt(i);
                int cardValue = sfsCard.GetInt("value");
                listCardIndex.Add(cardValue);
            }

            // Here the result is a bool, unlike the int in the end-game entries, so there is no
            // draw case and false always shows a loss.
            bool isPlayerWin = data.GetBool("isPlayerWin");

            bool isMe = false;
            if (playerId == sfs.MySelf.PlayerId)
            {
                isMe = true;
            }

            Vector3 posShowCard = shanPlayerManager.getPosPlayerByPlayerId(playerId);
            if (listCardIndex.Count >= 3 && posShowCard != Vector3.zero)
            {
                shanDistributeCard.animationShowCardNew(playerId, listCardIndex, posShowCard, isMe);
                yield return new WaitForSeconds(shanDistributeCard.TimeAnimaShowCard);

                shanDistributeCard.viewPointCard(posShowCard, pointCard, false, playerId, typeCard);
            }
            if (isPlayerWin)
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
                if(isMe)
                {
                    ShanAnimationController.Instance.startAniMeLose();
                    shanDistributeCard.viewMeLose();
                } else
                {
                    shanDistributeCard.viewYouLose(posShowCard, playerId, isMe);
                }
            }
            listPlayerIdShowed.Add(playerId);

            if (data.ContainsKey("dealerCards"))
            {
                ISFSArray dealerCardSFSarray = data.GetSFSArray("dealerCards");
                int totalDealer = data.GetInt("totalDealer");
                int handTypeDealer = data.GetInt("handType");
                List<int> listDealerCardIndex = new List<int>();
                for (int i = 0; i < dealerCardSFSarray.Size(); i++)
                {
                    SFSObject sfsCard = (SFSObject)dealerCardSFSarray.GetElementAt(i);
                    int cardValue = sfsCard.GetInt("value");
                    listDealerCardIndex.Add(cardValue);
                }

                // Uses the stored playerIdDealer and not an id from this payload, so it relies on
                // table info or a dealer change having arrived first.
                Vector3 posDealer = shanPlayerManager.getPosPlayerByPlayerId(playerIdDealer);

                bool isMeDealer = false;
                if (playerIdDealer == sfs.MySelf.PlayerId)
                {
                    isMeDealer = true;
                }

                if (posDealer != Vector3.zero)
                {
                    shanDistributeCard.animationShowCardNew(playerIdDealer, listDealerCardIndex, posDealer, isMeDealer);
                    shanDistributeCard.viewPointCard(posDealer, totalDealer, false, playerIdDealer, handTypeDealer);
                }
            }
            yield return null;
        }

        /// <summary>
        /// ResetRound runs first so leftovers from the previous round are gone before the start
        /// animation plays. The dealer countdown badge shows only for a room value from 1 to 3, and
        /// anything else hides it. For example, 2 shows the badge with 2, while 0 or 4 hides it.
        /// </summary>
        IEnumerator startGame()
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

        IEnumerator endGame()
        {
            yield return null;
        }

        /// <summary>
        /// Waits for the start-game animation length before moving the bank stake from the dealer's
        /// seat into the bank. The bank label updates half a second after the chips start moving.
        /// </summary>
        IEnumerator onDealerBet()
        {
            if (shanFunction.isMePlaying(sfs.MySelf))
            {
                ShanAnimationController.Instance.stopAniWaiting();
            }

            yield return new WaitForSeconds(ShanAnimationController.Instance.timeStartGame);
            // draw chip from dealer to bank
            long money = shanFunction.getMoneyBank(sfs.LastJoinedRoom);

            Vector3 posDealer = shanPlayerManager.getPosDealer();

            shanChipManager.onDrawMoneyDealerBet(money, posDealer);

            if (playerIdDealer >= 0)
            {
                shanPlayerManager.updateMoneyUser(playerIdDealer);
            }

            yield return new WaitForSeconds(0.5f);
            // update money bank
            shanButtonController.onViewMoneyBank(money);
        }
        
        /// <summary>
        /// Non-dealers get bet buttons built from the table's deck money and their quick-bet
        /// options. The buttons are shown only to seated players. They are hidden half a second
        /// before the server countdown ends. For example, a 10-second countdown keeps them for 9.5
        /// seconds, timed in real seconds that ignore Time.timeScale.
        /// </summary>
        IEnumerator onPlayerBet(float timeCountDown)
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
                SamgongQuickBet quickBet = shanFunction.getQuickBet(sfs.MySelf);
                if (quickBet != null)
                {
                    shanButtonController.setButtonBet(moneyDeck, quickBet);
                }
            }

            shanChipManager.onDrawMoneyBank(moneyBank);

            if (!shanFunction.isDealer(sfs.MySelf) && shanFunction.isMePlaying(sfs.MySelf))
            {
                shanButtonController.onShowButonBet();
            }
            float timeBet = timeCountDown - 0.5f;
            shanPlayerManager.startCountDownUserNotDealer(timeBet);
            yield return new WaitForSecondsRealtime(timeBet);
            shanButtonController.onHideButtonBet();

            yield return null;
        }

        /// <summary>
        /// Rebuilds the table view when joining. It sets the dealer id and dealer role, the stored
        /// phase, the waiting animation for non-players, the position of the bank marker, the bank
        /// chips and label, and seat dimming.
        /// </summary>
        void onViewTableInfo(SFSObject dataObject)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            int dealerId = data.GetInt("dealerPlayerId");
            playerIdDealer = dealerId;
            if (dealerId == sfs.MySelf.PlayerId)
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


            SpriteRenderer dealerBankSr = dealerBank.GetComponent<SpriteRenderer>();
            // The bank marker may start hidden, so it is enabled before it is placed.
            if (!dealerBankSr.enabled)
            {
                dealerBankSr.enabled = true;
            }

            Vector3 dealerPos = shanPlayerManager.getPosBankByPlayerId(dealerId);
            dealerBank.transform.position = dealerPos;

            long bankAccount = data.GetLong("bankAccount");
            shanChipManager.onDrawMoneyBank(bankAccount);
            shanButtonController.onViewMoneyBank(bankAccount);
            shanPlayerManager.processDimUserOnDeck();
        }

        /// <summary>
        /// Unlike onViewTableInfo, which places the bank marker instantly, this moves the marker to
        /// the new dealer's bank position through DealerBankController. It also updates the stored
        /// dealer id and the button controller's dealer flag.
        /// </summary>
        IEnumerator changeDealer(SFSObject dataObject)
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

            Vector3 posDes = shanPlayerManager.getPosBankByPlayerId(playerIdDealer);
            DealerBankController dealerBankController = dealerBank.GetComponent<DealerBankController>();
            dealerBankController.moveDealerBank(posDes);

            yield return null;
        }

        /// <summary>
        /// The payload carries the local player's cards, total and hand type. Other playing users
        /// are dealt at their card slots and counted as two cards each, while the local count is
        /// the array size. After the distributor reports IsDistributeDone, the get-more-card button
        /// appears when the total is below 30, and the local total is drawn.
        /// </summary>
        IEnumerator distributeCard(SFSObject dataObject)
        {
            ShanAnimationController.Instance.stopAniWaiting();
            shanPlayerManager.stopCountDownAll();
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            ISFSArray listCard = data.GetSFSArray("cards");
            int pointPlayer = data.GetInt("total");
            int typeCard = data.GetInt("handType");
            pointCardPlayerMe = pointPlayer;
            List<int> listCardIndex = new List<int>();
            for (int i = 0; i < listCard.Size(); i++)
            {
                SFSObject sfsCard = (SFSObject)listCard.GetElementAt(i);
                int cardValue = sfsCard.GetInt("value");
                listCardIndex.Add(cardValue);
            }

            List<User> listUserPlaying = getListUserPlaying();

            List<int> listPlayerId = new List<int>();
            // Fills listPlayerId in step with the returned positions, so both lists line up index
            // by index for the deal animation.
            List<Vector3> listPosUserOther = getListPosUserOther(listUserPlaying, listPlayerId);
            
            Vector3 posDesPlayerMe = shanPlayerManager.getPosCardByPlayerId(sfs.MySelf.PlayerId);
            shanDistributeCard.animationDistributeCardNew(listCardIndex, posDesPlayerMe, listPosUserOther, listPlayerId);
            shanDistributeCard.setCountCardUser(sfs.MySelf.PlayerId, listCard.Size());
            
            foreach (int playerId in listPlayerId)
            {
                shanDistributeCard.setCountCardUser(playerId, 2);
            }          
            
            // The condition is checked once per frame. If the flag never turns true, this
            // coroutine stays suspended and the button and total never appear.
            yield return new WaitUntil(() =>
            {
                return shanDistributeCard.IsDistributeDone;
            });

			if (pointPlayer < 30)
			{
				shanButtonController.onShowGetMoreCard();
			}
			shanDistributeCard.viewPointCard(posDesPlayerMe, pointPlayer, true, sfs.MySelf.PlayerId, typeCard);
			yield return null;
        }

        /// <summary>
        /// The dealer may draw only in STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN, and other players
        /// only in STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD. Every other phase returns false. The local
        /// gameState hides the field and comes from getGameState.
        /// </summary>
        bool isAllowGetMoreCard()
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

        /// <summary>
        /// The server lists who drew a card. For the local player the whole hand is re-read from
        /// user variables, and the new card is animated once there are at least three. A hand type
        /// of NGULINH or QUAC ends the turn at once. Other players only get their card count from
        /// numCards, and are skipped when no User is found. A final pass then checks every playing
        /// user.
        /// </summary>
        void addOneMoreCard(SFSObject dataObject)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            ISFSArray listPlayerId = data.GetSFSArray("listPlayerDrawMoreCard");
            // Each element of the server array is used directly as an int player id.
            foreach (int playerId in listPlayerId)
            {
                Vector3 posDes = shanPlayerManager.getPosCardByPlayerId(playerId);
                User player = sfs.MySelf;
                if (player.PlayerId == playerId)
                {
                    int totalPlayer = (int)player.GetVariable("totalCardsValue").Value;
                    int typeCard = (int)player.GetVariable("handType").Value;
                    pointCardPlayerMe = totalPlayer;
                    ISFSArray cards = (SFSArray)player.GetVariable("cards").Value;
                    List<int> listCardIndex = new List<int>();

                    for (int i = 0; i < cards.Size(); i++)
                    {
                        // Cards in this user variable are plain ints, unlike the deal payload,
                        // where each card is an object with a value key.
                        int value = (int)cards.GetElementAt(i);
                        listCardIndex.Add(value);
                    }

                    if (listCardIndex.Count >= 3)
                    {
                        shanDistributeCard.animationOneMoreCardMeNew(listCardIndex, totalPlayer, playerId, posDes, typeCard);
                    }
                    int numCard = (int)player.GetVariable("numCards").Value;
                    shanDistributeCard.setCountCardUser(playerId, numCard);

					if(typeCard == SamgongUtils.TYPE_CARD_NGULINH || typeCard == SamgongUtils.TYPE_CARD_QUAC)
					{
						shanPlayerManager.stopCountDown(sfs.MySelf);
						shanButtonController.onHideGetMoreCard();
					}
                }
                else
                {
                    User userOther = shanPlayerManager.getUserSFSbyPlayerId(playerId);
                    if (userOther != null)
                    {
                        int numCard = (int)userOther.GetVariable("numCards").Value;
                        shanDistributeCard.animationOneMoreCardOtherNew(playerId, numCard);
                        shanDistributeCard.setCountCardUser(playerId, numCard);
                    }
                }

            }

            // Ends turns by limit. The local player stops at 5 cards or a total of 30 or more.
            // Others stop when the distributor counts 5 cards for them.
            List<User> listUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in listUser)
            {
                if (shanFunction.isMePlaying(user))
                {
                    if (user.IsItMe)
                    {
                        int numCard = (int)user.GetVariable("numCards").Value;
                        int totalCard = (int)user.GetVariable("totalCardsValue").Value;
                        if (numCard >= 5 || totalCard >= 30)
                        {
                            shanButtonController.onHideGetMoreCard();
                            shanPlayerManager.stopCountDown(user);
                        }
                    }
                    else
                    {
                        if (shanDistributeCard.getCountCardCurrentUser(user.PlayerId) >= 5)
                        {
                            shanPlayerManager.stopCountDown(user);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The local user is left out. Each other user's card position and id are appended
        /// together, so index i of both lists refers to the same player.
        /// </summary>
        List<Vector3> getListPosUserOther(List<User> listUser, List<int> listPlayerId)
        {
            List<Vector3> listPos = new List<Vector3>();
            
            foreach (User user in listUser)
            {
                if (!user.IsItMe)
                {
                    Vector3 posDes = shanPlayerManager.getPosCardByPlayerId(user.PlayerId);
                    listPos.Add(posDes);
                    listPlayerId.Add(user.PlayerId);
                }
            }
            return listPos;
        }

        void onHideButtonStateChange()
        {
            int gameState = getGameState();
            shanButtonController.onHideBtCardChangeState(gameState);
        }

        /// <summary>
        /// A user counts as playing only when they have a playerInfo variable whose isPlaying is
        /// true. Users without the variable are left out.
        /// </summary>
        List<User> getListUserPlaying()
        {
            List<User> listUserResult = new List<User>();
            List<User> listUser = sfs.LastJoinedRoom.PlayerList;
            foreach (User user in listUser)
            {
                if (user.ContainsVariable("playerInfo"))
                {
                    SFSObject playerInfo = (SFSObject)user.GetVariable("playerInfo").Value;
                    bool isPlaying = playerInfo.GetBool("isPlaying");
                    if (isPlaying)
                    {
                        listUserResult.Add(user);
                    }
                }
            }
            return listUserResult;
        }

        /// <summary>
        /// Prefers the room variable gameState. When the room has none, or it holds -1, the field
        /// is returned. For example, a room without the variable and a field of 4 gives 4.
        /// </summary>
        int getGameState()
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

        /// <summary>
        /// Needs both the seat position and the bet-gate position. If either is Vector3.zero,
        /// nothing is drawn.
        /// </summary>
        void onDrawChipBetPlayer(int playerId, long moneyBet)
        {
            Vector3 posPlayer = shanPlayerManager.getPosPlayerByPlayerId(playerId);
            Vector3 posGate = shanPlayerManager.getPosChipByPlayerId(playerId);
            if (posPlayer != Vector3.zero && posGate != Vector3.zero)
            {
                shanChipManager.onDrawMoneyBet(playerId, moneyBet, posPlayer, posGate);
            }
        }
        #region SendRequest

        /// <summary>
        /// Each call sends one draw request and adds one to the button controller's click counter.
        /// When the counter reaches 3, the button hides and the local countdown stops. So reaching
        /// this limit ends the local turn with no server reply needed.
        /// </summary>
        void sendGetMoreCardToServer()
        {
            SFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_GETMORECARD, objOut, sfs.LastJoinedRoom));
            shanButtonController.CountClickGetCard += 1;

            if (shanButtonController.CountClickGetCard >= 3)
            {
                shanButtonController.onHideGetMoreCard();
                shanPlayerManager.stopCountDown(sfs.MySelf);
            }
        }

        /// <summary>
        /// Ends the local turn right away: the button hides and the countdown stops before the
        /// server answers.
        /// </summary>
        void sendCancelGetCard()
        {
            SFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_PLAYER_CANCEL_CARD, objOut, sfs.LastJoinedRoom));
            shanButtonController.onHideGetMoreCard();
            shanPlayerManager.stopCountDown(sfs.MySelf);
        }

        /// <summary>
        /// Only the show-three-card button is hidden. The dealer's draw and show-all actions stay
        /// available.
        /// </summary>
        void sendShowUser3Card()
        {
            SFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_SHOWUSER_3CARD, objOut, sfs.LastJoinedRoom));
            shanButtonController.onHideShow3Card();
        }

        /// <summary>
        /// Showing all hands ends the dealer's turn locally. The server then answers with
        /// CMD_DECK_SHOW_ALL, which runs the payback.
        /// </summary>
        void sendShowHandAll()
        {
            SFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_SHOWHAND_ALL, objOut, sfs.LastJoinedRoom));
            shanButtonController.onHideGetMoreCard();
            shanPlayerManager.stopCountDown(sfs.MySelf);
        }

        /// <summary>
        /// The amount is sent under the key amount, and the local countdown stops at once. Bet
        /// chips are drawn only when CMD_DECK_PLAYER_BET or the batch command comes back.
        /// </summary>
        void sendBetToServer(long money)
        {
            SFSObject objOut = new SFSObject();
            objOut.PutLong("amount", money);
            sfs.Send(new ExtensionRequest(ShanUtils.SEND_DECK_PLAYER_BET, objOut, sfs.LastJoinedRoom));
            shanPlayerManager.stopCountDown(sfs.MySelf);
        }
        #endregion

        #region onClick
        /// <summary>
        /// Outside the allowed phase, nothing is sent and onLightOnGetMoreCard is called instead.
        /// The state-change handler sends the draw later when getIndexButtonSelect reports this
        /// button. The click sound plays in both cases.
        /// </summary>
        public void onClickGetMoreCard()
        {
            if (isAllowGetMoreCard())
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
        /// The dealer has no cancel action, so a dealer click does nothing, not even the sound. A
        /// non-dealer cancels only in the draw phase; otherwise the cancel button is lit for
        /// automatic sending later.
        /// </summary>
        public void onClickCancel()
        {
            if (shanFunction.isDealer(sfs.MySelf))
            {
                // not have
            }
            else
            {
                if (getGameState() == ShanUtils.STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD)
                {
                    sendCancelGetCard();
                }
                else
                {
                    shanButtonController.onLightOnShowCancel();
                }
                ShanAudioManager.Instance.startSoundActionClickBTOneShot();
            }

        }

        /// <summary>
        /// Only the dealer can reveal one player's three cards, and only during
        /// STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN. Otherwise the button is lit.
        /// </summary>
        public void onClickShowUser3Card()
        {
            if (shanFunction.isDealer(sfs.MySelf))
            {
                if (getGameState() == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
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
        #endregion

        #region OnClickBet
        /// <summary>
        /// Sends only when isBtRaiseIsBetSummit returns true. Otherwise the click is ignored
        /// silently, with no sound.
        /// </summary>
        public void onClickBetRaiseButton()
        {
            if (shanButtonController.isBtRaiseIsBetSummit())
            {
                long moneyBt = shanButtonController.getMoneyRaiseSelect();
                sendBetToServer(moneyBt);
                shanButtonController.onHideButtonBet();
                ShanAudioManager.Instance.startSoundActionClickBTOneShot();
            }
        }

        /// <summary>
        /// The preset bet buttons below share one pattern. A non-dealer takes the amount from the
        /// button controller, sends it, hides the bet buttons and plays the click sound. A dealer
        /// click is ignored.
        /// </summary>
        public void onClickBTDefaultSmallBet()
        {
            if (!shanFunction.isDealer(sfs.MySelf))
            {
                long moneyBt = shanButtonController.getMoneyBtMin();
                sendBetToServer(moneyBt);
                shanButtonController.onHideButtonBet();
                ShanAudioManager.Instance.startSoundActionClickBTOneShot();
            }
        }

        public void onClickBTDefaultMediumBet()
        {
            if (!shanFunction.isDealer(sfs.MySelf))
            {
                long moneyBt = shanButtonController.getMoneyBtMedium();
                sendBetToServer(moneyBt);
                shanButtonController.onHideButtonBet();
                ShanAudioManager.Instance.startSoundActionClickBTOneShot();
            }
        }

        public void onClickBTDefaultBigBet()
        {
            if (!shanFunction.isDealer(sfs.MySelf))
            {
                long moneyBt = shanButtonController.getMoneyBtBig();
                sendBetToServer(moneyBt);
                shanButtonController.onHideButtonBet();
                ShanAudioManager.Instance.startSoundActionClickBTOneShot();
            }
        }

        public void onClickBTBetMax()
        {
            if (!shanFunction.isDealer(sfs.MySelf))
            {
                long moneyBt = shanButtonController.getMoneyMax();
                sendBetToServer(moneyBt);
                shanButtonController.onHideButtonBet();
                ShanAudioManager.Instance.startSoundActionClickBTOneShot();
            }
        }
        #endregion
        /// <summary>
        /// Show-all follows the same dealer-only, phase-gated pattern as show-three-card. It lights
        /// the button when clicked too early.
        /// </summary>
        public void onClickShowHandAll()
        {
            if (shanFunction.isDealer(sfs.MySelf))
            {
                if (getGameState() == ShanUtils.STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN)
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
        /// Clears per-round state. It resets card and chip visuals, re-reads bank money from the
        /// room for the label, forgets the local total and the revealed players, hides the draw and
        /// bet buttons, clears any pre-selected action, and re-applies seat dimming.
        /// </summary>
        void ResetRound()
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

        #region Notification

        /// <summary>
        /// Each payload with a content string opens a new popup under CanvasPopup. Payloads without
        /// data or without content are ignored.
        /// </summary>
        void OnExtAutoNotifyIngame(SFSObject dataObject)
        {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            
            if (data != null && data.ContainsKey("content"))
            {
                //parse data
                string msg = data.GetUtfString("content");
                
                //Open Popup notify
                GameObject clone = Instantiate(ingameNotifyPrefab);
                IngameNotifyController notification = clone.GetComponent<IngameNotifyController>();

                notification.Show(msg, 1);
                // Passing false keeps the prefab's local layout values relative to the canvas
                // instead of its world position.
                clone.transform.SetParent(CanvasPopup.transform, false);
            }
        }
        #endregion

        /// <summary>
        /// Closes the SmartFox connection and loads LoginScene, which ends this table scene.
        /// </summary>
        public void killConnection()
        {
            sfs.Disconnect();
            SceneManager.LoadScene("LoginScene");
        }
    }
}
