// Stand-in for the camera's MotionBlur image effect: holds its settings; nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
    public float blurAmount;
    public float RadialBlurScale;
}
