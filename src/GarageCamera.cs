/*
 * Runs an orbiting showroom camera around a target, driven by mouse, touch, arrow keys and the
 * scroll wheel, and lets menus fly it to fixed viewpoints. In the normal state, Update eases
 * radius, teta (azimuth) and phie (angle from up) toward goal values set by input and turns them
 * into a point on a flattened sphere. SetTarget flies the camera to a given transform and locks
 * orbiting. While locked, dragging only turns the camera, and Escape, right click or a two-finger
 * double tap fly it back. MoveToSpetialPolarPosition eases the orbit itself to a preset and is
 * cancelled by any manual input.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Preset for MoveToSpetialPolarPosition in GarageCamera's angle convention; TransitionTime
/// multiplies the blend rate, so larger values finish sooner.
/// </summary>
[System.Serializable]
public class CameraPolarPos {
	public float TransitionTime = 1;
	public float targetPhie;
	public float targetTeta;
	public float targetRadius;
}

public class GarageCamera : MonoBehaviour {

	/// <summary>
	/// Clamp range for elevation goals from mouse, touch and keys; presets from CameraPolarPos are
	/// applied without it.
	/// </summary>
	public const float MinPhie = 55;
	public const float MaxPhie = 92;

	public Transform target;

	public LayerMask RayCastMask;

	public float radius = 6.9f;
	public float minRadius = 3;
	public float maxRadius = 8;
	public float moveSpeed = 300;
	public float moveDamper = 4;
	public float zoomSpeed = 80;
	public float zoomDamper = 20;

	public float touchMoveSpeed = 300;
	public float touchMoveDamper = 4;
	public float touchZoomSpeed = 80;
	public float touchZoomDamper = 20f;

	private float teta = 144.5f;
	private float targetTeta = 144.5f;

	private float phie = 77.68f;
	private float targetPhie = 77.68f;
	
	private float targetRadius = 6.9f;

	private Transform		myTransform;
	private Vector3			targetPosition;
	
	private Vector2			curDist;
	private Vector2			prevDist;
	
	private bool			canMove;

	/// <summary>
	/// Scales x and y but not z, so the orbit is an ellipsoid: at radius 6.9 the camera reaches
	/// 4.83 along x and up but 6.9 along z.
	/// </summary>
	private const float	xScale = 0.7f;

	private RaycastHit		hit;

	private GameObject		menuForShow;

	private Quaternion rotationBeforChangingView;

	private bool lockedByMenuForCameraMove;
	private bool canRotateInLocked;

	private Quaternion originalLockRotation;

	private Vector3 lastMousePosition;
	private Vector3 currntMousePositionForRotation;

	private Transform currentSpecialTarget;
	private float OriginalFov;
	bool _lockedByMenu;

	public bool lockedByMenu
	{
		get { return _lockedByMenu; }
	}

	private bool HadTouchInPreviousFrame;
	/// <summary>
	/// The menu lock clears at once, but lockedByMenuForCameraMove stays set until
	/// MoveToNormalPosition finishes, so orbit input only resumes after the flight back.
	/// </summary>
	public void UnlockLocedByMenu()
	{
		if (lockedByMenuForCameraMove)
			StartCoroutine(MoveToNormalPosition());
		_lockedByMenu = false;
	}

	private void Start()
	{
		OriginalFov = GetComponent<Camera>().fieldOfView;
		myTransform = transform;
		
		targetRadius = radius;
		// Same ellipsoid formula as in Update; target must be assigned before Start.
		targetPosition.x = (radius * xScale) * (Mathf.Cos(teta * Mathf.Deg2Rad) * Mathf.Sin(phie * Mathf.Deg2Rad)) + target.position.x;
		targetPosition.y = (radius * xScale) * Mathf.Cos(phie * Mathf.Deg2Rad) + target.position.y;
		targetPosition.z = radius * (Mathf.Sin(teta * Mathf.Deg2Rad) * Mathf.Sin(phie * Mathf.Deg2Rad)) + target.position.z;
		myTransform.position = targetPosition;
		myTransform.LookAt(target);
	}

	/// <summary>
	/// The coroutine is started by name so StopCoroutine by name can find it. An earlier fly-in is
	/// stopped only when already locked, and menutoshow is activated on arrival.
	/// </summary>
	public void SetTarget(Transform targetCamTransform, GameObject menutoshow)
	{
		menuForShow = menutoshow;
		
		if (_lockedByMenu)
			StopCoroutine ("MoveToSpetialPosition");
		
		StartCoroutine("MoveToSpetialPosition", targetCamTransform);
	}

	private IEnumerator MoveToSpetialPosition (Transform targetOrientation)
	{
		currentSpecialTarget = targetOrientation;
		
		// The rotation to restore is captured only on the first lock, so chained SetTarget calls
		// still return to the orbit view.
		if (!lockedByMenuForCameraMove)
			rotationBeforChangingView = myTransform.rotation;
		_lockedByMenu = true;
		lockedByMenuForCameraMove = true;
		
		Vector3 firstPosition = myTransform.position;
		Quaternion firstRotation = myTransform.rotation;
		float w = 0;
		
		// w grows by 10 units of path per second, so the flight takes about distance / 10 seconds;
		// e.g. 20 units takes about 2 s. A zero distance makes the step infinite or NaN, which
		// ends the loop after one frame.
		while (w < 1f) {
			myTransform.position = Vector3.Slerp (firstPosition, targetOrientation.position, w);
			myTransform.rotation = Quaternion.Slerp (firstRotation, targetOrientation.rotation, w);
			
			// The FOV is blended only when the destination carries a Camera, whose fieldOfView is
			// the goal.
			if (targetOrientation.GetComponent<Camera> ())
				GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, targetOrientation.GetComponent<Camera>().fieldOfView, w);
			
			yield return null;
			
			w += Time.deltaTime * 10 / Vector3.Distance(firstPosition, targetOrientation.position);
		}
		
		// Snaps to the exact end pose because the last step of w usually overshoots 1.
		myTransform.position = targetOrientation.position;
		myTransform.rotation = targetOrientation.rotation;
		
		// This rest pose is what the locked look-around eases back to when input stops;
		// canRotateInLocked allows that look-around only after arrival.
		originalLockRotation = myTransform.rotation;
		
		canRotateInLocked = true;
		
		if (menuForShow)
			menuForShow.SetActive(true);
	}

	/// <summary>
	/// Returns to targetPosition, the last orbit point, which stays fixed while locked because
	/// Update skips orbiting then.
	/// </summary>
	private IEnumerator MoveToNormalPosition () {
		Vector3 firstPosition = myTransform.position;
		Quaternion firstRotation = myTransform.rotation;
		float w = 0;
		
		while (w < 1) {
			myTransform.position = Vector3.Slerp (firstPosition, targetPosition, w);
			myTransform.rotation = Quaternion.Slerp (firstRotation, rotationBeforChangingView, w);
			
			GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, OriginalFov, w);
			
			yield return null;

			w += Time.deltaTime * 10 / Vector3.Distance(firstPosition, targetPosition);
		}
		
		myTransform.position = targetPosition;
		myTransform.rotation = rotationBeforChangingView;
		
		// Clearing the flag here re-enables orbit input in Update only after the camera has
		// arrived.
		lockedByMenuForCameraMove = false;
		canRotateInLocked = false;
	}

	/// <summary>
	/// Each frame lerps from the current value by a growing w, so the approach speeds up; the final
	/// assignments snap to the preset. Writing the goal fields as well keeps Update's damping from
	/// pulling back toward older goals.
	/// </summary>
	private IEnumerator MoveToSpetialPolarPositionRotine(CameraPolarPos pos)
	{
		float w = 0;
		while (w < 1)
		{
			phie = Mathf.LerpAngle(phie, pos.targetPhie, w);
			targetPhie = phie;
			teta = Mathf.LerpAngle(teta, pos.targetTeta, w);
			targetTeta = teta;
			radius = Mathf.LerpAngle(radius, pos.targetRadius, w);
			targetRadius = radius;
			w += (Time.deltaTime * pos.TransitionTime);
			yield return null;
		}
		phie = targetPhie = pos.targetPhie;
		teta = targetTeta = pos.targetTeta;
		radius = targetRadius = pos.targetRadius;
	}

	public void MoveToSpetialPolarPosition(CameraPolarPos pos)
	{
		StopCoroutine("MoveToSpetialPolarPositionRotine");
		StartCoroutine("MoveToSpetialPolarPositionRotine", pos);
	}

	bool lastFrameDeragingState;
	private Vector3 DeragBeginigPosition;

	void Update()
	{
		// DeragBeginigPosition records where a press began, so canMove blocks orbit input for the
		// whole drag when UICamera.Raycast reports UI at that point.
		if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.touchCount > 0)
		{
			if (!lastFrameDeragingState)
				DeragBeginigPosition = Input.mousePosition;
			lastFrameDeragingState = true;
		}
		else
			lastFrameDeragingState = false;

        canMove = !UICamera.Raycast(DeragBeginigPosition) || !lastFrameDeragingState;

		if (canMove)
		{
			if (!lockedByMenuForCameraMove)
			{
				// One moving finger orbits, with horizontal drag changing azimuth and vertical
				// drag changing elevation within MinPhie..MaxPhie. Touch uses unscaled time, so
				// its speed ignores Time.timeScale.
				if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
				{
					StopCoroutine("MoveToSpetialPolarPositionRotine");
					targetTeta -= Input.touches[0].deltaPosition.x * Time.unscaledDeltaTime * touchMoveSpeed;
					targetPhie = Mathf.Clamp(targetPhie + Input.touches[0].deltaPosition.y * Time.unscaledDeltaTime * touchMoveSpeed, MinPhie, MaxPhie);
				}
				else if (Input.touchCount == 2)
				{
					StopCoroutine("MoveToSpetialPolarPositionRotine");
					// Pinch zoom: a widening gap shrinks targetRadius. E.g. a gap growing by 10
					// pixels in a 0.02 s frame at speed 80 reduces it by 16 before the clamp to
					// minRadius..maxRadius.
					curDist = Input.touches[0].position - Input.touches[1].position; //current distance between finger touches
					prevDist = ((Input.touches[0].position - Input.touches[0].deltaPosition) - (Input.touches[1].position - Input.touches[1].deltaPosition)); //difference in previous locations using delta positions
					targetRadius = Mathf.Clamp(targetRadius - (curDist.magnitude - prevDist.magnitude) * Time.deltaTime * touchZoomSpeed, minRadius, maxRadius);
				}
				HadTouchInPreviousFrame = Input.touchCount > 0;

				// Mouse drag and wheel apply only on frames without touches, so a touch that is
				// also reported as mouse button 0 is not applied twice.
				if (!HadTouchInPreviousFrame)
				{
					if (Input.GetMouseButton(0))
					{
						if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
						{
							StopCoroutine("MoveToSpetialPolarPositionRotine");
							targetTeta -= Input.GetAxis("Mouse X") * Time.deltaTime * moveSpeed;
							targetPhie = Mathf.Clamp(targetPhie + Input.GetAxis("Mouse Y") * Time.deltaTime * moveSpeed, MinPhie, MaxPhie);
						}
					}

					if (Input.GetAxis("Mouse ScrollWheel") != 0)
					{
						StopCoroutine("MoveToSpetialPolarPositionRotine");
						targetRadius = Mathf.Clamp(targetRadius - Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * zoomSpeed, minRadius, maxRadius);
					}

				}

				if (Input.GetAxis("Vertical") != 0 || Input.GetAxis("Horizontal") != 0)
				{
					StopCoroutine("MoveToSpetialPolarPositionRotine");
					targetTeta += Input.GetAxis("Horizontal") * Time.deltaTime * moveSpeed;
					targetPhie = Mathf.Clamp(targetPhie - Input.GetAxis("Vertical") * Time.deltaTime * moveSpeed, MinPhie, MaxPhie);
				}

				// Ctrl with = shrinks targetRadius and Ctrl with - grows it.
				if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
				{
					StopCoroutine("MoveToSpetialPolarPositionRotine");
					targetRadius = Mathf.Clamp(targetRadius - (Input.GetKey(KeyCode.Equals) ? 0.05f : (Input.GetKey(KeyCode.Minus) ? -0.05f : 0)) * Time.deltaTime * zoomSpeed, minRadius, maxRadius);
				}

				// Goals are reached by exponential easing, with zoomDamper 20 closing radius gaps
				// faster than moveDamper 4 closes angle gaps. teta is not wrapped, so it can grow
				// past 360.
				radius = Mathf.Lerp(radius, targetRadius, Time.deltaTime * zoomDamper);
				teta = Mathf.Lerp(teta, targetTeta, Time.deltaTime * moveDamper);
				phie = Mathf.Lerp(phie, targetPhie, Time.deltaTime * moveDamper);

				targetPosition.x = (radius * xScale) * (Mathf.Cos(teta * Mathf.Deg2Rad) * Mathf.Sin(phie * Mathf.Deg2Rad)) + target.position.x;
				targetPosition.y = (radius * xScale) * Mathf.Cos(phie * Mathf.Deg2Rad) + target.position.y;
				targetPosition.z = radius * (Mathf.Sin(teta * Mathf.Deg2Rad) * Mathf.Sin(phie * Mathf.Deg2Rad)) + target.position.z;
				myTransform.position = targetPosition;

				myTransform.LookAt(target);
			}
			else
			{
				if (canRotateInLocked)
				{
					// Mouse and touch x and y are swapped to become yaw and pitch.
					currntMousePositionForRotation.x = -Input.mousePosition.y;
					currntMousePositionForRotation.y = Input.mousePosition.x;

					if (Input.GetMouseButton(0) || Input.touchCount > 0)
					{
						// Turns by half the screen-space mouse change since last frame, eased at
						// rate 8; a touch adds its own delta on top.
						myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(myTransform.rotation.eulerAngles + (currntMousePositionForRotation - lastMousePosition) * 0.5f), Time.deltaTime * 8);

						if (Input.touchCount > 0)
							myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(myTransform.rotation.eulerAngles + new Vector3(-Input.touches[0].deltaPosition.y * 0.5f, Input.touches[0].deltaPosition.x * 0.5f)), Time.deltaTime * 8);

						// After each turn the roll is reset to the special target's roll.
						myTransform.rotation = Quaternion.Euler(myTransform.rotation.eulerAngles.x, myTransform.rotation.eulerAngles.y, currentSpecialTarget.rotation.eulerAngles.z);
					}
					else
						myTransform.rotation = Quaternion.Lerp(myTransform.rotation, originalLockRotation, Time.deltaTime * 5);

					// Stored on every locked frame, even without a press, so a new drag starts
					// from a small delta instead of a jump.
					lastMousePosition = currntMousePositionForRotation;

					if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1) || (Input.touchCount == 2 && (Input.touches[0].tapCount == 2 || Input.touches[1].tapCount == 2)))
						UnlockLocedByMenu();
				}
			}
		}
	}
}
