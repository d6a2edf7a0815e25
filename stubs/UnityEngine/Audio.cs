// Stand-in for Unity's audio (AudioSource, AudioClip): nothing is heard; a source plays from Play until Stop or Pause.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time, minDistance = 1, maxDistance = 500, spatialBlend;
        public bool loop, playOnAwake = true, isPlaying;
        public AudioRolloffMode rolloffMode;

        public void Play() { isPlaying = true; }
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
}
