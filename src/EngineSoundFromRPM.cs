/*
 * Crossfades a bank of engine loops by the car's position within its current gear. That normalized
 * value picks a middle loop, and up to countForPlay neighbours on each side play with it, quieter
 * with distance. Every frame the playing set is rebuilt in CurrentSounds, and loops outside it get
 * a FadeOut coroutine. Both fade coroutines read CurrentSounds to stop early when a loop joins or
 * leaves the set. FadingOut marks loops in mid-fade, so a loop that comes back into range is faded
 * in again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EngineSoundFromRPM : MonoBehaviour
{

    public AudioSource[] sounds;
    public float RPM;
    public float PitchMultiplyer = 2;
    public float ValumeOverRPM = 1;
    public int countForPlay;
    public AnimationCurve fallCurve;
    List<int> CurrentSounds = new List<int>();
    List<int> FadingOut = new List<int>();
    private int midSound;
    private CarMove car;

    void Start()
    {
        // The loops follow the revs of the car they sit on.
        car = GetComponentInParent<CarMove>();
    }

    // Update is called once per frame
    void Update()
    {
        RPM = car.GearInfo.CurrentGearPercent;

        RPM = Mathf.Clamp(RPM, 0, 1);

        CurrentSounds.Clear();
        // Maps 0..1 onto the array: with 5 loops and RPM 0.6, (5-1)*0.6 = 2.4 rounds to index 2.
        midSound = Mathf.RoundToInt((sounds.Length - 1) * RPM);

        CurrentSounds.Add(midSound);
        if (!sounds[midSound].isPlaying)
        {
            sounds[midSound].Play();
            StartCoroutine(FadeIn(midSound, .2f, 1));
        }
        // Pitch rises from 1 at RPM 0 to PitchMultiplyer at RPM 1; with the default 2 and RPM 0.5
        // it is 1.5.
        sounds[midSound].pitch = Mathf.Lerp(1, PitchMultiplyer, RPM);
        sounds[midSound].volume = Mathf.Lerp(1, ValumeOverRPM, RPM);

        for (int i = 1; i <= countForPlay; i++)
        {
            if (midSound + i < sounds.Length)
            {
                CurrentSounds.Add(midSound + i);
                if (!sounds[midSound + i].isPlaying || FadingOut.Contains(midSound + i))
                {
                    if (!sounds[midSound + i].isPlaying)
                        sounds[midSound + i].Play();
                    // Neighbour volume samples fallCurve at 1/i, so the first neighbour reads the
                    // curve at 1 and the second at 0.5. It is then scaled by the same RPM factor
                    // as the middle loop.
                    StartCoroutine(FadeIn(midSound + i, .2f, fallCurve.Evaluate(1.0f / i) * Mathf.Lerp(1, ValumeOverRPM, RPM)));
                }
                sounds[midSound + i].pitch = Mathf.Lerp(1, PitchMultiplyer, RPM);

            }
            if (midSound - i > -1)
            {
                CurrentSounds.Add(midSound - i);
                if (!sounds[midSound - i].isPlaying || FadingOut.Contains(midSound - i))
                {
                    if (!sounds[midSound - i].isPlaying)
                        sounds[midSound - i].Play();
                    StartCoroutine(FadeIn(midSound - i, .2f, fallCurve.Evaluate(1.0f / i) * Mathf.Lerp(1, ValumeOverRPM, RPM)));
                }
                sounds[midSound - i].pitch = Mathf.Lerp(1, PitchMultiplyer, RPM);
            }
        }
        // This runs every frame, so a loop outside the set gets a new FadeOut each frame until it
        // returns to the set.
        for (int i = 0; i < sounds.Length; i++)
        {
            if (!CurrentSounds.Contains(i))
            {
                StartCoroutine(FadeOut(i, .2f));
                FadingOut.Add(i);
            }
        }



    }

    IEnumerator FadeOut(int soundIndex, float time)
    {
        float t = 0;
        while (t < 1)
        {
            if (CurrentSounds.Contains(soundIndex))
            {
                FadingOut.Remove(soundIndex);
                yield break;
            }
            // Lerping from the current volume with a growing t makes the drop steepen toward the
            // end; t reaches 1 after time seconds, 0.2 s as called here.
            sounds[soundIndex].volume = Mathf.Lerp(sounds[soundIndex].volume, 0, t);
            t += Time.deltaTime * (1f / time);
            yield return null;
        }
        sounds[soundIndex].Stop();
        FadingOut.Remove(soundIndex);
    }


    IEnumerator FadeIn(int soundIndex, float time, float maxVolume)
    {
        float t = 0;
        while (t < 1)
        {
            // Gives up as soon as the loop leaves the current set, leaving its volume to the
            // FadeOut that Update starts for it.
            if (!CurrentSounds.Contains(soundIndex)) yield break;
            sounds[soundIndex].volume = Mathf.Lerp(sounds[soundIndex].volume, maxVolume, t);
            t += Time.deltaTime * (1f / time);
            yield return null;
        }
        sounds[soundIndex].volume = maxVolume;
    }

}
