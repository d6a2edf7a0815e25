using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// If AudioClip on an object are serialized they can't be cloned, becase AudioSource has !! GameObject
/// To solve a problem we are using public field and set it as NonSerialized
/// Example Usage:
/// public EzSound mySound;
/// Awake(){ this.InitializeEzSound(); } // its required to initialize song (or any MonoBehaviour)
/// mySound.Play();
/// </summary>
[System.Serializable]
public class EzSound
{
    public AudioClip[] clips;
    [NonSerialized]
    [HideInInspector]
    public GameObject myGameObject;
    public float Volume = 0.0f;
    public float MinRange = 0.0f;
    public float MaxRange = 0.0f;
    private AudioSource m_source;
    public AudioSource Source
    {
        get
        {
            // Without an owner object the source can't be created, so any use before
            // initialization throws.
            if (myGameObject != null)
            {
                if (m_source == null)
                {
                    m_source = myGameObject.AddComponent<AudioSource>();
                    m_source.playOnAwake = false;
                    // Zero means "keep the AudioSource default", so an explicit volume of 0 can't
                    // be set here.
                    if (Volume != 0)
                        m_source.volume = Volume;
                    if (MinRange != 0)
                        m_source.minDistance = MinRange;
                    if (MaxRange != 0)
                        m_source.maxDistance = MaxRange;
                }
                return m_source;
            }
            else
            {
                throw new Exception("EzSound Not Initialized. plz add 'this.InitializeEzSound();' on Awake");
            }
        }
        set
        {
            m_source = value;
        }
    }
    public void PlayARandomClip()
    {
        if (clips.Length > 0)
        {
            // Int Range excludes the upper bound, so any clip can be chosen.
            Source.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
            Source.Play();
        }
    }
    public void Play(int index)
    {
        // No bounds check; an index outside clips throws.
        Source.clip = clips[index];
        Source.Play();
    }
}
public static class EzSoundMonoBehaviourExtender
{
    /// <summary>
    /// This function must be called to initialize EzSoung(-s)
    /// </summary>
    public static void InitializeEzSound(this MonoBehaviour myMonoBehaviour)
    {
        // Only public instance fields of type EzSound or EzSound[] are found; private, property,
        // or list fields stay uninitialized.
        FieldInfo[] fields = myMonoBehaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        foreach (FieldInfo fieldInfo in fields)
        {
            if (fieldInfo.FieldType == typeof(EzSound))
            {
                EzSound sound = (EzSound)fieldInfo.GetValue(myMonoBehaviour);
                sound.myGameObject = myMonoBehaviour.gameObject;
                // Touching Source here creates the AudioSource now rather than on first play.
                if(sound.clips.Length > 0)
                    sound.Source.clip = sound.clips[0];
            }
            else if (fieldInfo.FieldType == typeof(EzSound[]))
            {
                EzSound[] sounds = (EzSound[])fieldInfo.GetValue(myMonoBehaviour);
                foreach (EzSound sound in sounds)
                {
                    sound.myGameObject = myMonoBehaviour.gameObject;
                    if(sound.clips.Length > 0)
                    sound.Source.clip = sound.clips[0];
                }
            }
            
        }
    }
}
