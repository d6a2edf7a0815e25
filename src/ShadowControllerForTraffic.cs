/*
 * Controls a traffic car's "shadow-traffic" child. Awake hides the shadow and records its original
 * local position and scale. When MessageOnVisible reports that the car has become visible in a
 * two-way game, the shadow is mirrored for cars left of centre and restored otherwise.
 * UpdateShadow turns the shadow on and subscribes only at Fantastic quality; otherwise it
 * unsubscribes and hides the shadow.
 */
using UnityEngine;

public class ShadowControllerForTraffic : MonoBehaviour
{
    private Vector3 firstPos;
    private Vector3 firstScale;
    private Transform shadow;
    private bool IsVisible;

    void Awake()
    {
        shadow = transform.Find("shadow-traffic");
        firstScale = shadow.localScale;
        firstPos = shadow.localPosition;
        // At Fantastic quality the shared material's render queue is set to 3001. The renderer
        // starts disabled either way.
        if (GameSettings.Instance.data.qulityType == QualityType.Fantastic)
        {
            shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
            shadow.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            shadow.GetComponent<Renderer>().enabled = false;
        }
    }

    void OnVisibleChange(bool isVisible)
    {
        IsVisible = isVisible;
        if (isVisible && GameManager.Instance.IsTowWayGame && shadow != null)
        {
            // Negating the local x of both position and scale mirrors the shadow from the stored
            // originals. For example, a stored x of 0.3 becomes -0.3.
            if (transform.position.x < 0)
            {
                Vector3 mirrored = firstPos;
                mirrored.x *= -1;
                shadow.localPosition = mirrored;

                mirrored = firstScale;
                mirrored.x *= -1;
                shadow.localScale = mirrored;
            }
            else
            {
                shadow.localScale = firstScale;
                shadow.localPosition = firstPos;
            }
        }
    }

    void UpdateShadow()
    {
        if (GameSettings.Instance.data.qulityType == QualityType.Fantastic)
        {
            shadow.GetComponent<Renderer>().enabled = true;
            // Reapplies the last known visibility so the placement is right straight away.
            OnVisibleChange(IsVisible);
            // Removing the handler before adding it keeps exactly one subscription, however often
            // this runs.
            GetComponent<MessageOnVisible>().OnVisibleChange -= OnVisibleChange;
            GetComponent<MessageOnVisible>().OnVisibleChange += OnVisibleChange;
        }
        else
        {
            GetComponent<MessageOnVisible>().OnVisibleChange -= OnVisibleChange;
            shadow.GetComponent<Renderer>().enabled = false;
        }
    }
}
