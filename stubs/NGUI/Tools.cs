// Replacement for NGUI's NGUITools and UICamera: the few helpers the game calls.
using UnityEngine;

public static class NGUITools
{
    // The first T on the object or above it.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
}

public class UICamera : MonoBehaviour
{
    // The camera of the UICamera in the scene, else the main camera.
    public static Camera currentCamera
    {
        get
        {
            UICamera ui = FindObjectOfType<UICamera>();
            return ui != null ? ui.GetComponent<Camera>() : Camera.main;
        }
    }

    // Nothing is drawn, so no widget is ever under a screen point.
    public static bool Raycast(Vector3 inPos)
    {
        return false;
    }
}
