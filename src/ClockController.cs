/*
 * Runs a 24-hour game clock that either turns and tints the directional sun light, fades global
 * shadow values and switches track lights, or feeds a 0..1 day-night value to a
 * DayNightShaderAgent. StartUp must run first: it finds the track creator and sun, unwraps the
 * hour and rotation ranges, and subscribes Init to day-setting changes. Init picks the starting
 * hour from the game mode and setting, decides whether Update runs, and applies the day or night
 * look at once. Each frame Update advances TheTime and reapplies lighting. OnDay or OnNight fires
 * whenever the matched TimeStateInfo changes.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class ClockController : MonoBehaviour {

	public enum TimeState { MorningToNoon, NoonToAfterNoon, AfterNoonToNight, NightToMorning }

	[System.Serializable]
	public class TimeStateInfo{
		public TimeState state;
		public float MinHour;
		public float MaxHour;
		public float StartLightXRotation;
		public float EndLightXRotation;
		public AnimationCurve Curve;
		public Color ColorA;
		public Color ColorB;
		public TimeStateInfo(){}
		public override string ToString(){
			return "State: "+ Enum.GetName(state.GetType(),state)+"   MinHour:"+MinHour+"   MaxHour:"+MaxHour; 
		}
	}
	/// <summary>
	/// Empty default handlers let these be invoked with no null check; listeners add themselves
	/// with +=.
	/// </summary>
	public System.Action OnDay = ()=>{};
	public System.Action OnNight = ()=>{};

	private static ClockController instance = null;
	/// <summary>
	/// Falls back to a scene search when read before Awake has assigned instance.
	/// </summary>
	public static ClockController Instance{
		get{
			if(instance==null)
				instance = FindObjectOfType<ClockController>();
			return instance;
		}
	}

	/// <summary>
	/// The first instance is kept; later duplicates are only logged, not destroyed.
	/// </summary>
	void Awake(){
		if(instance==null)
			instance = this;
		else if(instance != this)
			Debug.LogError("There are more than one Clock Controllers");
	}

	/// <summary>
	/// An entry whose MaxHour is below its MinHour wraps past midnight; FixStates rewrites it into
	/// a range above 24.
	/// </summary>
	public TimeStateInfo[] timeInfos;
	public float DefaultTime = 9f;
	/// <summary>
	/// Real seconds for one full 24-hour game day.
	/// </summary>
	public float PeriodTime = 600f; //Seconds
	public Light SunLight;
	public SeamlessTrackCreator TrackCreator;
	public AnimationCurve TimeToDayNightLerp;

	private Vector3 StartLightEuluer;
	private Transform Sun;
	private TimeStateInfo CurrentInfo;
	/// <summary>
	/// TheTime is in game hours from 0 to 24; ShadowValue stays between 0 and 1.
	/// </summary>
	private float TimeScale = .5f, TheTime = 5f, ShadowValue = 1;
	private DayNightShaderAgent NewLightAgent;
	private bool UseNewLightSystem;

	public void StartUp () {
		if(TrackCreator == null)
			TrackCreator = FindObjectOfType<SeamlessTrackCreator>();

		if(SunLight == null){
			// The loop keeps overwriting, so the last directional light found wins.
			foreach (Light light in FindObjectsOfType<Light>()) {
				if(light.type == LightType.Directional)
					SunLight = light;
			}
		}

		Sun = SunLight.transform;
		StartLightEuluer = Sun.eulerAngles;
		SunLight.shadows = LightShadows.None;
		FixStates();
		// With the default 600 seconds, this gives 0.04 game hours per real second.
		TimeScale = 24f/PeriodTime;
		// Removing before adding stops a repeated StartUp from subscribing Init twice.
		GameSettings.Instance.OnDaySettingChanged -= Init;
		GameSettings.Instance.OnDaySettingChanged += Init;
	}
	void OnDestroy(){
		GameSettings.Instance.OnDaySettingChanged -= Init;
	}

	void Update () {
		TheTime += Time.deltaTime*TimeScale;
		// Wraps straight to 0 and drops the overshoot; exactly 24 is kept.
		if(TheTime>24f)
			TheTime = 0;
		if(UseNewLightSystem){
			UpdateDayNightLerp();
		}
		else{
			FindCurrentState();
			UpdateLight();	
			UpdateShadhowIntensity();
			UpdateLightColor();	
		}

	}

	/// <summary>
	/// Call after StartUp, since Init uses TrackCreator and Sun. StartUp subscribes the
	/// parameterless overload, so a later day-setting change reruns Init with the light system
	/// chosen here.
	/// </summary>
	public void Init(bool newLightSystem, DayNightShaderAgent dayNightShaderAgent = null){
		UseNewLightSystem = newLightSystem;
		NewLightAgent = dayNightShaderAgent;
		Init();
	}

	private void Init(){
		BasedOnModeAndSetting();
		InitialLightsState();
		if(!UseNewLightSystem){
			// A disabled clock never runs Update, so the sun is placed and coloured once here.
			if(!this.enabled){
				UpdateLight();
				UpdateLightColor();
			}
		}else{
			// The new system always sets this fog and turns the track creator off, overriding the
			// mode choice.
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fog = true;
			RenderSettings.fogDensity = .01f;
			TrackCreator.enabled=false;
		}
	}

	/// <summary>
	/// Only Classic with Auto keeps this component enabled and the clock moving; every other branch
	/// freezes the hour.
	/// </summary>
	private void BasedOnModeAndSetting(){
		if(GameManager.Instance.gameMode==GameMode.Classic){
			switch(GameSettings.Instance.data.dayType){
				case DayTimeType.Auto:
					// The int overload excludes the upper bound, so the start is a whole hour from
					// 0 to 22.
					TheTime = Random.Range(0,23);
					TrackCreator.enabled=true;
					this.enabled = true;
				break;
				case DayTimeType.Morning:
					TheTime = 9f;
					TrackCreator.enabled=false;
					this.enabled = false;
					break;
				case DayTimeType.Evening:
					TheTime = 18f;
					TrackCreator.enabled=false;
					this.enabled = false;
				break;
				// Night freezes the clock at 21 but keeps the track creator enabled.
				case DayTimeType.Night:
					TheTime = 21f;
					TrackCreator.enabled=true;
					this.enabled = false;
					break;
			}
		}else if(GameManager.Instance.gameMode==GameMode.FriendPlay){
			// Any DayState other than "Day" gives the night hour 21.
			if(GameManager.Instance.DayState=="Day")
				TheTime = 9f;
			else
				TheTime = 21f;
			TrackCreator.enabled=false;
			this.enabled = false;
		}else{
			TheTime = DefaultTime;
			TrackCreator.enabled=false;
			this.enabled = false;
		}

		// The new path needs NewLightAgent set. The old path destroys any agent that was passed
		// in.
		if(UseNewLightSystem){
			UpdateDayNightLerp();
		}else{
			if(NewLightAgent!=null){
				Destroy(NewLightAgent.gameObject);
			}
		}


	}

	/// <summary>
	/// Sets the shadow globals straight to 0 or 1 for the start, instead of fading like
	/// UpdateShadhowIntensity.
	/// </summary>
	private void InitialLightsState(){
		FindCurrentState();
		if(CurrentInfo.state==TimeState.AfterNoonToNight||CurrentInfo.state==TimeState.NightToMorning){
			OnNight();
			ShadowValue = 0;
			if(TrackCreator!=null)
			TrackCreator.SetLightsInitialStates(true);
		}else{
			OnDay();
			ShadowValue = 1;
			if(TrackCreator!=null)
			TrackCreator.SetLightsInitialStates(false);
		}
		Shader.SetGlobalFloat("_ShaodwIntensity", ShadowValue);
		Shader.SetGlobalFloat("DayIntensity", ShadowValue);
	}

	/// <summary>
	/// The first search uses the raw hour, the second adds 24 to reach ranges unwrapped by
	/// FixStates. Example: 20..5 becomes 20..29, so hour 2 fails first, then 26 matches. Array.Find
	/// returns the first match, so on a shared boundary hour the earlier entry wins. Every hour
	/// needs a matching entry, since CurrentInfo.state is read next.
	/// </summary>
	private void FindCurrentState(){
		TimeStateInfo previousInfo = CurrentInfo;
		CurrentInfo = Array.Find(timeInfos, p=> p.MinHour<=TheTime && p.MaxHour>=TheTime);
		if(CurrentInfo==null)
			CurrentInfo = Array.Find(timeInfos, p=> p.MinHour<=TheTime+24&& p.MaxHour>=TheTime+24);
		// Compared by reference. On the first call previousInfo is null, so an event always fires.
		if(previousInfo!=CurrentInfo){
			if(CurrentInfo.state==TimeState.AfterNoonToNight||CurrentInfo.state==TimeState.NightToMorning)
				OnNight();
			else
				OnDay();
		}
	}

	/// <summary>
	/// Edits the serialized array in place. A second call changes nothing, since fixed ranges
	/// already ascend. Rotations unwrap too: 350 to 10 becomes 350 to 370, so the lerp moves
	/// forward through 360.
	/// </summary>
	private void FixStates() {
		for(int i=0; i<timeInfos.Length; i++){
			if(timeInfos[i].MaxHour<timeInfos[i].MinHour)
				timeInfos[i].MaxHour += 24;
			if(timeInfos[i].EndLightXRotation<timeInfos[i].StartLightXRotation)
				timeInfos[i].EndLightXRotation+=360;
		}

	}

	private void UpdateLight() {
		float t = TheTime;
		if(t<CurrentInfo.MinHour)
			t+=24;
		// For example, range 20..29 with rotations 180..200 at hour 2 gives t = 26, fraction 6/9
		// and rotationX of about 193.3.
		float rotationX = Mathf.Lerp(CurrentInfo.StartLightXRotation,CurrentInfo.EndLightXRotation,(t-CurrentInfo.MinHour)/(CurrentInfo.MaxHour-CurrentInfo.MinHour));
		Sun.rotation = Quaternion.Euler(rotationX, StartLightEuluer.y, StartLightEuluer.z);
	}

	private void UpdateLightColor() {
		float t = TheTime;
		if(t<CurrentInfo.MinHour)
			t+=24;
		float colorLerp = Mathf.Clamp01((t-CurrentInfo.MinHour)/(CurrentInfo.MaxHour-CurrentInfo.MinHour));
		colorLerp = CurrentInfo.Curve.Evaluate(colorLerp);
		SunLight.color =  Color.Lerp(CurrentInfo.ColorA,CurrentInfo.ColorB,colorLerp);
		// The sun turns off when it points upward or its green channel is under 0.2. LightsActive
		// is checked so track lights switch only on a change.
		if(-Sun.forward.y<0||SunLight.color.g<.2f){
			SunLight.enabled = false;
			if(TrackCreator!=null && !TrackCreator.LightsActive)
				TrackCreator.SetLightsState(true);
		}else{
			SunLight.enabled = true;
			if(TrackCreator!=null && TrackCreator.LightsActive)
				TrackCreator.SetLightsState(false);
		}
	}

	private void UpdateShadhowIntensity () {
		if(CurrentInfo.state==TimeState.AfterNoonToNight||CurrentInfo.state==TimeState.NightToMorning)
			ShadowValue = Mathf.MoveTowards(ShadowValue, 0, .5f*Time.deltaTime);
		else
			ShadowValue = Mathf.MoveTowards(ShadowValue, 1, .5f*Time.deltaTime);
		Shader.SetGlobalFloat("_ShaodwIntensity", ShadowValue);
		Shader.SetGlobalFloat("DayIntensity", ShadowValue);
	}

	private void UpdateDayNightLerp(){
		// Maps the hour to the curve's 0..1 input; 18h evaluates at 0.75.
		NewLightAgent.DayNightLerp = Mathf.Clamp01( TimeToDayNightLerp.Evaluate(TheTime/24f));
	}
}
