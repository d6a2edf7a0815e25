using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps its object across level loads until one of DestroyInScenes is loaded.
/// </summary>
public class DontDestroyMe : MonoBehaviour
{
    public List<string> DestroyInScenes = new List<string>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnLevelWasLoaded(int level)
    {
        if (DestroyInScenes.Contains(Application.loadedLevelName))
        {
            Destroy(gameObject);
        }
    }
}
