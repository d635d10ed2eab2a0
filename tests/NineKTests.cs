/*
 * Plays 9K and 9K2 tables against the fake server, with a second client, other, as the opponent.
 * ToTable seats the user at a nine-seat table with a 1000 stake where that friend already sits.
 * The tests then push the server's game events (recvcards, start, begin, endCircle, finish) built
 * with Reply, step frames, and check the pot, the money, the cards and the prefabs by their shown
 * text, as well as the requests the client sends back. The static other is reassigned by each
 * ToTable call, and every test ends by disconnecting it. Private state such as the dealt card
 * stacks and the SmartFox listeners is read by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class NineKTests
    {
        /// <summary>
        /// Shared by the helpers and tests of this class, and replaced on each ToTable call.
        /// </summary>
        private static SmartFox other;

        /// <summary>Opens the room browser of 9K or 9K2 from the old lobby, with a friend already at a 9-seat table of
        /// stake 1000, and sits down there by tapping its row; the server says the user sits out the running hand with
        /// 2,500 chips at the table.</summary>
        private static Room ToTable(string groupId)
        {
            Harness.ToOldLobby();
            Harness.Game.SetUserVariable(Harness.Me.Name, "vip", 1);
            // The table is created with moneyReq 1000 in its room data, which is the stake the
            // amounts in the tests are based on.
            int tableId = Harness.Game.CreateRoom(groupId, null, true, 9, Obj("moneyReq", 1000), false);
            other = Harness.LoginOther(Servers.Accounts.Create("Friend"));
            // The friend joins first, so the table is already occupied when the user browses it.
            other.Send(new ExtensionRequest("joinRoom", Obj("roomId", tableId)));
            Assert.True(Harness.RunUntil(() => other.LastJoinedRoom != null));
            Engine.Find<LobbySceneController>().OnClickSubcribeRoomGroup(groupId);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "GameLobbyScene"));
            Harness.RunUntil(() => false, 0.2);
            // The first row of the room browser is the table created above. The click is simulated
            // with no event data.
            Engine.Find<GameLobbyController>().contentPanel.GetChild(0).GetComponent<Button>().OnPointerClick(null);
            // Polls the friend's view of the room, sleeping the test thread instead of stepping
            // frames, until the user's join reaches it.
            while (other.LastJoinedRoom.UserCount < 2)
            {
                System.Threading.Thread.Sleep(5);
            }
            // Marks the user as not in the running hand, with 2,500 chips at the table. The tests
            // start from this sitting-out state.
            Harness.Game.SetUserVariable(Harness.Me.Name, "playerInfo", Obj("moneyIngame", 2500L, "isPlayer", false));
            System.Threading.Thread.Sleep(200);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == (groupId == "9k" ? "Game9KScene" : "Game9K2Scene")));
            Harness.RunUntil(() => false, 0.3);
            return ServerConnection.Instance.sfs.LastJoinedRoom;
        }

        /// <summary>What the server pushes: {err_code 0, data}.</summary>
        private static SFSObject Reply(params object[] data)
        {
            return Harness.Reply(Obj(data));
        }

        /// <summary>The server gives the turn to a player.</summary>
        private static void Begin(Room table, int playerId)
        {
            Harness.Game.Push("begin", Reply("userId", 0, "playerId", playerId, "userName", string.Empty, "time", 15), table.Id);
        }

        private static int Count(string request)
        {
            lock (Harness.Game.Received)
            {
                // Counts exact matches only, and holds the list's lock while enumerating it.
                return Harness.Game.Received.Count(r => r == request);
            }
        }

        /// <summary>The card indexes shown on the hands of the other seats.</summary>
        private static int[][] OtherHands(Component deal)
        {
            var stacks = (Dictionary<Vector3, GameObject>)deal.GetType().GetField("dicStackCardOther", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(deal);
            // One array per other seat. Each array holds the cardIndex of every card under that
            // seat's stack, in child order.
            return stacks.Values.Select(s => s.transform.Cast<Transform>().Select(c => c.GetComponent<CardModel>().cardIndex).ToArray()).ToArray();
        }

        /// <summary>Steps frames until each text has been shown at some moment (chips and animations come and go).</summary>
        private static bool SeenAll(params string[] texts)
        {
            HashSet<string> seen = new HashSet<string>();
            return Harness.RunUntil(() =>
            {
                // Keeps texts seen on any frame, so texts shown at different moments still add up
                // to all of them.
                seen.UnionWith(texts.Where(Harness.Shows));
                return seen.Count == texts.Length;
            });
        }

        [Fact]
        public void J24_ASpectatorWaitsThenPlaysA9KHandCallingRaisingFoldingAndTippingAndLeaves()
        {
            Room table = ToTable("9k");
            Assert.True(Harness.Shows("WaitingPrefab(Clone)"));
            Main9K main = Engine.Find<Main9K>();
            Game9K game = Engine.Find<Game9K>();
            int me = table.GetUserByName(Harness.Me.Name).PlayerId;
            int friend = other.MySelf.PlayerId;
            // The user's cards arrive before the start event, so the client can show their type as
            // soon as the hand starts.
            Harness.Game.Push("recvcards", Reply("typecards", "Three of a kind", "cards", new[] { 0, 13, 26 }), Harness.Me.Name);
            Harness.Game.Push("start", Reply("d", friend), table.Id);
            // Two seats at the 1000 stake make the 2,000 pot. The waiting prefab is removed once
            // the hand starts.
            Assert.True(Harness.RunUntil(() => Harness.Shows("TypeCards: Three of a kind") && Harness.Shows("panelPot: 2,000")));
            Assert.False(Harness.Shows("WaitingPrefab(Clone)"));
            Assert.True(game.iconWinner.activeSelf);
            other.Send(new ExtensionRequest("raise", Obj("money", 500L), other.LastJoinedRoom));
            // The friend's raise of 500 turns the call button into Call 500.
            Assert.True(Harness.RunUntil(() => Harness.Shows("ButtonCall: Call 500")));
            Toggle autoCall = game.panelToggleButtonLeft.transform.Find("ToggleCall").GetComponent<Toggle>();
            Assert.Equal("Call", autoCall.GetComponent<Text>().text);
            // With auto-call on, the user's turn sends follow by itself. The table money drops
            // from 2,500 to 2,000.
            autoCall.isOn = true;
            Begin(table, me);
            Assert.True(Harness.RunUntil(() => Harness.Received("extension follow {}") && Harness.Shows("Player/Child0/panel_player_money/tx_player_money: $ 2,000")));
            main.Tip();
            // A tip takes another 1,000, leaving 1,000 at the table.
            Assert.True(Harness.RunUntil(() => Harness.Received("extension tip {}") && Harness.Shows("tx_player_money: $ 1,000")));
            Harness.Game.Push("endCircle", Reply(), table.Id);
            // The round's two 500 bets on top of the 2,000 pot make 3,000.
            Assert.True(Harness.RunUntil(() => Harness.Shows("panelPot: 3,000")));
            Begin(table, me);
            Assert.True(Harness.RunUntil(() => game.panelButtonLeft.activeSelf));
            game.RaisePot();
            // RaisePot puts 1,000 on the raise button, which is all the user has left. Raising
            // therefore sends 1000 and shows the all-in prefab.
            Assert.True(Harness.Shows("buttonRaise: Raise $1,000"));
            main.Raise();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension raise {\"money\":1000}") && Harness.Shows("AllInPrefab(Clone)")));
            main.Fold();
            // Exactly one cancel request must go out for a single fold.
            Assert.True(Harness.RunUntil(() => Count("extension cancel {}") == 1));
            // The friend wins 5,000 and reveals cards 5, 6 and 7, and the user gets 200 refunded.
            // The winner is named by the friend's userId variable.
            Harness.Game.Push("finish", Reply("winer", other.MySelf.GetVariable("userId").GetIntValue(), "winMoney", 5000L,
                "cardsForUser", new[] { Obj("playerId", friend, "userId", 0, "cards", new[] { 5, 6, 7 }) },
                "moneyRefund", new[] { Obj("playerId", me, "userId", 0, "money", 200L) }), table.Id);
            Assert.True(SeenAll("chipBarPrefab(Clone): 5,000", "chipBarPrefab(Clone)#2: 200", "WinnerPrefab(Clone)", "LosePrefab(Clone)", "panelPot: 0"));
            // Only the friend's seat has a revealed hand.
            Assert.Equal(new[] { 5, 6, 7 }, OtherHands(Engine.Find<DistributeCard>()).Single());
            main.Back();
            // Leaving during a hand asks for confirmation, because the table money is lost.
            Assert.True(Harness.Shows("You'll lose all money. Do you want to exit?"));
            main.popup.GetComponent<PopupCommonScript>().OnButtonPositiveClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloLobbyScene"));
            other.Disconnect();
        }

        /// <summary>Seats the table's players a second time, as a refresh of the table does; the friend keeps its seat.</summary>
        private static void SeatAgain(Room table, System.Func<int, int> seatOf, System.Action<User, List<User>> viewUserOnDeck)
        {
            int seat = seatOf(other.MySelf.PlayerId);
            // Seats the players again from the table's current player list, as the user.
            viewUserOnDeck(SmartFoxConnection.Connection.MySelf, table.PlayerList);
            Assert.Equal(seat, seatOf(other.MySelf.PlayerId));
        }

        /// <summary>Opens the table's scene again; only the new table's script of this type listens to the connection's
        /// extension replies.</summary>
        private static void OpenAgain<T>(string scene)
        {
            Engine.LoadScene(scene);
            Harness.RunUntil(() => false, 0.3);
            var listeners = (Dictionary<string, List<EventListenerDelegate>>)typeof(SmartFox).GetField("listeners", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(SmartFoxConnection.Connection);
            // The listeners of SmartFox are private, so they are read by reflection. After a
            // reload, exactly one extension-response listener may belong to a T script, otherwise
            // the reply would be handled twice.
            Assert.Equal(1, listeners[SFSEvent.EXTENSION_RESPONSE].Count(l => l.Target is T));
            other.Disconnect();
        }

        [Fact]
        public void J24_A9KTableSeatedAgainKeepsItsSeatsItsChipsAndSoundsEndOnceAndOpenedAgainItListensOnce()
        {
            Room table = ToTable("9k");
            Game9K game = Engine.Find<Game9K>();
            SeatAgain(table, game.getSeatIndexByPlayerId, game.viewUserOnDeck);
            ChipController chip = Engine.Find<Chip9kManager>().onCreateAndChip(1000, Vector3.zero).transform.GetChild(0).GetComponent<ChipController>();
            // A flat curve keeps the chip at scale 1, and the speed is set so the move takes
            // several frames.
            chip.scaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            chip.move_speed = 0.1f;
            List<Vector3> done = new List<Vector3>();
            chip.MoveChipDone += (sender, e) => done.Add(chip.transform.position);
            Vector3 place = new Vector3(3, 0, 0);
            chip.moveToDesNotDelta(place);
            // The move finishes in later frames, never within the call itself.
            Assert.Empty(done);
            Assert.True(Harness.RunUntil(() => done.Count > 0));
            Harness.RunUntil(() => false, 0.3);
            // After 0.3 more seconds the done event has still fired only once, at the target
            // position.
            Assert.Equal(new[] { place }, done);
            Game9KSound sound = Engine.Find<Main9K>().game9KSound;
            sound.startSoundMoveChip();
            sound.startSoundFlip();
            // Starting the flip sound after the chip-move sound replaces the action source's clip
            // and turns looping off.
            Assert.Same(sound.Flip, sound.AudioSourceAction.clip);
            Assert.False(sound.AudioSourceAction.loop);
            OpenAgain<Main9K>("Game9KScene");
        }

        [Fact]
        public void J25_A9K2TableSeatedAgainKeepsItsSeatsAndOpenedAgainItListensOnce()
        {
            Room table = ToTable("9k2");
            Game9K2 game = Engine.Find<Game9K2>();
            SeatAgain(table, game.getSeatIndexByPlayerId, game.viewUserOnDeck);
            OpenAgain<Main9K2>("Game9K2Scene");
        }

        /// <summary>Steps frames until a deal is over (its flying cards are gone); gives the most seen at once.</summary>
        private static int CardsFlying()
        {
            int most = 0;
            Harness.RunUntil(() =>
            {
                int flying = Engine.Show("cardPrefab(Clone)").Count;
                most = System.Math.Max(most, flying);
                // most > 0 makes the loop wait for the deal to begin before taking zero flying
                // cards as the end of it.
                return most > 0 && flying == 0;
            });
            return most;
        }

        [Fact]
        public void J25_A9K2HandDealsTwoCardsThenAThirdAndTheNextHandStartsAfresh()
        {
            Room table = ToTable("9k2");
            Assert.True(Harness.Shows("WaitingPrefab(Clone)"));
            int friend = other.MySelf.PlayerId;
            Harness.Game.Push("recvcards", Reply("typecards", "Pair", "cards", new[] { 0, 13 }), Harness.Me.Name);
            Harness.Game.Push("start", Reply("d", friend), table.Id);
            CardsFlying();
            Assert.True(Harness.RunUntil(() => Harness.Shows("TypeCards: Pair") && Harness.Shows("panelPot: 2,000")));
            // The second recvcards carries only the new card, 26. It must be added to the two
            // already dealt, as the third child of the user's stack.
            Harness.Game.Push("recvcards", Reply("typecards", "Three of a kind", "cards", new[] { 26 }), Harness.Me.Name);
            Harness.Game.Push("start", Reply("d", friend), table.Id);
            CardsFlying();
            Assert.True(Harness.RunUntil(() => Harness.Shows("TypeCards: Three of a kind")));
            Assert.Equal(26, Engine.Find<DistributeCard2>().StackCardMe.transform.GetChild(2).GetComponent<CardModel>().cardIndex);
            Toggle autoAllIn = Engine.Find<Game9K2>().panelToggleButtonLeft.transform.Find("ToggleAllIn").GetComponent<Toggle>();
            // With auto all-in on, the user's turn sends a raise by itself, and then the toggle is
            // switched off again.
            autoAllIn.isOn = true;
            Begin(table, table.GetUserByName(Harness.Me.Name).PlayerId);
            Assert.True(Harness.RunUntil(() => Harness.Received("extension raise {\"money\":")));
            Assert.False(autoAllIn.isOn);
            // A finish with empty reveal and refund arrays must still clear the pot to 0.
            Harness.Game.Push("finish", Reply("winer", other.MySelf.GetVariable("userId").GetIntValue(), "winMoney", 2000L,
                "cardsForUser", new SFSObject[0], "moneyRefund", new SFSObject[0]), table.Id);
            Assert.True(Harness.RunUntil(() => Harness.Shows("panelPot: 0")));
            // A new deal after the finish shows a fresh two-card Pair, so the next hand starts
            // from scratch.
            Harness.Game.Push("recvcards", Reply("typecards", "Pair", "cards", new[] { 1, 14 }), Harness.Me.Name);
            Harness.Game.Push("start", Reply("d", friend), table.Id);
            Assert.True(Harness.RunUntil(() => Harness.Shows("TypeCards: Pair")));
            other.Disconnect();
        }
    }
}
