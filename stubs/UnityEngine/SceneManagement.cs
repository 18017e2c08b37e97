// Stand-in for the Unity engine: scenes are loaded by name at the end of the frame. Every root
// object that DontDestroyOnLoad does not keep is destroyed, then sceneLoaded lets the host build
// the scene of that name.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            return EngineLoop.s_Roots.Where(Item => !Item.m_IsKeptOnLoad).ToArray();
        }
    }

    public static class SceneManager
    {
        private static string s_PendingSceneName;
        private static Scene s_ActiveScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string SceneName)
        {
            s_PendingSceneName = SceneName;
        }

        public static Scene GetActiveScene()
        {
            return s_ActiveScene;
        }

        internal static void LoadPendingScene()
        {
            if (s_PendingSceneName == null)
                return;
            s_ActiveScene = new Scene { name = s_PendingSceneName };
            s_PendingSceneName = null;
            EngineLoop.DestroyScene();
            if (sceneLoaded != null)
                sceneLoaded(s_ActiveScene, LoadSceneMode.Single);
        }
    }
}
