/*
 * Drives a turret that aims at an externally assigned Target and fires in bursts, using a
 * three-state machine stepped from Update. Idle eases the turret back to its starting rotation and
 * waits until the target is in range, in view and not hidden by smoke. Shooting tracks the target
 * and fires every Delay seconds until the magazine is empty. Reload waits ReloadDelay, refills and
 * picks the next state. Shots are either hitscan raycasts that damage the health component of
 * whatever they hit, or spawned projectiles that carry their own damage.
 */
using UnityEngine;
public class EnemyShot : MonoBehaviour {
    public Transform Target;

	public float Delay = 0.5f;
	public float ReloadDelay = 2;
	public int AmmoPerMagazine = 7;
	public float Angle = 50;
	public ShootingState state = ShootingState.Idle;
	public float Range = 25;
	public float RotationSpeed = 10;
	public float Damage = 5;
	public float ErrorRadius = 0.05f;
	/// <summary>
	/// The horizontal facing captured at Start. The view cone here and TargetFinder's angle filter
	/// are both measured from it, not from the current rotation.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public Vector2 BaseForwardVector;
	public GameObject BulletTrace, Muzzle,  BulletHitParticle;
	public Transform BulletTransform;
    public bool IsProjectile;
    Quaternion StartingRot;
    CarMove carMove;
	/// <summary>
	/// Starts as an empty handler. Switch still checks for null because the field is public and can
	/// be reassigned.
	/// </summary>
	public System.Action<ShootingState> OnStateChange = (ShootingState a) => {};
    float ReloadTime;
    float ShotTime;
    int CurrentAmmo;
    float StartYRot;
    Transform RootTransform;
    string RootTag;
	void Start () {
		BaseForwardVector = new Vector2( transform.forward.x , transform.forward.z ); 
		BaseForwardVector.Normalize();

		CurrentAmmo = AmmoPerMagazine;
        carMove = transform.root.gameObject.GetComponent<CarMove>();
        StartingRot = transform.rotation;
        StartYRot = transform.eulerAngles.y;
        RootTransform = transform.root;
        RootTag = RootTransform.tag;
	}
    
	bool InRange(){
        // Projectile turrets also refuse targets closer than 8 units. Example: with Range 25, only
        // distances between 8 and 25 qualify.
        if (!IsProjectile)
		    return Vector3.Distance(Target.position , transform.position) < Range;
        float minRange = 8;
        float dist =  Vector3.Distance(Target.position, transform.position);
        return (dist < Range && dist > minRange);
	}

	bool InView(){
		Vector2 targetDir = new Vector2 (Target.position.x - transform.position.x , Target.position.z - transform.position.z);
		targetDir.Normalize();

		// Compares cosines instead of angles. With Angle 50 the dot product must be at least about
		// 0.64, which puts the target within 50 degrees either side of the starting facing.
		return Vector2.Dot(targetDir, BaseForwardVector ) >= Mathf.Cos(Angle * Mathf.Deg2Rad);
	}

    bool BehindSmoke()
    {
        // Smoke only blocks fire for Enemy-tagged vehicles whose target is ahead of them in z. In
        // that case the shared smoke item's IsInUse decides.
        return RootTag == "Enemy" && Target.position.z > RootTransform.position.z ? CareerSmokeItem.IsInUse : false;
    }
    
	void LookAtTarget(){
		Vector3 targetDir =  Target.position - transform.position;
		targetDir.y = 0;
		targetDir.Normalize();

		Quaternion targetRotation = Quaternion.LookRotation(Target.position - transform.position , Vector3.up);

		transform.rotation = Quaternion.Slerp(transform.rotation , targetRotation , RotationSpeed * Time.deltaTime);
        // Zeroes local pitch and roll after the slerp, so the turret only turns about its vertical
        // axis.
        Vector3 angles = transform.localEulerAngles;
        angles.x = 0;
        angles.z = 0;
        transform.localEulerAngles = angles;
	}
    float ClampAngle(float current , float min , float max)
    {
        while (current < 0)
            current += 360;

        while (current > 360)
            current -= 360;
        return Mathf.Clamp(current, min, max);
    }

