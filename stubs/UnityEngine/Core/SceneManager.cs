// Stand-in for UnityEngine.SceneManagement (the scripts only import it).

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
