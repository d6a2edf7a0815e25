/*
 * Gives the object's audio source a random pitch between MinPitch and MaxPitch once, when the
 * object wakes.
 */
using UnityEngine;

public class AlterPitch : MonoBehaviour {

	public float MinPitch = 0.9f;
	public float MaxPitch = 1.1f;

	void Awake () {
		if (GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource>().pitch = Random.Range(MinPitch, MaxPitch);
		}
	}
}