	void LookAtTargetClamped(){
        float yawBefore = transform.eulerAngles.y;
		LookAtTarget();

		while(StartYRot < 0){
			StartYRot += 360;
		}

		while(StartYRot > 360){
			StartYRot -= 360;
		}

		Vector3 rot = transform.eulerAngles;
        float clampedYaw = ClampAngle(rot.y , StartYRot - Angle, StartYRot + Angle);
        rot.y = Mathf.MoveTowardsAngle(yawBefore, clampedYaw, RotationSpeed * 6 * Time.deltaTime);
        transform.eulerAngles = rot;
	}

    void ToFirstRotation()
    {
        transform.rotation = Quaternion.Slerp(transform.rotation, StartingRot, RotationSpeed * Time.deltaTime);
    }
    void ShowShotVisuals(RaycastHit hit)
    {
        GameObject bullet = Instantiate(BulletTrace, BulletTransform.position, Quaternion.LookRotation(hit.point - transform.position)) as GameObject;
        bullet.GetComponent<BulletTrace>().Target = hit.point;
    }
    void ShowShotVisuals(Vector3 dir)
    {
        if (Muzzle != null)
        {
            GameObject muzzle = Instantiate(Muzzle, BulletTransform.position, Quaternion.LookRotation(dir)) as GameObject;
            // Parented to the barrel so the flash follows the turret as it turns.
            muzzle.transform.SetParent(BulletTransform);
        }
        GameObject bullet = Instantiate(BulletTrace, BulletTransform.position, Quaternion.LookRotation(dir)) as GameObject;
        if (!IsProjectile)
        {
            // Hitscan traces fly toward a point 100 units along the shot direction, whatever the
            // ray actually hits.
            bullet.GetComponent<BulletTrace>().Target = BulletTransform.position + dir * 100; 
        }
        else
        {
            Projectile proj = bullet.GetComponent<Projectile>();
            // The projectile uses the shooter's root tag to ignore its own side and applies this
            // turret's Damage when it explodes.
            proj.BaseTag = transform.root.tag;
            proj.Damage = Damage;
        }
    }

    void ShowShotImpact(RaycastHit hit)
    {
        if (BulletHitParticle != null)
        {
            GameObject hitParticle = Instantiate(BulletHitParticle, hit.point, Quaternion.identity) as GameObject;
            // Parented to the struck collider so the spark moves with a driving car. AutoDestruct
            // removes it after 1 second.
            hitParticle.transform.parent = hit.collider.transform;
            AutoDestruct autoDestruct = hitParticle.AddComponent<AutoDestruct>();
            autoDestruct.MaximumTime = 1;
            autoDestruct.CheckOutOfView = false;
        }
    }

