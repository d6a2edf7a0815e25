using UnityEngine;

/// <summary>
/// Combines the Root hierarchy for static batching at start.
/// </summary>
public class StaticbatchingTest : MonoBehaviour
{

    public GameObject Root;

    // Use this for initialization
    void Start()
    {
        StaticBatchingUtility.Combine(Root);
    }
}
