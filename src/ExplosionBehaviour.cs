/*
 * Ties an explosion to a vehicle's death. Update keeps calling Init until it finds an EnemyHealth
 * or a player Health to subscribe to. OnExplode then spawns the blast effect and a burnt wreck
 * that keeps the car's velocity. For the player it also parks the car far above the map, stops its
 * movement and releases the camera.
 */
using UnityEngine;

public class ExplosionBehaviour : MonoBehaviour {
    public Rigidbody BurnedObj;
	public GameObject ExplosionParticle;
    bool Initialized;
    bool AttachedToPlayer;
    public Vector3 Offset = Vector3.zero;

    void OnLevelWasLoaded(int level)
    {
        // Clearing the flags makes Update subscribe again after a scene load.
        Initialized = false;
        AttachedToPlayer = false;
    }
    void Init()
    {
        EnemyHealth enemyHealth = GetComponent<EnemyHealth>();
        
        if (enemyHealth != null)
        {
            // This assignment replaces any handler already in OnDie rather than adding to it.
            enemyHealth.OnDie = OnExplode;
            Initialized = true;
        }
        else
        {
            Health health = GetComponent<Health>();
            if (health != null)
            {
                health.RegisterOnGameOver(OnExplode);
                Initialized = true;
                AttachedToPlayer = true;
            }
        }
    }
	void OnExplode() {
		GameObject explosion = Instantiate (ExplosionParticle , transform.position + Offset , transform.rotation) as GameObject;
        Rigidbody subRigid = Instantiate(BurnedObj, transform.position, transform.rotation) as Rigidbody;
        subRigid.velocity = GetComponent<Rigidbody>().velocity;
		explosion.transform.SetParent (subRigid.transform);
        if(!CompareTag("Copter"))
            subRigid.transform.position = new Vector3(subRigid.transform.position.x, 0, subRigid.transform.position.z);
        if (AttachedToPlayer)
        {
            transform.position = new Vector3(0 , 50000 , 0);
            GetComponent<CarMove>().enabled = false;
            FindObjectOfType<CameraFixed>().target = null;
        }
    }
    void Update()
    {
        if (!Initialized)
        {
            Init();
            return;
        }
    }
}
