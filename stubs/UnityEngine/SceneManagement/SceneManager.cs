// Stand-in for UnityEngine.SceneManagement (not Unity's code): a load takes effect at the end of
// the frame, when the host's builder for that name makes the new scene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.activeScene }; }

        public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            EngineLoop.pendingOperation = new AsyncOperation();
            return EngineLoop.pendingOperation;
        }
    }
}
