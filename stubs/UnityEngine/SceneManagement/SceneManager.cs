// Stand-in for UnityEngine.SceneManagement (Unity engine): scene loads go through EngineLoop, which builds what
// the host registered for the scene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal static string s_ActiveScene = "";

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            EngineLoop.LoadScene(sceneName, mode);
        }
    }
}
