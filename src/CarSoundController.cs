/*
 * Plays the forward gear clips one after another on this object's AudioSource; each time one ends,
 * a shift click and a short reverse clip mark the step to the next gear.
 */
using UnityEngine;

public class CarSoundController : MonoBehaviour {

	public AudioClip[] Forwards ;
	public AudioClip[] Revers ;

	public AudioSource gearShift ;
	public AudioSource ReversAudio ;
	public float currentTime ;
	public int currentGear ;
	
	void Start()
	{

		GetComponent<AudioSource>().clip=Forwards[currentGear];
		GetComponent<AudioSource>().PlayDelayed(.1f) ;
	}
	// Update is called once per frame
	void Update () {
		if(ReversAudio.time > 0.1f)
		{
			ReversAudio.Stop() ;
		}
		// Once the last gear's clip has ended, nothing restarts it, so the engine sound stays
		// silent from then on.
		if(!GetComponent<AudioSource>().isPlaying && currentGear < Forwards.Length-1)
		{
			gearShift.time=0.028f ;
			gearShift.Play()  ;
			ReversAudio.clip=Revers[currentGear] ;
			ReversAudio.Play() ;
			currentGear++;
			Start();
		}
		
	}
	
}
