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
                .List(typeof(ConstantListGame), "listAvatarSprite", 1);
            Engine.RegisterScene("ListRoom", typeof(ListRoomManager));
            Engine.RegisterScene("IAPScene", typeof(ShopManager));
            Engine.RegisterScene("HiloLobbyScene", typeof(LobbySceneController), typeof(LobbyHilloController));
            Engine.RegisterScene("GameLobbyScene", typeof(GameLobbyController));
            Engine.RegisterScene("SafeScene", typeof(SafeSceneScript));
            Engine.RegisterScene("BuddyScene", typeof(BuddySceneScript), typeof(BuddyHandleResponeEvent));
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
