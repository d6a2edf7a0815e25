/*
 * Keeps one background music player per uniqueTag alive across scenes and plays random clips from
 * Musics back to back. A once-per-second check starts a new random clip when the source has
 * stopped while status still says playing. A level-change hook destroys, pauses or resumes the
 * player according to three scene-name lists, matched against the scene being loaded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{

    public AudioClip[] Musics;
    public string uniqueTag;
    public bool playOnStart;

    public bool PlayInsteadResume;

    public List<string> DestroyInScenes;
    public List<string> PuaseInSenes;
    public List<string> ResumeInSenes;

    enum MusicStatus
    {
        stop,
        plaing,
        pause
    }

    AudioSource source;
    MusicStatus status;

    // Use this for initialization
    void Awake()
    {
        // A later copy with the same tag destroys itself, so the first instance survives scene
        // reloads. The return skips all further setup.
        foreach (var item in FindObjectsOfType<MusicController>())
        {
            if (item.uniqueTag == uniqueTag && item.GetInstanceID() != GetInstanceID())
            {
                Destroy(this.gameObject);
                return;
            }
        }

        // The whole root object survives scene loads, not just this object.
        DontDestroyOnLoad(transform.root.gameObject);

        source = GetComponent<AudioSource>();
        source.clip = Musics[UnityEngine.Random.Range(0, Musics.Length)];
        source.Play();
        status = MusicStatus.plaing;

        InvokeRepeating(ReflectionHelper.GetFunctionName(CheckPlaying), 0, 1);
        LevelChange.OnLevelChanging += CheckLevel;
    }


    void CheckPlaying()
    {
        // Status plaing with a stopped source means the clip ended, so a new random clip starts. A
        // paused source has status pause and stays silent.
        if (status == MusicStatus.plaing && !source.isPlaying)
        {
            source.clip = Musics[UnityEngine.Random.Range(0, Musics.Length)];
            source.Play();
            status = MusicStatus.plaing;
        }
    }

    void CheckLevel()
    {
        if (DestroyInScenes.Contains(LevelChange.loadingLevelName))
        {
            Destroy(transform.root.gameObject);
        }
        if (PuaseInSenes.Contains(LevelChange.loadingLevelName))
        {
            GetComponent<AudioSource>().Pause();
            status = MusicStatus.pause;

        }
        // Only a source that is not playing is restarted, after a one-second delay. With
        // PlayInsteadResume, the clip position is first reset to 0.
        if (!GetComponent<AudioSource>().isPlaying && ResumeInSenes.Contains(LevelChange.loadingLevelName))
        {
            if (PlayInsteadResume)
            {
                GetComponent<AudioSource>().time = 0;
            }
            GetComponent<AudioSource>().PlayDelayed(1);
            status = MusicStatus.plaing;
        }
    }

    void OnDestroy()
    {
        CancelInvoke(ReflectionHelper.GetFunctionName(CheckPlaying));
        LevelChange.OnLevelChanging -= CheckLevel;
    }
}
