// Stand-in for Unity's SceneManager, Scene and AsyncOperation: scenes are the builders the host registered (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the end of the current frame, or at once outside a frame.
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName, false);
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.LoadScene(sceneName, true);
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
    }
}
