using UnityEngine;

/// <summary>
/// Lane-changing enemy driver: keeps up with its Target, moves to the lane that is clear ahead and
/// closest to the target, and brakes behind a car it cannot pass.
/// </summary>
public class DozdMoveMentAI : MonoBehaviour
{
    public float[] LinesX = new float[] { -5.8f, -1.7f, 1.7f, 5.8f };
    public int LineIndex;
    public float RayCastDist = 35;
    public float ChangeLineWeight = 0.001f;
    public float MinDistToFrontCar = 8;
    public float MinimumDistForChangeLine = 15;
    public float MinSpeed = 10;
    public float CurDistToFront = float.PositiveInfinity;
    public bool CanHitFromSide = true;
    public bool IshittingTarget;
    public EnemyVehichleData.Type type;

    [HideInInspector]
    public CarMove controller;
    [HideInInspector]
    public CarMove TargetCarMove;

    Transform target;
    float BaseMaxSpeed;

    /// <summary>
    /// Setting the target also picks up its CarMove, whose speed the AI follows.
    /// </summary>
    public Transform Target
    {
        get { return target; }
        set
        {
            target = value;
            TargetCarMove = value != null ? value.GetComponent<CarMove>() : null;
        }
    }

    protected virtual void Start()
    {
        controller = GetComponent<CarMove>();
        BaseMaxSpeed = controller.maxSpeed;
        if (Target == null)
        {
            GameObject player = GameObject.FindWithTag("Player");
            if (player != null)
            {
                Target = player.transform;
            }
        }
        LineIndex = NearestLine(transform.position.x);
        InvokeRepeating("FindBestLine", Random.Range(0, 0.1f), 0.1f);
    }

    /// <summary>
    /// Behind the target the car may go 20 km/h faster than it; ahead of it, no faster than it.
    /// </summary>
    protected virtual void UpdateSpeed()
    {
        controller.CurrentMinSpeed = MinSpeed;
        if (TargetCarMove == null)
            return;
        if (transform.position.z < Target.position.z)
        {
            controller.maxSpeed = Mathf.Max(TargetCarMove.SpeedInKm + 20, BaseMaxSpeed);
        }
        else
        {
            controller.maxSpeed = Mathf.Max(TargetCarMove.SpeedInKm, MinSpeed);
        }
    }

    /// <summary>
    /// Scores each lane by what blocks it ahead, its distance from the target's x and the cost of
    /// moving there; the lowest score wins. Lanes change only near the target or when blocked.
    /// </summary>
    protected virtual void FindBestLine()
    {
        if (!enabled)
            return;
        IshittingTarget = CanHitFromSide && Target != null && Mathf.Abs(Target.position.z - transform.position.z) < MinimumDistForChangeLine;
        if (!IshittingTarget && CurDistToFront > MinimumDistForChangeLine)
            return;
        float targetX = Target != null ? Target.position.x : transform.position.x;
        float minScore = float.PositiveInfinity;
        for (int i = 0; i < LinesX.Length; ++i)
        {
            float score = ChangeLineWeight * Mathf.Abs(transform.position.x - LinesX[i]) + Mathf.Abs(targetX - LinesX[i]) * 0.01f;
            RaycastHit hitInfo;
            if (Physics.Raycast(new Vector3(LinesX[i], 0.5f, transform.position.z), Vector3.forward, out hitInfo, RayCastDist) && hitInfo.transform.root != Target)
            {
                score += 1 / Mathf.Max(Mathf.Abs(hitInfo.point.z - transform.position.z), 0.01f);
            }
            if (score < minScore)
            {
                minScore = score;
                LineIndex = i;
            }
        }
    }

    protected virtual void Update()
    {
        UpdateSpeed();
        FindDistanceToFront();

        float XToTravel = Mathf.Clamp(LinesX[LineIndex] - transform.position.x, -1, 1);
        if (!CanChangeLine(XToTravel, !IshittingTarget))
        {
            XToTravel = 0;
        }
        controller.Steer = Mathf.MoveTowards(controller.Steer, XToTravel, 2f * Time.deltaTime);

        if (CurDistToFront < MinDistToFrontCar && !IshittingTarget)
        {
            controller.accelerating = false;
            controller.braking = true;
        }
        else
        {
            Acclerate();
        }
    }

    protected void Acclerate()
    {
        controller.accelerating = true;
        controller.braking = false;
    }

    /// <summary>
    /// Distance to the first thing straight ahead within RayCastDist, else infinity.
    /// </summary>
    protected void FindDistanceToFront()
    {
        RaycastHit hitInfo;
        CurDistToFront = float.PositiveInfinity;
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.forward, out hitInfo, RayCastDist))
        {
            CurDistToFront = Mathf.Abs(hitInfo.point.z - transform.position.z);
        }
    }

    /// <summary>
    /// False when something is beside the car on the side it would steer to; the target itself
    /// only blocks when AvoidTarget is set.
    /// </summary>
    protected bool CanChangeLine(float direction, bool AvoidTarget)
    {
        if (direction == 0)
            return true;
        RaycastHit hitInfo;
        Vector3 side = direction > 0 ? Vector3.right : Vector3.left;
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, side, out hitInfo, 2.5f))
        {
            return !AvoidTarget && hitInfo.transform.root == Target;
        }
        return true;
    }

    protected int NearestLine(float x)
    {
        int best = 0;
        for (int i = 1; i < LinesX.Length; i++)
        {
            if (Mathf.Abs(LinesX[i] - x) < Mathf.Abs(LinesX[best] - x))
            {
                best = i;
            }
        }
        return best;
    }
}
