/*
 * Plays the object's audio DelayTime seconds after start, beginning StartTime seconds into the
 * clip. The object survives scene loads meanwhile and is destroyed a tenth of a second after the
 * clip's full length.
 */
using UnityEngine;

public class PlayWithDelay : MonoBehaviour {

	public float DelayTime;
	public float StartTime;

	void Start () {
		Invoke("Play", DelayTime);
		DontDestroyOnLoad(gameObject);
	}

	void Play () {
		GetComponent<AudioSource>().time = StartTime;
		GetComponent<AudioSource>().Play();
		Destroy(gameObject, GetComponent<AudioSource>().clip.length + .1f);
	}
}
