/*
 * Each frame, copies the car's nitro state onto every nitro particle system. Emission follows
 * nitroInUse, and start size is 2 at double power or 0.8 otherwise. The car is looked for among
 * the parents first, then on the root.
 */
using UnityEngine;

public class NitroVisualEffect : MonoBehaviour {
	public ParticleSystem[] nitroParticles;
	private CarMove car;
	// Use this for initialization
	void Start () 
	{
        car = GetComponentInParent<CarMove>();
        if (car == null)
        {
            car = transform.root.GetComponent<CarMove>();
        }
	}
	
	private void OnLevelWasLoaded(int lvl)
	{
		ResetToDefault();
    }
	
	private void ResetToDefault()
	{
		for (int i = 0; i < nitroParticles.Length; i ++)
		{
			nitroParticles[i].Clear();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		for (int i= 0; i < nitroParticles.Length; i++)
        {
			// Empty array entries are skipped.
			if (nitroParticles[i] != null)
			{
            	nitroParticles[i].enableEmission = car.nitroInUse;
            	nitroParticles[i].startSize = (car.IsUsingDoubleNitroPower) ? 2f : 0.8f;
			}
        }
	}
}
