// Stand-in for Unity's UnityEngine.SceneManagement: loading a scene only raises sceneLoaded.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) =>
            sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
    }
}
