/*
 * Waits for another party to fill a WorkItemArg's Result, then passes that result to its CB. It
 * does this through a coroutine on one lazily created host object that survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System;

public class WorkItemArgManager : MonoBehaviour
{
    static bool IsInit = false;
    static WorkItemArgManager instance;

    public static void SetData(WorkItemArg workItem)
    {
        Init();
        
        // Items without a callback are never watched.
        if (instance && workItem.CB != null)
        {
            instance.StartCoroutine(instance.CheckForDone(workItem));
        }

    }

    IEnumerator CheckForDone(WorkItemArg workItem)
    {
        if (workItem == null)
            yield break;

        // Checks once per frame; if Result is never set, the coroutine keeps running.
        while (workItem.Result == null)
        {
            yield return null;
        }

        if (workItem.Result != null && workItem.CB != null)
            workItem.CB(workItem.Result);
    }

    private static void Init()
    {
        // Makes sure only the first call creates the host object.
        if (IsInit) return;

        instance = new GameObject("WorkItemArgManager").AddComponent<WorkItemArgManager>();
        DontDestroyOnLoad(instance.gameObject);

        IsInit = true;
    }
}

public class WorkItemArg
{
    /// <summary>
    /// Any non-null value counts as completion.
    /// </summary>
    public object Result;

    public Action<object> CB;

    public object Arg;
}
