/*
 * Turns the object each frame to point its forward axis at Target, falling back to the main camera
 * when unset.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {
    public Transform Target;
    void FindCamera()
    {
        Target = Camera.main.transform;
    }
    void Update()
    {
        if(Target == null)
        {
            FindCamera();
            return;
        }
        transform.rotation = Quaternion.LookRotation(Target.position - transform.position);
    }
}
