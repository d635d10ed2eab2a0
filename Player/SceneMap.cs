// The scene map: which root scripts each scene holds (the scenes themselves were never written).
using UnityHost;

namespace Player
{
    public static class SceneMap
    {
        public const string FirstScene = "AwakeScene";

        public static void Register()
        {
            Engine.RegisterScene("AwakeScene", typeof(ResourceManager));
        }
    }
}
