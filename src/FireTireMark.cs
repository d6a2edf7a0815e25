/*
 * Plays both fire tire-mark particle systems each frame while the car on this object uses nitro at
 * double power, and stops them otherwise. They start out stopped and cleared, and a level load
 * puts them back in that state.
 */
using UnityEngine;

public class FireTireMark : MonoBehaviour
{
	public ParticleSystem rightFireTireMark;
	public ParticleSystem leftFireTireMark;
	private CarMove car;
	
	private void Start()
	{
		car = GetComponent<CarMove>();
		leftFireTireMark.Stop();
		rightFireTireMark.Stop();
		rightFireTireMark.Clear();
		leftFireTireMark.Clear();
	}
	
	private void OnLevelWasLoaded(int lvl)
	{
		ResetToDefault();
	}
	
	private void ResetToDefault()
	{
		rightFireTireMark.Stop();
		leftFireTireMark.Stop();
		rightFireTireMark.Clear();
		leftFireTireMark.Clear();
	}
	
	void Update ()
	{
		if(car.nitroInUse && car.IsUsingDoubleNitroPower)	
		{
			// Emission and Play are both set every frame the condition holds, so the marks resume
			// as soon as double nitro comes back.
			leftFireTireMark.enableEmission = rightFireTireMark.enableEmission = true;
			leftFireTireMark.Play();
			rightFireTireMark.Play();
		}
		else
		{
			leftFireTireMark.enableEmission = rightFireTireMark.enableEmission = false;
			leftFireTireMark.Stop();
			rightFireTireMark.Stop();
		}
	}
}
