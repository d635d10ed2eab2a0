// The scene map: which root scripts each scene holds (the scenes themselves were never written).
// Each Object(...) is one more root object; the singletons that keep themselves across scenes
// (DontDestroyOnLoad) and that nothing else creates start with the first scene.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

namespace Player
{
    public static class SceneMap
    {
        public const string FirstScene = "AwakeScene";

        public static void Register()
        {
            Engine.RegisterScene("AwakeScene", typeof(ResourceManager))
                .Object(typeof(LoadAssetBundle))
                .Object(typeof(OneSignalController))
                .Object(typeof(IAPManager))
                .Object(typeof(AdmodManager))
                .Object(typeof(AdsFreeChipManager));
            Engine.RegisterScene("maintenance", typeof(MaintenanceManager));
            Engine.RegisterScene("LoginScene", typeof(LoginController), typeof(LoginManager));
            Engine.RegisterScene("PreloadScene", typeof(PreloadDataScript), typeof(PreloadHandleEvents));
            Engine.RegisterScene("ListGameScene", typeof(ListGameManager), typeof(LobbyUserInfoManager))
                .Object(typeof(ConstantListGame))
                .Object(typeof(DisconnectController))
                .Object(typeof(MailController))
                .Object(typeof(NoticeFreeChipController))
                .Object(typeof(SoundManager))
                .Object(typeof(ChangeAvatarController))
                .Panel(typeof(ListGameManager), "panelLoading", typeof(LoadingController))
                .Nested(typeof(ListGameManager), "tx_notiMail")
                .List(typeof(ConstantListGame), "listAvatarSprite", 2);
            Engine.RegisterScene("ListRoom", typeof(ListRoomManager))
                .Panel(typeof(ListRoomManager), "panelLoading", typeof(LoadingController))
                .List(typeof(ListRoomManager), "listItemMusty", 10)
                .List(typeof(ItemMustyController), "listSpriteBet", 10);
            // the shop also sells the top-up items that the old lobbies open BomMauScene for
            foreach (string shop in new[] { "IAPScene", "BomMauScene" })
            {
                Engine.RegisterScene(shop, typeof(ShopManager))
                    .Panel(typeof(ShopManager), "panelLoading", typeof(LoadingController))
                    .List(typeof(ShopItemPayControll), "listSpriteGoldBg", 6);
            }
            Engine.RegisterScene("HiloLobbyScene", typeof(LobbySceneController), typeof(LobbyHilloController))
                .Object(typeof(PanelSettingController))
                .Bind(typeof(PanelSettingController), "dropdownLanguage", typeof(PanelSettingController), "OnLanguageChanged")
                .Object(typeof(ShareCodeMain))
                .Panel(typeof(LobbySceneController), "panelLoading", typeof(LoadingController))
                .Panel(typeof(LobbySceneController), "panelDailyGift", typeof(DailyLoginMain))
                .Panel(typeof(LobbySceneController), "panelFreeChip", typeof(FreeChipMain))
                .Hidden(typeof(LobbySceneController), "bottomBar")
                .Hidden(typeof(LobbySceneController), "bottomBarNoShop")
                .Hidden(typeof(GameItemScript), "highlight")
                .Bind(typeof(LobbySceneController), "notifyBuddyEvent", typeof(GameObject), "SetActive", true)
                .Hidden(typeof(LobbySceneController), "notifyBuddyEvent")
                .List(typeof(LobbySceneController), "avatarsSprite", 2)
                .List(typeof(AvatarScript), "avatarsSprite", 2)
                .List(typeof(DailyLoginMain), "listDayGift", 7)
                .List(typeof(DailyLoginMain), "listPoint", 7);
            // the level slider's four steps are the four RoomLevels
            Engine.RegisterScene("GameLobbyScene", typeof(GameLobbyController))
                .Set(typeof(GameLobbyController), "sliderRoomLevel.maxValue", 3f)
                .Set(typeof(GameLobbyController), "sliderRoomLevel.wholeNumbers", true)
                .Bind(typeof(GameLobbyController), "sliderRoomLevel", typeof(GameLobbyController), "OnChangeRoomLevel")
                .Panel(typeof(GameLobbyController), "panelDailyGift", typeof(DailyLoginMain))
                .Panel(typeof(GameLobbyController), "panelFreeChip", typeof(FreeChipMain))
                .List(typeof(GameLobbyController), "tablesSprite", 2)
                .List(typeof(CreateTableController), "listButtons", 5)
                .List(typeof(DailyLoginMain), "listDayGift", 7)
                .List(typeof(DailyLoginMain), "listPoint", 7);
            Engine.RegisterScene("SafeScene", typeof(SafeSceneScript))
                .List(typeof(SafeSceneScript), "spritesChip", 6);
            Engine.RegisterScene("BuddyScene", typeof(BuddySceneScript), typeof(BuddyHandleResponeEvent))
                .Hidden(typeof(BuddyItemScript), "imageRedDot")
                .List(typeof(BuddySceneScript), "BtnSprites", 2)
                .List(typeof(AvatarScript), "avatarsSprite", 2);
            DiceTable(Engine.RegisterScene("HiloScene", typeof(HiloGameState), typeof(HiloGameController), typeof(HiloMustyManager),
                typeof(BetFastController), typeof(HiloAnimaController)), typeof(HiloGameController), typeof(HiloGameState), typeof(BowlController), 3);
            DiceTable(Engine.RegisterScene("BauCuaScene", typeof(BauCuaGameState), typeof(PlayerBauCuaController), typeof(HiloMustyManager),
                typeof(BetFastController), typeof(HiloAnimaController)), typeof(PlayerBauCuaController), typeof(BauCuaGameState), typeof(BowlBaucuaController), 6);
            NineKTable(Engine.RegisterScene("Game9KScene", typeof(Main9K), typeof(Game9KAnimation), typeof(Chip9kManager)), typeof(Main9K), typeof(Game9K), typeof(DistributeCard));
            NineKTable(Engine.RegisterScene("Game9K2Scene", typeof(Main9K2), typeof(Game9KAnimation), typeof(Chip9kManager)), typeof(Main9K2), typeof(Game9K2), typeof(DistributeCard2));
            BankerTable(Engine.RegisterScene("ShanScene", typeof(ShanGameState), typeof(ShanPlayerManager), typeof(ShanDistributeCard),
                    typeof(ShanButtonController), typeof(ShanFunction), typeof(ShanChipManager)), typeof(ShanPlayerManager), 15, true)
                .Object(typeof(TableInfoController));
            BankerTable(Engine.RegisterScene("PokdengScene", typeof(PokdengGameState), typeof(PokdengPlayerManager), typeof(PokdengDistributeCard),
                    typeof(ShanButtonController), typeof(ShanFunction), typeof(PokdengChipManager)), typeof(PokdengPlayerManager), 11, false);
            BankerTable(Engine.RegisterScene("SamgongScene", typeof(samgong.SamgongGameState), typeof(samgong.SamgongPlayerManager),
                    typeof(samgong.SamgongDistributeCard), typeof(samgong.SamgongButtonController), typeof(ShanFunction), typeof(ShanChipManager)),
                typeof(samgong.SamgongPlayerManager), 15, true);
            Engine.RegisterScene("TienLenScene", typeof(GameManager))
                .List(typeof(GameManager), "listPosPlayer", 3);
            Engine.RegisterScene("SFS2X_Connect", typeof(SFS2X_Connect));
            Engine.RegisterScene("TestController", typeof(samgong.TestController))
                .Object(typeof(samgong.SamgongDistributeCard))
                .Object(typeof(ShanAudioManager))
                .Object(typeof(AudioAllManager));
        }

