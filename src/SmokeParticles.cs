/*
 * Picks one clip at random from extinguishSounds and plays it on this object's AudioSource at
 * start.
 */
using UnityEngine;

public class SmokeParticles : MonoBehaviour {
    public AudioClip[] extinguishSounds;

    void Start ()
    {
        GetComponent<AudioSource>().clip = extinguishSounds[Random.Range(0, extinguishSounds.Length)];
        GetComponent<AudioSource>().Play();
	}
}
