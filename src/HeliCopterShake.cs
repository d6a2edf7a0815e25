/*
 * When a Copter-tagged collider, or an SOS-tagged one that carries CopterAI, enters this trigger,
 * plays this object's audio at once and shakes the camera 0.8 s later. If CamFix is not assigned,
 * it falls back to the parent's CameraFixed.
 */
using UnityEngine;

public class HeliCopterShake : MonoBehaviour
{
    public CameraFixed CamFix;
    public float ShakeIntensity = 0.1f;

    void Start()
    {
        if (CamFix == null && transform.parent != null)
        {
            CamFix = transform.parent.GetComponent<CameraFixed>();
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Copter"))
        {
            CopterDetected();
        }

        else if (other.CompareTag("SOS") && other.GetComponent<CopterAI>() != null)
        {
            CopterDetected();
        }
        
    }

    void CopterDetected()
    {
        // Invoke needs a method name, so the name is taken from the DoShake delegate. The shake
        // fires 0.8 s after detection, while the sound starts immediately.
        Invoke(ReflectionHelper.GetFunctionName(new System.Action(DoShake)), 0.8f);

        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }
    }


    void DoShake()
    {
        CamFix.Shake(ShakeIntensity);
    }
}
