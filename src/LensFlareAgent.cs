/*
 * Applies the day-night agent's flare brightness. It disables the flare below 0.01; otherwise it
 * enables the flare and sets the value.
 */
using UnityEngine;

public class LensFlareAgent : MonoBehaviour {
	private LensFlare flare;
	void Start () {
		this.flare = GetComponent<LensFlare>();
		// DayNightShaderAgent.Instance must already be set by that agent's Awake.
		DayNightShaderAgent.Instance.OnLensFlareBrightnessChange += OnFlareChange;
	}

	private void OnFlareChange(float brightness){
		if(brightness<0.01f){
			this.flare.enabled = false;
		}
		else{
			this.flare.enabled = true;
			this.flare.brightness = brightness;
		}
	}
}
