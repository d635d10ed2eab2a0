/*
 * Tests the new lobby (ListGameManager) and the screens reached from it against the fake game
 * server: room list, shop, mail, settings, and name and avatar changes. Helpers at the top log in,
 * set user variables on the server and wait for the client to mirror them, open the room list or
 * the shop, and build success replies. The tests then push server events or invoke UI handlers,
 * and step frames until a shown text, the scene or a logged request matches. Chip amounts are
 * compared as text formatted by Chips. A guest starts with 100,000 chips, and several money
 * assertions add onto that.
 */
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
    public class NewLobbyTests
    {
        private static ListGameManager Lobby
        {
            get { return Engine.Find<ListGameManager>(); }
        }

        private static LobbyUserInfoManager TopBar
        {
            get { return Engine.Find<LobbyUserInfoManager>(); }
        }

        private static string Chips(long money)
        {
            // The n0 format adds group separators and no decimals. For example, 105000 becomes
            // "105,000" under an English or invariant culture.
            return string.Format("{0:n0}", money);
        }

        /// <summary>Sets a user variable of the logged-in user and waits until the client has it.</summary>
        private static void SetMine(string name, object value)
        {
            Harness.Game.SetUserVariable(Harness.Me.Name, name, value);
            // Equals on boxed values is type-sensitive, so the value passed in must have the type
            // the client gets back. Money is passed as a double (250000.0) and vip as an int.
            Assert.True(Harness.RunUntil(() => ServerConnection.Instance.sfs.MySelf.GetVariable(name).Value.Equals(value)));
        }

        /// <summary>As a user above the auto-join VIP level: the game's tile opens its stake-tier room list.</summary>
        private static ListRoomManager ToRoomList(string groupId)
        {
            Harness.LoginAsGuest();
            SetMine("vip", 1);
            Lobby.OnClickSubcribeRoomGroup(groupId);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListRoom"));
            ListRoomManager list = Engine.Find<ListRoomManager>();
            // A player count text in the first tier row shows that the table-bet list reply has
            // been drawn.
            Assert.True(Harness.RunUntil(() => list.listItemMusty[0].tx_ccu.text.Length > 0));
            return list;
        }

        private static ShopManager ToShop()
        {
            // Waits for the payment list before opening the shop, so the shop has rows to build.
            Assert.True(Harness.RunUntil(() => LobbyManager.Instance.getListItemPay().Count > 0));
            Lobby.onCLickShop();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "IAPScene"));
            // Runs 0.2 seconds of frames so the shop rows can be instantiated before callers index
            // them.
            Harness.RunUntil(() => false, 0.2);
            return Engine.Find<ShopManager>();
        }

        private static ShopItemPayControll Row(ShopManager shop, int index)
        {
            // The index is the child order in the scroll content, which matches the order of the
            // payment list.
            return shop.contentScrollView.transform.GetChild(index).GetComponent<ShopItemPayControll>();
        }

        internal static bool IsLoading(GameObject panel)
        {
            LoadingController loading = panel.GetComponent<LoadingController>();
            // Reads the non-public IsShowing property by reflection, because the panel's
            // visibility alone is not asserted on.
            return (bool)typeof(LoadingController).GetProperty("IsShowing", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading);
        }

        /// <summary>
        /// Builds the success reply {err_code 0, err_msg "", data}. The data holds key as a long,
        /// and key2 as an int only when key2 is given.
        /// </summary>
        private static SFSObject Ok(string key, long value, string key2 = null, int value2 = 0)
        {
            SFSObject data = new SFSObject();
            data.PutLong(key, value);
            if (key2 != null)
            {
                data.PutInt(key2, value2);
            }
            SFSObject reply = new SFSObject();
            reply.PutInt("err_code", 0);
            reply.PutUtfString("err_msg", string.Empty);
            reply.PutSFSObject("data", data);
            return reply;
        }

        [Fact]
        public void TheLobbyShowsTheProfileAndAsksForPaymentsMailAndAnAd()
        {
            Harness.LoginAsGuest();
            // After login, the lobby must show five free-chip videos left, have six payment
            // packages, and hide the mail badge because the inbox is empty.
            Assert.True(Harness.RunUntil(() => NoticeFreeChipController.Instance.txTotalFreeChip.text == "5"
                && LobbyManager.Instance.getListItemPay().Count == 6 && !Lobby.tx_notiMail.transform.parent.gameObject.activeSelf));
            Assert.True(Harness.Received("extension getListPayment {\"cateId\":0}"));
            Assert.True(Harness.Received("extension getTotalVideoAdsRemain"));
            Assert.True(Harness.Received("extension getSafeFromFriend"));
            // The rewarded video is expected to be preloaded by the time the lobby is ready.
            Assert.True(GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded());
            Assert.Equal(Harness.Me.FullName, TopBar.txUserName.text);
            Assert.Equal("VIP 0", TopBar.txVip.text);
            Assert.Equal(Chips(100000), TopBar.txChip.text);
            // The default avatar type 0 maps to the first sprite in the list.
            Assert.Same(ConstantListGame.Instance.listAvatarSprite[0], TopBar.imgAvatar.sprite);
        }

        [Fact]
        public void ChoosingAGameJoinsATableAndOpensItsSceneAndAComingSoonTileSaysSo()
        {
            Harness.LoginAsGuest();
            Lobby.onClickComingSoon();
            // The coming-soon popup text is set synchronously, so no frames need to run before
            // checking it.
            Assert.Equal(TextDefined.TEXT_MSG_COMMING_SOON, Lobby.popupNotice.GetComponent<PopupNoticeController>().tx_msg.text);
            Lobby.OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "HiloScene"));
            Assert.True(Harness.Received("extension subcribeGroup {\"groupId\":\"hilo\"}"));
            // At VIP 0 the client auto-joins a table (autoJR) and does not show a room list.
            Assert.True(Harness.Received("extension autoJR"));
            Assert.Equal("hilo", ServerConnection.Instance.sfs.LastJoinedRoom.GroupId);
            // The first join of a session shows no interstitial. The next test sets the first-join
            // flag to get one.
            Assert.DoesNotContain(Harness.Log, l => l.StartsWith("Interstitial ad shown"));
        }

        [Fact]
        public void AGameTheClientDoesNotKnowLiftsTheLoading()
        {
            Harness.LoginAsGuest();
            Lobby.OnClickSubcribeRoomGroup("xocdia");
            // The loading panel comes up as soon as the tile is clicked. It must be lifted within
            // 0.5 seconds even though the client has no scene for this group.
            Assert.True(IsLoading(Lobby.panelLoading));
            Assert.True(Harness.RunUntil(() => !IsLoading(Lobby.panelLoading), 0.5));
            Assert.True(Harness.Received("extension subcribeGroup {\"groupId\":\"xocdia\"}"));
            Assert.Equal("ListGameScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void AfterTheFirstJoinTheTableIsAskedForOnceTheInterstitialCloses()
        {
            Harness.LoginAsGuest();
            PlayerPrefs.SetInt("key.first.join.room", 1);
            Lobby.OnClickSubcribeRoomGroup("baucua");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "BauCuaScene"));
            Assert.Contains(Harness.Log, l => l.StartsWith("Interstitial ad shown"));
        }

        [Fact]
        public void WithoutMoneyForAnyTableTheLobbyLeavesTheGameAndSaysSo()
        {
            Harness.LoginAsGuest();
            // 500 chips is below every stake tier, so joining must fail, unsubscribe the group and
            // leave the user in the lobby.
            SetMine("money", 500.0);
            Lobby.OnClickSubcribeRoomGroup("hilo");
            Assert.True(Harness.RunUntil(() => Harness.Received("extension unSubcribeGroup {\"groupId\":\"hilo\"}")));
            Assert.StartsWith(TextDefined.TEXT_MSG_REG_MONEY, Lobby.popupNotice.GetComponent<PopupNoticeController>().tx_msg.text);
            Assert.Equal("ListGameScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void TheRoomListPlaysAStakeTheMoneyCoversAndSaysWhenItDoesNot()
        {
            ListRoomManager list = ToRoomList("pokdeng");
            Assert.True(Harness.Received("extension getListTableBet"));
            // Row 9 is the top tier. It has no players, and its sprite is the tier's own entry in
            // listSpriteBet.
            Assert.Equal("0", list.listItemMusty[9].tx_ccu.text);
            Assert.Same(list.listItemMusty[9].listSpriteBet[9], list.listItemMusty[9].img_musty.sprite);
            list.listItemMusty[9].btQuickPlay.onClick.Invoke();
            Assert.True(Harness.RunUntil(() => Harness.Shows(TextDefined.TEXT_MSG_REG_MONEY)));
            // That tier's stake of 5,000,000 is more than the 100,000 the guest holds, so the
            // client reports the money shortfall. The 1,000 stake of row 2 below is covered and
            // opens the game scene.
            Assert.True(Harness.Received("extension autoJRWithTableBet {\"tableBet\":5000000}"));
            list.listItemMusty[2].btQuickPlay.onClick.Invoke();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "PokdengScene"));
            Assert.True(Harness.Received("extension autoJRWithTableBet {\"tableBet\":1000}"));
        }

        [Fact]
        public void BackFromTheRoomListLeavesTheGameGroup()
        {
            ToRoomList("pokdeng").onClickBackListGame();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            // Going back must also leave the room on the client side, with LastJoinedRoom cleared.
            Assert.True(Harness.RunUntil(() => Harness.Received("extension unSubcribeGroup {\"groupId\":\"pokdeng\"}")
                && ServerConnection.Instance.sfs.LastJoinedRoom == null));
        }

        [Fact]
        public void MailIsListedReadAndItsChipsClaimed()
        {
            Harness.LoginAsGuest();
            Harness.Game.SendMail(Harness.Me.Name, "Admin", 5000, "Welcome gift");
            // The pushed mail raises the badge to 1 and makes it visible.
            Assert.True(Harness.RunUntil(() => Lobby.tx_notiMail.text == "1" && Lobby.tx_notiMail.transform.parent.gameObject.activeSelf));
            Lobby.onClickMail();
            MailController mail = MailController.Instance;
            Assert.True(Harness.RunUntil(() => mail.tx_from.text == "Admin"));
            Assert.Equal("Welcome gift", mail.tx_content.text);
            Assert.Equal(Chips(5000), mail.transformListMail.GetChild(0).GetComponent<ItemMailController>().tx_money.text);
            mail.onClickReceved();
            // Claiming the mail shows the received-chips message with the formatted 5,000.
            Assert.True(Harness.RunUntil(() => Harness.Shows(string.Format(TextDefined.TEXT_MSG_RECIVED_CHIP_FREE, Chips(5000)))));
            Assert.True(Harness.RunUntil(() => TopBar.txChip.text == Chips(105000) && !Lobby.tx_notiMail.transform.parent.gameObject.activeSelf));
            // The server balance is 100,000 plus the claimed 5,000.
            Assert.Equal(105000, Harness.Me.Money);
        }

        [Fact]
        public void MailAndMoneyStillReachTheLobbyAfterItsPanelsAreHiddenAndShownAgain()
        {
            Harness.LoginAsGuest();
            MailController mail = MailController.Instance;
            // The panels are disabled and re-enabled to check that their handlers for mail and
            // money events still work afterwards.
            mail.gameObject.SetActive(false);
            mail.gameObject.SetActive(true);
            TopBar.gameObject.SetActive(false);
            TopBar.gameObject.SetActive(true);
            Harness.Game.SendMail(Harness.Me.Name, "Admin", 5000, "Welcome gift");
            Lobby.onClickMail();
            Assert.True(Harness.RunUntil(() => mail.tx_from.text == "Admin"));
            SetMine("money", 250000.0);
            Assert.True(Harness.RunUntil(() => TopBar.txChip.text == Chips(250000)));
        }

        [Fact]
        public void ARewardedVideoGivesFreeChips()
        {
            Harness.LoginAsGuest();
            Text remaining = NoticeFreeChipController.Instance.txTotalFreeChip;
            Assert.True(Harness.RunUntil(() => remaining.text == "5"));
            Lobby.onClickGetFreeChip();
            PopupNoticeController offer = Lobby.popupNotice.GetComponent<PopupNoticeController>();
            // The offer popup names the 2,000-chip reward. Closing it plays the video.
            Assert.Equal(string.Format(TextDefined.TEXT_MSG_CAN_GET_ADS, 2000), offer.tx_msg.text);
            offer.onClickClosePopup();
            PopupNoticeController gift = Lobby.popupNoticeReceved.GetComponent<PopupNoticeController>();
            Assert.True(Harness.RunUntil(() => gift.tx_msg.text == string.Format(TextDefined.TEXT_MSG_RECIVED_CHIP_FREE, 2000)));
            Assert.Contains(Harness.Log, l => l.StartsWith("Rewarded video ad shown"));
            // The remaining count drops from 5 to 4 after one video.
            Assert.Equal("4", remaining.text);
            gift.onClickClosePopup();
            // 100,000 plus the 2,000 reward gives 102,000 once the gift popup is closed.
            Assert.True(Harness.RunUntil(() => TopBar.txChip.text == Chips(102000)));
            SetMine("vip", 1);
            Lobby.OnClickSubcribeRoomGroup("pokdeng");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListRoom"));
            ListRoomManager list = Engine.Find<ListRoomManager>();
            Assert.True(Harness.RunUntil(() => list.listItemMusty[9].tx_ccu.text.Length > 0));
            list.listItemMusty[9].btQuickPlay.onClick.Invoke();
            // The refused top-tier stake makes the room list open a popup on its own canvas.
            Assert.True(Harness.RunUntil(() => list.canvasPopup.transform.childCount > 0));
            list.canvasPopup.transform.GetChild(0).GetComponent<PopupNoticeController>().onClickClosePopup();
            // Closing that popup credits another 2,000, which takes the balance from 102,000 to
            // 104,000.
            Assert.True(Harness.RunUntil(() => Harness.Me.Money == 104000));
            Harness.RunUntil(() => false, 0.3);
            // The extra frames let late callbacks run before the check that no exception was
            // logged.
            Assert.DoesNotContain(Harness.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void TheNewAccountBonusAndLifetimeFreeChipsShowWhenTheServerSendsThem()
        {
            Harness.LoginAsGuest();
            // Lets the lobby run for 0.2 seconds before the push.
            Harness.RunUntil(() => false, 0.2);
            Harness.Game.Push("bonusNewAcc", Ok("moneyBonus", 50000), Harness.Me.Name);
            // The new-account bonus is only observed through the falling-chips prefab it spawns.
            Assert.True(Harness.RunUntil(() => Harness.Shows("chipFallPrefab(Clone)")));
            SetMine("vip", 1);
            Lobby.OnClickSubcribeRoomGroup("9k");
            // The 9k group at VIP 1 opens the old game lobby scene, where the lifetime free-chips
            // push is then shown.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "GameLobbyScene"));
            Harness.RunUntil(() => false, 0.2);
            Harness.Game.Push("lifeTimeFreeChips", Ok("totalChipsReceived", 30000, "totalRemaining", 2), Harness.Me.Name);
            Assert.True(Harness.RunUntil(() => Harness.Shows("You have received " + Chips(30000) + " chips")));
        }

        [Fact]
        public void TheShopListsThePackagesAndAnUnpaidPurchaseCreditsNothing()
        {
            Harness.LoginAsGuest();
            ShopManager shop = ToShop();
            Assert.Equal(6, shop.contentScrollView.transform.childCount);
            // Row 1 sells 550,000 chips for 50,000 VND. The currency suffixes are part of the row
            // texts.
            Assert.Equal(Chips(550000) + " Vàng", Row(shop, 1).txChipNew.text);
            Assert.Equal(Chips(50000) + " VND", Row(shop, 1).txMoney.text);
            Row(shop, 1).GetComponent<Button>().onClick.Invoke();
            // With the store left unpaid, the purchase fails in the store layer after a
            // transaction id has been asked for chips_2.
            Assert.True(Harness.RunUntil(() => Harness.Log.Any(l => l.StartsWith("OnPurchaseFailed"))));
            Assert.True(Harness.Received("extension getTransId {\"productId\":\"chips_2\"}"));
            Assert.True(IsLoading(shop.panelLoading));
            // The loading panel must clear within 30 seconds after the failure. No payment request
            // is sent, and the balance stays at 100,000.
            Assert.True(Harness.RunUntil(() => !IsLoading(shop.panelLoading), 30));
            Assert.False(Harness.Received("extension payment"));
            Assert.Equal(100000, Harness.Me.Money);
            shop.onClickBack();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
        }

        [Fact]
        public void APackageTheServerNoLongerSellsLiftsTheLoading()
        {
            Harness.LoginAsGuest();
            ShopManager shop = ToShop();
            // Buys a product id missing from the server's list. The loading panel must still clear
            // within 0.5 seconds.
            shop.onClickBuyItem("chips_gone");
            Assert.True(IsLoading(shop.panelLoading));
            Assert.True(Harness.RunUntil(() => !IsLoading(shop.panelLoading), 0.5));
            Assert.True(Harness.Received("extension getTransId {\"productId\":\"chips_gone\"}"));
        }

        [Fact]
        public void APaidPurchaseCreditsThePackageOnAndroidAndOnIos()
        {
            Harness.LoginAsGuest();
            ShopManager shop = ToShop();
            // Paid and Platform are static settings, so the finally block restores them even when
            // an assertion fails. Otherwise later tests would inherit a paid store or a mobile
            // platform.
            StoreTestSwitch.Paid = true;
            try
            {
                AppSettings.Platform = RuntimePlatform.Android;
                Row(shop, 0).GetComponent<Button>().onClick.Invoke();
                // Row 0 credits 200,000, so 100,000 becomes 300,000 on Android.
                Assert.True(Harness.RunUntil(() => shop.shopTopBarControll.textCurrentChip.text == Chips(300000)));
                // The trailing space tells the Android request apart from paymentios, which starts
                // with the same word.
                Assert.True(Harness.Received("extension payment "));
                Assert.False(IsLoading(shop.panelLoading));
                AppSettings.Platform = RuntimePlatform.IPhonePlayer;
                Row(shop, 0).GetComponent<Button>().onClick.Invoke();
                // The same package bought again on iOS takes the balance from 300,000 to 500,000.
                // The server and the lobby profile must both agree on this amount.
                Assert.True(Harness.RunUntil(() => shop.shopTopBarControll.textCurrentChip.text == Chips(500000)));
                Assert.True(Harness.Received("extension paymentios"));
                Assert.Equal(500000, Harness.Me.Money);
                Assert.Equal(500000, LobbyManager.Instance.UserProfile.money);
            }
            finally
            {
                StoreTestSwitch.Paid = false;
                AppSettings.Platform = RuntimePlatform.LinuxPlayer;
            }
        }

        [Fact]
        public void TheShopOpenedFromTheRoomListGoesBackToIt()
        {
            ToRoomList("pokdeng").onCLickShop();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "IAPScene"));
            Engine.Find<ShopManager>().onClickBack();
            // Back from a shop opened in the room list returns to the room list, not to the lobby.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListRoom"));
        }

        [Fact]
        public void TheNameAndTheAvatarChangeFromTheLobby()
        {
            Harness.LoginAsGuest();
            ChangeNameController rename = Lobby.changeNameController;
            // The rename form opens by itself for a new guest.
            Assert.True(Harness.RunUntil(() => rename.animatorControll.GetBool("isshow")));
            rename.OnButtonSetChangeNameClicked();
            // Submitting the empty form shows the enter-name prompt and sends nothing.
            Assert.True(Harness.Shows(TextDefined.TEXT_MSG_ENTER_NAME));
            rename.inputFieldChangeName.text = "Lucky Star";
            rename.OnButtonSetChangeNameClicked();
            Assert.True(Harness.RunUntil(() => TopBar.txUserName.text == "Lucky Star"));
            Assert.Equal("Lucky Star", Harness.Me.FullName);
            ChangeAvatarController avatars = Engine.Find<ChangeAvatarController>();
            avatars.onShowSetting();
            // Selecting the second avatar and confirming sets the server's avatar type to 1.
            avatars.transformListAvatar.GetChild(1).GetComponent<AvatarItemController>().OnClickItemAvatar();
            avatars.onClickSetDoneAvatar();
            Assert.True(Harness.RunUntil(() => TopBar.imgAvatar.sprite == ConstantListGame.Instance.listAvatarSprite[1]));
            Assert.Equal(1, Harness.Me.AvatarType);
        }

        [Fact]
        public void ANameTheServerRefusesIsSaidAndTheFormOpensAgain()
        {
            Harness.LoginAsGuest();
            ChangeNameController rename = Lobby.changeNameController;
            Assert.True(Harness.RunUntil(() => rename.animatorControll.GetBool("isshow")));
            // A blank name passes the client, so the server refuses it. The form hides while the
            // error popup is shown.
            rename.inputFieldChangeName.text = "   ";
            rename.OnButtonSetChangeNameClicked();
            Assert.False(rename.gameObject.activeSelf);
            Assert.True(Harness.RunUntil(() => Engine.Find<PopupErrorScript>() != null));
            PopupErrorScript popup = Engine.Find<PopupErrorScript>();
            Assert.Equal(LanguageHelper.GetErrText(Servers.GameServer.ErrorLobbyRefused, "The name cannot be empty"), popup.textMessage.text);
            popup.OnButtonOKClicked();
            // Confirming the error popup brings the rename form back.
            Assert.True(rename.gameObject.activeSelf);
        }

        [Fact]
        public void TheSoundSettingSwitchesTheMusicOnAndOff()
        {
            Harness.LoginAsGuest();
            Lobby.onClickSetting();
            Harness.RunUntil(() => false, 0.2);
            SettingController settings = Lobby.popupSetting.GetComponent<SettingController>();
            // Music starts switched off.
            Assert.Same(settings.spriteSoundOff, settings.img_setting_sound.sprite);
            settings.onClickSoundSetting();
            Assert.Equal(ConstantData.SWITCH_ON, PlayerPrefs.GetInt("SELRILIA.Music"));
            Assert.Same(settings.spriteSoundOn, settings.img_setting_sound.sprite);
            // Turning music on makes the background audio loop, and turning it off stops the
            // looping.
            Assert.True(SoundManager.Instance.audioBackground.loop);
            settings.onClickSoundSetting();
            Assert.Equal(ConstantData.SWITCH_OFF, PlayerPrefs.GetInt("SELRILIA.Music"));
            Assert.Same(settings.spriteSoundOff, settings.img_setting_sound.sprite);
            Assert.False(SoundManager.Instance.audioBackground.loop);
        }

        [Fact]
        public void UserVariablesReachTheTopBarAndTheMailBadge()
        {
            Harness.LoginAsGuest();
            // Each SetMine waits for the client to have the value before the next one is set.
            SetMine("money", 250000.0);
            SetMine("inboxNumber", 3);
            SetMine("avatarType", 1);
            Assert.True(Harness.RunUntil(() => TopBar.txChip.text == Chips(250000)));
            Assert.Equal("3", Lobby.tx_notiMail.text);
            Assert.Same(ConstantListGame.Instance.listAvatarSprite[1], TopBar.imgAvatar.sprite);
            SetMine("fullName", "Big Boss");
            SetMine("vip", 2);
            // the new lobby draws the name and the VIP level when it opens
            ToShop().onClickBack();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Harness.RunUntil(() => false, 0.2);
            Assert.Equal("Big Boss", TopBar.txUserName.text);
            Assert.Equal("VIP 2", TopBar.txVip.text);
        }

        [Fact]
        public void TwoMoneyUpdatesInARowLeaveTheLastBalance()
        {
            Harness.LoginAsGuest();
            // Both updates are sent back to back without waiting. After one second the top bar
            // must show the second value, not the first.
            Harness.Game.SetUserVariable(Harness.Me.Name, "money", 1100000.0);
            Harness.Game.SetUserVariable(Harness.Me.Name, "money", 1100001.0);
            Harness.RunUntil(() => false, 1);
            Assert.Equal(Chips(1100001), TopBar.txChip.text);
        }

        [Fact]
        public void TheFanPageAndPolicyButtonsOpenTheirPages()
        {
            Harness.LoginAsGuest();
            Lobby.onClickFanpage();
            Lobby.onClickPolicy();
            // The policy URL is expected to appear twice in the log across the two clicks,
            // together with the page's app link and web link.
            Assert.True(Harness.RunUntil(() => Harness.Log.Count(l => l.Contains("OpenURL: http://policy.example/policy/privacy_policy.html")) == 2));
            Assert.Contains(Harness.Log, l => l.Contains("OpenURL: fb://page/000000000000000"));
            Assert.Contains(Harness.Log, l => l.Contains("OpenURL: https://www.facebook.com/examplegamepage"));
        }
    }
}
