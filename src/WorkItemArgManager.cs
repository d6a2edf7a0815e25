using UnityEngine;
using System.Collections;
using System;

public class WorkItemArgManager : MonoBehaviour
{
    static bool IsInit = false;
    static WorkItemArgManager instance;

    public static void SetData(WorkItemArg obj)
    {
        Init();
        
        if (instance && obj.CB != null)
        {
            instance.StartCoroutine(instance.CheckForDone(obj));
        }

    }

    /// <summary>
    /// Checks once per frame; a work item whose Result stays null is polled forever, and CB never
    /// runs.
    /// </summary>
    IEnumerator CheckForDone(WorkItemArg obj)
    {
        if (obj == null)
            yield break;

        while (obj.Result == null)
        {
            yield return null;
        }

        if (obj.Result != null && obj.CB != null)
            obj.CB(obj.Result);
    }

    private static void Init()
    {
        if (IsInit) return;

        instance = new GameObject("WorkItemArgManager").AddComponent<WorkItemArgManager>();
        // Survives scene loads, so waits started in one scene still call back.
        DontDestroyOnLoad(instance.gameObject);

        IsInit = true;
    }
}

public class WorkItemArg
{
    public object Result;

    public Action<object> CB;

    public object Arg;
}
