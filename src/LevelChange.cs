/*
 * Static front for Unity scene loading: each load optionally spawns a loading UI prefab, records
 * the target name, fires OnLevelChanging, then calls the synchronous or asynchronous Unity loader.
 * Only the async path stores an operation, so isLoadingLevel reports progress for async loads
 * alone.
 */
using UnityEngine;

public class LevelChange : ScriptableObject
{
    private static GameObject LoadingWindow;
    public static OnLevelChangingDelegate OnLevelChanging = null;
    public static string loadingLevelName { get; private set; }
    private static AsyncOperation loadingOperation;
    public static bool isLoadingLevel
    {
        get
        {
            // No async load started yet counts as not loading.
            if (loadingOperation == null) return false;
            return !loadingOperation.isDone;
        }
    }
    public static string loadedLevelName
    {
        get
        {
            return Application.loadedLevelName;
        }
    }

    private LevelChange() { }

    public static void LoadLevel(string levelName,bool showLoadingWindow = false,bool LoadParallel = false)
    {
        if (!LoadParallel)
        {
            // Unless LoadParallel is set, a request made while an async load is unfinished is
            // dropped, and the async variant returns null.
            if (isLoadingLevel) return;
        }
        if(showLoadingWindow) ShowLoadingWindow();
        loadingLevelName = levelName;
        if (OnLevelChanging != null)
        {
            OnLevelChanging();
        }
        Application.LoadLevel(levelName);
    }
    public static AsyncOperation LoadLevelAsync(string levelName, bool showLoadingWindow = false,bool LoadParallel = false)
    {
        if (!LoadParallel)
        {
            if (isLoadingLevel) return null;
        }
        if (showLoadingWindow) ShowLoadingWindow();
        loadingLevelName = levelName;
        if (OnLevelChanging != null)
        {
            OnLevelChanging();
        }
        loadingOperation = Application.LoadLevelAsync(levelName);
        return loadingOperation;
    }

    private static void ShowLoadingWindow()
    {
        if (LoadingWindow == null)
        {
            // Created once and reused while the instance lives.
            LoadingWindow = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/LoadingUI"));
        }
    }
}
