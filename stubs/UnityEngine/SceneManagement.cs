// Stand-in for the Unity engine's scene loading (not the real engine): a load requested here is carried
// out by Engine at the start of the next frame through the scene builders that the host registered.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Engine.pendingScene = sceneName;
            return Engine.pendingLoad = new AsyncOperation();
        }
    }
}

// Only imported by the game: a type must stand in each namespace for the import to resolve.
namespace UnityEngine.Playables { internal class Imported { } }
namespace UnityEngine.Rendering.Universal { internal class Imported { } }
