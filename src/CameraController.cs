/*
 * Drives the player's in-game camera. CameraFixed finds the player-tagged car and loads the saved
 * camera type. It then hands per-frame position, rotation and field of view to a CameraController
 * strategy chosen from that type. Switching types blends the old and new strategies' outputs over
 * about half a second in a coroutine, and LateUpdate leaves the camera alone meanwhile. Shake,
 * ZoomOut and the radial blur add short effects on top. The IsInTransition and zooming flags keep
 * these effects and the strategy updates from writing the transform at the same time.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// SuperClass for all camera controllers
/// it contains the base interface for camera controllers
/// </summary>
public abstract class CameraController

{
	/// <summary>
	/// Implementations write the new position into cameraTransform instead of returning it.
	/// TransitionToNewCamera reads the transform back right after each call to get each
	/// controller's result.
	/// </summary>
	abstract public void UpdateCamPos (Transform cameraTransform, Transform Target);

	/// <summary>
	/// Does nothing by default. CameraFixed calls it only when ImplementsCameraRealTimeRotation
	/// returns true.
	/// </summary>
	public virtual void UpdateCamRot (Transform cameraTransform, Transform Target)
	{
	}

	/// <summary>
	/// Writes its result into cam.fieldOfView. The transition reads that value back after calling
	/// it on each of two controllers.
	/// </summary>
	abstract public void UpdateFOV (Camera cam, CarMove UserCar);

	/// <summary>
	/// Serves both as a blend endpoint during a switch and as the rotation applied once the switch
	/// finishes.
	/// </summary>
	abstract public Quaternion GetDefaultRot ();

	/// <summary>
	/// Local position given to MotionParticle; it is blended between controllers during a switch.
	/// </summary>
	abstract public Vector3 GetMotionEffectLocalPos ();

	public virtual bool ImplementsCameraRealTimeRotation ()
	{
		return false;
	}
}

/// <summary>
/// Classic third person camera
/// </summary>
public class CameraFixed : MonoBehaviour, IEzSaver
{

	public Transform target;
	public float Offset;
	public float FadeSpeed = 0.01f;
	public MotionBlur RadialEffect;
	/// <summary>
	/// Lowered by Shake by 8 per unit of scale, never below 40. UpdateFOV eases it back toward 48.
	/// </summary>
	private float BaseFOV = 48;
	public float PositionShake = 2f;
	public Transform MotionParticle;
	private Transform myTransform;
	private bool OnShake;
	private float shakeWeight;
	private CarMove userCar;
	private Camera cam;
	/// <summary>
	/// Rest rotation that shake noise is added to, and that a shake restores when it ends.
	/// </summary>
	private Vector3 originalRotation;
	private bool zooming;
	/// <summary>
	/// Camera height captured in Awake. ZoomingOut and UnzoomForMoment use it for the follow
	/// position.
	/// </summary>
	private float BaseY;
	private bool IsInTransition;
	private CameraController controller;
	private Data data;
	public float CarSpecificBlurAmount = 1;
	// Use this for initialization
	void Awake ()
	{
		
		// ZoomingOut may call Awake itself, so a set myTransform marks setup as already done and
		// prevents a second one.
		if (myTransform != null)
		{
			return;
		}
		
		
		
		myTransform = transform;
		cam = GetComponent<Camera> ();
		FindUserCar ();
		BaseY = myTransform.position.y;
		LoadData();
		// Instant makes the transition skip its loop. StartCoroutine runs a coroutine up to its
		// first yield at once, so controller is assigned before Awake continues and before
		// LateUpdate first uses it.
		InitCameraController(true);
		// Read only after the controller is applied, so the rest rotation is the controller's
		// default rotation.
		originalRotation = myTransform.localEulerAngles;
		AddRadialBlurEffect ();

	}

	// Update is called once per frame
	void LateUpdate ()
	{
		if (target != null && !zooming && !IsInTransition)
		{
			controller.UpdateCamPos (myTransform, target);

			if (controller.ImplementsCameraRealTimeRotation ())
			{
				controller.UpdateCamRot (myTransform, target);
				// Keeps the rest rotation following a rotating controller, so shakes wobble around
				// the current view.
				originalRotation = myTransform.eulerAngles;
			}
		}


		if (userCar != null)
		{
			// During a transition the coroutine blends the field of view itself, so the controller
			// must not overwrite it here.
			if (!IsInTransition)
			{
				controller.UpdateFOV (cam, userCar);
			}
			UpdateEffect ();
		}
		
		
	}
	
	public void Shake (float scale)
	{
		if (IsInTransition)
		{
			return;
		}
		
		// For example, a scale of 0.5 takes 48 down to 44. Several quick shakes stop at 40.
		BaseFOV -= 8 * scale;
		BaseFOV = Mathf.Max (BaseFOV, 40);
		// A running shake is only topped up to full weight. That stretches the existing coroutine
		// instead of starting a second one that would write the transform too.
		if (!OnShake)
		{
			shakeWeight = 1;
			StartCoroutine (Shaking (scale));
		} else
		{
			shakeWeight = 1;
		}
	}

	public void ZoomOut (Vector3 RelativeTotarget, float Speed)
	{
		// Set before the coroutine starts so LateUpdate stops moving the camera until the zoom
		// finishes.
		zooming = true;
		StartCoroutine (ZoomingOut (RelativeTotarget, Speed));
	}



	public void UnzoomForMoment ()
	{
		// Snaps the camera to x = 0 at the base height, Offset along z from the target, with the
		// rest rotation.
		myTransform.position = new Vector3 (0, BaseY, target.position.z + Offset);
		myTransform.localEulerAngles = originalRotation;
	}

	public void ToggleCamera ()
	{
		// Career mode keeps the default camera: LoadData gives it a fresh Data and nothing here
		// saves for it.
		if (IsInTransition || GameManager.Instance.gameMode==GameMode.Career)
		{
			return;
		}
		// Steps through the enum in declared order and wraps around. With three members, Third (2)
		// + 1 = 3, and 3 % 3 = 0 gives FixedCam.
		data.type = (CameraType)((((int)data.type) + 1) % Enum.GetValues (typeof(CameraType)).Length);
		InitCameraController ();
		SaveData ();

	}
	
	
	
	
	/// <summary>
	/// Starts at target + RelativeTotarget looking at the target. As lerp falls from 1 to 0, it
	/// moves to the follow point (a quarter of the target's x, BaseY, target z + Offset) and turns
	/// back to BaseRot. With Speed 0.5 this takes about two seconds.
	/// </summary>
	IEnumerator ZoomingOut (Vector3 RelativeTotarget, float Speed)
	{
		if (myTransform == null)
		{
			Awake ();
		}
		
		Quaternion BaseRot = myTransform.rotation;
		myTransform.position = target.position + RelativeTotarget;
		Quaternion LookRot = Quaternion.LookRotation (target.position - myTransform.position);
		float lerp = 1;
		while (lerp > 0)
		{
			myTransform.rotation = Quaternion.Slerp (BaseRot, LookRot, lerp);
			myTransform.position = Vector3.Lerp (
				new Vector3 (
				target.position.x * 0.25f,
				BaseY, target.position.z + Offset),
				target.position + RelativeTotarget, lerp);
			lerp -= Speed * Time.deltaTime;
			yield return null;
		}
		
		// The loop ends with lerp at or just below zero, so the end pose is set exactly here
		// before LateUpdate takes over again.
		myTransform.position = new Vector3 (target.position.x * 0.25f, BaseY, target.position.z + Offset);
		myTransform.rotation = BaseRot;
		zooming = false;
		
	}
	
	
	IEnumerator Shaking (float scale)
	{
		OnShake = true;
		Vector3 noise = Vector3.zero;
		noise.z = 0;
		while (shakeWeight > 0)
		{
			// Amplitude follows shakeWeight, which drops by unscaled time from 1, so a shake lasts
			// about one second whatever the time scale.
			noise.x = UnityEngine.Random.Range (-1.0f, 1.0f) * shakeWeight;
			noise.y = UnityEngine.Random.Range (-1.0f, 1.0f) * shakeWeight;
			myTransform.localEulerAngles = originalRotation + (noise * scale);
			
			
			// Moves the position as well as the angles, scaled by PositionShake, on the x and z
			// axes.
			base.transform.position += new Vector3 (noise.x, 0, noise.y) * scale * PositionShake;
			yield return null;
			shakeWeight -= Time.unscaledDeltaTime;
		}

		// Puts back the rest rotation so no noise is left once the weight reaches zero.
		myTransform.localEulerAngles = originalRotation;

		OnShake = false;
	}


	/// <summary>
	/// Each frame runs the old controller, reads the transform, then runs the new one and reads it
	/// again. It then writes a blend of the two positions, rotations, fields of view and particle
	/// placements. t grows at twice the frame time, so a switch lasts about 0.5 seconds.
	/// </summary>
	IEnumerator TransitionToNewCamera (CameraController newController, bool Instant = false)
	{
		IsInTransition = true;
		float t = 0;
		if (Instant)
		{
			// Starting past 1 skips the loop. The new controller is then applied at once by the
			// code after it.
			t = 2;
		}
		while (t < 1)
		{
			controller.UpdateCamPos (myTransform, target);
			Vector3 PosA = myTransform.position;
			newController.UpdateCamPos (myTransform, target);
			Vector3 PosB = myTransform.position;
			myTransform.position = Vector3.Lerp (PosA, PosB, t);
			myTransform.rotation = Quaternion.Slerp (controller.GetDefaultRot (), newController.GetDefaultRot (), t);
			
			
			controller.UpdateFOV (cam, userCar);
			float AFOV = cam.fieldOfView;
			newController.UpdateFOV (cam, userCar);
			float BFOV = cam.fieldOfView;
			cam.fieldOfView = Mathf.Lerp (AFOV, BFOV, t);
			
			// Tilts the particle opposite to the camera's pitch on the x axis.
			MotionParticle.localEulerAngles = -Vector3.right * myTransform.localEulerAngles.x;
			MotionParticle.localPosition = Vector3.Lerp (
				controller.GetMotionEffectLocalPos (),
				newController.GetMotionEffectLocalPos (), t);
			t += Time.deltaTime * 2;
			yield return null;
		}
		
		// The old controller stays active until here, and LateUpdate ignores both while
		// IsInTransition is set.
		originalRotation = newController.GetDefaultRot ().eulerAngles;
		controller = newController;
		myTransform.localEulerAngles = newController.GetDefaultRot ().eulerAngles;
		MotionParticle.localEulerAngles = -Vector3.right * myTransform.localEulerAngles.x;
		MotionParticle.localPosition = newController.GetMotionEffectLocalPos ();
		IsInTransition = false;
	}

	void LoadData ()
	{
		// A new Data holds the enum's default, FixedCam (0), so career mode always starts with
		// that camera.
		if (GameManager.Instance.gameMode == GameMode.Career)
		{
			data = new Data ();
			return;
		}
		data = this.ReadFromFile<Data> ("CameraSetting");

	}

	void SaveData ()
	{
		// Stores the current choice under the same name LoadData reads.
		this.WriteToFile<Data> (data, "CameraSetting", false);
	}
	
	void InitCameraController (bool instant=false)
	{
		
		// Every branch, including the fallback, starts a transition, so a controller is always
		// set.
		switch (data.type)
		{
		case CameraType.Third:
		StartCoroutine (TransitionToNewCamera (new ThirdCameraController (myTransform), instant));
			break;
		case CameraType.FixedCam:
			StartCoroutine(TransitionToNewCamera(new FixedCameraController(),instant));
			break;
		case CameraType.Front:
			StartCoroutine(TransitionToNewCamera(new FrontCameraController(myTransform,target),instant));
			break;
		default:
		Debug.LogWarning ("There is no camera controller defined for this type");
		StartCoroutine (TransitionToNewCamera (new FixedCameraController (), instant));
			break;
		}
		
	}
	
	void FindUserCar ()
	{
		// If several cars carry the Player tag, the last one found wins. If none does, userCar
		// stays null and the per-frame field of view and effect updates are skipped.
		foreach (var car in FindObjectsOfType <CarMove>())
		{
			if (car.CompareTag ("Player"))
				userCar = car;
		}
	}
	
	void AddRadialBlurEffect ()
	{
		// The blur is only added at Fantastic quality, and only when none was assigned in the
		// inspector.
		if (RadialEffect == null && GameSettings.Instance.data.qulityType == QualityType.Fantastic)
		{
			
			RadialEffect = GetComponent<MotionBlur> ();
			RadialEffect.blurAmount = 0;
			// Maps maxSpeed 150 to 200 onto 0 to 1. A car with maxSpeed 175 gives 0.5, so
			// CarSpecificBlurAmount becomes 0.8. Cars at 150 or below get 0.6, and cars at 200 or
			// above get 1.
			float speedDegree = Mathf.Clamp01 ((userCar.maxSpeed - 150) / 50f);//150 is min speed witch should be used for Radial blur and 200 is for faster cars
			CarSpecificBlurAmount = Mathf.Lerp (0.6f, 1, speedDegree);
		}
		
	}
	
	void UpdateEffect ()
	{
		
		if (RadialEffect == null)
		{
			return;
		}
		
		
		
		// With nitro above speed 100, the blur eases toward -0.0065 times the car factor. At
		// FadeSpeed 0.01 and factor 1, it gets there in about 0.65 seconds.
		if (userCar.nitroInUse && userCar.Speed > 100)
		{
			RadialEffect.RadialBlurScale = Mathf.MoveTowards (RadialEffect.RadialBlurScale, -0.0065f * CarSpecificBlurAmount, FadeSpeed * Time.deltaTime);
			RadialEffect.enabled = true;
		} else
		{
			RadialEffect.RadialBlurScale = Mathf.MoveTowards (RadialEffect.RadialBlurScale, 0, FadeSpeed * Time.deltaTime);
			// The component is switched off only once the scale is exactly 0.
			if (RadialEffect.RadialBlurScale == 0)
			{
				RadialEffect.enabled = false;
			}
		}
	}


	/// <summary>
	/// BaseFOV recovers toward 48 at 2 degrees per second. Above speed 100 it widens by up to 4
	/// degrees, reached at 200. At speed 150 the field of view is BaseFOV + 2, plus 0.1 with nitro.
	/// </summary>
	void UpdateFOV ()
	{
		BaseFOV = Mathf.MoveTowards (BaseFOV, 48, 2 * Time.deltaTime);
		
		if (userCar.Speed < 100)
		{
			cam.fieldOfView = BaseFOV;
			return;
		}
		
		float degree = (userCar.Speed - 100) / 100f;
		degree = Mathf.Clamp01 (degree);
		cam.fieldOfView = BaseFOV + (degree * 4) + .1f * (userCar.nitroInUse ? 1 : 0);
	}
	
	/// <summary>
	/// Noise amplitude grows from 0 at speed 100 to full at 200, giving at most ±0.08 degrees
	/// around the rest rotation.
	/// </summary>
	void ShakeOnHighSpeed ()
	{
		if (userCar.Speed < 100)
		{
			return;
		}
		float degree = (userCar.Speed - 100) / 100f;
		degree = Mathf.Clamp01 (degree);
		Vector3 noise;
		noise.z = 0;
		noise.x = UnityEngine.Random.Range (-1.0f, 1.0f) * degree;
		noise.y = UnityEngine.Random.Range (-1.0f, 1.0f) * degree;
		myTransform.localEulerAngles = originalRotation + (noise * 0.08f);
		
	}

	/// <summary>
	/// ToggleCamera cycles these in declared order, and the chosen value is persisted through Data.
	/// </summary>
	public enum CameraType
	{
		FixedCam = 0,/** Implementation of UpdateCamPos method for a camera that does not have rotation rather it's rotation is always zero.*/
		Front = 1,/** Implementation of UpdateCamPos method for a camera in front side of the car with a low position.*/
		Third = 2,/** Implementation of UpdateCamPos method for a camera which updates its position by a linear interpolation function.*/

	}

	/// <summary>
	/// Holds the persisted camera choice. A new instance holds FixedCam.
	/// </summary>
	public class Data
	{
		public CameraType type;
		public Data ()
		{
				
		}
	}

}
