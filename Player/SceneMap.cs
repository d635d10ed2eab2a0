// The scene map: which root scripts each scene holds (the scenes themselves were never written).
// Each Object(...) is one more root object; the singletons that keep themselves across scenes
// (DontDestroyOnLoad) and that nothing else creates start with the first scene.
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
            Engine.RegisterScene("IAPScene", typeof(ShopManager))
                .Panel(typeof(ShopManager), "panelLoading", typeof(LoadingController))
                .List(typeof(ShopItemPayControll), "listSpriteGoldBg", 6);
            Engine.RegisterScene("HiloLobbyScene", typeof(LobbySceneController), typeof(LobbyHilloController))
                .Object(typeof(PanelSettingController))
                .Object(typeof(ShareCodeMain))
                .Panel(typeof(LobbySceneController), "panelDailyGift", typeof(DailyLoginMain))
                .Panel(typeof(LobbySceneController), "panelFreeChip", typeof(FreeChipMain))
                .Hidden(typeof(LobbySceneController), "bottomBar")
                .Hidden(typeof(LobbySceneController), "bottomBarNoShop")
                .Hidden(typeof(GameItemScript), "highlight")
                .List(typeof(LobbySceneController), "avatarsSprite", 2)
                .List(typeof(AvatarScript), "avatarsSprite", 2)
                .List(typeof(DailyLoginMain), "listDayGift", 7)
                .List(typeof(DailyLoginMain), "listPoint", 7);
            Engine.RegisterScene("GameLobbyScene", typeof(GameLobbyController))
                .Panel(typeof(GameLobbyController), "panelDailyGift", typeof(DailyLoginMain))
                .Panel(typeof(GameLobbyController), "panelFreeChip", typeof(FreeChipMain))
                .List(typeof(GameLobbyController), "tablesSprite", 2)
                .List(typeof(CreateTableController), "listButtons", 5)
                .List(typeof(DailyLoginMain), "listDayGift", 7)
                .List(typeof(DailyLoginMain), "listPoint", 7);
            Engine.RegisterScene("SafeScene", typeof(SafeSceneScript))
                .List(typeof(SafeSceneScript), "spritesChip", 6);
            Engine.RegisterScene("BuddyScene", typeof(BuddySceneScript), typeof(BuddyHandleResponeEvent))
                .List(typeof(BuddySceneScript), "BtnSprites", 2)
                .List(typeof(AvatarScript), "avatarsSprite", 2);
            Engine.RegisterScene("HiloScene", typeof(HiloGameState), typeof(HiloGameController));
            Engine.RegisterScene("BauCuaScene", typeof(BauCuaGameState), typeof(PlayerBauCuaController));
            Engine.RegisterScene("Game9KScene", typeof(Main9K));
            Engine.RegisterScene("Game9K2Scene", typeof(Main9K2));
            Engine.RegisterScene("ShanScene", typeof(ShanGameState), typeof(ShanPlayerManager));
            Engine.RegisterScene("PokdengScene", typeof(PokdengGameState), typeof(PokdengPlayerManager));
            Engine.RegisterScene("SamgongScene", typeof(samgong.SamgongGameState), typeof(samgong.SamgongPlayerManager));
            Engine.RegisterScene("TienLenScene", typeof(GameManager));
        }
    }
}
