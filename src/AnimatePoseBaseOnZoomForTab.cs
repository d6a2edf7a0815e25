/*
 * Runs the zoom-based sliding only while the TweenPosition is idle. While the tween plays, its
 * current position becomes NormalPos, so unzooming returns to where the tween left off.
 */
using UnityEngine;

public class AnimatePoseBaseOnZoomForTab : AnimatePoseBasedOnZoom
{
    TweenPosition tween;

    protected override void Start()
    {
        tween = GetComponent<TweenPosition>();
        base.Start();
    }

    protected override void LateUpdate()
    {
        if (!tween.enabled)
        {
            base.LateUpdate();
        }
        else
        {
            NormalPos = transform.localPosition;
        }
    }
}
