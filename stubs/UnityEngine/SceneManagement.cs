// Stand-in for Unity's SceneManagement: scenes are built by UnityHost.Engine from the host's scene map.
using UnityEngine.Events;
using UnityHost;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName ?? string.Empty; }
        }

        public bool isLoaded
        {
            get { return sceneName != null && sceneName == Engine.ActiveSceneName; }
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveSceneName);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored here, so Additive makes a plain scene request; Unity adds the
            // scene beside those already loaded.
            Engine.RequestScene(sceneName);
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(scene, LoadSceneMode.Single);
            }
        }
    }
}
