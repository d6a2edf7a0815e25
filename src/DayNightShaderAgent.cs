/*
 * Turns one 0..1 day-night value into a global shader float, the fog colour, a brightness sent to
 * lens flare listeners, and the colour and X rotation of a directional light. Setting DayNightLerp
 * reapplies all of these only when the value changes. Start applies them once. Instance holds the
 * most recently awakened agent. ExecuteInEditMode lets Awake and Start also run in the editor.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class DayNightShaderAgent : MonoBehaviour {

	public static DayNightShaderAgent Instance {get; private set;}

	/// <summary>
	/// Range limits only the inspector; the DayNightLerp setter does not clamp.
	/// </summary>
	[SerializeField][Range(0,1)]
	private float dayNightLerp ;

	#region DayNightCycle Curves
	public AnimationCurve SunRedColorCurve;
	public AnimationCurve SunGreenColorCurve;
	public AnimationCurve SunBlueColorCurve;
	public AnimationCurve FogRedColorCurve;
	public AnimationCurve FogGreenColorCurve;
	public AnimationCurve FogBlueColorCurve;
	public AnimationCurve LensFlareCurve;
	#endregion

	public float MinSunXRotation =30;
	/// <summary>
	/// With these defaults, a value of 0.5 gives an X rotation of 5 degrees.
	/// </summary>
	public float MaxSunXRotation = -20;

	public Action<float> OnLensFlareBrightnessChange =(float a)=>{};

	private Light sun;
	private LensFlare[] flares;

	public float DayNightLerp{
		get{
			return dayNightLerp;
		}
		set{
			// An exactly equal float skips the update.
			if(dayNightLerp==value)
				return;
			dayNightLerp = value;
			ChangeDayNightLerpValue();
		}
	}

	void Awake(){
		Instance = this;
	}

	void Start () {
		ChangeDayNightLerpValue();
	}

	void ChangeDayNightLerpValue(){
		Shader.SetGlobalFloat("_DayNightSlider",DayNightLerp);
		RenderSettings.fogColor = new Color( FogRedColorCurve.Evaluate(DayNightLerp), FogGreenColorCurve.Evaluate(DayNightLerp), FogBlueColorCurve.Evaluate(DayNightLerp));
		if(OnLensFlareBrightnessChange!=null)
			OnLensFlareBrightnessChange(LensFlareCurve.Evaluate(DayNightLerp));
		// The light is looked up once and cached. If none is found, fog and flare are already
		// applied before the warning and return.
		if(sun==null)
			FindMainLight();
		if(sun==null){
			Debug.LogWarning("There is no directional light in scene");
			return;
		}
		sun.color = new Color(SunRedColorCurve.Evaluate(DayNightLerp),SunGreenColorCurve.Evaluate(DayNightLerp),SunBlueColorCurve.Evaluate(DayNightLerp));
		// The Y and Z angles are kept; only X follows the blend.
		var euler = sun.transform.eulerAngles;
		euler.x = Mathf.Lerp(MinSunXRotation,MaxSunXRotation,DayNightLerp);
		sun.transform.rotation = Quaternion.Euler(euler);
	}

	void FindMainLight(){
		var lights = FindObjectsOfType<Light>();
		// Takes the first directional light in the returned array.
		sun = Array.Find(lights, p=>p.type==LightType.Directional);
	}
}
