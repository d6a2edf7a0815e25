using UnityEngine;

/// <summary>
/// Plays the car's engine smoke while its health is under SmokeHealth.
/// </summary>
public class SmokeEffectOnLowHealth : MonoBehaviour
{
    public ParticleSystem InstancedSmoke;
    public float SmokeHealth = 40;
    IHealth health;

    void Update()
    {
        // Enemy health may be added after this component, so it is looked up until found.
        if (health == null)
        {
            EnemyHealth enemy = GetComponent<EnemyHealth>();
            Health player = GetComponent<Health>();
            if (enemy != null)
                health = enemy;
            else if (player != null)
                health = player;
            else
                return;
        }
        bool low = health.GetHealth() < SmokeHealth;
        if (low && !InstancedSmoke.isPlaying)
            InstancedSmoke.Play();
        else if (!low && InstancedSmoke.isPlaying)
            InstancedSmoke.Stop();
    }
}
