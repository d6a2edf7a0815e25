using UnityEngine;

public static class TransformHelper
{
    /// <summary>
    /// Detaches and destroys every child, so children added right after are the only ones left.
    /// </summary>
    public static void ClearChildren(this Transform transform)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.GetChild(i);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }
}
