/*
 * Base for the player car's reaction to hitting traffic. A Traffic hit whose relative speed
 * exceeds either limit counts as a crash and is passed to the subclass's OnCrashed. A slower hit
 * makes the other car blink and cuts this car's speed. While Crached is set, collisions are
 * ignored until a subclass or a level load clears it.
 */
using UnityEngine;

public abstract class UserCarBaseCollisionHandler : MonoBehaviour
{
    //Value we use to measure crashing.
    private const float MinZ = 15, MinX = 10f;

    protected bool Crached;

    CarMove carMove;
    protected virtual void Awake()
    {
        carMove = GetComponent<CarMove>();
    }

    void OnCollisionEnter(Collision other)
    {
        if (Crached) return;

        if (other.collider.CompareTag("Traffic"))
        {
            Vector3 relativeSpeed = other.relativeVelocity;
            // Either axis over its limit counts. Example: a relative velocity of (3, 0, 16) is a
            // crash on z, while (8, 0, 12) is a brush.
            if (Mathf.Abs(relativeSpeed.x) > MinX || Mathf.Abs(relativeSpeed.z) > MinZ)
            {
                OnCrashed();
            }
            else
            {
                // The hit traffic object must have a BlinkVisual. Each brush lowers the speed
                // percent by 0.1.
                other.collider.GetComponent<BlinkVisual>().Blink(2f);
                carMove.CurrentPercentOfSpeed -= 0.1f;
            }
        }
    }

    protected virtual void OnLevelWasLoaded(int lvl)
    {
        Crached = false;
    }

    public abstract void OnCrashed();
}
