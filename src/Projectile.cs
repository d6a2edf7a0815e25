/*
 * Moves a spawned projectile straight along its forward axis at constant speed. It explodes once,
 * either on touching a valid trigger or on dropping below ground level, and deals area damage that
 * falls off with distance. If it never explodes, MaxTime removes it silently.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public float Speed = 20;
    public float EffectRange;
    [System.NonSerialized]
    [HideInInspector]
    public float Damage;
    public float MaxTime = 10;
    public string BaseTag;
    public GameObject ExploParticle;
    bool Exploded;
    void DecreaseHealth()
    {
        if (BaseTag == "Player")
        {
            // Player projectiles damage every EnemyHealth in range. Enemy ones damage only the
            // first Health found, and any other BaseTag deals none.
            EnemyHealth[] healths = FindObjectsOfType<EnemyHealth>();
            for (int i = 0; i < healths.Length; i++)
            {
                float dist = Vector3.Distance(healths[i].transform.position, transform.position);
                if (dist < EffectRange)
                {
                    // Linear falloff with a 10% floor. Example: with EffectRange 10, distance 7
                    // gives 0.3 of Damage and distance 9.5 gives 0.1.
                    float DistRat = 1 - (dist / EffectRange);
                    DistRat = Mathf.Max(DistRat, 0.1f);
                    healths[i].ModifyHealth(DistRat * Damage);
                }
            }
        }
        else if (BaseTag == "Enemy")
        {
            Health health = FindObjectOfType<Health>();
            float dist = health == null ? float.PositiveInfinity : Vector3.Distance(health.transform.position, transform.position);
            if (health != null && dist < EffectRange)
            {
                float DistRat = 1 - (dist / EffectRange);
                DistRat = Mathf.Max(DistRat, 0.1f);
                health.ModifyHealth(DistRat * Damage);
            }
        }
    }

    void Explode()
    {
        // Destroy waits for the end of the frame, so later contacts in this frame are ignored.
        if (Exploded)
            return;
        Exploded = true;
        Instantiate(ExploParticle, transform.position, Quaternion.identity);
        DecreaseHealth();
        Destroy(gameObject);
    }

	void Start () {
        Destroy(gameObject, MaxTime);
	}

    void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.name);
        // Ignores the shooter's own side, the Ignore Raycast layer and other RPG bullets.
        if (other.transform.root.CompareTag(BaseTag) || other.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast") || other.name == "RPG BULLET(Clone)")
            return;

        Explode();
        
    }
	void FixedUpdate () {

        // Velocity is rewritten every physics step, so gravity and collisions cannot bend the
        // path.
        GetComponent<Rigidbody>().velocity = transform.forward.normalized * Speed;
        if(transform.position.y < 0)
        {
            Explode();
        }
	}
}
