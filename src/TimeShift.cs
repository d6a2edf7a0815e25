/*
 * Starts the object's audio at a random point within its clip, set once at Start.
 */
using UnityEngine;

public class TimeShift : MonoBehaviour {

	void Start () {
		GetComponent<AudioSource>().time = Random.Range(0, GetComponent<AudioSource>().clip.length);
	}
}