        /// <summary>What the three banker tables (Shan, Pokdeng, Samgong) share: the in-game parts nothing else creates
        /// (the player info popup among them), the seat, bank, card and chip places of the 9-, 7- and 5-seat layouts (the
        /// user's own seat apart) in rows, the bank's chip pile, the three bank warning steps, the chip faces and the 52
        /// card faces, the raise slider bound to its panel, the labels of the draw, show, cancel and raise buttons, the
        /// menu's exit bound to the table's; hideDraw: the draw, pass and show buttons start hidden.</summary>
        private static SceneDefinition BankerTable(SceneDefinition scene, Type seats, int chipFaces, bool hideDraw)
        {
            scene.Object(typeof(ShanAnimationController))
                .Object(typeof(ShanAudioManager))
                .Object(typeof(AudioAllManager))
                .Object(typeof(CountDownDealer))
                .Object(typeof(DeckMenu))
                .Object(typeof(UserInfo))
                .Places(seats, "listTransformSeat", 8, 1)
                .Places(seats, "listTransformSeat7", 6, 1)
                .Places(seats, "listTransformSeat5", 4, 1)
                .Place(seats, "player", 0, -1)
                .Place(seats, "tranformMainChip", 0, 5)
                .List(typeof(CountDownDealer), "listCountDown", 3)
                .List(typeof(ChipController), "listSprite", chipFaces)
                .List(typeof(CardModel), "faces", 52)
                .Bind(typeof(samgong.SamgongPanelBTBetController), "sliderRaise", typeof(samgong.SamgongPanelBTBetController), "onChangeValueRaiseMoney")
                .Object(typeof(ShanLanguageController))
                .Same(typeof(ShanLanguageController), "tx_shan_bt_show_3_card", typeof(ShanPanelBtDealer), "btShow3Card")
                .Same(typeof(ShanLanguageController), "tx_draw_card_dealer", typeof(ShanPanelBtDealer), "btGetMoreCard")
                .Same(typeof(ShanLanguageController), "tx_bt_show_hand", typeof(ShanPanelBtDealer), "btShowAll")
                .Same(typeof(ShanLanguageController), "tx_draw_card_normal", typeof(ShanPanelBtUserNormal), "btGetMoreCard")
                .Same(typeof(ShanLanguageController), "tx_bt_cancel", typeof(ShanPanelBtUserNormal), "btCancel")
                .Same(typeof(ShanLanguageController), "tx_bt_raise", typeof(samgong.SamgongPanelBTBetController), "bt_bet_raise");
            Chat(scene, seats, "player");
            Exit(scene, seats);
            string[] places = { "listTranformBank", "listTranformCard", "listTranformChip" };
            for (int row = 0; row < places.Length; row++)
            {
                scene.Places(seats, places[row], 9, row + 2)
                    .Places(seats, places[row] + "7", 7, row + 2)
                    .Places(seats, places[row] + "5", 5, row + 2);
            }
            if (hideDraw)
            {
                scene.Hidden(typeof(ShanPanelBtDealer), "btGetMoreCard")
                    .Hidden(typeof(ShanPanelBtDealer), "btShow3Card")
                    .Hidden(typeof(ShanPanelBtDealer), "btShowAll")
                    .Hidden(typeof(ShanPanelBtUserNormal), "btGetMoreCard")
                    .Hidden(typeof(ShanPanelBtUserNormal), "btCancel");
            }
            return scene;
        }

