/*
 * Tracks a vehicle's health, turns collisions into damage scaled by relative speed, and runs one
 * of three death behaviours once health reaches zero. ModifyHealth is the single damage path:
 * collisions here, and shots and blasts from other scripts, all go through it, and it notifies
 * registered listeners before the death check. Die raises OnDie first and then crashes the car,
 * destroys it or parks it far above the map, and IsDead then blocks any further damage.
 */
using UnityEngine;
using UnityEngine.UI;


public class EnemyHealth : MonoBehaviour, IHealth {
	public System.Action OnDie;
	public FinalJob finalJob;
    #region VARIABLES

    bool IsDead;
    
    public float MaxVelDif = 30;
    public float Health = 100;
    public float DecreaseRate = 8;
    public float MultiPlier = 1;
    [System.NonSerialized]
    [HideInInspector]
    public float Shield = 1;
    System.Action OnHealthModified;
    #endregion

    /// <summary>
    /// Restores fixed values of 100 health and multiplier 1 on each scene load, whatever Health was
    /// set to in the inspector.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        Health = 100;
        MultiPlier = 1;
        IsDead = false;
    }

    void Start()
    {
        IsDead = false;
    }

    public void Register(System.Action action)
    {
        if (OnHealthModified == null)
            OnHealthModified = action;
        else
            OnHealthModified += action;
    }

    public void UnRegister(System.Action action)
    {
        OnHealthModified -= action;
    }

    public float GetHealth()
    {
        return Health;
    }

    public GameObject Owner
    {
        get {
            return gameObject;
        }
    }

    public void ModifyHealth(float value)
    {
        if (IsDead)
            return;
        // DecreaseRate acts as an on/off switch: any value above zero keeps the full amount, and
        // zero or less cancels the damage. Example: value 10, MultiPlier 1.5 and Shield 2 remove
        // 7.5 health.
        Health -= value * MultiPlier * (DecreaseRate > 0 ? 1 : 0) / Shield;

        if (OnHealthModified != null)
            OnHealthModified();

        if (Health <= 0)
        {
            Die();
            return;
        }
    }

    void Die()
    {
        if (OnDie != null)
            OnDie();

        if (finalJob == FinalJob.PullOver)
        {
            CarMove carMove = GetComponent<CarMove>();
            carMove.Crach();
        }
        else if (finalJob == FinalJob.Destroy)
        {
            IsDead = true;
            Destroy(gameObject);
            return;
        }
        else
        {
            CarMove carMove = GetComponent<CarMove>();
            if (carMove != null)
                carMove.enabled = false;
            DozdMoveMentAI ai = GetComponent<DozdMoveMentAI>();
            if (ai != null)
                ai.enabled = false;
            // Deactive keeps the object alive but disables its movement and AI and lifts it to y
            // 50000, which TargetFinder skips as dead.
            transform.position = new Vector3(transform.position.x, 50000, transform.position.z);
        }
        IsDead = true;
    }

	public enum FinalJob{
		Deactive,
		Destroy,
		PullOver
	}
    float LastHitTime = float.NegativeInfinity;
    const float CollisionDelay = 0.7f;
    void OnCollisionEnter(Collision collision)
    {
        // Ignores further contacts for 0.7 s after a hit, so one crash spread over several frames
        // deals damage once.
        if (Time.time - LastHitTime < CollisionDelay)
            return;

        // Prefers the collider on the other object's root, so its tag and velocity are read from
        // the whole vehicle rather than a child part.
        Collider col = collision.transform.root.GetComponent<Collider>();
        
        if (col == null)
            col = collision.collider;
        
        // Triggers and objects sharing this vehicle's root tag deal no damage.
        if(col.isTrigger || col.CompareTag(transform.root.tag))
            return;

        float mySpeed = GetComponent<Rigidbody>().velocity.magnitude;

        // Fallback used when the other body has no Rigidbody or both are still. Example: own speed
        // 15 with MaxVelDif 30 gives 0.5.
        float hitRatio = mySpeed / MaxVelDif;
        if (col.GetComponent<Rigidbody>() != null && col.GetComponent<Rigidbody>().velocity.magnitude + mySpeed > 0)
        {
            // The other body's share of the combined speed. Example: it moves at 10 and this car
            // at 30, giving 0.25, so with DecreaseRate 8 the hit costs 2 health. Traffic hits are
            // multiplied by 3.4 before the clamp.
            hitRatio = col.GetComponent<Rigidbody>().velocity.magnitude / (col.GetComponent<Rigidbody>().velocity.magnitude + mySpeed);
            if (col.CompareTag("Traffic"))
            {
                hitRatio *= 3.4f;
            }
        }
        float normalHit = Mathf.Clamp(hitRatio, 0.1f, 1);
        ModifyHealth(normalHit * DecreaseRate);

        LastHitTime = Time.time;
    }
}
