// Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a scene by name unloads the
// objects not kept with DontDestroyOnLoad; the scene's own objects are the host's to build.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            EngineHost.UnloadScene();
            active.name = sceneName;
        }
    }
}
