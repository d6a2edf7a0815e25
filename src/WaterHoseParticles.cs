/*
 * On each particle collision, pushes every hit rigidbody along the particle's velocity scaled by
 * force and broadcasts Extinguish to the hit object and its children.
 */
using UnityEngine;

public class WaterHoseParticles : MonoBehaviour
{

	private ParticleCollisionEvent[] collisionEvents = new ParticleCollisionEvent[16];

	public float force = 1.0f;

    /// <summary>
    /// Static, so every instance shares one timestamp; it advances at most once per 0.2 seconds.
    /// </summary>
    public static float lastSoundTime;

	void OnParticleCollision(GameObject other)
	{
        // The buffer grows to the size the particle system reports, so GetCollisionEvents has room
        // for every event; it never shrinks.
        int safeLength = GetComponent<ParticleSystem>().GetSafeCollisionEventSize();
		if (collisionEvents.Length < safeLength)
			collisionEvents = new ParticleCollisionEvent[safeLength];
        int numCollisionEvents = GetComponent<ParticleSystem>().GetCollisionEvents(other, collisionEvents);
		
		int i = 0;
		while (i < numCollisionEvents)
		{
            if (Time.time > lastSoundTime + 0.2f)
            {
                lastSoundTime = Time.time;
            }

            Collider col = collisionEvents[i].collider;

			if (col.attachedRigidbody != null)
			{
				Vector3 velocity = collisionEvents[i].velocity;
				// Impulse applies velocity times force as an instant change of momentum.
				col.attachedRigidbody.AddForce(velocity * force, ForceMode.Impulse);
			}
            // Sent once per collision event, so three events in one call give three Extinguish
            // messages.
            other.BroadcastMessage("Extinguish", SendMessageOptions.DontRequireReceiver);
			i++;
		}
	}
}
