/*
 * Keeps a fixed pool of particle systems under a moving body. Each new collider the body hits
 * while its forward speed is above 20 km/h plays one of them at the contact point. freeIndexes and
 * usedIndexes together record which pool slot belongs to which collider. Entering a collision
 * takes the first free slot, leaving returns it, and a level load frees every slot. Update stops
 * an effect once speed has dropped and the effect has run for more than a second.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CrashVisualEffect : MonoBehaviour {
	public GameObject ParticlePrefab;
	public int maxParticleCount = 4;
	private ParticleSystem[] particles;
	private Rigidbody myRigidbody;
	private Transform myTransform;
	List<int> freeIndexes = new List<int>();
	Dictionary<Collider, int> usedIndexes = new Dictionary<Collider, int>();
	private float[] timeList;

	private void Awake()
	{
		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;
		particles = new ParticleSystem[maxParticleCount];
		timeList = new float[maxParticleCount];
		for (int i = 0; i < particles.Length; i ++)
		{
			freeIndexes.Add(i);
			particles[i] = Instantiate(ParticlePrefab).GetComponent<ParticleSystem>();
			particles[i].transform.parent = myTransform;
			particles[i].Stop ();
			particles[i].Clear();
			timeList[i] = 0f;
		}
	}

	private void OnLevelWasLoaded(int lvl)
	{
		ResetToDefault();
	}

	private void ResetToDefault()
	{
		freeIndexes.Clear();
		usedIndexes.Clear();
		for (int i = 0; i < particles.Length; i ++)
		{
			freeIndexes.Add(i);
			particles[i].Clear();
			particles[i].Stop ();
			timeList[i] = 0f;
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// A collider that already holds a slot is skipped, so one contact never takes two slots.
		// Once all maxParticleCount slots are in use, further hits play nothing.
		if (freeIndexes.Count > 0 && !usedIndexes.ContainsKey(collision.collider))
		{
			if (myRigidbody.velocity.z * 3.6f > 20f)
			{
				usedIndexes.Add(collision.collider, freeIndexes[0]);
				// The middle contact point is converted to local space because each particle
				// system is parented to this transform.
				particles[freeIndexes[0]].transform.localPosition = myTransform.InverseTransformPoint(collision.contacts[collision.contacts.Length / 2].point);
				particles[freeIndexes[0]].Play();
				freeIndexes.RemoveAt(0);			
			}
		}
	}
	
	void OnCollisionExit(Collision collision)
	{
		if (usedIndexes.ContainsKey(collision.collider))
		{
			// The slot goes to the back of the free list, so slots are reused in the order they
			// were released.
			freeIndexes.Add(usedIndexes[collision.collider]);
			particles[usedIndexes[collision.collider]].Stop();
			timeList[usedIndexes[collision.collider]] = 0f;
			usedIndexes.Remove(collision.collider);
		}
	}
	
	void Update()
	{
		// A particle stopped here keeps its slot until its collider exits, and its timer keeps
		// counting up until then.
		for (int i = 0; i < usedIndexes.Count; i ++)
		{
			int particleIndex = usedIndexes.Values.ElementAt(i);
			if (myRigidbody.velocity.z * 3.6f <= 20f)
			{
				if (timeList[particleIndex] > 1f)
				{
					particles[particleIndex].Stop();
					timeList[particleIndex] = 0f;
				}
			}
			
			timeList[particleIndex] += Time.deltaTime;
		}
	}
}
