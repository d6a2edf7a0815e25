/*
 * A camera mode that sits at a fixed world offset from the target without following its rotation.
 * It rolls the camera about its view axis in proportion to the target's sideways speed, tracked
 * between frames in LastX.
 */
using UnityEngine;

public class FrontCameraController : ThirdCameraController
{
    public Vector3 Offset = new Vector3(0f, 1.3f, 1.5f);
    float LastX;
    const float ZRotRange = 0.2f;
    const float LerpIntensity = 10f;
    public FrontCameraController(Transform CameraTransform, Transform Target)
        : base(CameraTransform)
    {
        // Seeding LastX from the target keeps the first frame's sideways speed from being measured
        // against 0.
        LastX = Target.position.x;
    }

    public override void UpdateCamPos(Transform cameraTransform, Transform Target)
    {
        Vector3 TargetPos = Target.position + Offset;

        cameraTransform.position = TargetPos;
    }

    public override Vector3 GetMotionEffectLocalPos()
    {
        return Vector3.forward * 60f + Vector3.up;
    }

    public override bool ImplementsCameraRealTimeRotation()
    {
        return true;
    }

    public override void UpdateCamRot(Transform cameraTransform, Transform Target)
    {
        float xDif = 0f;

        // xDif is sideways speed in units per second; the guard avoids dividing by zero when time
        // is paused, leaving the roll goal at 0.
        if (Time.deltaTime != 0)
            xDif = (Target.position.x - LastX) / Time.deltaTime;
        LastX = Target.position.x;

        Vector3 TargetRot = cameraTransform.eulerAngles;
        // The roll goal is -0.2 degrees per unit per second of sideways speed, so moving right at
        // 10 units/s leans toward -2 degrees. It eases back to level at rate 10 once the target
        // stops moving sideways.
        TargetRot.z = Mathf.LerpAngle(TargetRot.z, -xDif * ZRotRange, LerpIntensity * Time.deltaTime);
        Debug.Log(xDif * ZRotRange);
        cameraTransform.rotation = Quaternion.Euler(TargetRot);
    }
}
