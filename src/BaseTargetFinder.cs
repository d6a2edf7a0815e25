using System;
using UnityEngine;

/// <summary>
/// Every SearchRate seconds, while IsEnabled, finds the nearest live object tagged GetTargetTag,
/// keeps it in FindedTarget (null when none) and raises OnTargetUpdate.
/// </summary>
public abstract class BaseTargetFinder : MonoBehaviour
{
    public float SearchRate = 0.2f;
    [HideInInspector]
    public Transform FindedTarget;
    public Action OnTargetUpdate;

    protected abstract string GetTargetTag();

    protected virtual bool IsEnabled()
    {
        return enabled;
    }

    protected virtual void Start()
    {
        InvokeRepeating("Search", 0f, SearchRate);
    }

    void Search()
    {
        if (!IsEnabled())
            return;
        Transform best = null;
        float minDist = float.PositiveInfinity;
        GameObject[] targets = GameObject.FindGameObjectsWithTag(GetTargetTag());
        for (int i = 0; i < targets.Length; i++)
        {
            // Parked above y 1000 means dead; a car whose CarMove is off is not in play.
            CarMove move = targets[i].GetComponent<CarMove>();
            if (targets[i].transform.position.y > 1000 || (move != null && !move.enabled))
                continue;
            float dist = Vector3.Distance(targets[i].transform.position, transform.position);
            if (dist < minDist)
            {
                minDist = dist;
                best = targets[i].transform;
            }
        }
        FindedTarget = best;
        if (OnTargetUpdate != null)
            OnTargetUpdate();
    }
}
