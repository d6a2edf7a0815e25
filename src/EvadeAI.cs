/*
 * Steers an AI car that runs from its Target: it picks the clearest nearby lane, speeds up after
 * falling behind, and fires nitro after spending a random time close to the target. FindBestLine
 * runs on a 0.05 s timer and writes LineIndex. Each frame Update sets the speed cap, measures the
 * gap ahead, steers toward that lane, and then checks nitro.
 */
using UnityEngine;

public class EvadeAI : DozdMoveMentAI {
    float NitroUseMeter;
    Transform myTransform;
    float NormalMaxSpeed;
    /// <summary>
    /// for time to get back to nomal speed
    /// </summary>
    float InBehindTime;

    protected override void Start()
    {
        IshittingTarget = false;
        CanHitFromSide = false;
        controller = GetComponent<CarMove>();
        controller.canStop = false;
        NormalMaxSpeed = controller.maxSpeed;
        // Seconds to spend near the target before firing nitro. It is re-rolled between 0 and 0.5
        // after each use.
        NitroFillUpLimit = Random.Range(0, 0.5f);
        myTransform = transform;
        UpdateSpeed();
        // A random start offset of up to 0.1 s staggers the lane searches of many evaders.
        InvokeRepeating("FindBestLine", Random.Range(0, 0.1f), 0.05f);
    }

    public bool NitroAvailable = true;
    float NitroFillUpLimit = 1;

    protected override void UpdateSpeed()
    {
        controller.CurrentMinSpeed = MinSpeed;
        if (Target == null)
            return;
        // Being more than 8 units behind the target in z rearms a 4-second catch-up window, which
        // then counts down with frame time.
        if (myTransform.position.z + 8 < Target.position.z)
        {
            InBehindTime = 4;
        }
        else
        {
            InBehindTime -= Time.deltaTime;
        }

        if (InBehindTime > 0)
        {
            
            // The catch-up cap is the target's speed plus 20, but never below the car's own normal
            // maximum.
            float catchUpSpeed = Mathf.Max(TargetCarMove.SpeedInKm + 20, NormalMaxSpeed);
            // The step of 0.5 / deltaTime is about 30 at 60 fps, so the cap reaches the catch-up
            // speed almost at once.
            controller.maxSpeed = Mathf.MoveTowards(controller.maxSpeed, catchUpSpeed, 0.5f / Time.deltaTime);
        }
        else
        {
            controller.maxSpeed = NormalMaxSpeed;
        }
    }
    protected override void FindBestLine()
    {
        if (!enabled)
            return;
        var scores = new float[LinesX.Length];
        float minScore = float.PositiveInfinity;
        int bestIndex = -1;
        for (int i = 0; i < LinesX.Length; ++i)
        {
            scores[i] = 0;
            RaycastHit hitInfo;
            if (Physics.Raycast(new Vector3(LinesX[i], 0.5f, transform.position.z), Vector3.forward, out hitInfo, RayCastDist))
            {
                float dist = Mathf.Abs(hitInfo.point.z - transform.position.z);
                // An obstacle ahead adds the inverse of its distance, so nearer ones cost more: 10
                // units adds 0.1 and 2 units adds 0.5. A clear lane adds nothing.
                scores[i] += 1 / dist;
            }
            // Each unit of sideways distance to a lane costs ChangeLineWeight, which favours the
            // current lane when scores are close. The lowest total wins.
            scores[i] += ChangeLineWeight * Mathf.Abs(transform.position.x - LinesX[i]);
            if (scores[i] < minScore)
            {
                bestIndex = i;
                minScore = scores[i];
            }
        }
        LineIndex = bestIndex;
    }

    protected void MoveToBestLine()
	{
        // Clamped to ±1 so the steering target never exceeds full lock.
        float XToTravel = Mathf.Clamp(LinesX[LineIndex] - transform.position.x, -1, 1);
		if (XToTravel * controller.Steer < 0) {
			controller.Steer = 0; // cancel other rolls
		}

        // CanChangeLine gates only the steering. Every branch below accelerates and sets either
        // the eased turn or zero steer.
        bool SteerPossible = CanChangeLine(XToTravel, true);
        // Steer eases toward the target at 2 units per second.
        float CurrentTurn = Mathf.MoveTowards(controller.Steer, XToTravel, 2f * Time.deltaTime);
		if (CurDistToFront > MinDistToFrontCar) {
            controller.Steer = CurrentTurn;
			if(SteerPossible){
                Acclerate();
            }
			else {
				controller.Steer = 0;
                Acclerate();
			}
		} else {
 			Acclerate();
			if(SteerPossible){
                controller.Steer = CurrentTurn;
            }
			else{
				controller.Steer = 0;
			}
		}
	}

    bool IsTargetNear()
    {
        if (Target == null)
            return false;
        // Near means within 12 units along the road axis (z).
        return Mathf.Abs(myTransform.position.z - Target.position.z) < 12;
    }

    void UpdateNitroStat()
    {
        if (Target == null)
            return;
        // Nitro can only start when it is not already burning and more than half the tank is left.
        NitroAvailable = !controller.nitroInUse && controller.nitroVolume > .5f;
        if (NitroAvailable) {
			if (IsTargetNear () && controller.nitroVolume > 0.2f) {
				NitroUseMeter += Time.deltaTime;
			}

			// Example: with a limit of 0.3, nitro fires after 0.3 s in total spent near the
			// target.
			if (NitroUseMeter > NitroFillUpLimit) {
				controller.nitroInUse = true;
				NitroAvailable = false;
				NitroUseMeter = 0;
                NitroFillUpLimit = Random.Range(0, 0.5f);
            }
        }
    }

    protected override void Update()
    {
        UpdateSpeed();

        FindDistanceToFront();

        MoveToBestLine();
        UpdateNitroStat();
    }
}
