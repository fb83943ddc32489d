// Stand-in for the Unity engine's scene manager. Not the engine: no scene files exist, so loading
// one only makes it the active scene and logs it.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene activeScene;

        public static void LoadScene(string sceneName)
        {
            activeScene.name = sceneName;
            Debug.Log("Scene loaded: " + sceneName);
        }

        public static Scene GetActiveScene()
        {
            return activeScene;
        }
    }
}
