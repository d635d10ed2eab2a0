using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class HiloTests
    {
        private static int RoomId
        {
            get { return ServerConnection.Instance.sfs.LastJoinedRoom.Id; }
        }

        /// <summary>From the new lobby, the game's tile seats the user at a table of the game.</summary>
        private static void ToGame(string groupId, string scene)
        {
            Harness.LoginAsGuest();
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup(groupId);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == scene));
            Assert.True(Harness.RunUntil(() => Harness.Received("extension getRoomStatus") && Harness.Received("extension getHistory")));
            // A condition that never holds makes RunUntil step frames for 0.2 s of wall time. This
            // lets the replies to those requests be handled before the test acts.
            Harness.RunUntil(() => false, 0.2);
        }

        /// <summary>Lets this many seconds of game time pass.</summary>
        private static void Wait(float seconds)
        {
            // One step per 1/60 s of game time, so Wait(5) runs 300 steps. The extra 0.1 s of
            // stepping below adds frames, so at least the given game time passes.
            for (int i = 0; i < seconds * 60; i++)
            {
                Engine.Step(1f / 60f);
                System.Threading.Thread.Sleep(1);
            }
            Harness.RunUntil(() => false, 0.1);
        }

        /// <summary>Pushes a round message to the user's table.</summary>
        private static void Push(string cmd, SFSObject data)
        {
            // Wraps the data in the err_code 0 envelope from Reply and sends it only to the user's
            // current room.
            Harness.Game.Push(cmd, Reply(data), RoomId);
        }

        /// <summary>finishGame: the dice, the winning doors (rate 1) and, for the user, what it earned.</summary>
        private static SFSObject Finish(int[] dice, int[] doorsWon, long moneyEarn, int door, long money)
        {
            // Every door in doorsWon becomes a win entry with rate 1.
            SFSArray doorWin = new SFSArray();
            foreach (int d in doorsWon)
            {
                doorWin.AddSFSObject(Obj("door", d, "rate", 1));
            }
            SFSArray bets = new SFSArray();
            // Exactly one bet entry, with count 1, made by the logged-in account on the given
            // door. For example, Finish({4,5,6}, {0}, 100000, 0, 100000) gives dice 4,5,6, door 0
            // winning, and a bet of 100,000 on door 0 that earned 100,000.
            bets.AddSFSObject(Obj("userId", Harness.Me.UserId, "door", door, "money", money, "count", 1));
            SFSArray endBet = new SFSArray();
            endBet.AddSFSObject(Obj("userId", Harness.Me.UserId, "moneyEarn", moneyEarn, "bettingInfo", bets));
            return Obj("cdices", Ints(dice), "doorWin", doorWin, "endBet", endBet);
        }

        private static string BetShown(int door)
        {
            // Reads the bet amount as the door's view formats it, with thousands separators, so
            // 1000 shows as "1,000".
            return HiloMoneyBetManager.Instance.listMoneyBetView[door].GetComponent<BetViewMoneyController>().tx_viewMoney.text;
        }

        private static void AssertNoException()
        {
            // The log is filled from Engine.LineLogged under this same lock, so it is read under
            // the lock too.
            lock (Harness.Log)
            {
                Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
            }
        }

        [Fact]
        public void AHiloRoundTakesBetsRevealsTheDiceAndSaysWhatTheUserWon()
        {
            ToGame("hilo", "HiloScene");
            HiloGameState state = Engine.Find<HiloGameState>();
            Push("startGame", Obj("time", 20000));
            // Betting is tried 5 s after startGame. The late-joiner test below shows that a tap
            // made earlier in the round sends nothing.
            Wait(5);
            // Chip 1 bets 1000 per tap, as the sendBetInfo checked below shows.
            Engine.Find<HiloMustyManager>().onClickChangeMusty(1);
            state.onClickPit(2);
            Assert.True(Harness.RunUntil(() => Harness.Received("extension sendBetInfo {\"money\":1000,\"door\":2,\"count\":1}")));
            Assert.True(Harness.RunUntil(() => BetShown(2) == "1,000"));
            // Double repeats the bet already on the table, so door 2 goes from 1,000 to 2,000.
            state.onClickDouble();
            Assert.True(Harness.RunUntil(() => BetShown(2) == "2,000"));
            state.onClickCancel();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension todrawBetInfo") && Harness.Me.Money == 100000));
            Assert.Equal("0", BetShown(2));
            Engine.Find<HiloMustyManager>().onClickChangeMusty(4);
            state.onClickPit(0);
            // Chip 4 is all-in. It sends allInBet with only the door, and the view shows the whole
            // balance, 100,000.
            Assert.True(Harness.RunUntil(() => Harness.Received("extension allInBet {\"door\":0}") && BetShown(0) == "100,000"));
            // 5 + 18 = 23 s after a startGame with time 20000, so the round's betting time is over
            // before finishGame arrives.
            Wait(18);
            Push("finishGame", Finish(new[] { 4, 5, 6 }, new[] { 0 }, 100000, 0, 100000));
            BowlController bowl = state.bowl.GetComponent<BowlController>();
            // Die faces are stored by value minus one, so the third die, a 6, must show
            // listFaceDice[5]. The face sprite sits on the die's first child.
            Assert.True(Harness.RunUntil(() => bowl.listDice[2].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite == bowl.listFaceDice[5], 5));
            Assert.True(Harness.RunUntil(() => Harness.Shows("+100000"), 15));
            // Only door 0 won, so only its win marker is lit.
            Assert.True(state.listGateWin[0].GetComponent<SpriteRenderer>().enabled && !state.listGateWin[1].GetComponent<SpriteRenderer>().enabled);
            HistoryManager history = state.img_history.GetComponent<HistoryManager>();
            // The history strip gets one image per die. Its third child shows the 6 as
            // listSpriteDice[5].
            Assert.True(Harness.RunUntil(() => history.transform.GetChild(2).GetComponent<Image>().sprite == history.listSpriteDice[5]));
            Push("startGame", Obj("time", 20000));
            Wait(5);
            // The balance is set to 200,000 before rebet. Rebet must then send the last round's
            // all-in of 100,000 on door 0 as a plain sendBetInfo with count 1.
            Harness.Game.SetUserVariable(Harness.Me.Name, "money", 200000.0);
            state.onClickReBet();
            Assert.True(Harness.RunUntil(() => Harness.Received("extension sendBetInfo {\"money\":100000,\"door\":0,\"count\":1}")));
            DeckMenu.Instance.OnQuitClick();
            // Quitting during a round first shows the reserved-exit notice. Leaving for the lobby
            // and sending requestExitRoom come after it.
            Assert.True(Harness.Shows("You have reserved exit room"));
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Assert.True(Harness.Received("extension requestExitRoom"));
            AssertNoException();
        }

        [Fact]
        public void ABauCuaRoundOpensBettingSoonerAndShowsItsDiceFacesAndTheLoss()
        {
            ToGame("baucua", "BauCuaScene");
            BauCuaGameState state = Engine.Find<BauCuaGameState>();
            Push("startGame", Obj("time", 25000));
            // Only 2 s after startGame, where Hilo needed 5 s, a bet is already accepted.
            Wait(2);
            // With no chip chosen, one tap bets 500.
            state.onClickPit(5);
            Assert.True(Harness.RunUntil(() => Harness.Received("extension sendBetInfo {\"money\":500,\"door\":5,\"count\":1}")));
            Assert.True(Harness.RunUntil(() => BetShown(5) == "500"));
            Engine.Find<HiloMustyManager>().onClickChangeMusty(4);
            state.onClickPit(0);
            // The all-in chip takes the balance left after the 500 already bet: 100,000 − 500 =
            // 99,500.
            Assert.True(Harness.RunUntil(() => BetShown(0) == "99,500"));
            // Door 0 wins, but the user's only bet in the finish data is 500 on door 5, so it
            // earned −500. No wait comes first: finishGame is pushed while betting is still open.
            Push("finishGame", Finish(new[] { 1, 3, 6 }, new[] { 0 }, -500, 5, 500));
            Assert.True(Harness.RunUntil(() => Harness.Shows("-500"), 15));
            BowlBaucuaController bowl = state.bowl.GetComponent<BowlBaucuaController>();
            // Unlike Hilo, the face sprite is on the die itself. Dice 3 and 6 map to
            // listFaceDice[2] and [5].
            Assert.Same(bowl.listFaceDice[2], bowl.listDice[1].GetComponent<SpriteRenderer>().sprite);
            Assert.Same(bowl.listFaceDice[5], bowl.listDice[2].GetComponent<SpriteRenderer>().sprite);
            AssertNoException();
        }

        [Fact]
        public void ATableJoinedAfterARoundShowsItsLastRollInTheHistoryStrip()
        {
            Harness.LoginAsGuest();
            Sfs2X.SmartFox other = SeatOther(Servers.Accounts.Create("guest"), "hilo");
            // The round ends in the other user's room before the user arrives. The tile must then
            // seat the user in that same room, which is checked below.
            Harness.Game.Push("finishGame", Reply(Finish(new[] { 2, 2, 5 }, new[] { 1 }, 0, 1, 100)), other.LastJoinedRoom.Id);
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloScene"));
            Assert.Equal(other.LastJoinedRoom.Id, RoomId);
            HistoryManager history = Engine.Find<HiloGameState>().img_history.GetComponent<HistoryManager>();
            // Dice 2,2,5 give three history images: the first shows listSpriteDice[1] and the
            // third shows [4].
            Assert.True(Harness.RunUntil(() => history.transform.childCount == 3));
            Assert.Same(history.listSpriteDice[1], history.transform.GetChild(0).GetComponent<Image>().sprite);
            Assert.Same(history.listSpriteDice[4], history.transform.GetChild(2).GetComponent<Image>().sprite);
        }

        [Fact]
        public void BeyondTheRoomsMaxBetATapShowsTheMaxBetPopupAndSendsNothing()
        {
            Harness.LoginAsGuest();
            Harness.Game.DiceMaxBet = 1;
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloScene" && Harness.Received("extension getRoomStatus")));
            Harness.RunUntil(() => false, 0.2);
            Push("startGame", Obj("time", 20000));
            Wait(5);
            HiloGameState state = Engine.Find<HiloGameState>();
            // The first tap still sends a bet. The second tap, which would go past the room's max
            // bet, must only show the popup, formatted with the limit 1.
            state.onClickPit(1);
            Assert.True(Harness.RunUntil(() => Harness.Received("extension sendBetInfo")));
            state.onClickPit(1);
            Assert.True(Harness.Shows(string.Format(HiloPopupManager.Instance.msgDefaultMaxBet, 1)));
            // After 0.3 s more of stepping there must still be exactly one sendBetInfo, so the
            // refused tap sent nothing late.
            Harness.RunUntil(() => false, 0.3);
            lock (Harness.Game.Received)
            {
                Assert.Single(Harness.Game.Received, r => r.StartsWith("extension sendBetInfo"));
            }
        }

        /// <summary>Another user at the table, then the user itself, from the lobby.</summary>
        private static Sfs2X.SmartFox ToGameWithOther(string groupId, string scene)
        {
            Harness.LoginAsGuest();
            Sfs2X.SmartFox other = SeatOther(Servers.Accounts.Create("guest"), groupId);
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup(groupId);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == scene));
            // Both clients must be in the same room. Otherwise the seat lookups below find no seat
            // for the other user.
            Assert.Equal(other.LastJoinedRoom.Id, RoomId);
            Harness.RunUntil(() => false, 0.3);
            return other;
        }

        /// <summary>The other user's id in the user's room.</summary>
        private static int IdOf(Sfs2X.SmartFox other)
        {
            // The id is looked up in the user's own copy of the room's user list. First throws if
            // the other user is not in that list yet.
            return ServerConnection.Instance.sfs.LastJoinedRoom.UserList.First(u => u.Name == other.MySelf.Name).Id;
        }

        /// <summary>The seat that shows the other user.</summary>
        private static PlayerController SeatOf(Sfs2X.SmartFox other)
        {
            int id = IdOf(other);
            // Hilo seats are found through HiloGameController. Any other scene is taken to be
            // BauCua and uses PlayerBauCuaController.
            GameObject seat = Engine.ActiveSceneName == "HiloScene" ? Engine.Find<HiloGameController>().getUserById(id)
                : Engine.Find<PlayerBauCuaController>().getUserById(id);
            return seat.GetComponent<PlayerController>();
        }

        [Fact]
        public void TheInvitePanelListsOnlineUsersAndSendsTheInvitation()
        {
            Harness.LoginAsGuest();
            Servers.Account friend = Servers.Accounts.Create("guest");
            // The friend is logged in on its own client but sits at no table. The invite panel
            // must still list it.
            Sfs2X.SmartFox other = Harness.LoginOther(friend);
            Sfs2X.Entities.Invitation.Invitation received = null;
            other.AddEventListener(Sfs2X.Core.SFSEvent.INVITATION, e => received = (Sfs2X.Entities.Invitation.Invitation)e.Params["invitation"]);
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloScene"));
            InviteController invite = InviteController.Instance;
            invite.onClickShowAddFriend();
            // The list shows the friend's full name, or its login name when it has none. Opening
            // the list has sent getUsersSuggest with a money field.
            Assert.True(Harness.RunUntil(() => Harness.Shows(friend.FullName ?? friend.Name)));
            Assert.True(Harness.Received("extension getUsersSuggest {\"money\":"));
            invite.onClickInviteUser(friend.Name);
            Assert.True(Harness.RunUntil(() => received != null));
            // The invitation carries the user's room id as a long.
            Assert.Equal(RoomId, (int)received.Params.GetLong("roomId"));
        }

        [Fact]
        public void PhrasesEmojiAndAThrownEmojiGoBetweenTwoPlayersAtTheTable()
        {
            Sfs2X.SmartFox other = ToGameWithOther("hilo", "HiloScene");
            string said = null;
            other.AddEventListener(Sfs2X.Core.SFSEvent.PUBLIC_MESSAGE, e => said = (string)e.Params["message"]);
            SFSObject phrase = new SFSObject();
            phrase.PutInt("type", 1);
            phrase.PutInt("value", 2);
            // A phrase message carries type 1 and the phrase index in value, with the phrase text
            // as the message. The other user's seat must show that text in its chat bubble.
            other.Send(new Sfs2X.Requests.PublicMessageRequest(ChatConstantData.listContentChat[2], phrase, other.LastJoinedRoom));
            PlayerController seat = SeatOf(other);
            Assert.True(Harness.RunUntil(() => seat.img_chat_msg.transform.GetChild(0).GetComponent<Text>().text == ChatConstantData.listContentChat[2]));
            SFSObject emoji = new SFSObject();
            emoji.PutInt("type", 0);
            emoji.PutInt("value", 0);
            // An emoji is type 0 with the emoji index, sent as the text "emoji". Its prefab clone
            // appears on the table.
            other.Send(new Sfs2X.Requests.PublicMessageRequest("emoji", emoji, other.LastJoinedRoom));
            Assert.True(Harness.RunUntil(() => Harness.Shows("listEmojiPrefab0(Clone)")));
            TabController tabs = Engine.Find<TabController>();
            tabs.bt_chat.GetComponent<Button>().onClick.Invoke();
            // The chat tab builds one button per entry in ChatConstantData.listContentChat.
            Assert.True(Harness.RunUntil(() => Engine.Find<ContentChat>().transform.childCount == ChatConstantData.listContentChat.Count));
            Engine.Find<ContentChat>().transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            // Tapping the first phrase button sends phrase 0, and the other client receives it as
            // a public message.
            Assert.True(Harness.RunUntil(() => said == ChatConstantData.listContentChat[0]));
            tabs.bt_emoticon.GetComponent<Button>().onClick.Invoke();
            Engine.Find<ContentEmoji>().transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Assert.True(Harness.RunUntil(() => said == "emoji"));
            // The emoji shown earlier removes itself after a while. This waits for that to happen.
            Assert.True(Harness.RunUntil(() => !Harness.Shows("listEmojiPrefab0(Clone)")));
            seat.ViewUserInfo();
            // Throwing an emoji at another player starts from that player's info panel and is sent
            // as "emojimove".
            Engine.Find<ContentEmojiOtherPlayer>().transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Assert.True(Harness.RunUntil(() => said == "emojimove"));
            AssertNoException();
        }

        [Fact]
        public void AnEmojiThrownAcrossAWideTableArrivesAndASeatShowsTheLastMoneyCounted()
        {
            Sfs2X.SmartFox other = ToGameWithOther("hilo", "HiloScene");
            PlayerController seat = SeatOf(other);
            // Puts the other seat's avatar 100 units to the right of the user's own avatar. The
            // thrown emoji then has a long way to travel and must still arrive and be removed. Its
            // clone name is checked as the prefab spells it.
            seat.img_avatar.transform.position = Engine.Find<ChatController>().player.GetComponent<PlayerController>().img_avatar.transform.position + new Vector3(100, 0, 0);
            seat.ViewUserInfo();
            Engine.Find<ContentEmojiOtherPlayer>().transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Assert.True(Harness.RunUntil(() => Harness.Shows("listEmojiMoveOrefab0(Clone)")));
            Assert.True(Harness.RunUntil(() => !Harness.Shows("listEmojiMoveOrefab0(Clone)")));
            seat.updateMoneyWithAnimation(1000000);
            Engine.Step(1f / 60f);
            // Two counted money updates come one frame apart. After the counting, the label must
            // hold the last value, 999,999, with "$ " and separators, not the first.
            seat.updateMoneyWithAnimation(999999);
            Harness.RunUntil(() => false, 0.5);
            Assert.Equal("$ 999,999", seat.transform.GetChild(0).Find("panel_player_money").Find("tx_player_money").GetComponent<Text>().text);
        }

        [Fact]
        public void TappingAnotherPlayerOpensTheirInfo()
        {
            Sfs2X.SmartFox other = ToGameWithOther("baucua", "BauCuaScene");
            SeatOf(other).ViewUserInfo();
            Servers.Account them = Servers.Accounts.Find(a => a.Name == other.MySelf.Name);
            // The panel shows the account's name and its game user id. IdSFSUserSelect keeps the
            // SmartFox user id, which is a different number.
            Assert.Equal(them.FullName ?? them.Name, UserInfo.Instance.textName.text);
            Assert.Equal(them.UserId.ToString(), UserInfo.Instance.textID.text);
            Assert.Equal(other.MySelf.Id, UserInfo.Instance.IdSFSUserSelect);
        }

        [Fact]
        public void TheMenuReservesAndCancelsTheExitAndSaysTheRulesAreComingSoon()
        {
            ToGame("baucua", "BauCuaScene");
            DeckMenu menu = DeckMenu.Instance;
            // The BauCua scene opens the deck menu through PlayerBauCuaController.
            Engine.Find<PlayerBauCuaController>().onClickSettingDeck();
            Assert.True(menu.isShow);
            menu.OnRuleClick();
            Assert.True(Harness.Shows("Coming soon"));
            menu.OnQuitClick();
            // Reserving the exit changes the quit button's label to the cancel label.
            Assert.Equal("Không Thoát", menu.textButtonQuit.text);
            // No further tap is needed: the reserved exit takes the user to the lobby and sends
            // requestExitRoom.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene" && Harness.Received("extension requestExitRoom")));
        }

        [Fact]
        public void AServerNoticeScrollsInAtTheTable()
        {
            ToGame("hilo", "HiloScene");
            SFSObject notice = new SFSObject();
            notice.PutUtfString("content", "Maintenance at midnight");
            // Push wraps the notice in the reply envelope. The scene must show the content field
            // as scrolling text.
            Push("notifyIngame", notice);
            Assert.True(Harness.RunUntil(() => Harness.Shows("Maintenance at midnight")));
        }

        [Fact]
        public void ALateJoinerToAHiloRoundWaitsUntilTheBowlIsDoneBeforeBetting()
        {
            Harness.LoginAsGuest();
            Sfs2X.SmartFox other = SeatOther(Servers.Accounts.Create("guest"), "hilo");
            // The round starts in the other user's room before the user joins, so the user arrives
            // in the middle of it.
            Harness.Game.Push("startGame", Reply(Obj("time", 20000)), other.LastJoinedRoom.Id);
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloScene"));
            HiloGameState state = Engine.Find<HiloGameState>();
            // 1 s after the scene opens the bowl is still running, so the tap must send nothing.
            Wait(1);
            state.onClickPit(1);
            Harness.RunUntil(() => false, 0.3);
            Assert.False(Harness.Received("extension sendBetInfo"));
            // 4 s after entering, betting is open and the same tap sends a bet.
            Wait(3);
            state.onClickPit(1);
            Assert.True(Harness.RunUntil(() => Harness.Received("extension sendBetInfo")));
        }

        [Fact]
        public void ChoosingAnotherChipShowsTheOldOneWithItsNormalSpriteAndTheNewOneSelected()
        {
            ToGame("hilo", "HiloScene");
            HiloMustyManager chips = Engine.Find<HiloMustyManager>();
            // Chip 2 is worth 5000. Sprites are indexed one past the chip: chip 0, the chip chosen
            // before, returns to listSpriteMustyNormal[1], and chip 2 takes
            // listSpriteMustySelect[3].
            chips.onClickChangeMusty(2);
            Assert.Equal(5000, chips.moneySelectCurrent);
            Assert.Same(chips.listSpriteMustyNormal[1], chips.listButtonMustyChip[0].GetComponent<Image>().sprite);
            Assert.Same(chips.listSpriteMustySelect[3], chips.listButtonMustyChip[2].GetComponent<Image>().sprite);
            chips.onClickChangeMusty(4);
            // All-in has its own pair of sprites, and deselecting chip 2 gives it back
            // listSpriteMustyNormal[3].
            Assert.Same(chips.spriteAllInSelect, chips.listButtonMustyChip[4].GetComponent<Image>().sprite);
            Assert.Same(chips.listSpriteMustyNormal[3], chips.listButtonMustyChip[2].GetComponent<Image>().sprite);
        }

        [Fact]
        public void TheAllInChipTakesTheBalanceAfterARoundAndANewDrawOfTheChipsLeavesItUnselected()
        {
            ToGame("hilo", "HiloScene");
            HiloMustyManager chips = Engine.Find<HiloMustyManager>();
            Push("startGame", Obj("time", 20000));
            Wait(5);
            chips.onClickChangeMusty(4);
            // The all-in chip's value is the whole balance, 100,000 here.
            Assert.Equal(100000, chips.moneySelectCurrent);
            Wait(18);
            // The balance becomes 150,000 before finishGame. After the round, the all-in chip must
            // follow it while staying selected as chip 4.
            Harness.Game.SetUserVariable(Harness.Me.Name, "money", 150000.0);
            Push("finishGame", Finish(new[] { 4, 5, 6 }, new[] { 0 }, 0, 1, 1000));
            Assert.True(Harness.RunUntil(() => chips.moneySelectCurrent == 150000, 15));
            Assert.Equal(4, chips.indexBTSelect);
            // A new draw of the chips for 150,000 returns the selection to chip 0. It also gives
            // the all-in button its normal sprite and a scale of 1.
            chips.processMustyByChip(150000);
            Assert.Equal(0, chips.indexBTSelect);
            Assert.Same(chips.spriteAllInNormal, chips.listButtonMustyChip[4].GetComponent<Image>().sprite);
            Assert.Equal(new Vector3(1, 1, 1), chips.listButtonMustyChip[4].transform.localScale);
        }

        [Theory]
        [InlineData("hilo", "HiloScene")]
        [InlineData("baucua", "BauCuaScene")]
        public void APlayerWhoTakesAFreedSeatBesideMoreThanEightOthersIsFoundAtThatSeat(string groupId, string scene)
        {
            Harness.LoginAsGuest();
            // Nine other users fill the table before the user joins, ten in the room in all.
            Sfs2X.SmartFox[] others = new Sfs2X.SmartFox[9];
            for (int i = 0; i < others.Length; i++)
            {
                others[i] = SeatOther(Servers.Accounts.Create("guest"), groupId);
            }
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup(groupId);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == scene));
            Harness.RunUntil(() => false, 0.3);
            // Picks the first other user seated at index 8 or below. That seat is freed and then
            // taken by a newly seated user.
            Sfs2X.SmartFox leaving = others.First(o => SeatOf(o).IndexSeat <= 8);
            int seat = SeatOf(leaving).IndexSeat;
            leaving.Send(new Sfs2X.Requests.LeaveRoomRequest(leaving.LastJoinedRoom));
            // The next user must not be seated until the user's client has dropped the leaver from
            // its room list.
            Assert.True(Harness.RunUntil(() => !ServerConnection.Instance.sfs.LastJoinedRoom.UserList.Any(u => u.Name == leaving.MySelf.Name)));
            Sfs2X.SmartFox joining = SeatOther(Servers.Accounts.Create("guest"), groupId);
            Assert.True(Harness.RunUntil(() => ServerConnection.Instance.sfs.LastJoinedRoom.UserList.Any(u => u.Name == joining.MySelf.Name)));
            Harness.RunUntil(() => false, 0.2);
            PlayerController joined = SeatOf(joining);
            // The newcomer must take the freed seat index. The controller's position for its id
            // must also match where that seat stands.
            Assert.Equal(seat, joined.IndexSeat);
            Vector3 pos = scene == "HiloScene" ? Engine.Find<HiloGameController>().getPosUserById(IdOf(joining))
                : Engine.Find<PlayerBauCuaController>().getPosUserById(IdOf(joining));
            Assert.Equal(joined.transform.position, pos);
        }
    }
}
