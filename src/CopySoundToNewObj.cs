/*
 * At start, moves the object's sound onto a new standalone object at the same position. It copies
 * the clip and playback settings, plays the sound there and removes the original audio source. The
 * new object is given AutoDestruct with a limit of the clip's length plus half a second.
 */
using UnityEngine;

public class CopySoundToNewObj : MonoBehaviour {

	void Start () {
		DoJob();
	}

	void DoJob () {
		GameObject objToCopy = new GameObject(gameObject.name + " sound");
		objToCopy.transform.position = transform.position;

		AutoDestruct autoDes = objToCopy.AddComponent<AutoDestruct>();
		autoDes.MaximumTime = GetComponent<AudioSource>().clip.length + .5f;
		autoDes.CheckOutOfView = false;

		AudioSource source = objToCopy.AddComponent<AudioSource>();
		source.minDistance = GetComponent<AudioSource>().minDistance;
		source.clip = GetComponent<AudioSource>().clip;
		source.volume = GetComponent<AudioSource>().volume;
		source.maxDistance = GetComponent<AudioSource>().maxDistance;
		source.rolloffMode = GetComponent<AudioSource>().rolloffMode;
		source.pitch = GetComponent<AudioSource>().pitch;
		source.Play();

		// Removed last, because every copied value above is read from this source.
		Destroy(GetComponent<AudioSource>());
	}
}