    void OnHitTarget(RaycastHit hit)
    {
        // Player objects take damage through Health. The Enemy, SOS, Scort and Copter tags take it
        // through EnemyHealth. Any other tag is hit without damage.
        if (hit.collider.CompareTag("Player"))
        {
            hit.collider.gameObject.GetComponent<Health>().ModifyHealth(Damage);
        }
        
        else if (hit.collider.CompareTag("Enemy") || hit.collider.CompareTag("SOS") || hit.collider.CompareTag("Scort"))
        {
            hit.collider.gameObject.GetComponent<EnemyHealth>().ModifyHealth(Damage);
        }
        else if (hit.collider.CompareTag("Copter"))
        {
            hit.collider.gameObject.GetComponent<EnemyHealth>().ModifyHealth(Damage);
        }
    }
    void Shot()
    {
        // Ammo is spent before aiming, so every call counts as a shot even if the ray hits
        // nothing.
        CurrentAmmo--;
        Collider col = Target.GetComponent<Collider>();
        Vector3 targetPos = col == null ? Target.position : col.bounds.center;

        Vector3 Direction = targetPos - BulletTransform.position;
        Direction.Normalize();
        // Keeps only the vertical part of the aim at the collider centre. The horizontal direction
        // comes from the turret's current forward, so a turret that is still turning shoots where
        // it points.
        Direction.x = transform.forward.x;
        Direction.z = transform.forward.z;

        Direction += Random.insideUnitSphere * ErrorRadius;

        ShowShotVisuals(Direction);

        // Projectiles resolve their own hits, so only hitscan shots go on to the raycast.
        if (IsProjectile)
            return;

        RaycastHit[] hits = Physics.RaycastAll(transform.position , Direction , Range);

        if (hits == null)
            return;

        
        // Sorts by ascending distance, so the nearest hit is handled first.
        System.Array.Sort(hits, (RaycastHit a, RaycastHit b) =>
        {
            return Vector3.Distance(transform.position, a.point).CompareTo(Vector3.Distance(transform.position, b.point));
        });
        
        for (int i = 0; i < hits.Length; i++)
        {
            RaycastHit hit = hits[i];
            // Skips this vehicle's own root collider, colliders on the IgnoreRaycast layer and
            // triggers, so they neither block the shot nor take it.
            if (hit.collider == transform.root.GetComponent<Collider>())
                continue;
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("IgnoreRaycast") || hit.collider.isTrigger)
                continue;
            // The first other solid collider stops the shot with an impact effect. Target hits
            // apply damage and let the loop continue past them.
            if (hit.collider.gameObject.GetComponent<Collider>() != Target.GetComponent<Collider>())
            {
                ShowShotImpact(hit);
                break;
            }
            else
            {
                ShowShotImpact(hit);
                OnHitTarget(hit);
            }
        }
	}

	void DoShootingJobs(){
		if (Target == null) {
			Switch (ShootingState.Idle);
			return;
		}

		LookAtTarget();

		// ShotTime starts at 0, so the first shot can come once Delay seconds of game time have
		// passed. With Delay 0.5 and 7 rounds, a burst lasts about 3.5 s before reloading.
		if (Time.time - ShotTime > Delay && !BehindSmoke()) {
            ShotTime = Time.time;
			Shot();

			// Checked right after firing, so the last round moves straight to Reload without
			// another range test.
			if(CurrentAmmo <= 0){
				Switch(ShootingState.Reload);
				return;
			}
		}
        // Drops to Idle when the target leaves range or the view cone, or when smoke hides it,
        // even mid-magazine.
        if (!InRange() || !InView() || BehindSmoke())
        {
            Switch(ShootingState.Idle);
            return;
        }

	}

	void Switch(ShootingState newState){
		state = newState;

		if (OnStateChange != null)
			OnStateChange (state);
		// The reload clock starts at the moment of switching, and DoReloadJobs measures
		// ReloadDelay from it.
		if (state == ShootingState.Reload)
			ReloadTime = Time.time;
	}

	void DoIdleJobs(){
        ToFirstRotation();
		if (Target == null)
			return;
		if (InRange () && InView () && !BehindSmoke ()) {
			if (CurrentAmmo > 0)
				Switch (ShootingState.Shooting);
			else
				Switch (ShootingState.Reload);
		}
	}

	void DoReloadJobs(){

		LookAtTarget ();
		// Refills the whole magazine after ReloadDelay. Smoke is not checked here, so a hidden
		// target sends DoShootingJobs back to Idle on the next frame without firing.
		if (Time.time - ReloadTime > ReloadDelay) {
            CurrentAmmo = AmmoPerMagazine;
            if (Target != null && InRange() && InView())
                Switch(ShootingState.Shooting);
            else
                Switch(ShootingState.Idle);
		}
	}


	void Update () {
        // Freezes the turret while its car's CarMove is disabled, as it is for enemies parked by
        // EnemyHealth's Deactive death.
        if (carMove != null && !carMove.enabled)
            return;
        if(Target == null)
        {
            // A lost target forces Idle directly rather than through Switch, so OnStateChange is
            // not raised.
            state = ShootingState.Idle;
        }
		switch (state) {
		case ShootingState.Idle:
			DoIdleJobs();
			break;
		case ShootingState.Shooting:
			DoShootingJobs ();
			break;
		case ShootingState.Reload:
			DoReloadJobs ();
			break;
		}
	}
}
