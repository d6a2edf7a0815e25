/*
 * Plays every exhaust particle system when the car at the hierarchy root changes gear.
 * lastShockedGear makes a change that spans several frames fire only once. Start and each level
 * load reset the gear record and stop and clear the effects.
 */
using UnityEngine;

// سیستم خروجی دود اگزوز ماشین که موقع تعویض دنده شتاب میگیره
public class GearChangingExhaustVisualEffect : MonoBehaviour {
	public ParticleSystem[] ExhaustEffects;
	private CarMove car;
	private int lastShockedGear;
	
	void Start () 
	{
		car = transform.root.GetComponent<CarMove>();
		ResetToDefault();
	}
	
	void OnLevelWasLoaded(int lvl)
	{
		ResetToDefault();
	}
	
	private void ResetToDefault()
	{
		lastShockedGear = 0;
		for (int i = 0; i < ExhaustEffects.Length; i ++)
		{
			ExhaustEffects[i].Clear();
			ExhaustEffects[i].Stop();
		}
	}
	
	void Update () 
	{
		// Because lastShockedGear resets to 0, a change into gear index 0 right after a reset does
		// not play the effects.
		if (car.IsChangingGear && lastShockedGear != car.GearInfo.currentGearIndex)
		{
			if (ExhaustEffects.Length > 0)
			{
				for (int i = 0; i < ExhaustEffects.Length; i ++)
				{
					ExhaustEffects[i].Play();
				}
			}
			
			lastShockedGear = car.GearInfo.currentGearIndex;
		}
	}
}