        /// <summary>What the two 9K tables share: the player info popup, the sound effects (a thrown emoji's), one raise
        /// slider for the buttons and the presets, the dealer and the hand's card stack with their scripts, a dealt card's
        /// scale curve rising from 0 to 1, the seat, chip and card places of the 9- and 5-seat layouts, the faces of the
        /// eleven chip values, the auto fold, call and all-in toggles, off, bound to their handlers, and the labels of those
        /// and of the call and raise buttons.</summary>
        private static void NineKTable(SceneDefinition scene, Type main, Type game, Type deal)
        {
            scene.Object(typeof(UserInfo))
                .Object(typeof(AudioAllManager))
                .Same(main, "SliderMoneyRaise", game, "SliderMoneyRaise")
                .Panel(typeof(Game9KAnimation), "Dealer", typeof(Dealer9KController))
                .Panel(deal, "stackCardPrefab", typeof(StackCardController))
                .Set(deal, "scaleCurve", AnimationCurve.Linear(0, 0, 1, 1))
                .Places(game, "listTransformSeat", 9, 1)
                .Places(game, "listTransformChip", 9, 2)
                .Places(game, "listTransformCard", 9, 3)
                .Places(game, "listTransformSeat5", 5, 1)
                .Places(game, "listTransformChip5", 5, 2)
                .Places(game, "listTransformCard5", 5, 3)
                .List(typeof(ChipController), "listSprite", 11);
            foreach (string auto in new[] { "Fold", "Call", "AllIn" })
            {
                scene.Panel(game, "panelToggleButtonLeft/Toggle" + auto, typeof(Toggle))
                    .Bind(game, "panelToggleButtonLeft/Toggle" + auto, game, "Auto" + auto)
                    .Same(typeof(LanguageController), "textAuto" + auto, game, "panelToggleButtonLeft/Toggle" + auto);
            }
            scene.Object(typeof(LanguageController))
                .Same(typeof(LanguageController), "btnCall", main, "ButtonCall")
                .Same(typeof(LanguageController), "btnRaise", main, "buttonRaise");
            Chat(scene, game, "Player");
        }

