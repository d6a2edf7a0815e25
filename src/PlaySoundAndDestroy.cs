/*
 * Plays a clip at the saved sound level on an object that survives scene loads, and destroys the
 * object once the clip stops.
 */
using UnityEngine;

public class PlaySoundAndDestroy : MonoBehaviour
{


    // Use this for initialization
    void Awake()
    {

        DontDestroyOnLoad(gameObject);

    }

    public void PlaySound(AudioClip clip)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = GameSettings.Instance.data.SoundLevel;
        source.Play();
    }

    // Update is called once per frame
    void Update()
    {

        // PlaySound must have added an AudioSource before the first Update, or there is no source
        // here to check.
        if (!GetComponent<AudioSource>().isPlaying)
        {
            Destroy(gameObject);
        }

    }
}
