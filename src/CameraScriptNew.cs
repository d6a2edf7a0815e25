/*
 * Drives a chase camera for a Rigidbody target each LateUpdate. It eases angles, distance and
 * field of view toward per-mode goals, then places the camera either on a sphere around the target
 * or at a target-local offset. It then rebuilds the projection matrix by hand so horizontal and
 * vertical obliqueness can shift the view. Back and Far aim the camera at a point on a second
 * sphere around the target, Front and Hood copy the target's rotation, and Inside keeps its own
 * rotation. Start must run before the first update because it caches the transform and the
 * projection matrix that each frame edits in place.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class CameraScriptNew : MonoBehaviour {

	// Use this for initialization
	void Start () {
		myTransform = transform;
		// This copy is edited field by field each frame, so entries UpdateState never writes keep
		// whatever this first read held.
		myProjectionMatrix = GetComponent<Camera>().projectionMatrix;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		UpdateState();
	}

	void FixedUpdate () {
		if (!target)
			return;
	}
	
	private void UpdateState () {
		if (!target)
			return;

		// The target must carry a Rigidbody; its speed feeds the smoothed speed used for FOV and
		// the particle emission below.
		targetVelocityMagnitude = target.GetComponent<Rigidbody> ().velocity.magnitude;

		if (canRotateBack) {
			// With canRotateBack, a local backward speed past -5 flips the goal yaw by 180 so the
			// camera swings to the car's other side. Subtracting the yaw from 270 converts it to
			// the teta convention of CalcPolarPosition; e.g. yaw 0 gives 270 and yaw 90 gives 180.
			if (target.InverseTransformDirection (target.GetComponent<Rigidbody> ().velocity).z < -5)
				targetTeta = 270 - target.rotation.eulerAngles.y + 180;
			else
				targetTeta = 270 - target.rotation.eulerAngles.y;
		} else
			targetTeta = 270 - target.rotation.eulerAngles.y;

		// LerpAngle takes the short way round, so a goal jumping from 350 to 10 eases through 0.
		// tetaForTarget eases at a fixed rate of 10, faster than the default rotationMultiplier of
		// 2, so the look point leads the camera's orbit.
		teta = Mathf.LerpAngle (teta, targetTeta, Time.deltaTime * rotationMultiplier);
		tetaForTarget = Mathf.LerpAngle (tetaForTarget, targetTeta, Time.deltaTime * 10);

		// phieOffset follows the target's pitch as a signed angle to 0, so the orbit tilts on
		// slopes; it is added to phie for the position and subtracted for the look point.
		phieOffset = Mathf.Lerp (phieOffset, Mathf.DeltaAngle (target.transform.localRotation.eulerAngles.x, 0), Time.deltaTime * 3);

		// Inside, Front and Hood pin the FOV to minFov and use fixed local offsets, while Back and
		// Far ease distance and elevation toward their presets and set the FOV from speed.
		if (type == RaceCameraType.Inside) {
			targetFov = minFov;
			targetPosition = target.TransformPoint (insideCameraPosition);
		} else if (type == RaceCameraType.Back) {
			distance = Mathf.Lerp (distance, backDistance, Time.deltaTime);
			phie = Mathf.Lerp (phie, backPhie, Time.deltaTime);
			// The goal FOV comes from the smoothed speed, with 0..90 and minFov..maxFov as the
			// ranges passed to ToNewRange.
			targetFov = MathHelper.ToNewRange(velocityOfTarget, 0, 90, minFov, maxFov);
			CalcPolarPosition ();
		} else if (type == RaceCameraType.Far) {
			distance = Mathf.Lerp (distance, farDistance, Time.deltaTime);
			phie = Mathf.Lerp (phie, farPhie, Time.deltaTime);
			targetFov = MathHelper.ToNewRange(velocityOfTarget, 0, 90, minFov, maxFov);
			CalcPolarPosition ();
		} else if (type == RaceCameraType.Front) {
			targetFov = minFov;
			targetPosition = target.TransformPoint (frontCameraPosition);
		} else if (type == RaceCameraType.Hood) {
			targetFov = minFov;
			targetPosition = target.TransformPoint (hoodCameraPosition);
		}

		// The smoothed speed is updated after the mode branch, so the FOV goal above uses last
		// frame's value.
		velocityOfTarget = Mathf.Lerp(velocityOfTarget, targetVelocityMagnitude, Time.fixedDeltaTime * 2);
		GetComponent<Camera>().fieldOfView = Mathf.Lerp (GetComponent<Camera>().fieldOfView, targetFov, Time.deltaTime * 3);

		// Standard perspective scale 1 / tan(fov / 2) divided by the aspect ratio. At fov 60
		// this is about 1.732 / aspect.
		myProjectionMatrix.m00 = ( 1 / Mathf.Tan( GetComponent<Camera>().fieldOfView / 2 * Mathf.Deg2Rad ) / ( (float) Screen.width / Screen.height ) );
		// m02 and m12 are the obliqueness terms; the default vertObl of -0.25 moves the vanishing
		// point off the screen centre without turning the camera.
		myProjectionMatrix.m02 = horizObl;
		myProjectionMatrix.m11 = (1 / Mathf.Tan( GetComponent<Camera>().fieldOfView / 2 * Mathf.Deg2Rad ) );
		myProjectionMatrix.m12 = vertObl;
		// m22, m23 and m32 are the usual depth terms built from the clip planes; they are
		// rewritten because the whole matrix replaces the camera's own.
		myProjectionMatrix.m22 = -( ( GetComponent<Camera>().farClipPlane + GetComponent<Camera>().nearClipPlane ) / (GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane) );
		myProjectionMatrix.m23 = - ( (2 * GetComponent<Camera>().farClipPlane * GetComponent<Camera>().nearClipPlane) / (GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane) );
		myProjectionMatrix.m32 = -1;
		
		GetComponent<Camera>().projectionMatrix = myProjectionMatrix;

		// The position is applied with no smoothing here; in orbit modes the easing lives in
		// distance, phie and teta.
		myTransform.position = targetPosition;

		// The look point lies radiusOfCameraTarget from the target at azimuth tetaForTarget + 180,
		// opposite the camera, and at elevation phieOfCameraTarget minus phieOffset. With the
		// defaults of 16 and 93 it sits slightly below the target's height because cos 93° is
		// negative. The rotation eases toward it at rate 4.
		if (type == RaceCameraType.Back || type == RaceCameraType.Far) {
			cameraTargetPosition.x = radiusOfCameraTarget * (Mathf.Cos ((tetaForTarget + 180) * Mathf.Deg2Rad) * Mathf.Sin ((phieOfCameraTarget - phieOffset) * Mathf.Deg2Rad));
			cameraTargetPosition.y = radiusOfCameraTarget * Mathf.Cos ((phieOfCameraTarget - phieOffset) * Mathf.Deg2Rad);
			cameraTargetPosition.z = radiusOfCameraTarget * (Mathf.Sin ((tetaForTarget + 180) * Mathf.Deg2Rad) * Mathf.Sin ((phieOfCameraTarget - phieOffset) * Mathf.Deg2Rad));
			myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.LookRotation(target.position + cameraTargetPosition - myTransform.position), Time.deltaTime * 4);
		} else if (type != RaceCameraType.Inside)
			myTransform.rotation = target.rotation;

		// Emission stays zero up to a speed of 40; above that the rate comes from ToNewRange with
		// the 0..100 and 0..7 ranges.
		if (GetComponent<ParticleSystem>()) {
			
			if (targetVelocityMagnitude > 40)
				GetComponent<ParticleSystem>().emissionRate = MathHelper.ToNewRange(targetVelocityMagnitude, 0, 100, 0, 7);
			else
				GetComponent<ParticleSystem>().emissionRate = 0;

		}

	}

	/// <summary>
	/// Converts spherical coordinates to a world position around the target, with teta as the
	/// azimuth in the XZ plane and phie + phieOffset measured from the up axis. E.g. distance 5 and
	/// phie 82 put the camera about 0.70 above the target (5·cos 82°) and about 4.95 out
	/// horizontally.
	/// </summary>
	private void CalcPolarPosition () {
		targetPosition.x = distance * (Mathf.Cos (teta * Mathf.Deg2Rad) * Mathf.Sin ((phie + phieOffset) * Mathf.Deg2Rad)) + target.position.x;
		targetPosition.y = distance * Mathf.Cos ((phie + phieOffset) * Mathf.Deg2Rad) + target.position.y;
		targetPosition.z = distance * (Mathf.Sin (teta * Mathf.Deg2Rad) * Mathf.Sin ((phie + phieOffset) * Mathf.Deg2Rad)) + target.position.z;
	}

	/// <summary>
	/// Shows the look point from the last orbit-mode frame as an offset from the target.
	/// </summary>
	void OnDrawGizmosSelected() {
		if (target) {
			Gizmos.color = Color.red;

			Gizmos.DrawSphere(cameraTargetPosition + target.position, 0.3f);
		}
	}

	public RaceCameraType	type = RaceCameraType.Back;
	public Transform		target;

	public float			backDistance = 5f;
	public float			farDistance = 7f;
	/// <summary>
	/// Elevations are measured from the up axis, so 90 is level with the target and smaller values
	/// lift the camera.
	/// </summary>
	public float			backPhie = 82f;
	public float			farPhie = 77f;

	public float			radiusOfCameraTarget = 16;
	public float			phieOfCameraTarget = 93;

	/// <summary>
	/// Scales the teta easing rate; higher values make the orbit follow the target's yaw faster.
	/// </summary>
	public float			rotationMultiplier = 2;

	public float			minFov = 40;
	public float			maxFov = 60;
	public float			horizObl;
	public float			vertObl = -0.25f;

	public Vector3			frontCameraPosition;
	public Vector3			hoodCameraPosition;
	public Vector3			insideCameraPosition;

	public AnimationCurve	rotationDampingCurve;

	private Matrix4x4		myProjectionMatrix;

	private Transform		myTransform;

	private Vector3			targetPosition;
	private Vector3			cameraTargetPosition;

	private float			targetTeta;
	private float			teta;
	private float			tetaForTarget;
	private float			phie;
	private float			distance;

	private float			targetFov;

	private float			velocityOfTarget;

	private float			phieOffset;

	public bool				canRotateBack;

	private float			targetVelocityMagnitude;

	private Vector3			randomVector;

	private float			speedValue;
}
