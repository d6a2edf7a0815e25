/*
 * Drives the car's sound effects from CarMove state. Each frame it starts or stops the brake,
 * nitro and gear-change sounds, and each collision plays one crash clip chosen by speed. Awake
 * also gives every child AudioSource a volume controller, so volume settings and pause apply to
 * them.
 */
using UnityEngine;

public class CarSoundControllerNew : MonoBehaviour {
    const float CollisionDelay=0.7f  ;
	public  EzSound GardrailSound;
	public  EzSound CrashWithtrafficsSound;
	public  EzSound BrakeSound;
	public  EzSound GearChaneSound;
	public  EzSound NitroSound ;

	#region Private variables
	private CarMove mycar;
    /// <summary>
    /// Starting at negative infinity lets the first collision pass the 0.7 second cooldown.
    /// </summary>
    float LastHitTime=float.NegativeInfinity ;

	 int lastGear;
	#endregion


	#region MonoBehaviour methods
	void Awake()
	{
		EzSoundMonoBehaviourExtender.InitializeEzSound(this);
		mycar = GetComponent<CarMove>();
		AttachVolumeControllers ()	;
	}
	
	void Update()
	{
		//Brake Sound
		if (mycar.braking && !mycar.Crached && !BrakeSound.Source.isPlaying && mycar.Speed > 98f)
			BrakeSound.Source.Play();
		else if (!mycar.braking || mycar.Crached || mycar.Speed < 98f)
			BrakeSound.Source.Stop();
		
		//Nitro Sound
		if (mycar.nitroInUse && !mycar.Crached && !NitroSound.Source.isPlaying)
		{
			NitroSound.Source.loop =false;
			NitroSound.Play(0);
		} 
		else if (mycar.nitroInUse && !mycar.Crached && NitroSound.Source.clip != NitroSound.clips [1] && NitroSound.Source.time / NitroSound.Source.clip.length > 0.9f)
		{
			NitroSound.Source.loop = true;
			NitroSound.Play(1);
		}
		else if (!mycar.nitroInUse && NitroSound.Source.isPlaying && NitroSound.Source.clip != NitroSound.clips [2])
		{
			NitroSound.Source.loop = false;
			NitroSound.Source.Stop();
			NitroSound.Play(2);
		}

		// lastGear is updated every frame, so a gear change that happens while the previous change
		// sound still plays makes no sound.
		if(lastGear != mycar.GearInfo.currentGearIndex  && !GearChaneSound.Source.isPlaying )
		{
			GearChaneSound.Source.Play();
		}
		lastGear=mycar.GearInfo.currentGearIndex;
	}
	void OnCollisionEnter(Collision other)
	{
        if(Time.time-LastHitTime<CollisionDelay)
        {
            return ;
        }
		if (other.collider.tag == "Traffic" || other.collider.CompareTag ("Enemy") || other.collider.CompareTag ("Scort")) {
			// For example, a speed of 70 picks index 1 and a speed of 95 picks index 2.
			if (mycar.Speed < 50f)
					CrashWithtrafficsSound.Play (0);
			else if (mycar.Speed > 50f && mycar.Speed < 90f)
					CrashWithtrafficsSound.Play (1);
			else
					CrashWithtrafficsSound.Play (2);
		} else 
			GardrailSound.Source.Play ();


        // Only handled hits reset the timer; hits dropped by the cooldown do not extend it.
        LastHitTime=Time.time ;
	}

	void AttachVolumeControllers()
	{
		AudioSource[] sources=GetComponentsInChildren<AudioSource>()  ;
	
		for(int i=0 ; i < sources.Length ; i++)
		{
			// Each source gets its own controller on this GameObject, typed as Sound so that pause
			// mutes it.
			AudioVolumeControllerManualSource speaker=gameObject.AddComponent<AudioVolumeControllerManualSource>()	;
			speaker.type=AudioSourceType.Sound  ;
			speaker.Init(sources[i])  ;
		}
	}
	#endregion
}
