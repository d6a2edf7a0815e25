// Stand-in for UnityEngine.SceneManagement (the scripts only import it): LoadScene loads a level as Application.LoadLevel does.
using StandIn;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadLevel(sceneName, false, false);
        }
    }
}
