/*
 * Drives the Pokdeng table client against the test servers and checks what the scene shows, which
 * requests reach the server and which scene is active. JoinBankersTable seats a second account as
 * banker, then brings the user to that table by quick play from the room list. The tests then push
 * table messages and user variables in the order a hand runs. RoomId, MyPlayerId and Push all read
 * the client's SmartFox connection, so they hold only after JoinBankersTable has returned.
 */
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityHost;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class PokdengTests
    {
        /// <summary>
        /// Read afresh on each use from the room the client joined last, so it is the banker's
        /// table once JoinBankersTable has asserted that both are in the same room.
        /// </summary>
        private static int RoomId
        {
            get { return ServerConnection.Instance.sfs.LastJoinedRoom.Id; }
        }

        private static int MyPlayerId
        {
            get { return ServerConnection.Instance.sfs.MySelf.PlayerId; }
        }

        /// <summary>Pushes a table message, as the game server does, to the user's table.</summary>
        private static void Push(string cmd, SFSObject data)
        {
            // Sent to the room, so it reaches the whole table; the dealing message in the first
            // test goes to the user's name alone instead.
            Harness.Game.Push(cmd, Reply(data), RoomId);
        }

        private static void PushState(int state, int countDown)
        {
            // Each call moves the table to the given game state with the given countdown; the
            // tests pass states in the order the hand needs.
            Push("changeState", Obj("gameState", state, "countDownInSeconds", countDown));
        }

        private static void Wait(double seconds)
        {
            // The condition is never true, so RunUntil runs for the full time and the scene keeps
            // updating meanwhile.
            Harness.RunUntil(() => false, seconds);
        }

        /// <summary>Whether the hand badge of that name (a clone of its prefab, at the top of the scene) is shown.</summary>
        private static bool Badge(string name)
        {
            // True only when a line of the listing equals the name followed by ": " with nothing
            // after it. The Samgong test's Badge accepts any line that begins with the name and a
            // colon.
            return Engine.Show(name).Contains(name + ": ");
        }

        /// <summary>A banker sits at a table; the user joins it by quick play from the room list.</summary>
        private static SmartFox JoinBankersTable()
        {
            // The banker is seated before the user opens the pokdeng group, so the room list
            // already holds the banker's table.
            Harness.LoginAsGuest();
            SmartFox banker = SeatOther(Servers.Accounts.Create("Banker"), "pokdeng");
            Harness.Game.SetUserVariable(Harness.Me.Name, "vip", 1);
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("pokdeng");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListRoom"));
            ListRoomManager list = Engine.Find<ListRoomManager>();
            // Waiting for the first row to count one user makes quick play pick the banker's
            // table; the assertion below checks this.
            Assert.True(Harness.RunUntil(() => list.listItemMusty[0].tx_ccu.text == "1"));
            list.listItemMusty[0].btQuickPlay.onClick.Invoke();
            // The scene switch and the getTableInfo request must both have happened before any
            // table message is pushed.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "PokdengScene" && Harness.Received("extension getTableInfo {}")));
            Assert.Equal(banker.LastJoinedRoom.Id, RoomId);
            return banker;
        }

        /// <summary>What the chips on the bank's pile are worth.</summary>
        private static long Pile(PokdengChipManager chips)
        {
            // Each chip under the bank's pile is worth the listMoneyMusty entry at its indexView,
            // so the total depends on which denominations were drawn, not on how many chips there
            // are.
            return chips.ChipDealer.transform.Cast<Transform>().Sum(c => HiloUtils.listMoneyMusty[c.GetComponent<ChipController>().indexView]);
        }

        [Fact]
        public void APokdengHandIsBetDealtDrawnInTurnAndShownDownAtTheBankersTable()
        {
            SmartFox banker = JoinBankersTable();
            PokdengGameState game = Engine.Find<PokdengGameState>();
            Assert.True(Harness.RunUntil(() => Harness.Shows(banker.MySelf.Name)));

            // The bank money is set before the state pushes, and the 5,000 the next assertion
            // waits for is this value.
            Harness.Game.SetRoomVariable(RoomId, "moneyBank", 5000.0);
            PushState(0, 3);
            PushState(1, 3);
            Assert.True(Harness.RunUntil(() => Harness.Shows("5,000")));
            // "MAX:2,000" below comes from shanVolumeToBet. The medium quick bet is the middle
            // size, 200, which is the amount the playerBet request must carry.
            Harness.Game.SetUserVariable(Harness.Me.Name, "playerInfo", Obj("moneyIngame", 100000L, "isPlayer", true, "isPlaying", true,
                "isDealer", false, "shanQuickBet", Obj("shanVolumeToBet", 2000L, "shanArrQuickBetSize", Longs(100, 200, 500))));
            PushState(2, 10);
            Assert.True(Harness.RunUntil(() => Harness.Shows("MAX:2,000")));
            game.onClickBTDefaultMediumBet();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerBet {\"amount\":200}")
                && Engine.Find<ShanMoneyBetViewController>() != null && Engine.Find<ShanMoneyBetViewController>().txViewMoney.text == "200"));

            // Dealt to the user's name alone. A total of 5 is what makes "5 Point" appear.
            Harness.Game.Push("dealing", Reply(Obj("cards", Cards(3, 17), "total", 5, "playerCardsRank", "NORMAL")),
                Harness.Me.Name);
            ShanPanelBtUserNormal buttons = Engine.Find<ShanPanelBtUserNormal>();
            Assert.True(Harness.RunUntil(() => Harness.Shows("5 Point") && buttons.btGetMoreCard.activeSelf));
            PushState(9, 10);
            Push("playerInturn", Obj("playerId", MyPlayerId, "countDownInSeconds", 10));
            // The new hand is stored in user variables before the draw, so after the draw the
            // client reads total 2 and the STRAGIHT_FLUSH rank. The rank shows as the
            // straightflush badge and replaces the "5 Point" label.
            Harness.Game.SetUserVariable(Harness.Me.Name, "cards", Ints(3, 4, 5));
            Harness.Game.SetUserVariable(Harness.Me.Name, "totalCardsValue", 2);
            Harness.Game.SetUserVariable(Harness.Me.Name, "playerCardsRank", "STRAGIHT_FLUSH");
            // Gives the client time to handle the in-turn message before the draw is clicked.
            Wait(0.3);
            game.onPlayerClickGetMoreCard();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerInTurnToDealMoreCard {}") && Badge("straightflush")
                && !Harness.Shows("5 Point")));

            PushState(6, 10);
            // The banker sends its own requests. Received then waits until the server has them,
            // and each step waits for the previous one.
            banker.Send(new ExtensionRequest("playerDealMoreCard", new SFSObject(), banker.LastJoinedRoom));
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerDealMoreCard {}")));
            Push("nextCard", Obj("listPlayerDrawMoreCard", Ints(banker.MySelf.PlayerId)));
            banker.Send(new ExtensionRequest("dealerChoseShowDown", new SFSObject(), banker.LastJoinedRoom));
            Assert.True(Harness.RunUntil(() => Harness.Received("extension dealerChoseShowDown {}")));
            SFSArray end = new SFSArray();
            // The banker's record carries 3 as multipleWinTimes and the bank's 4,400, both awaited
            // below; the TRIBLE_ROYAL rank is expected to show as the facecard badge.
            end.AddSFSObject(Obj("playerId", banker.MySelf.PlayerId, "total", 0, "playerCards", Cards(10, 11, 12), "money", 0L,
                "bankMoney", 4400L, "isPlayerWin", 0, "multipleWinTimes", 3, "isDealer", true, "playerCardsRank", "TRIBLE_ROYAL"));
            end.AddSFSObject(Obj("playerId", MyPlayerId, "total", 2, "playerCards", Cards(3, 4, 5), "money", 600L,
                "bankMoney", 4400L, "isPlayerWin", 1, "multipleWinTimes", 5, "isDealer", false, "playerCardsRank", "STRAGIHT_FLUSH"));
            // The user wins 600, so the new in-game money is 100,000 + 600 = 100,600, the figure
            // shown as "$ 100,600".
            Harness.Game.SetUserVariable(Harness.Me.Name, "playerInfo", Obj("moneyIngame", 100600L, "isPlayer", true, "isPlaying", true,
                "isDealer", false));
            Push("resultAllShowdown", Obj("endGameArrInfo", end, "dealerWithdrawMoney", 0L));
            Assert.True(Harness.RunUntil(() => Badge("facecard") && Harness.Shows("x3") && Harness.Shows("4,400"), 5));
            Assert.True(Harness.RunUntil(() => Harness.Shows("$ 100,600"), 5));

            // The notice is expected to move to this position; the second assertion after the quit
            // clicks checks for it.
            Vector3 noticeAt = new Vector3(0, 300, 0);
            DeckMenu.Instance.posShowNotice.position = noticeAt;
            // The second of these two clicks cancels the exit, which shows the canceled notice and
            // sends userCancelRequestExitRoom; the third click requests the exit again.
            DeckMenu.Instance.OnQuitClick();
            DeckMenu.Instance.OnQuitClick();
            PanelNotice notice = Engine.Find<PanelNotice>();
            Assert.True(Harness.RunUntil(() => Harness.Shows("You have canceled exit room") && Harness.Received("extension userCancelRequestExitRoom {}")));
            Assert.True(Harness.RunUntil(() => notice.panel.transform.position == noticeAt, 2));
            DeckMenu.Instance.OnQuitClick();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension userRequestExitRoom {}")));
            // Even after the exit request the scene stays on the table until the server sends
            // state 8 and clearGame, which send the user to the Hilo lobby.
            Wait(0.3);
            Assert.Equal("PokdengScene", Engine.ActiveSceneName);
            PushState(8, 3);
            Push("clearGame", new SFSObject());
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloLobbyScene"));
            // The log is scanned under its lock so no entry is added during the scan.
            lock (Harness.Log)
            {
                Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
            }
            banker.Disconnect();
        }

        [Fact]
        public void ATableBearsASeatWithoutItsVariableATurnOfAPlayerWhoLeftAndBanksLossesSentTogether()
        {
            SmartFox banker = JoinBankersTable();
            Assert.True(Harness.RunUntil(() => Harness.Shows(banker.MySelf.Name)));
            // The banker's seat loses its playerInfo variable. The turn pushed next goes to banker
            // id + 5, a player id neither seat here has. The client must handle both without an
            // exception.
            Harness.Game.SetUserVariable(banker.MySelf.Name, "playerInfo", null);
            PushState(0, 3);
            PushState(2, 3);
            Push("playerInturn", Obj("playerId", banker.MySelf.PlayerId + 5, "countDownInSeconds", 10));
            Wait(1);
            lock (Harness.Log)
            {
                Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
            }

            PokdengChipManager chips = Engine.Find<PokdengChipManager>();
            // A flat curve at 1 keeps each chip at full scale while it moves.
            chips.chipPrefab.GetComponent<ChipController>().scaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
            chips.onDrawMoneyBank(5000);
            chips.onDrawMoneyBet(MyPlayerId, 1000, new Vector3(1, 1, 0), new Vector3(2, 1, 0));
            chips.onDrawMoneyBet(banker.MySelf.PlayerId, 1000, new Vector3(1, 2, 0), new Vector3(2, 2, 0));
            Wait(1);
            // Both bets are sent to the dealer in the same frame, so the pile must end up counting
            // both.
            chips.onDrawChipBetToDealer(MyPlayerId);
            chips.onDrawChipBetToDealer(banker.MySelf.PlayerId);
            // First waits for the pile to change from the bank's 5,000, then waits 1.5 s more for
            // both chip moves to finish: 5,000 + 1,000 + 1,000 = 7,000.
            Assert.True(Harness.RunUntil(() => Pile(chips) != 5000, 5));
            Wait(1.5);
            Assert.Equal(7000, Pile(chips));
            banker.Disconnect();
        }
    }
}
