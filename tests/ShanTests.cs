/*
 * Drives a Shan card table through scripted server pushes and checks what the client shows and
 * sends. Each test starts with JoinBankersTable, where a second login acts as banker and opens a
 * 1K room, and the user reaches it by clicking the lone entry in the room browser. Push, State and
 * Wait then send table messages to the user's current room or to one user, move the game state
 * with a countdown, and let the engine run for a fixed time. Tests assert on shown text, sent
 * extension requests and an exception-free log, and disconnect the banker last.
 */
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class ShanTests
    {
        /// <summary>
        /// Read afresh on every call, so each push goes to whatever room the client has joined last
        /// at that moment.
        /// </summary>
        private static int RoomId
        {
            get { return ServerConnection.Instance.sfs.LastJoinedRoom.Id; }
        }

        /// <summary>Pushes a table message {err_code 0, data} to the user's table, or to one user.</summary>
        private static void Push(string cmd, SFSObject data, string userName = null)
        {
            SFSObject reply = Reply(data);
            // With no user name the reply reaches the whole room; the dealing pushes pass the
            // user's name so only that player gets its cards.
            if (userName == null)
            {
                Harness.Game.Push(cmd, reply, RoomId);
            }
            else
            {
                Harness.Game.Push(cmd, reply, userName);
            }
        }

        private static void State(int gameState, int seconds)
        {
            // The tests move through the states 0, 1, 2, 5 and 6 in this order, each with its own
            // countdown.
            Push("changeState", Obj("gameState", gameState, "countDownInSeconds", seconds));
        }

        private static void Wait(double seconds)
        {
            // The condition is never true, so RunUntil only returns once the full time has passed,
            // giving animations and scene loads time to settle.
            Harness.RunUntil(() => false, seconds);
        }

        /// <summary>A banker opens a table of 1K from the old lobby's room browser; the user joins it there.</summary>
        private static SmartFox JoinBankersTable()
        {
            Harness.ToOldLobby();
            Harness.Game.SetUserVariable(Harness.Me.Name, "vip", 1);
            SmartFox banker = Harness.LoginOther(Servers.Accounts.Create("Banker"));
            SFSObject group = new SFSObject();
            group.PutUtfString("groupId", "shankoemee");
            // The banker subscribes to the shankoemee group before creating the room, and the user
            // later opens the browser of that same group.
            banker.Send(new ExtensionRequest("subcribeGroup", group));
            banker.Send(new ExtensionRequest("createRoom", Obj("money", 1000, "maxUser", 5, "isFast", false)));
            // The room must exist, with the banker inside it, before the user opens the browser,
            // or the list would be empty.
            Assert.True(Harness.RunUntil(() => banker.LastJoinedRoom != null && banker.LastJoinedRoom.IsGame));
            Engine.Find<LobbySceneController>().OnClickSubcribeRoomGroup("shankoemee");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "GameLobbyScene"));
            Wait(0.3);
            GameLobbyController browser = Engine.Find<GameLobbyController>();
            // Single throws unless the browser lists exactly one room, which pins the click to the
            // banker's table.
            browser.contentPanel.Cast<Transform>().Single().GetComponent<Button>().OnPointerClick(null);
            // Joining is proven by both the scene change and the client having asked for the table
            // info.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ShanScene" && Harness.Received("extension getTableInfo {}")));
            return banker;
        }

        /// <summary>What the chips on the bank's pile are worth.</summary>
        private static long Pile(ShanChipManager chips)
        {
            // Sums the listed money of every chip under the dealer's pile by its indexView, e.g.
            // 5000 after a bank of 5000, 7000 once two 1000 bets are moved onto it.
            return chips.ChipDealer.transform.Cast<Transform>().Sum(c => ShanUtils.listMoneyMusty[c.GetComponent<ChipController>().indexView]);
        }

        /// <summary>
        /// Plays one full round: countdown, bank shown, a raised bet, dealing, one drawn card, a
        /// showdown the user wins, the bank cleared, then a reserved exit that takes effect only on
        /// clearGame.
        /// </summary>
        [Fact]
        public void AShanRoundTakesTheBetDealsDrawsAndPaysTheWinnerAtTheBankersTable()
        {
            SmartFox banker = JoinBankersTable();
            ShanGameState state = Engine.Find<ShanGameState>();
            Wait(0.5);
            Assert.True(Harness.Shows("Table: " + RoomId));
            Assert.True(Harness.Shows("Bet: 1K"));

            // Room variables are set before the first state change so the countdown and bank
            // display can read them.
            Harness.Game.SetRoomVariable(RoomId, "moneyBank", 5000.0);
            Harness.Game.SetRoomVariable(RoomId, "warningCountDown", 2);
            State(0, 3);
            Wait(0.3);
            Assert.True(CountDownDealer.Instance.spriteViewCount.enabled);
            Assert.Same(CountDownDealer.Instance.listCountDown[1], CountDownDealer.Instance.spriteViewCount.sprite);
            State(1, 3);
            Assert.True(Harness.RunUntil(() => Harness.Shows("5,000")));
            State(2, 10);
            samgong.SamgongPanelBTBetController bets = Engine.Find<samgong.SamgongPanelBTBetController>();
            Assert.True(Harness.RunUntil(() => bets.textMoneybt_bet_max.text == "MAX:100,000"));
            Assert.Equal("5,000", bets.bt_betQuick_big.transform.GetChild(0).GetComponent<Text>().text);
            bets.onClickShowRaiseUp();
            Wait(0.3);
            // A slider value of 1234 goes out as a bet of 1200 and is shown as 1.2K, so the amount
            // sent is not the raw slider value.
            bets.sliderRaise.value = 1234;
            state.onClickBetRaiseButton();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerBet {\"amount\":1200}")));
            Assert.True(Harness.RunUntil(() => Harness.Shows("1.2K")));

            Push("dealing", Obj("cards", Cards(3, 17), "total", 5), Harness.Me.Name);
            ShanPanelBtUserNormal buttons = Engine.Find<ShanPanelBtUserNormal>();
            Assert.True(Harness.RunUntil(() => Harness.Shows("5 Point") && buttons.btGetMoreCard.activeSelf));
            Assert.Equal("Draw", buttons.btGetMoreCard.GetComponent<Text>().text);
            State(5, 5);
            state.onClickGetMoreCard();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerDealMoreCard {}")));
            SFSArray drawn = new SFSArray();
            drawn.AddInt(3);
            drawn.AddInt(17);
            drawn.AddInt(40);
            // The user's cards and total are updated before nextCard, because the client reads the
            // new hand from these variables for each player id listed in the push.
            Harness.Game.SetUserVariable(Harness.Me.Name, "totalCardsValue", 7);
            Harness.Game.SetUserVariable(Harness.Me.Name, "cards", drawn);
            SFSArray drawers = new SFSArray();
            drawers.AddInt(ServerConnection.Instance.sfs.MySelf.PlayerId);
            Push("nextCard", Obj("listPlayerDrawMoreCard", drawers));
            Assert.True(Harness.RunUntil(() => Harness.Shows("7 Point")));

            State(6, 5);
            // Checked without waiting: state 6 must hide the draw button at once.
            Assert.False(buttons.btGetMoreCard.activeSelf);
            int me = ServerConnection.Instance.sfs.MySelf.PlayerId;
            // This moneyIngame of 102400 is what later shows as "$ 102,400".
            Harness.Game.SetUserVariable(Harness.Me.Name, "playerInfo", Obj("moneyIngame", 102400L, "isPlayer", true, "isPlaying", true,
                "isDealer", false));
            SFSArray end = new SFSArray();
            end.AddSFSObject(Obj("playerId", banker.MySelf.PlayerId, "total", 4, "playerCards", Cards(1, 2, 4), "money", 0L,
                "bankMoney", 2600L, "isPlayerWin", false, "multipleWinTimes", 3, "isDealer", true));
            end.AddSFSObject(Obj("playerId", me, "total", 7, "playerCards", Cards(3, 17, 40), "money", 2400L,
                "bankMoney", 2600L, "isPlayerWin", true, "multipleWinTimes", 2, "isDealer", false));
            // The banker loses at 4 points with x3 and the user wins at 7; both entries carry a
            // bankMoney of 2600, which must be shown.
            Push("resultAllShowdown", Obj("endGameArrInfo", end, "dealerWithdrawMoney", 0L));
            Assert.True(Harness.RunUntil(() => Harness.Shows("meWinPrefab(Clone)") && Harness.Shows("4 Point") && Harness.Shows("x3"), 5));
            Assert.True(Harness.RunUntil(() => Harness.Shows("2,600") && Harness.Shows("$ 102,400"), 5));
            // After the dealer withdraws, the bank display must drop to 0 and the countdown sprite
            // must be hidden.
            Push("breakGame", Obj("dealerId", banker.MySelf.PlayerId, "dealerWithdrawMoney", 2600L));
            Assert.True(Harness.RunUntil(() => Harness.Shows("viewMoneyBank: 0") && !CountDownDealer.Instance.spriteViewCount.enabled, 5));

            State(0, 3);
            // Quitting mid-game only reserves the exit: the request is sent but the scene stays
            // until clearGame.
            DeckMenu.Instance.OnQuitClick();
            Assert.True(Harness.RunUntil(() => Harness.Shows("You have reserved exit room") && Harness.Received("extension userRequestExitRoom {}")));
            // A two-card total of 8 shows as shan8 and must leave the draw button hidden.
            Push("dealing", Obj("cards", Cards(7, 20), "total", 8), Harness.Me.Name);
            Assert.True(Harness.RunUntil(() => Harness.Shows("shan8: "), 5));
            Assert.False(buttons.btGetMoreCard.activeSelf);
            Push("shanHand", Obj("playerId", banker.MySelf.PlayerId, "total", 9, "cards", Cards(8, 0)));
            Assert.True(Harness.RunUntil(() => Harness.Shows("shan9: "), 5));
            Push("resultChosenPlayerShowdown", Obj("playerId", me, "total", 8, "playerCards", Cards(7, 20), "isPlayerWin", false));
            Assert.True(Harness.RunUntil(() => Harness.Shows("meLosePrefab(Clone)"), 5));
            Assert.Equal("ShanScene", Engine.ActiveSceneName);
            Push("clearGame", Obj());
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloLobbyScene"));
            // The log is scanned while its lock is held; any line naming an exception fails the
            // test.
            lock (Harness.Log)
            {
                Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
            }
            banker.Disconnect();
        }

        /// <summary>
        /// Checks that the bank pile is drawn when the user has no playerInfo variable, that a
        /// showdown carrying dealer cards shows the dealer's total, and that two bets sent to the
        /// bank in a row both land on the pile.
        /// </summary>
        [Fact]
        public void AJoinedBankersTableKnowsItsBankerBearsASeatWithoutItsVariableAndBanksLossesSentTogether()
        {
            SmartFox banker = JoinBankersTable();
            ShanChipManager chips = Engine.Find<ShanChipManager>();
            int me = ServerConnection.Instance.sfs.MySelf.PlayerId;
            Wait(0.5);

            Harness.Game.SetRoomVariable(RoomId, "moneyBank", 5000.0);
            // Clearing playerInfo before state 2 tests that the bank of 5000 is still drawn
            // without it.
            Harness.Game.SetUserVariable(Harness.Me.Name, "playerInfo", null);
            State(2, 3);
            Assert.True(Harness.RunUntil(() => Pile(chips) == 5000));

            Harness.Game.SetUserVariable(Harness.Me.Name, "playerInfo", Obj("moneyIngame", 100000L, "isPlayer", true, "isPlaying", true,
                "isDealer", false));
            State(0, 3);
            Push("dealing", Obj("cards", Cards(1, 2), "total", 3), Harness.Me.Name);
            Assert.True(Harness.RunUntil(() => Harness.Shows("3 Point")));
            // The dealerCards and totalDealer fields make the dealer's 7 points appear even though
            // the user lost.
            Push("resultChosenPlayerShowdown", Obj("playerId", me, "total", 3, "playerCards", Cards(1, 2), "isPlayerWin", false,
                "dealerCards", Cards(3, 17, 30), "totalDealer", 7));
            Assert.True(Harness.RunUntil(() => Harness.Shows("7 Point"), 5));

            chips.chipPrefab.GetComponent<ChipController>().scaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
            chips.onDrawMoneyBank(5000);
            chips.onDrawMoneyBet(me, 1000, new Vector3(1, 1, 0), new Vector3(2, 1, 0));
            // A second bet comes from an id no seated player has (banker id plus 5), so the bank
            // must also take chips from an unknown seat.
            chips.onDrawMoneyBet(banker.MySelf.PlayerId + 5, 1000, new Vector3(1, 2, 0), new Vector3(2, 2, 0));
            Wait(1);
            chips.onDrawChipBetToBank(me);
            chips.onDrawChipBetToBank(banker.MySelf.PlayerId + 5);
            // The pile first changes once chips start landing, then 1.5 seconds more let both
            // flights finish: 5000 + 1000 + 1000 = 7000.
            Assert.True(Harness.RunUntil(() => Pile(chips) != 5000, 5));
            Wait(1.5);
            Assert.Equal(7000, Pile(chips));
            lock (Harness.Log)
            {
                Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
            }
            banker.Disconnect();
        }
    }
}
