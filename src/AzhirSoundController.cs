/*
 * On each level load, plays the attached audio after a random delay of up to half a second if the
 * level is TestLevel and the career state is not a hostage level; otherwise it stops the audio and
 * any running coroutines.
 */
using UnityEngine;
using System.Collections;

public class AzhirSoundController : MonoBehaviour {

	void OnLevelWasLoaded(int index) {
		if (Application.loadedLevelName == "TestLevel" && !GameManager.Instance.careerState.HostageLevel) {
			GetComponent<AudioSource>().PlayDelayed(Random.Range(0, .5f));
		}else{
			GetComponent<AudioSource>().Stop();
			StopAllCoroutines();
		}
	}

	IEnumerator EnableDisableSound() {
		AudioSource source = GetComponent<AudioSource>();
		while(true) {
			// With int arguments Random.Range excludes the maximum, so the wait is a whole number
			// of seconds from 3 to 9.
			yield return new WaitForSeconds(Random.Range(3, 10));

			if (source.isPlaying) {
				source.Pause();
			} else {
				source.Play();
			}
		}
	}
}
