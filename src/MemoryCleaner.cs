/*
 * When the scene starts, calls CarVinyData.CleanUp and unloads unused dynamic assets.
 */
using UnityEngine;

public class MemoryCleaner : MonoBehaviour
{
    void Start()
    {
        CarVinyData.CleanUp();
        DynamicResource<GameObject>.UnloadUnusedAssets();
    }
}