        /// <summary>What the two dice tables (Hilo, Bau Cua) share: the in-game parts nothing else creates, eight seats and
        /// the user's own, the gates, five chip buttons over the eleven chip values, six dice faces and three dice, the
        /// clock at 0 and the menu's exit bound to the table's.</summary>
        private static void DiceTable(SceneDefinition scene, Type seats, Type state, Type bowl, int gates)
        {
            scene.Object(typeof(HiloMoneyBetManager))
                .Object(typeof(HiloPopupManager))
                .Object(typeof(AudioAllManager))
                .Object(typeof(DeckMenu))
                .Object(typeof(UserInfo))
                .Object(typeof(DisconnectController))
                .Places(seats, "listTransformSeat", 8, 1)
                .Place(seats, "player", 0, -1)
                .Set(typeof(ClockController), "txTime.text", "0")
                .List(state, "listGate", gates)
                .List(state, "listGateWin", gates)
                .List(typeof(HiloMoneyBetManager), "listMoneyBetView", gates)
                .List(typeof(HiloMustyManager), "listButtonMustyChip", 5)
                .List(typeof(HiloMustyManager), "listSpriteMustyNormal", 11)
                .List(typeof(HiloMustyManager), "listSpriteMustySelect", 11)
                .List(typeof(ChipController), "listSprite", 11)
                .List(bowl, "listFaceDice", 6)
                .List(bowl, "listDice", 3)
                .List(typeof(HistoryManager), "listSpriteDice", 6);
            Chat(scene, seats, "player");
            Exit(scene, seats);
        }

        /// <summary>The chat panel beside the table's ChatController (whose player is the user's own seat): the emoji and
        /// phrase tabs bound to its tabs, the emoji first, one emoji that removes itself, and one to throw from the player
        /// info popup.</summary>
        private static void Chat(SceneDefinition scene, Type seats, string ownSeat)
        {
            scene.Object(typeof(ChatController))
                .Same(typeof(ChatController), "player", seats, ownSeat)
                .List(typeof(ChatController), "listEmojiPrefab", 1)
                .Panel(typeof(ChatController), "listEmojiPrefab", typeof(EmojiControllPrefab))
                .List(typeof(ChatController), "listEmojiMoveOrefab", 1)
                .Object(typeof(TabController), typeof(ChatLanguage))
                .Panel(typeof(TabController), "scrollView_Emoji", typeof(ContentEmoji))
                .Panel(typeof(TabController), "scrollView_Chat", typeof(ContentChat))
                .Hidden(typeof(TabController), "scrollView_Chat")
                .Bind(typeof(TabController), "bt_emoticon", typeof(TabController), "onClickChangeTab", 0)
                .Bind(typeof(TabController), "bt_chat", typeof(TabController), "onClickChangeTab", 1)
                .Same(typeof(ChatLanguage), "bt_emoticon", typeof(TabController), "bt_emoticon")
                .List(typeof(ContentEmoji), "listSpriteFace", 1)
                .Panel(typeof(UserInfo), "panelUserInfo", typeof(ContentEmojiOtherPlayer))
                .List(typeof(ContentEmojiOtherPlayer), "listSpriteFace", 1);
        }

        /// <summary>The in-game menu's Quit reserves the exit and calls the table's OnClickExitRoom.</summary>
        private static void Exit(SceneDefinition scene, Type table)
        {
            scene.Set(typeof(DeckMenu), "isWaitToQuit", true)
                .Bind(typeof(DeckMenu), "onQuitClick", table, "OnClickExitRoom");
        }
    }
}
