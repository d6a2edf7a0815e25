using Soomla.Store;
using UnityEngine;

/// <summary>
/// Empty store item test component.
/// </summary>
public class ItemsTester : MonoBehaviour
{

    // Use this for initialization
    private void Start()
    {
    }
}
