/*
 * Drives the Samgong table client through a banker's table and checks what it shows and which
 * requests reach the server. JoinBankersTable sets the bank to 50,000 and opens the samgong group,
 * which leads straight into SamgongScene with no room list. The helpers build the user variables
 * and messages the server would send: Hand stores a hand before nextCard makes the client read it,
 * PlayerInfo gives the quick-bet sizes, and EndRecord builds one row of the showdown result.
 * MySelf and Push read the client's connection, so they hold only after the join.
 */
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityHost;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class SamgongTests
    {
        private static Sfs2X.Entities.User MySelf
        {
            get { return ServerConnection.Instance.sfs.MySelf; }
        }

        /// <summary>Pushes a table message to the user's table.</summary>
        private static void Push(string cmd, SFSObject data)
        {
            Harness.Game.Push(cmd, Reply(data), ServerConnection.Instance.sfs.LastJoinedRoom.Id);
        }

        private static SFSObject State(int gameState)
        {
            // The countdown is always 10 here; only the game state changes from call to call.
            return Obj("gameState", gameState, "countDownInSeconds", 10);
        }

        /// <summary>The user's hand as the server keeps it in user variables (what nextCard makes the client read).</summary>
        private static void Hand(string user, int total, int handType, params int[] cards)
        {
            // Stores all four hand variables, including the card count taken from the cards passed
            // in. They must be in place before the dealing or nextCard message that shows the
            // hand.
            Harness.Game.SetUserVariable(user, "numCards", cards.Length);
            Harness.Game.SetUserVariable(user, "totalCardsValue", total);
            Harness.Game.SetUserVariable(user, "handType", handType);
            Harness.Game.SetUserVariable(user, "cards", Ints(cards));
        }

        /// <summary>A player's seat variable, with the quick-bet sizes the server gives a player (read with the Shan keys).</summary>
        private static SFSObject PlayerInfo(long money)
        {
            // With sizes 1,000, 2,000 and 5,000, the small quick bet sends 1,000 and the big
            // button shows 5,000.
            SFSArray sizes = new SFSArray();
            sizes.AddLong(1000L);
            sizes.AddLong(2000L);
            sizes.AddLong(5000L);
            return Obj("moneyIngame", money, "isPlayer", true, "isPlaying", true, "isDealer", false,
                "shanQuickBet", Obj("shanVolumeToBet", 10000L, "shanArrQuickBetSize", sizes));
        }

        /// <summary>An end-of-hand record of resultAllShowdown.</summary>
        private static SFSObject EndRecord(int playerId, bool isDealer, int total, int handType, SFSArray cards, long money, int isPlayerWin)
        {
            // Every record carries the same bank money of 51,000 and a multiplier of 1; only the
            // caller's values differ.
            return Obj("playerId", playerId, "isDealer", isDealer, "total", total, "handType", handType, "playerCards", cards,
                "money", money, "bankMoney", 51000L, "isPlayerWin", isPlayerWin, "multipleWinTimes", 1);
        }

        /// <summary>A special-hand badge (a blank prefab clone named after the hand) on the table.</summary>
        private static bool Badge(string name)
        {
            // Accepts any line that begins with the name and a colon, whatever text follows.
            return Engine.Show(name).Any(l => l.StartsWith(name + ":"));
        }

        /// <summary>A banker with 50,000 in the bank sits at a table; the user joins it from the new lobby.</summary>
        private static SmartFox JoinBankersTable()
        {
            Harness.LoginAsGuest();
            Servers.Account bankerAccount = Servers.Accounts.Create("guest");
            SmartFox banker = SeatOther(bankerAccount, "samgong");
            // Set on the banker's room before the user subscribes, so "viewMoneyBank: 50,000"
            // appears when the table opens.
            Harness.Game.SetRoomVariable(banker.LastJoinedRoom.Id, "moneyBank", 50000.0);
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("samgong");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "SamgongScene" && Harness.Received("extension getTableInfo {}")));
            Assert.True(Harness.RunUntil(() => Harness.Shows("viewMoneyBank: 50,000") && Harness.Shows(bankerAccount.FullName)));
            return banker;
        }

        [Fact]
        public void ASamgongHandTakesTheBetDealsDrawsShowsTheHandTypesAndTheResultThenLeavesForTheLobby()
        {
            SmartFox banker = JoinBankersTable();
            samgong.SamgongGameState table = Engine.Find<samgong.SamgongGameState>();
            string me = Harness.Me.Name;
            int myId = MySelf.PlayerId;
            int bankerId = banker.MySelf.PlayerId;

            // Marks the banker as the dealer before the betting states begin.
            Push("changeDealer", Obj("dealerId", bankerId));
            Push("changeState", State(0));
            // The seat variable is set between state 0 and state 2, so the quick-bet buttons are
            // filled in when betting opens.
            Harness.Game.SetUserVariable(me, "playerInfo", PlayerInfo(100000L));
            Push("changeState", State(2));
            Assert.True(Harness.RunUntil(() => Harness.Shows("bt_betQuick_big/Child0: 5,000")));
            table.onClickBTDefaultSmallBet();
            // A bet of 1,000 must appear both in the request and, in short form, as "1K".
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerBet {\"amount\":1000}") && Harness.Shows("txViewMoney: 1K")));

            // The dealt hand is stored in variables with total 15 and type 3, and the same values
            // go in the dealing message.
            Hand(me, 15, 3, 9, 22);
            Harness.Game.Push("dealing", Reply(Obj("cards", Cards(9, 22), "total", 15, "handType", 3)), me);
            GameObject drawButton = Engine.Find<samgong.SamgongButtonController>().shanPanelBtUserNormal.btGetMoreCard;
            Assert.True(Harness.RunUntil(() => Harness.Shows("15 Point") && drawButton.activeSelf));
            Push("changeState", State(5));
            // Gives the client time to handle state 5 before the draw is clicked.
            Harness.RunUntil(() => false, 0.2);
            table.onClickGetMoreCard();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension playerDealMoreCard {}")));
            // The third card raises the total to 25 with type 4. Listing the user's id in nextCard
            // makes the client read these variables, show the quac badge and hide the draw button.
            Hand(me, 25, 4, 9, 22, 35);
            Push("nextCard", Obj("listPlayerDrawMoreCard", Ints(myId)));
            Assert.True(Harness.RunUntil(() => Badge("quac") && !Harness.Shows("15 Point") && !drawButton.activeSelf));
            // The banker's hand of type 1 and total 21 is expected to show as the xiban badge.
            Push("shanHand", Obj("playerId", bankerId, "total", 21, "handType", 1, "cards", Cards(0, 13)));
            Assert.True(Harness.RunUntil(() => Badge("xiban")));

            DeckMenu.Instance.OnQuitClick();
            // Checked with no wait, so the reserved-exit notice must appear during OnQuitClick
            // itself.
            Assert.True(Harness.Shows("You have reserved exit room"));
            Assert.True(Harness.RunUntil(() => Harness.Received("extension userRequestExitRoom {}")));
            Push("changeState", State(6));
            SFSArray end = new SFSArray();
            end.AddSFSObject(EndRecord(bankerId, true, 21, 1, Cards(0, 13), 1000L, 1));
            // The user loses the 1,000 bet, so the money drops from 100,000 to 99,000; the seat
            // variable set next gives the figure shown as "$ 99,000".
            end.AddSFSObject(EndRecord(myId, false, 25, 4, Cards(9, 22, 35), -1000L, -1));
            Harness.Game.SetUserVariable(me, "playerInfo", PlayerInfo(99000L));
            Push("resultAllShowdown", Obj("endGameArrInfo", end, "dealerWithdrawMoney", 0L));
            Assert.True(Harness.RunUntil(() => Harness.Shows("meLosePrefab(Clone)")));
            Assert.True(Harness.RunUntil(() => Harness.Shows("tx_player_money: $ 99,000")));
            // A reserved exit does not leave the table at the result; only state 8 and clearGame
            // send the user to the game list and unsubscribe the group.
            Assert.Equal("SamgongScene", Engine.ActiveSceneName);

            Push("changeState", State(8));
            Push("clearGame", new SFSObject());
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene" && Harness.Received("extension unSubcribeGroup {\"groupId\":\"samgong\"}")));
            lock (Harness.Log)
            {
                Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
            }
            banker.Disconnect();
        }

        [Fact]
        public void TheBankersCardsRevealedBesideAPlayersShowAtTheBankersSeatAtAJoinedTable()
        {
            SmartFox banker = JoinBankersTable();
            string me = Harness.Me.Name;
            Push("changeState", State(0));
            Harness.Game.SetUserVariable(me, "playerInfo", PlayerInfo(100000L));
            Hand(me, 15, 3, 9, 22);
            Harness.Game.Push("dealing", Reply(Obj("cards", Cards(9, 22), "total", 15, "handType", 3)), me);
            Assert.True(Harness.RunUntil(() => Harness.Shows("15 Point")));
            // Only this message tells the client the banker's cards. Its totalDealer of 21 must
            // show as "21 Point" at the banker's seat, beside the user's 15.
            Push("resultChosenPlayerShowdown", Obj("playerId", MySelf.PlayerId, "total", 15, "handType", 3, "playerCards", Cards(9, 22),
                "isPlayerWin", false, "dealerCards", Cards(0, 13), "totalDealer", 21));
            Assert.True(Harness.RunUntil(() => Harness.Shows("21 Point"), 5));
            banker.Disconnect();
        }
    }
}
