/*
 * Drives the old lobby and the screens reached from it through a test harness, in xUnit facts that
 * each log in, move between scenes, act on controller fields and buttons, and assert on the text
 * and state that come back. Most facts start from Harness.ToOldLobby. The room browser facts go
 * through ToRoomBrowser, which seeds tables in a group on the game server before subscribing. The
 * buddy facts use FriendAsking and ToBuddies. Server effects are checked in three ways: through
 * what the client shows, through requests matched with Harness.Received, or through a second
 * SmartFox session logged in as another account. Waiting is done by Harness.RunUntil, either on a
 * condition or with a never-true predicate and a time span that only lets frames run.
 */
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

namespace Tests
{
    /// <summary>
    /// State lives in harness singletons such as Harness, Engine and ServerConnection.Instance, so
    /// each fact sets up its own login and scene before acting.
    /// </summary>
    public class OldLobbyTests
    {
        /// <summary>Opens the old lobby, then the room browser of a game (a VIP-1 user, so that it is not
        /// auto-joined), with that money and the tables given as {stake, seats} already in the game's group.</summary>
        private static GameLobbyController ToRoomBrowser(string groupId, double money, params int[] tables)
        {
            Harness.ToOldLobby();
            Harness.Game.SetUserVariable(Harness.Me.Name, "vip", 1);
            Harness.Game.SetUserVariable(Harness.Me.Name, "money", money);
            // The tables array is read in pairs of stake and seats. For 100, 5, 1000, 9 the loop
            // makes a 5-seat table needing 100 and a 9-seat table needing 1000. A trailing odd
            // value is skipped because i + 1 must stay in range, and an empty array creates no
            // tables.
            for (int i = 0; i + 1 < tables.Length; i += 2)
            {
                // The seat count goes in the fourth argument, and the stake travels as the room
                // variable moneyReq built by Table.
                Harness.Game.CreateRoom(groupId, null, true, tables[i + 1], Table(tables[i]), false);
            }
            // A predicate that is never true turns RunUntil into a plain 0.2-second wait, so the
            // user variables and rooms set above reach the client before the lobby subscribes.
            Harness.RunUntil(() => false, 0.2);
            // Subscribing through the lobby controller, as a tap would, is what loads
            // GameLobbyScene; the assert stops the test if that scene is not reached.
            Engine.Find<LobbySceneController>().OnClickSubcribeRoomGroup(groupId);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "GameLobbyScene"));
            // A second short wait lets the browser build its table rows before the caller reads
            // contentPanel.
            Harness.RunUntil(() => false, 0.2);
            return Engine.Find<GameLobbyController>();
        }

        /// <summary>
        /// Builds the room variables for a seeded table, holding only moneyReq, the stake a player
        /// must cover to sit down.
        /// </summary>
        private static SFSObject Table(int stake)
        {
            SFSObject vars = new SFSObject();
            vars.PutInt("moneyReq", stake);
            return vars;
        }

        /// <summary>
        /// Reads the rows a list has built: each direct child of panel, in sibling order, mapped to
        /// its component of type T, or null for a child without one.
        /// </summary>
        private static T[] Rows<T>(Transform panel) where T : Component
        {
            return panel.Cast<Transform>().Select(t => t.GetComponent<T>()).ToArray();
        }

        /// <summary>
        /// Fires the same handler a tap would, by calling the Button's pointer-click on the same
        /// object with no event data.
        /// </summary>
        private static void Click(Component c)
        {
            c.GetComponent<Button>().OnPointerClick(null);
        }

        // ---- J12 the old lobby ----------------------------------------------------------------------------

        [Fact]
        public void TheOldLobbyShowsTheProfileTheHighlightedGamesAndNoShopForANonMauUser()
        {
            Harness.ToOldLobby();
            LobbySceneController lobby = Engine.Find<LobbySceneController>();
            // The name label carries the account's full name rather than the login name.
            Assert.Equal(Harness.Me.FullName, lobby.textPlayerName.text);
            GameItemScript[] tiles = Rows<GameItemScript>(lobby.listGameContentPanel);
            Assert.Equal(8, tiles.Length);
            // Of the eight game tiles only the first is highlighted.
            Assert.Equal(new[] { true, false, false, false, false, false, false, false }, tiles.Select(t => t.highlight.activeSelf));
            // A user without isMau set gets the bottom bar variant without the shop.
            Assert.True(lobby.bottomBarNoShop.activeSelf);
            Assert.False(lobby.bottomBar.activeSelf);
        }

        [Fact]
        public void AMauUserOutsideVietnamGetsTheShopBar()
        {
            // Logs in without passing through the old lobby, so isMau is set before HiloLobbyScene
            // first loads.
            Harness.LoginAsGuest();
            Harness.Game.SetUserVariable(Harness.Me.Name, "isMau", true);
            Harness.RunUntil(() => false, 0.2);
            // The scene is loaded only after the 0.2-second wait, so the flag is already on the
            // client when the lobby picks its bottom bar.
            Engine.LoadScene("HiloLobbyScene");
            Harness.RunUntil(() => false, 0.2);
            Assert.True(Engine.Find<LobbySceneController>().bottomBar.activeSelf);
            Assert.False(Engine.Find<LobbySceneController>().bottomBarNoShop.activeSelf);
        }

        [Fact]
        public void TheOldLobbyTakesTheUserBackToTheTableItsLastSessionEndedIn()
        {
            Harness.LoginAsGuest();
            // Creates a 5-seat 9k table with stake 100 and joins it through the joinRoom
            // extension, which moves the client into Game9KScene.
            int roomId = Harness.Game.CreateRoom("9k", null, true, 5, Table(100), false);
            SFSObject join = new SFSObject();
            join.PutInt("roomId", roomId);
            ServerConnection.Instance.sfs.Send(new ExtensionRequest("joinRoom", join));
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "Game9KScene"));
            // Harness.Start(true) restarts the app while the user sits at the table. The next
            // asserts check that the client comes back to ListGameScene with IsLastJoinedRoom set.
            Harness.Start(true);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Assert.True(ServerConnection.Instance.IsLastJoinedRoom);
            // With that flag set, opening the old lobby sends autoJLR and returns the user to the
            // same room id instead of staying on the lobby.
            Engine.LoadScene("HiloLobbyScene");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "Game9KScene"));
            Assert.True(Harness.Received("extension autoJLR"));
            Assert.Equal(roomId, ServerConnection.Instance.sfs.LastJoinedRoom.Id);
        }

        [Fact]
        public void AVipUsersNameMovesOnceToMakeRoomForTheVipIcon()
        {
            Harness.LoginAsGuest();
            // VIP level 2 is expected to pick vipIconSprites[1], one below the level.
            Harness.Game.SetUserVariable(Harness.Me.Name, "vip", 2);
            Assert.True(Harness.RunUntil(() => ServerConnection.Instance.GetUserVip() == 2));
            Engine.LoadScene("HiloLobbyScene");
            LobbySceneController lobby = Engine.Find<LobbySceneController>();
            // Three distinct 1x1 sprites are appended so the chosen icon can be matched by
            // reference. This runs right after LoadScene, before RunUntil lets any frame run.
            for (int i = 0; i < 3; i++)
            {
                lobby.vipIconSprites.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
            }
            // The name's position is read before any frame runs, as the baseline for the shift.
            Vector3 name = lobby.textPlayerName.transform.localPosition;
            Assert.True(Harness.RunUntil(() => lobby.imageVipIcon.sprite == lobby.vipIconSprites[1]));
            // The extra wait gives the lobby time to move the name again. The next assert
            // therefore checks for a single 20-unit shift along x, not a repeated one.
            Harness.RunUntil(() => false, 0.2);
            Assert.True(lobby.imageVipIcon.gameObject.activeSelf);
            Assert.Equal(name + new Vector3(20, 0, 0), lobby.textPlayerName.transform.localPosition);
        }

        [Fact]
        public void ATableGoneSinceTheLastSessionIsSaidAndTheLoadingLifts()
        {
            Harness.LoginAsGuest();
            // The flag is set directly, with no table joined in this session, so autoJLR has no
            // room to return to.
            ServerConnection.Instance.IsLastJoinedRoom = true;
            Engine.LoadScene("HiloLobbyScene");
            Assert.True(Harness.RunUntil(() => Harness.Shows("No table to go back to")));
            Assert.True(Harness.Received("extension autoJLR"));
            // IsLoading is a helper of NewLobbyTests. After the notice, the loading panel must be
            // lifted and the scene must stay on the lobby.
            Assert.False(NewLobbyTests.IsLoading(Engine.Find<LobbySceneController>().panelLoading));
            Assert.Equal("HiloLobbyScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void AGameTheOldLobbyDoesNotKnowLiftsTheLoading()
        {
            Harness.ToOldLobby();
            LobbySceneController lobby = Engine.Find<LobbySceneController>();
            // The click raises the loading panel at once; within 0.5 seconds it must come down
            // again with no scene change.
            lobby.OnClickSubcribeRoomGroup("xocdia");
            Assert.True(NewLobbyTests.IsLoading(lobby.panelLoading));
            Assert.True(Harness.RunUntil(() => !NewLobbyTests.IsLoading(lobby.panelLoading), 0.5));
            Assert.Equal("HiloLobbyScene", Engine.ActiveSceneName);
        }

        // ---- J15-J21 the room browser ---------------------------------------------------------------------

        [Fact]
        public void TheRoomBrowserListsTheTablesOfAStakeLevelAndJoinsOne()
        {
            // Seeds three 9k tables for a user holding 100000: stake 100 with 5 seats, 1000 with 9
            // seats, and 10000 with 5 seats.
            GameLobbyController browser = ToRoomBrowser("9k", 100000, 100, 5, 1000, 9, 10000, 5);
            // Before the slider is touched only the 1000 table is listed. Its stake is shown with
            // a thousands separator and its seats read 0/9.
            TableItemScript[] senior = Rows<TableItemScript>(browser.contentPanel);
            Assert.Equal(new[] { "1,000" }, senior.Select(r => r.tableMoneyJoin.text));
            Assert.Equal("0/9", senior[0].numOfPlayers.text);
            // Slider value 2 lists only the 10000 table and value 0 only the 100 table, so each
            // level here holds one of the seeded stakes.
            browser.sliderRoomLevel.value = 2;
            // The 0.1-second wait lets the list rebuild after the slider changes.
            Harness.RunUntil(() => false, 0.1);
            Assert.Equal("10,000", Rows<TableItemScript>(browser.contentPanel).Single().tableMoneyJoin.text);
            browser.sliderRoomLevel.value = 0;
            Harness.RunUntil(() => false, 0.1);
            TableItemScript junior = Rows<TableItemScript>(browser.contentPanel).Single();
            Assert.Equal("100", junior.tableMoneyJoin.text);
            // Clicking a row joins the room whose id the row keeps in tableId, and the asserts
            // compare that id with the room actually joined.
            Click(junior);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "Game9KScene"));
            Assert.Equal(junior.tableId, ServerConnection.Instance.sfs.LastJoinedRoom.Id);
        }

        [Fact]
        public void ATableOfTooHighAStakeIsGreyedOutAndJoiningItPromptsToBuyOrGetFreeChips()
        {
            // With money 500 and a table of stake 100, the row's button is disabled. The test
            // therefore calls JoinRoom directly to reach the prompt.
            GameLobbyController browser = ToRoomBrowser("9k", 500, 100, 5);
            TableItemScript table = Rows<TableItemScript>(browser.contentPanel).Single();
            Assert.False(table.GetComponent<Button>().interactable);
            browser.JoinRoom(table.tableId);
            Assert.True(Harness.RunUntil(() => Harness.Shows("Buy chip to continue")));
            // The negative button of the not-enough-money popup leads to the free chips offer (the
            // 5,000 chips text) while the browser stays open.
            browser.popupNotEnoughMoney.GetComponent<PopupCommonScript>().OnButtonNegativeClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("5,000 chips")));
            Assert.Equal("GameLobbyScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void QuickStartSeatsTheUserAtATableItsMoneyCovers()
        {
            // One 1000-stake table and 100000 chips leave quick start exactly one table to pick.
            GameLobbyController browser = ToRoomBrowser("9k", 100000, 1000, 5);
            int tableId = Rows<TableItemScript>(browser.contentPanel).Single().tableId;
            browser.OnQuickStartClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "Game9KScene"));
            Assert.Equal(tableId, ServerConnection.Instance.sfs.LastJoinedRoom.Id);
        }

        [Fact]
        public void QuickStartWithoutEnoughMoneyPromptsToBuyOrGetFreeChips()
        {
            // With no tables and 500 chips, quick start shows the buy prompt and the scene stays
            // GameLobbyScene.
            ToRoomBrowser("9k", 500).OnQuickStartClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("Buy chip to continue")));
            Assert.Equal("GameLobbyScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void CreatingATableUsesTheSuggestedStakesAndTheChosenSeats()
        {
            // No tables are seeded; shankoemee is the group whose create panel has the Shan seat
            // switch used below.
            GameLobbyController browser = ToRoomBrowser("shankoemee", 100000);
            // GetPivotInfo fetches the suggested stakes. The wait keys on the fifth button reading
            // 10K, the last of the five labels asserted next, where 1000 shows as 1K.
            browser.GetPivotInfo();
            CreateTableController create = browser.panelCreateTable.GetComponent<CreateTableController>();
            Assert.True(Harness.RunUntil(() => create.listButtons[4].GetComponent<CreateTableItemScript>().textChips.text == "10K"));
            Assert.Equal(new[] { "100", "500", "1K", "5K", "10K" }, create.listButtons.Select(b => b.GetComponent<CreateTableItemScript>().textChips.text));
            // The panel is opened before the seat switch is set; option 1 of the Shan switch
            // yields maxUser 7 in the request.
            create.panelTransition.TogglePanel();
            create.switchChoiseNumPlayerShan.GetComponent<SwitchPlayerNumberShanController>().onChangeSelect(1);
            // Button index 2 carries 1K. The createRoom request therefore holds money 1000,
            // maxUser 7 and isFast false, and the new room has 7 seats.
            create.listButtons[2].OnPointerClick(null);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ShanScene"));
            Assert.True(Harness.Received("extension createRoom {\"money\":1000,\"maxUser\":7,\"isFast\":false}"));
            Assert.Equal(7, ServerConnection.Instance.sfs.LastJoinedRoom.MaxUsers);
        }

        [Fact]
        public void TheCreatePanelShowsTheSeatSwitchOfTheRoomItIsShownIn()
        {
            // Between toggles the test waits 0.6 seconds so each open or close transition can run
            // before the panel is toggled again.
            GameLobbyController browser = ToRoomBrowser("9k", 100000);
            CreateTableController create = browser.panelCreateTable.GetComponent<CreateTableController>();
            SmartFox sfs = ServerConnection.Instance.sfs;
            // Leaving every joined room makes the panel open once with no last joined room; the
            // Exception check at the end covers that state.
            foreach (Room room in sfs.JoinedRooms)
            {
                sfs.Send(new LeaveRoomRequest(room));
            }
            Assert.True(Harness.RunUntil(() => sfs.LastJoinedRoom == null));
            create.panelTransition.TogglePanel();
            Harness.RunUntil(() => false, 0.6);
            create.panelTransition.TogglePanel();
            // Subscribing to 9k puts the client into a room of that group, which LastJoinedRoom
            // then reports.
            sfs.Send(new ExtensionRequest("subcribeGroup", Harness.Obj("groupId", "9k")));
            Assert.True(Harness.RunUntil(() => sfs.LastJoinedRoom != null && sfs.LastJoinedRoom.GroupId == "9k"));
            Harness.RunUntil(() => false, 0.6);
            create.panelTransition.TogglePanel();
            // Shown while in a 9k room, the panel uses the plain seat switch and hides the Shan
            // one.
            Assert.True(create.switchChoiseNumPlayer.activeSelf);
            Assert.False(create.switchChoiseNumPlayerShan.activeSelf);
            // Opening the panel in 9k raises the is-fast question, which is declined before moving
            // on to shankoemee.
            create.popupAsk9KIsFast.GetComponent<PopupCommonScript>().OnButtonNegativeClicked();
            Harness.RunUntil(() => false, 0.6);
            create.panelTransition.TogglePanel();
            sfs.Send(new ExtensionRequest("subcribeGroup", Harness.Obj("groupId", "shankoemee")));
            Assert.True(Harness.RunUntil(() => sfs.LastJoinedRoom.GroupId == "shankoemee"));
            Harness.RunUntil(() => false, 0.6);
            // Reopened while in shankoemee, the panel swaps which switch is visible.
            create.panelTransition.TogglePanel();
            Assert.False(create.switchChoiseNumPlayer.activeSelf);
            Assert.True(create.switchChoiseNumPlayerShan.activeSelf);
            create.switchChoiseNumPlayerShan.GetComponent<SwitchPlayerNumberShanController>().onChangeSelect(1);
            browser.GetPivotInfo();
            Assert.True(Harness.RunUntil(() => create.listButtons[4].GetComponent<CreateTableItemScript>().textChips.text == "10K"));
            create.listButtons[2].OnPointerClick(null);
            // The request matches the one in the previous fact, after the panel has gone through
            // no room and two groups.
            Assert.True(Harness.RunUntil(() => Harness.Received("extension createRoom {\"money\":1000,\"maxUser\":7,\"isFast\":false}")));
            // Harness.Log holds the client's log lines; none may mention an exception after the
            // steps above.
            Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void SearchingAnUnknownTableSaysSoAndAKnownOneIsJoined()
        {
            GameLobbyController browser = ToRoomBrowser("9k", 100000, 1000, 5);
            SearchTableScript search = browser.panelSearchTable.GetComponent<SearchTableScript>();
            // Id 999 has no seeded table, and the not-found notice quotes the id that was typed.
            search.inputTableId.text = "999";
            search.OnButtonSearchClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("Table 999 not found")));
            int tableId = Rows<TableItemScript>(browser.contentPanel).Single().tableId;
            // A real id taken from the list joins that table.
            search.inputTableId.text = tableId.ToString();
            search.OnButtonSearchClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "Game9KScene"));
        }

        [Fact]
        public void AcceptingAnInvitationJoinsTheInvitersTable()
        {
            GameLobbyController browser = ToRoomBrowser("9k", 100000, 1000, 5);
            int tableId = Rows<TableItemScript>(browser.contentPanel).Single().tableId;
            // A second account logs in on its own SmartFox connection and sits at the seeded table
            // first, so the invitation names a room with a user in it.
            Servers.Account friend = Servers.Accounts.Create("Friend");
            SmartFox other = Harness.LoginOther(friend);
            SFSObject join = new SFSObject();
            join.PutInt("roomId", tableId);
            other.Send(new ExtensionRequest("joinRoom", join));
            Assert.True(Harness.RunUntil(() => other.LastJoinedRoom != null));
            // The popup sentence is built from username, moneyUser and moneyRoom; roomId is put as
            // a long.
            SFSObject invite = new SFSObject();
            invite.PutLong("roomId", tableId);
            invite.PutInt("moneyRoom", 1000);
            invite.PutUtfString("username", friend.FullName);
            invite.PutDouble("moneyUser", 100000);
            other.Send(new Sfs2X.Requests.Game.JoinRoomInvitationRequest(other.LastJoinedRoom, new System.Collections.Generic.List<string> { Harness.Me.Name }, invite));
            Assert.True(Harness.RunUntil(() => Harness.Shows(friend.FullName + " (100000 chips) invites you to join the table bet 1000")));
            // Accepting joins the inviter's room, which then holds both users.
            Engine.Find<PopupCommonScript>().OnButtonPositiveClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "Game9KScene"));
            Assert.Equal(2, ServerConnection.Instance.sfs.LastJoinedRoom.UserCount);
            // Disconnecting keeps the second session from outliving the fact.
            other.Disconnect();
        }

        [Fact]
        public void BackLeavesTheGameGroupAndReturnsToTheGameList()
        {
            // Back sends unSubcribeGroup for 9k, and the client then holds no room list for that
            // group.
            ToRoomBrowser("9k", 100000, 1000, 5).OnBackClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Assert.True(Harness.Received("extension unSubcribeGroup {\"groupId\":\"9k\"}"));
            Assert.Empty(ServerConnection.Instance.sfs.GetRoomListFromGroup("9k"));
        }
        // ---- J34, J35 buddies -----------------------------------------------------------------------------

        /// <summary>Logs in another user, who asks the player to be friends.</summary>
        private static SmartFox FriendAsking(out Servers.Account friend)
        {
            // Each call creates a fresh account and its own connection, and the caller must
            // Disconnect the returned session.
            friend = Servers.Accounts.Create("Friend");
            SmartFox other = Harness.LoginOther(friend);
            SFSObject ask = new SFSObject();
            // addBuddy targets the player by numeric user id.
            ask.PutInt("userId", Harness.Me.UserId);
            other.Send(new ExtensionRequest("addBuddy", ask));
            return other;
        }

        private static BuddySceneScript ToBuddies()
        {
            // The friends button loads BuddyScene; the 0.2-second wait lets the request and buddy
            // lists fill before callers read them.
            Engine.Find<LobbySceneController>().OnButtonFriendClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "BuddyScene"));
            Harness.RunUntil(() => false, 0.2);
            return Engine.Find<BuddySceneScript>();
        }

        [Fact]
        public void AnAcceptedRequestMakesAnOnlineFriendToChatWith()
        {
            Harness.ToOldLobby();
            Servers.Account friend;
            SmartFox other = FriendAsking(out friend);
            string heard = null;
            // The listener is attached before anything is sent, so the buddy message can be caught
            // on the friend's side.
            other.AddEventListener(SFSBuddyEvent.BUDDY_MESSAGE, e => heard = (string)e.Params["message"]);
            BuddySceneScript buddies = ToBuddies();
            RequestItemScript request = Rows<RequestItemScript>(buddies.requestContentPanel).Single();
            Assert.Equal(friend.FullName, request.textName.text);
            // Click takes any component, so the accept button's Transform works; it looks up the
            // Button on the same object.
            Click(request.buttonAccept.transform);
            Assert.True(Harness.RunUntil(() => Rows<BuddyItemScript>(buddies.buddyContentPanel).Length == 1));
            BuddyItemScript row = Rows<BuddyItemScript>(buddies.buddyContentPanel).Single();
            // The friend is logged in, so the new row reads Online and shows no unread dot.
            Assert.Equal("Online", row.textStatus.text);
            Assert.False(row.imageRedDot.activeSelf);
            Assert.True(Harness.RunUntil(() => Rows<RequestItemScript>(buddies.requestContentPanel).Length == 0));
            Click(row.buttonChat.transform);
            buddies.inputFieldMsgChat.text = "hello";
            // ButtonSend is found by name among panelChat's children.
            Click(buddies.panelChat.transform.Find("ButtonSend"));
            Assert.True(Harness.RunUntil(() => heard == "hello"));
            // Shows is given a path of objects ending in a text. The sent line must appear in the
            // player's own chat box as well as reach the friend.
            Assert.True(Harness.RunUntil(() => Harness.Shows("messageChatBox/msgItemPrefab(Clone)/textMessage: hello")));
            other.Disconnect();
        }

        [Fact]
        public void AddingAUserByIdSendsThemARequestAndAnUnknownIdIsSaidToBeUnknown()
        {
            Harness.ToOldLobby();
            Servers.Account friend = Servers.Accounts.Create("Friend");
            SmartFox other = Harness.LoginOther(friend);
            bool notified = false;
            // notified is OR-ed, so any notiReqBuddy response sets it and later responses cannot
            // clear it.
            other.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => notified |= (string)e.Params["cmd"] == "notiReqBuddy");
            BuddySceneScript buddies = ToBuddies();
            buddies.inputFieldSearchId.text = friend.UserId.ToString();
            buddies.OnButtonAddFriendClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("A friend request was sent to " + friend.FullName)));
            Assert.True(Harness.RunUntil(() => notified));
            // An id with no user gets a notice quoting that id.
            buddies.inputFieldSearchId.text = "999";
            buddies.OnButtonAddFriendClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("User 999 not found")));
            other.Disconnect();
        }

        [Fact]
        public void SearchingAUserByIdListsThem()
        {
            Harness.ToOldLobby();
            // The account is created but never logged in, yet searching its id still lists it as a
            // single row.
            Servers.Account found = Servers.Accounts.Create("Found");
            BuddySceneScript buddies = ToBuddies();
            buddies.inputFieldSearchId.text = found.UserId.ToString();
            buddies.OnButtonSearchClicked();
            Assert.True(Harness.RunUntil(() => Rows<BuddyItemScript>(buddies.buddyContentPanel).Length == 1));
            Assert.Equal(found.FullName, Rows<BuddyItemScript>(buddies.buddyContentPanel).Single().textName.text);
        }

        [Fact]
        public void ADeniedRequestGoesAwayWithoutAFriend()
        {
            Harness.ToOldLobby();
            Servers.Account friend;
            SmartFox other = FriendAsking(out friend);
            BuddySceneScript buddies = ToBuddies();
            // Denying removes the request row and the red dot and leaves the player's buddy list
            // empty.
            Click(Rows<RequestItemScript>(buddies.requestContentPanel).Single().buttonDeny.transform);
            Assert.True(Harness.RunUntil(() => Rows<RequestItemScript>(buddies.requestContentPanel).Length == 0));
            Assert.False(buddies.imageRequestRedDot.activeSelf);
            Assert.Empty(ServerConnection.Instance.sfs.BuddyManager.BuddyList);
            other.Disconnect();
        }

        [Fact]
        public void ARemovedFriendLeavesBothLists()
        {
            Harness.LoginAsGuest();
            Servers.Account friend = Servers.Accounts.Create("Friend");
            // The friendship is made on the server before the app restarts, so the list loads from
            // scratch. The friend has never logged in, so the row shows Offline with chat
            // disabled.
            Harness.Game.MakeBuddies(Harness.Me.Name, friend.Name);
            Harness.Start(true);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Engine.LoadScene("HiloLobbyScene");
            Harness.RunUntil(() => false, 0.2);
            BuddySceneScript buddies = ToBuddies();
            BuddyItemScript row = Rows<BuddyItemScript>(buddies.buddyContentPanel).Single();
            Assert.Equal("Offline", row.textStatus.text);
            Assert.False(row.buttonChat.GetComponent<Button>().interactable);
            Click(row.buttonDelete.transform);
            Assert.True(Harness.RunUntil(() => Rows<BuddyItemScript>(buddies.buddyContentPanel).Length == 0));
            // After the delete, the friend logs in and loads their own list, which must be empty
            // too, so the removal holds on both sides.
            SmartFox other = Harness.LoginOther(friend);
            other.Send(new Sfs2X.Requests.Buddylist.InitBuddyListRequest());
            Harness.RunUntil(() => false, 0.3);
            Assert.Empty(other.BuddyManager.BuddyList);
            other.Disconnect();
        }

        [Fact]
        public void ANewFriendRequestRaisesTheLobbysBuddyBadge()
        {
            Harness.ToOldLobby();
            // The badge is checked through an object named notifyBuddyEvent being shown: off
            // before the request, on after, with IsNewBuddyNotice set.
            Assert.False(Harness.Shows("notifyBuddyEvent"));
            Servers.Account friend;
            SmartFox other = FriendAsking(out friend);
            Assert.True(Harness.RunUntil(() => Harness.Shows("notifyBuddyEvent")));
            Assert.True(LobbyManager.Instance.IsNewBuddyNotice);
            other.Disconnect();
        }

        // ---- J37, J38, J40, J43 gifts, sharing, top-up ----------------------------------------------------

        [Fact]
        public void TheDailyGiftShowsTheWeekAndGivesTodaysChipsOnce()
        {
            Harness.ToOldLobby();
            DailyLoginMain daily = Engine.Find<DailyLoginMain>();
            daily.open();
            // The wait keys on the seventh day's label, child 2 of its item, being filled in;
            // child 3 of each item holds the chip amount.
            Assert.True(Harness.RunUntil(() => daily.listDayGift[6].transform.GetChild(2).GetComponent<Text>().text == "Day 7"));
            Assert.True(daily.buttonReceive.gameObject.activeSelf);
            Assert.Equal("1,000 chips", daily.listDayGift[0].transform.GetChild(3).GetComponent<Text>().text);
            // Receiving adds 1,000 to the user's 100000, giving 101000, and closes the panel.
            daily.receive();
            Assert.True(Harness.RunUntil(() => Harness.Shows("You have received 1,000 chips")));
            Assert.False(daily.panelDailyLogin.activeSelf);
            Assert.Equal(101000, Harness.Me.Money);
            // After reloading the lobby and reopening the panel, the week is shown again without
            // the receive button, since today's gift is taken.
            Engine.LoadScene("HiloLobbyScene");
            Harness.RunUntil(() => false, 0.2);
            daily = Engine.Find<DailyLoginMain>();
            daily.open();
            Assert.True(Harness.RunUntil(() => daily.listDayGift[6].transform.GetChild(2).GetComponent<Text>().text == "Day 7"));
            Assert.False(daily.buttonReceive.gameObject.activeSelf);
        }

        [Fact]
        public void TimedFreeChipsAreGivenThenCountedDown()
        {
            Harness.ToOldLobby();
            FreeChipMain free = Engine.Find<FreeChipMain>();
            // Before taking, the panel offers 5,000 chips with the button shown.
            free.open();
            Assert.True(Harness.RunUntil(() => Harness.Shows("5,000 chips")));
            Assert.True(free.buttonGetFreeChip.gameObject.activeSelf);
            // 100000 plus 5,000 gives the 105000 asserted next.
            free.receive();
            Assert.True(Harness.RunUntil(() => Harness.Shows("You have received 5,000 chips")));
            Assert.Equal(105000, Harness.Me.Money);
            free.open();
            // Reopening right away shows a countdown starting 01:59:, just under two hours, and
            // the button is hidden.
            Assert.True(Harness.RunUntil(() => free.textCountDown.gameObject.activeSelf && free.textCountDown.text.StartsWith("01:59:")));
            Assert.False(free.buttonGetFreeChip.gameObject.activeSelf);
        }

        [Fact]
        public void AGiftCodeIsTakenOnce()
        {
            Harness.ToOldLobby();
            FreeChipMain free = Engine.Find<FreeChipMain>();
            // The first entry has spaces around the code and is accepted. The second entry,
            // without the spaces, is refused as already used, so both count as the same code
            // WELCOME.
            free.textGiftCode.text = " WELCOME ";
            free.receiveGiftCode();
            Assert.True(Harness.RunUntil(() => Harness.Shows("Money has been sent to your inbox")));
            free.textGiftCode.text = "WELCOME";
            free.receiveGiftCode();
            Assert.True(Harness.RunUntil(() => Harness.Shows("The gift code WELCOME has been used")));
        }

        [Fact]
        public void TheShareCodePanelShowsTheCodeAndSharesItsLinkThroughFacebook()
        {
            Harness.ToOldLobby();
            ShareCodeMain share = Engine.Find<ShareCodeMain>();
            share.open();
            // The share code is the user id plus 50000000; a user id of 42 would show 50000042.
            Assert.Equal((50000000 + Harness.Me.UserId).ToString(), share.TextCode.text);
            // The share is checked through the harness log line it produces.
            share.Share();
            Assert.True(Harness.RunUntil(() => Harness.Log.Contains("Facebook share: http://site.example/")));
        }

        [Fact]
        public void TooLittleMoneyForHiloPromptsAndTheTopUpOpensTheFreeChipsForANonMauUserAndTheShopForAMauUser()
        {
            Harness.ToOldLobby();
            // 500 chips is too little for hilo, so subscribing to it prompts to buy.
            Harness.Game.SetUserVariable(Harness.Me.Name, "money", 500.0);
            Harness.RunUntil(() => false, 0.2);
            Engine.Find<LobbySceneController>().OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Harness.Shows("Buy chip to continue")));
            // For a non-Mau user the positive button opens the free chips (5,000 chips) and sends
            // getIntermissionInfo, with no scene change.
            Engine.Find<PopupCommonScript>().OnButtonPositiveClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("5,000 chips")));
            Assert.True(Harness.Received("extension getIntermissionInfo"));
            Assert.Equal("HiloLobbyScene", Engine.ActiveSceneName);
            // Once isMau is set, the top-up path opens BomMauScene with a ShopManager in it.
            Harness.Game.SetUserVariable(Harness.Me.Name, "isMau", true);
            Harness.RunUntil(() => false, 0.2);
            Engine.Find<LobbySceneController>().OpenBomMau();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "BomMauScene" && Engine.Find<ShopManager>() != null));
        }

        // ---- J36 the old lobby's inbox -------------------------------------------------------------------------

        [Fact]
        public void AMailWithoutChipsShowsNoChipsInItsDetails()
        {
            Harness.ToOldLobby();
            // Two mails are sent: one carrying 5000 chips and one carrying 0.
            Harness.Game.SendMail(Harness.Me.Name, "Admin", 5000, "Welcome gift");
            Harness.Game.SendMail(Harness.Me.Name, "Friend", 0, "Hello");
            LobbySceneController lobby = Engine.Find<LobbySceneController>();
            MailScript inbox = lobby.paneInbox.GetComponent<MailScript>();
            // GetMail fills the inbox; rows are picked by sender, not by position.
            lobby.GetMail();
            Assert.True(Harness.RunUntil(() => Rows<MailItemScript>(inbox.transformListMail).Length == 2));
            MailItemScript[] mails = Rows<MailItemScript>(inbox.transformListMail);
            Click(mails.Single(m => m.textFromUser.text == "Admin"));
            Assert.Equal("5,000", inbox.textDetailChip.text);
            // The chipless mail is opened after the chip mail. Its chip text must be empty and
            // receive disabled, so nothing from the previous mail may remain.
            Click(mails.Single(m => m.textFromUser.text == "Friend"));
            Assert.Equal("Hello", inbox.textDetailMsg.text);
            Assert.Equal(string.Empty, inbox.textDetailChip.text);
            Assert.False(inbox.buttonReceive.interactable);
        }

        // ---- J44 the safe ---------------------------------------------------------------------------------

        [Fact]
        public void ChipsGoIntoTheSafeAndComeBackOut()
        {
            Harness.ToOldLobby();
            Engine.Find<LobbySceneController>().OnButtonSafeClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "SafeScene"));
            SafeSceneScript safe = Engine.Find<SafeSceneScript>();
            // The out side offers three chip kinds, one of them worth 10000.
            Assert.True(Harness.RunUntil(() => Rows<SafeChipOutScript>(safe.transformSafeOut).Length == 3));
            SafeChipOutScript tenK = Rows<SafeChipOutScript>(safe.transformSafeOut).Single(c => c.SafeChipValue == 10000);
            // Moving one 10000 chip in gives 10,000 in the safe, x1 on its stack, and 90,000 of
            // the 100,000 left outside.
            tenK.OnButtonClicked();
            Assert.True(Harness.RunUntil(() => safe.textSafeChipsValue.text == "10,000"));
            SafeChipInScript inSafe = Rows<SafeChipInScript>(safe.transformSafeIn).Single();
            Assert.Equal("x1", inSafe.textCount.text);
            Assert.True(Harness.RunUntil(() => safe.panelCurrentChip.GetComponent<CurrentChipScript>().textCurrentChip.text == "90,000"));
            // A stack of one comes straight out without the count popup, bringing the safe back to
            // 0 and the player back to 100,000.
            inSafe.OnButtonSafeChipInClicked();
            Assert.True(Harness.RunUntil(() => safe.textSafeChipsValue.text == "0"));
            Assert.True(Harness.RunUntil(() => safe.panelCurrentChip.GetComponent<CurrentChipScript>().textCurrentChip.text == "100,000"));
            Assert.Equal(0, Harness.Me.SafeMoney);
        }

        [Fact]
        public void TakingOutOfAStackAsksHowManyAndTakesThatMany()
        {
            Harness.ToOldLobby();
            Engine.Find<LobbySceneController>().OnButtonSafeClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "SafeScene"));
            SafeSceneScript safe = Engine.Find<SafeSceneScript>();
            Assert.True(Harness.RunUntil(() => Rows<SafeChipOutScript>(safe.transformSafeOut).Length == 3));
            // Each pass puts in one 1000 chip. The expected safe text is (i + 1) * 1000 with a
            // thousands separator: 1,000, then 2,000, then 3,000.
            for (int i = 0; i < 3; i++)
            {
                Rows<SafeChipOutScript>(safe.transformSafeOut).Single(c => c.SafeChipValue == 1000).OnButtonClicked();
                Assert.True(Harness.RunUntil(() => safe.textSafeChipsValue.text == ((i + 1) * 1000).ToString("n0")));
            }
            Assert.Equal("x3", Rows<SafeChipInScript>(safe.transformSafeIn).Single().textCount.text);
            // A stack of three opens the take-out popup instead of taking a chip at once.
            Rows<SafeChipInScript>(safe.transformSafeIn).Single().OnButtonSafeChipInClicked();
            PopupTakeOutMoney popup = safe.popupTakeOutMoney.GetComponent<PopupTakeOutMoney>();
            // Taking 2 of the 3 leaves 1,000 in the safe and x1 on the stack, and the money
            // becomes 100000 - 3000 + 2000 = 99000.
            popup.inputFieldMoneyCount.text = "2";
            popup.OnButtonGetClicked();
            Assert.True(Harness.RunUntil(() => safe.textSafeChipsValue.text == "1,000"));
            Assert.Equal("x1", Rows<SafeChipInScript>(safe.transformSafeIn).Single().textCount.text);
            Assert.Equal(99000, Harness.Me.Money);
        }

        // ---- J45 profile -----------------------------------------------------------------------------------

        [Fact]
        public void TheProfileRenamesTheUserAndSetsTheChosenAvatar()
        {
            Harness.ToOldLobby();
            LobbySceneController lobby = Engine.Find<LobbySceneController>();
            PanelProfileScript profile = lobby.panelProfile.GetComponent<PanelProfileScript>();
            profile.basePanelTransition.TogglePanel();
            // The first rename is offered free, and after renaming the notice reports 1000 chips
            // spent.
            Assert.True(Harness.RunUntil(() => profile.textNoticeChangeName.text == "You have 1 free time to edit name"));
            profile.inputFieldChangeName.text = "New Name";
            profile.OnButtonSetChangeNameClicked();
            Assert.True(Harness.RunUntil(() => lobby.textPlayerName.text == "New Name"));
            Assert.Equal("Spent 1000 chips to edit name", profile.textNoticeChangeName.text);
            // Avatar row 1 is chosen, then set: the lobby shows sprite avatarsSprite1 and the
            // account's AvatarType becomes 1.
            Rows<AvatarItemController>(profile.transformAvatar)[1].OnClickItemAvatar();
            profile.OnButtonSetClicked();
            Assert.True(Harness.RunUntil(() => lobby.panelAvatar.GetComponent<AvatarScript>().imageAvatar.sprite.name == "avatarsSprite1"));
            Assert.Equal(1, Harness.Me.AvatarType);
        }

        // ---- J46, J47 the old settings --------------------------------------------------------------------

        private static PanelSettingController OpenSettings()
        {
            Harness.ToOldLobby();
            PanelSettingController settings = Engine.Find<PanelSettingController>();
            // Opens the settings panel through its transition, and the 0.1-second wait lets it
            // open before the caller reads it.
            settings.panelSetting.GetComponent<BasePanelTransition>().TogglePanel();
            Harness.RunUntil(() => false, 0.1);
            return settings;
        }

        [Fact]
        public void TheSoundSwitchTurnsTheSoundOff()
        {
            PanelSettingController settings = OpenSettings();
            CustomSwitchScript sound = settings.switchSound.GetComponent<CustomSwitchScript>();
            Assert.True(sound.IsOn);
            // the switch's speed is scene content
            sound.speed = 10;
            // Turning the switch off saves SWITCH_OFF under the SELRILIA.Music key and clears
            // HasSound on the LobbyManager.
            sound.Switching();
            Assert.True(Harness.RunUntil(() => !sound.IsOn));
            Assert.Equal(ConstantData.SWITCH_OFF, PlayerPrefs.GetInt("SELRILIA.Music"));
            Assert.False(LobbyManager.Instance.HasSound);
        }

        [Fact]
        public void TheLanguageChosenInTheSettingsIsTheOneTheNextStartUpUses()
        {
            PanelSettingController settings = OpenSettings();
            Assert.Equal(new[] { "English", "Tiếng Việt" }, settings.dropdownLanguage.options.Select(o => o.text));
            // Picking index 1 asks for confirmation before anything changes.
            settings.dropdownLanguage.value = 1;
            Assert.True(Harness.RunUntil(() => Harness.Shows("change the game language to Tiếng Việt?")));
            // Declining closes the question and puts the dropdown back to index 0.
            Engine.Find<PopupCommonScript>().OnButtonNegativeClicked();
            Assert.True(Harness.RunUntil(() => !Harness.Shows("change the game language to Tiếng Việt?")));
            Assert.Equal(0, settings.dropdownLanguage.value);
            settings.dropdownLanguage.value = 1;
            Assert.True(Harness.RunUntil(() => Harness.Shows("change the game language to Tiếng Việt?")));
            // Accepting restarts through AwakeScene into the login or preload scene and stores vi
            // as the system language.
            Engine.Find<PopupCommonScript>().OnButtonPositiveClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "AwakeScene"));
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene" || Engine.ActiveSceneName == "PreloadScene"));
            Assert.Equal("vi", PlayerPrefs.GetString("SELRILIA.systemLanguage"));
            Assert.Equal("Tiếng Việt", TextLanguageManager.MapLanguageGame["vi"]);
            // The fallback passed in is the English word, so getting anything else shows the new
            // language's texts are in use.
            Assert.NotEqual("Notice", LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
        }

        [Fact]
        public void TheLanguagePopupIsTranslatedAlsoWhenNoSpritesCameForTheLanguage()
        {
            PanelSettingController settings = OpenSettings();
            // a sprite list without the user's language leaves the textures unset
            TextureManager.MapTexture = null;
            // The confirmation must still show its translated text even though MapTexture was
            // cleared.
            settings.dropdownLanguage.value = 1;
            Assert.True(Harness.RunUntil(() => Harness.Shows("change the game language to Tiếng Việt?")));
        }

        // ---- J50 top VIP ----------------------------------------------------------------------------------

        [Fact]
        public void TopVipListsTheRichestVipFirstWithShortNameAndAbbreviatedMoney()
        {
            // Clearing the accounts first makes the created account the richest VIP the list can
            // show.
            Servers.Accounts.Clear();
            Harness.StartOnline();
            Servers.Account rich = Servers.Accounts.Create("Rich");
            rich.Vip = 5;
            rich.Money = 2500000;
            rich.FullName = "Somebody With A Long Name";
            // Play now logs in a new guest once the login scene has a connected client.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene" && ServerConnection.Instance.sfs != null && ServerConnection.Instance.sfs.IsConnected));
            Engine.Find<LoginManager>().OnPlayNowBtnClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Engine.LoadScene("HiloLobbyScene");
            Harness.RunUntil(() => false, 0.2);
            TopVipItemScript first = Rows<TopVipItemScript>(Engine.Find<LobbySceneController>().topVipContentPanel)[0];
            // The long name is cut to 'Somebody With ' plus '...', and 2500000 chips are shown as
            // 2M.
            Assert.Equal("Somebody With ...", first.textName.text);
            Assert.Equal("2M", first.textMoney.text);
        }
    }
}
