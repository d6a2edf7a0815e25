using UnityEngine;

/// <summary>
/// A component of the car's prefab; CarFactory removes it from the car it builds.
/// </summary>
public class NitroHint : MonoBehaviour
{
}
