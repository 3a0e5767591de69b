// Stand-in for Unity's scene management: a scene change takes effect at the end of the frame,
// when the host's builder of that name builds the new scene.
namespace UnityEngine.SceneManagement
{
    public class AsyncOperation
    {
        public bool isDone { get { return false; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.RequestScene(sceneName);
            return new AsyncOperation();
        }
    }
}
