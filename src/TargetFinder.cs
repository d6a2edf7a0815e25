/*
 * Picks targets for an EnemyShot. Every 0.1 s, SetTarget refreshes a cached list of tagged objects
 * when needed and hands the best one to TargetScript. In Unique mode it takes the first object
 * with TargetTag, and only while the turret has no target. Otherwise it scores each candidate by
 * distance minus priority and filters by angle. In TestLevel it subscribes to the career flow
 * manager's spawn events so that new enemies force a list rebuild, and it unsubscribes on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
public class TargetFinder : MonoBehaviour {
	public string TargetTag = "Enemy";
    /// <summary>
    /// Maps a tag to a bonus: each point subtracts 100 units from a candidate's distance score.
    /// </summary>
    public Dictionary<string, int> Priority = new Dictionary<string, int>();
	public float Angle = 90;
	public EnemyShot TargetScript;
	public bool Unique;
    public bool UpdateOnSosSpawn = false;

    GameObject[] PotentialTargets;

    bool Registered;
    CarMove RefrenceMove;
    string LoadedLevelName;
	void Start () {
		InvokeRepeating("SetTarget" , 0.01f , 0.1f);
        RefrenceMove = GetComponentInParent<CarMove>();
	}


    void Update()
    {
        if (RefrenceMove != null && !RefrenceMove.enabled)
            return;
        // LoadedLevelName is only set by OnLevelWasLoaded, so subscribing happens after a scene
        // load into TestLevel. Registered limits it to once per load.
        if(!Registered && LoadedLevelName == "TestLevel")
        {
            CareerFlowManager flow = CareerFlowManager.GetFlowManager();
            if (flow != null)
            {
                Registered = true;
                if (flow.OnEnemySpawn == null)
                    flow.OnEnemySpawn = OnEnemySpawn;
                else
                    flow.OnEnemySpawn += OnEnemySpawn;
				if(UpdateOnSosSpawn)
					flow.OnSosSpawn += OnEnemySpawn;
            }
        }

        
    }
    void OnDestroy()
    {
        CareerFlowManager flow = CareerFlowManager.GetFlowManager();
        if (flow != null) {
            flow.OnEnemySpawn -= OnEnemySpawn;
			flow.OnSosSpawn -= OnEnemySpawn;
		}
    }

    void OnLevelWasLoaded(int level)
    {
        LoadedLevelName = Application.loadedLevelName;
        Registered = false;
    }

    void OnEnemySpawn()
    {
        FindTargets(true);
    }

    Transform FindBestTarget(){
		Transform minTransform = null;
		float minScore = float.PositiveInfinity;
        for (int i = 0; i < PotentialTargets.Length; i++)
        {
            if (PotentialTargets[i] == null)
                continue;
            Transform     CurTransform = PotentialTargets[i].transform;
            // Matches EnemyHealth's Deactive death, which lifts the car to y 50000.
            if (CurTransform.position.y > 1000)//its dead
                continue;

			float distance = Vector3.Distance (CurTransform.position , transform.position);

            if (Priority.ContainsKey(PotentialTargets[i].tag))
            {
                // Example: A at 40 units with priority 1 scores -60 and beats B, which has no
                // priority, at 20 units.
                distance -= Priority[PotentialTargets[i].tag] * 100;
            }

			Vector3 diff = CurTransform.position - transform.position;
			Vector2 dir90 = new Vector2 (diff.x, diff.z);
			dir90.Normalize ();


			// Only candidates within Angle degrees of the turret's starting horizontal facing
			// count. If none are in the cone, the target becomes null.
			if (distance < minScore && Vector2.Angle(TargetScript.BaseForwardVector , dir90) < Angle) {
				minTransform = CurTransform;
				minScore = distance;
			}
		}

		return minTransform;
	}

    void FindTargets(bool ForceUpdate)
    {
        if (Unique)
        {
            if (TargetScript.Target == null)
            {
                GameObject target = GameObject.FindWithTag(TargetTag);
                if (target != null)
                    TargetScript.Target = target.transform;
            }
        }
        else if(ForceUpdate || PotentialTargets == null)
        {            
            // TargetTag may list several tags separated by commas, and empty entries are dropped.
            // Unique mode uses the whole string as a single tag.
            string[] Tags = TargetTag.Split(new char[]{','} , System.StringSplitOptions.RemoveEmptyEntries);
            
            List<GameObject> targets = new List<GameObject>();

            for (int i = 0; i < Tags.Length; i++)
            {
                targets.AddRange(GameObject.FindGameObjectsWithTag(Tags[i]));
            }

            // Without a forced refresh the list is built once and reused, so objects spawned later
            // appear only after a spawn event.
            PotentialTargets = targets.ToArray();
           
        }
    }

	void SetTarget(){
        // Stops retargeting while the car's movement is disabled.
        if (RefrenceMove != null && !RefrenceMove.enabled)
            return;

        if (TargetScript == null)
            return;

        FindTargets(false);
            
        
        if (Unique)
            return;
		// Overwrites the target on every tick, so the turret switches whenever another candidate
		// scores lower.
		TargetScript.Target = FindBestTarget ();
	}
}
