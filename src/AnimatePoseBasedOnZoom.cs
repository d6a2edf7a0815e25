/*
 * Slides an object between two local positions according to the garage camera's orbit radius. Each
 * LateUpdate, Updatestate flips a zoomed flag and the transform moves toward ZoomedPos or
 * NormalPos at a fixed speed. With OwnAnimate set, the component starts disabled and OnAnimateEnd
 * enables it again; ToggleAnimate hooks OnAnimateEnd to the TweenPosition finish event.
 * Context-menu helpers copy the current pose into either target or snap back to NormalPos.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatePoseBasedOnZoom : MonoBehaviour
{

    public GarageCamera cam;
    public float MaxZoomRadius = 7;
    float speed = 1200;
    /// <summary>
    /// This exit threshold sits above the entry threshold MaxZoomRadius, so a radius wobbling
    /// around one value does not flip the state every frame.
    /// </summary>
    float ReturnRadius = 8;
    public Vector3 ZoomedPos;
    public bool OwnAnimate;
    public Vector3 NormalPos;
    bool zoomed;

    protected virtual void Start()
    {
        if (cam == null)
        {
            cam = FindObjectOfType<GarageCamera>();
        }
        // With OwnAnimate, sliding waits until OnAnimateEnd runs.
        enabled = !OwnAnimate;
    }

    protected virtual void LateUpdate()
    {
        if (!enabled)
            return;

        Updatestate();

        if (zoomed)
        {
            // speed is in local units per second: at 1200 and 60 fps, each step covers up to 20
            // units.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, ZoomedPos, speed * Time.deltaTime);
        }
        else
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, NormalPos, speed * Time.deltaTime);
        }
    }

    public void OnAnimateEnd()
    {
        enabled = true;
    }

    [ContextMenu("Copy Zoom From Position")]
    protected void CopyZoomPos()
    {
        ZoomedPos = transform.localPosition;
    }

    [ContextMenu("Copy Normal From Position")]
    protected void CopyNormalPos()
    {
        NormalPos = transform.localPosition;
    }

    [ContextMenu("Reset Position")]
    protected void ResetPos()
    {
        transform.localPosition = NormalPos;
    }

    [ContextMenu("Copy Normal From Tween")]
    protected void CopyNormalPosFromTween()
    {
        var tween = GetComponent<TweenPosition>();
        if (tween != null)
        {
            NormalPos = tween.to;
        }
    }

    [ContextMenu("Toggle Animate")]
    protected void ToggleAnimate()
    {
        OwnAnimate = !OwnAnimate;
        if (OwnAnimate)
        {
            var tween = GetComponent<TweenPosition>();
            if (tween != null)
            {
                // Registering here lets the end of the tween enable this component, which starts
                // the zoom sliding.
                tween.onFinished.Add(new EventDelegate(OnAnimateEnd));
            }
        }
        else
        {
            var tween = GetComponent<TweenPosition>();
            if (tween != null)
            {
                tween.onFinished.Remove(new EventDelegate(OnAnimateEnd));
            }
        }
    }

    /// <summary>
    /// With the defaults, zoom starts once the radius drops below 7 and ends only when it rises
    /// above 8. Between 7 and 8 the flag keeps its last value.
    /// </summary>
    private void Updatestate()
    {
        if (zoomed)
        {
            if (cam.radius > ReturnRadius)
            {
                zoomed = !zoomed;
            }
        }
        else
        {
            if (cam.radius < MaxZoomRadius)
            {
                zoomed = !zoomed;
            }
        }
    }
}
