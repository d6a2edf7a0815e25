/*
 * Sets up the EzSound and a sound-type volume controller for every AudioSource under this car.
 * Outside Career mode, it plays a random crash clip when something whose root is tagged Player
 * collides with the car.
 */
using UnityEngine;

public class TrafficSoundController : MonoBehaviour
{

    public EzSound CrashSound;

    void Awake()
    {
        this.InitializeEzSound();
        AttachVolumeControllers();
    }

    void OnCollisionEnter(Collision other)
    {
        if (GameManager.Instance.gameMode == GameMode.Career) return;

        if (other.gameObject.transform.root.CompareTag("Player"))
        {
            CrashSound.PlayARandomClip();
        }
    }

    void AttachVolumeControllers()
    {
        AudioSource[] AudioSources = GetComponentsInChildren<AudioSource>();
        for (int i = 0; i < AudioSources.Length; i++)
        {
            // The controllers are added to this object, one per source, including sources that sit
            // on children.
            AudioVolumeControllerManualSource controller = gameObject.AddComponent<AudioVolumeControllerManualSource>();
            controller.type = AudioSourceType.Sound;
            controller.Init(AudioSources[i]);

        }
    }

}
