/*
 * When it starts, scales the size and speed of each child particle system by multiplier and its
 * lifetime by the midpoint of multiplier and 1, then restarts it.
 */
using UnityEngine;

public class ParticleSystemMultiplier : MonoBehaviour
{
	public float multiplier = 1;
	
	void Start()
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in systems)
		{
			system.startSize *= multiplier;
			system.startSpeed *= multiplier;
			// For example multiplier 2 gives a lifetime factor of 1.5, and 0.5 gives 0.75.
			system.startLifetime *= Mathf.Lerp(multiplier, 1, 0.5f);	// make it last a bit longer
			system.Clear();
			system.Play();
		}
	}
}
