// Stands in for the Unity engine: SceneManager. Scenes are not written: a load is recorded and printed (see Player).
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        internal static string activeScene = "";

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Player.LoadScene(sceneName, mode == LoadSceneMode.Additive); }
    }
}
