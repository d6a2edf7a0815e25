/*
 * Runs the hazard flashers and brake lights of a traffic car by changing the alpha of each
 * renderer's _TintColor. While the car is visible, UpdateState polls every 0.2 s. A crash starts
 * the endless Flashing coroutine, recovering stops it, and braking moves brake-light alpha toward
 * full or toward MinAlpha. Going invisible cancels polling and coroutines and sets flasher alpha
 * to zero. Day and night events, hooked when TestLevel loads, set MinAlpha so brake lights stay
 * dimly lit at night.
 */
using UnityEngine;
using System.Collections;

public class TrafficFlasherLight : MonoBehaviour
{
	private const float maxAlpha = 1f;
	public Renderer leftFlasherLight1, leftFlasherLight2, rightFlasherLight1, rightFlasherLight2;
	public Renderer BrakeLightLeft, BrakeLightRight;
	
	public float FadeInTime = 0.3f;
	public float FadeOutTime = 0.3f;
	
	public float OffTime = 0.25f;
	public float OnTime = 0.25f;
	
	private TrafficAI trafficMove;
	private bool isFlashing = false;

	/// <summary>
	/// Lowest alpha the brake lights fade to when not braking: 0 by day and 0.4 by night.
	/// </summary>
	[HideInInspector]
	public float MinAlpha = 0f;
	
	void Start()
	{
		trafficMove = GetComponent<TrafficAI>();
		SetActiveFlasherRenderers(false);
		GetComponent<MessageOnVisible>().OnVisibleChange += VisibleChange;
	}

	void OnLevelWasLoaded(int level)
	{
		if(Application.loadedLevelName.Equals("TestLevel"))
		{
			ClockController cont = ClockController.Instance;
			if(cont != null)
			{
				// Removing the handlers before adding them means a repeated load still leaves
				// exactly one of each.
				cont.OnDay -= OnDay;
				cont.OnNight -= OnNight;
				cont.OnDay += OnDay;
				cont.OnNight += OnNight;
			}
		}
	}
	
	void VisibleChange(bool state)
	{
		if(state)
		{
			// A random first delay of up to 0.15 s keeps cars from all polling in the same frame.
			InvokeRepeating("UpdateState", UnityEngine.Random.Range(0f, 0.15f), 0.2f);
		}
		else
		{
			CancelInvoke("UpdateState");
			StopAllCoroutines();
			isFlashing = false;
			
			// The cleared colour is read from leftFlasherLight1 and written to all four renderers,
			// so their RGB follows that one material.
			Color col = leftFlasherLight1.material.GetColor("_TintColor");
			col.a = 0f;
			leftFlasherLight1.material.SetColor("_TintColor", col);
			leftFlasherLight2.material.SetColor("_TintColor", col);
			rightFlasherLight1.material.SetColor("_TintColor", col);
			rightFlasherLight2.material.SetColor("_TintColor", col);
		}
	}

	void UpdateState()
	{
		if(!isFlashing && trafficMove.IsCrashed)
		{
			isFlashing = true;
			SetActiveFlasherRenderers(true);
			StartCoroutine("Flashing");
		}
		else if(isFlashing && !trafficMove.IsCrashed)
		{
			// Flashing was started by name, so it can be stopped by name here. Fade-outs start for
			// both sides, and the renderers are switched off in the same call.
			isFlashing = false;
			StopCoroutine("Flashing");
			StartCoroutine(FadeLeft(false));
			StartCoroutine(FadeRight(false));
			SetActiveFlasherRenderers(false);
		}
		
		if(trafficMove.isBraking)
		{
			Color cBrake = BrakeLightLeft.material.GetColor("_TintColor");
			// Runs every 0.2 s, so each step covers 0.2 s: with a 0.3 s fade, the alpha moves two
			// thirds of the remaining gap per call.
			cBrake.a = Mathf.Lerp(cBrake.a, maxAlpha, 0.2f * (1 / FadeInTime));
			BrakeLightLeft.material.SetColor("_TintColor", cBrake);
			BrakeLightRight.material.SetColor("_TintColor", cBrake);
		}
		else
		{
			Color cBrake = BrakeLightLeft.material.GetColor("_TintColor");
			// At night the 0.67 step pulls alpha toward 0.4, so unbraked brake lights settle dimly
			// lit instead of going dark.
			cBrake.a = Mathf.Lerp(cBrake.a, MinAlpha, 0.2f * (1 / FadeOutTime));
			BrakeLightLeft.material.SetColor("_TintColor", cBrake);
			BrakeLightRight.material.SetColor("_TintColor", cBrake);
		}
	}
	
	//Switch all renderers on or off..
	void SetActiveFlasherRenderers (bool value)
	{
		leftFlasherLight1.enabled = value;
		leftFlasherLight2.enabled = value;
		rightFlasherLight1.enabled = value;
		rightFlasherLight2.enabled = value;
	}
	
	//Infinite loop of Flashing Emissive Lights
	IEnumerator Flashing()
	{
		// The right fade runs alongside while the left fade is awaited. Each cycle fades in, holds
		// for OnTime, fades out and holds for OffTime.
		while (true)
		{
			StartCoroutine(FadeRight(true));
			yield return StartCoroutine(FadeLeft(true));
			yield return new WaitForSeconds(OnTime);
			
			StartCoroutine(FadeRight(false));
			yield return StartCoroutine(FadeLeft(false));
			yield return new WaitForSeconds(OffTime);
		}
	}
	
	//Smooth light on
	IEnumerator FadeLeft(bool IsFadeIn)
	{
		// t starts at 0 and the loop ends after the frame in which t passes 1. With a
		// fixedDeltaTime of 0.02 and a 0.3 s fade, t grows by about 0.067 per frame and the fade
		// lasts about 16 frames. Lerp clamps t, so the last step lands exactly on the target
		// alpha.
		float t = 0.0f;
		while (true)
		{
			// Fade speed uses fixedDeltaTime per rendered frame, so the real duration depends on
			// frame rate.
			t += Time.fixedDeltaTime * (1 / (IsFadeIn ? FadeInTime : FadeOutTime));
			Color color = leftFlasherLight1.material.GetColor("_TintColor");
			
			if(IsFadeIn)
			{
				color.a = Mathf.Lerp(0f, maxAlpha, t);
			}
			else
			{
				color.a = Mathf.Lerp(maxAlpha, 0f, t);
			}
			  
			leftFlasherLight1.material.SetColor("_TintColor", color);
			leftFlasherLight2.material.SetColor("_TintColor", color);
			yield return null;
			
			if (t > 1f)
			{
				break;
			}
		}
	}
	
	//Smooth light on
	IEnumerator FadeRight(bool IsFadeIn)
	{
		float t = 0.0f;
		while (true)
		{
			t += Time.fixedDeltaTime * (1 / (IsFadeIn ? FadeInTime : FadeOutTime));
			// The starting colour is read from the left light, so the right lights take its RGB
			// and only the alpha is recomputed.
			Color color = leftFlasherLight1.material.GetColor("_TintColor");
			
			if(IsFadeIn)
			{
				color.a = Mathf.Lerp(0f, maxAlpha, t);
			}
			else
			{
				color.a = Mathf.Lerp(maxAlpha, 0f, t);
			}
			
			rightFlasherLight1.material.SetColor("_TintColor", color);
			rightFlasherLight2.material.SetColor("_TintColor", color);
			yield return null;
			
			if (t > 1f)
			{
				break;
			}
		}
	}

	void OnDay()
	{
		MinAlpha = 0f;
	}
	
	void OnNight()
	{
		MinAlpha = 0.4f;
	}
}
