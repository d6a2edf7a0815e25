/*
 * A camera mode with a fixed tilt and height that follows the target along z at a constant offset
 * and takes only a quarter of its x movement, widening the field of view slightly at high speed.
 */
using UnityEngine;

public class FixedCameraController : CameraController
{
    float BaseFOV = 48f;
    public float ZOffset = -9.9f;
    float BaseY = 9.86f;

    public override Quaternion GetDefaultRot()
    {
        return Quaternion.Euler(new Vector3(32.77f, 0f, 0f));
    }

    public override Vector3 GetMotionEffectLocalPos()
    {
        return new Vector3(0f, 31.8f, 51f);
    }

    public override void UpdateCamPos(Transform cameraTransform, Transform Target)
    {
        // Scaling x by 0.25 damps sideways swings; e.g. a target at x 4 puts the camera at x 1.
        Vector3 pos = new Vector3(Target.position.x * 0.25f, BaseY, Target.position.z + ZOffset);
        cameraTransform.position = pos;
    }

    public override void UpdateFOV(Camera cam, CarMove userCar)
    {
        BaseFOV = Mathf.MoveTowards(BaseFOV, 48f, Time.deltaTime * 2f);
        if (userCar.Speed < 100f)
        {
            cam.fieldOfView = BaseFOV;
            return;
        }
        // Above speed 100 the FOV widens by up to 4 degrees, reached at speed 200. E.g. speed 150
        // adds 0.5 × 4 = 2, plus 0.1 while nitro is in use. Below 100 the nitro term is not
        // applied.
        float targetFOV = (userCar.Speed - 100f) / 100f;
        targetFOV = Mathf.Clamp01(targetFOV);

        cam.fieldOfView = BaseFOV + targetFOV * 4f + 0.1f * (userCar.nitroInUse ? 1 : 0);
    }
}
