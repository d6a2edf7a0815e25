/*
 * Third-person camera. It places the camera at a fixed offset from the target (2.8 up, 6.5
 * behind), pitches it 5° down, and widens the field of view with speed.
 */
using UnityEngine;

public class ThirdCameraController : CameraController
{
    public Vector3 Rotation = Vector3.right * 5;
    public Vector3 Offset = new Vector3(0f, 2.8f, -6.5f);
    float BaseFOV = 60;
    public ThirdCameraController(Transform CameraTransform)
    {
        CameraTransform.rotation = Quaternion.Euler(Rotation);
    }

    public override void UpdateCamPos(Transform cameraTransform, Transform Target)
    {
        // No smoothing: the camera snaps to the offset on each call.
        Vector3 TargetPos = Target.position + Offset;
        cameraTransform.position = TargetPos;
    }

    public override void UpdateFOV(Camera cam, CarMove UserCar)
    {
        // BaseFOV moves toward 60 at 2 degrees per second.
        BaseFOV = Mathf.MoveTowards(BaseFOV, 60, 2f * Time.deltaTime);
        if (UserCar.Speed < 100)
        {
            cam.fieldOfView = BaseFOV;
            return;
        }
        // Above 100 km/h the view widens by up to 6 degrees, reaching the full amount at 200 km/h.
        // For example, 150 km/h gives 0.5, which adds 3 degrees. Nitro adds another 0.3.
        float fov = (UserCar.Speed - 100) / 100f;
        fov = Mathf.Clamp01(fov);
        cam.fieldOfView = BaseFOV + fov * 6 + 0.3f * (UserCar.nitroInUse?1:0);
    }

    public override Quaternion  GetDefaultRot()
    {
	    return Quaternion.Euler(Rotation);
    }

    public override Vector3 GetMotionEffectLocalPos()
    {
        // Local point 55 units ahead and 1 unit up.
        return Vector3.forward * 55 + Vector3.up;
    }
}
