/*
 * Simulates the player car along z. Speed is kept as a fraction, currentPercentOfSpeed, which
 * speedCurve maps to a share of maxSpeed. Input code sets accelerating, braking, nitroInUse and
 * Steer. FixedUpdate then applies brake, acceleration, nitro or coasting, subtracts a turning
 * loss, writes the Rigidbody velocity and starts or stops nitro refilling. Gears come from an
 * interval tree built in Awake, and a gear change briefly pauses speed changes. Crach and UnCrash
 * switch between the free-sliding crash physics and the normal constrained physics. Restart resets
 * position, speed and nitro.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using IntervalTreeLib;

public class CarMove : MonoBehaviour
{
    /// <summary>
    /// Multiplier for the nitro target in double mode. Awake also uses it to stretch the curve's
    /// last key to 1.2 × 1.2 = 1.44.
    /// </summary>
    const float DoubleNitroPower = 1.2f;
    const float doubleNitroAccelertorMultiplayer = 1.1f;
    /// <summary>
    /// Minimum speed in m/s (8.334 × 3.6 is about 30 km/h). It is the starting value of
    /// CurrentMinSpeed, and Awake looks it up on the curve to get percentOfMinSpeed.
    /// </summary>
    const float MinSpeedConst = 8.334f;
    public float maxSpeed = 140;
    public float acceleration = 3.5f;
    public float BrakeReduceSpeed = 40;
    public GearData[] GearsData;
    public Action OnNitroEnd;
    public AnimationCurve speedCurve;
    public bool accelerating = false;
    public bool braking = false;
    public bool nitroInUse = false;
    public bool canStop = false;
    [HideInInspector]
    public float nitroVolume = 1f;
    public float nitroPower = 1.2f;
    public float nitroUnitUsePerSec = .2f;
    public float nitroTimeTakeToFull = 20;
    public float GearChangingTime = .1f;
    public float steerSpeed = 40;
    public float roadWhith = 12;
    public PhysicMaterial crachPhysicMaterial;
    private Transform myTransfom;
    private Rigidbody myRigidbody;
    private Vector3 newVelocity = Vector3.zero;
    private Vector3 lastPosition = Vector3.zero;
    private Vector3 myRealVelocity = Vector3.zero;
    private float currentPercentOfSpeed = 0;
    private float percentOfBrakeSpeed;
    private float percentOfReduceSpeed;
    [HideInInspector]
    public float percentOfMinSpeed;
    private float currentMinSpeed = MinSpeedConst;
    private bool FillingNitroUp = false;
    private float doubleNitroMultiplayer = 1f;
    private CarGearInfo m_GearInfo = new CarGearInfo();
    public float CurrentMinSpeed { get { return currentMinSpeed; } set { currentMinSpeed = value; } }
    private float GearChangingTimeCountdown = 0;
    private int lastGearIndex = 0;
    private float percentOfTurnningReduceSpeed;
    public bool Crached { get; private set; }
    IntervalTreeLib.IntervalTree<int, float> GearsSpeedTree = new IntervalTreeLib.IntervalTree<int, float>();
    private ImpactMomentum Impact;
    public bool IsUsingDoubleNitroPower
    {
        get
        {
            // The exact comparison holds because doubleNitroMultiplayer is only ever assigned 1 or
            // DoubleNitroPower.
            return doubleNitroMultiplayer == DoubleNitroPower;
        }
    }

    public bool IsChangingGear
    {
        get
        {
            return GearChangingTimeCountdown > 0;
        }
    }

    private float m_Steer;
    public float Steer
    {
        get
        {
            return m_Steer;
        }
        set
        {
            value = Mathf.Clamp(value, -1, 1);
            float min = CurrentMinSpeed;
            float max = maxSpeed * 0.2778f;

            // Scales steering by speed. At or below CurrentMinSpeed the factor is 0.9, and at
            // maxSpeed (converted to m/s with 0.2778) it is 1. The 0.2 power makes the factor rise
            // early: halfway gives 0.5^0.2 ≈ 0.87, which becomes 0.987.
            float steerPercent = (GetComponent<Rigidbody>().velocity.z - min) / (max - min);
            steerPercent = Mathf.Clamp(steerPercent, 0, 1f);
            steerPercent = Mathf.Pow(steerPercent, .2f);
            steerPercent = Mathf.Lerp(0.9f, 1f, steerPercent);
            value *= steerPercent;
            m_Steer = value;
        }
    }

    public float Speed
    {
        get
        {
            // Km/h from the displacement actually measured in the last fixed step, not from the
            // requested velocity. ActualSpeed gives the requested z in m/s.
            return myRealVelocity.z * 3.6f;
        }
    }

    public float ActualSpeed
    {
        get
        {
            return newVelocity.z;
        }
    }

    public float SpeedInKm
    {
        get
        {
            return speedCurve.Evaluate(currentPercentOfSpeed) * maxSpeed;
        }
    }
    public float CurrentPercentOfSpeed
    {
        get
        {
            return currentPercentOfSpeed;
        }
        set
        {
            // The setter clamps to 0..1, but FixedUpdate lets the field go above 1 under nitro.
            currentPercentOfSpeed = Mathf.Clamp01(value);
        }
    }
    public CarGearInfo GearInfo { get { return m_GearInfo; } }

    public bool InOppositLine
    {
        get
        {
            return TrafficManager.Instance.HasOppositLines && myTransfom.position.x < -.3f;
        }
    }

    public void Restart()
    {
        // Stopping coroutines ends any running refill. If the full-nitro item has expired, the run
        // starts with 0.35 nitro and refills; otherwise the tank starts full. Start and UnCrash
        // then restore the cached references and the normal physics state.
        StopAllCoroutines();
        transform.position = Vector3.zero;
        lastPosition = Vector3.zero;
        transform.rotation = Quaternion.identity;
        newVelocity = Vector3.zero;
        currentPercentOfSpeed = 0;
        if (ClassicItemManager.Instance.Items.FullNitroVolumeExpireTime<DateTime.UtcNow)
        {
            nitroVolume = .35f;
            StartCoroutine("NitroFillUp");
        }
        else
        {
            nitroVolume = 1;
        }
        Start();
        UnCrash();
    }

    public void Awake()
    {


        // Moves the curve's last key to (1.44, 1.44) so that nitro fractions above 1 still map
        // onto the curve.
        if (speedCurve.keys.Length > 0)
        {
            Keyframe lastKey = speedCurve.keys[speedCurve.keys.Length - 1];
            lastKey.time = nitroPower * DoubleNitroPower;
            lastKey.value = nitroPower * DoubleNitroPower;
            speedCurve.MoveKey(speedCurve.keys.Length - 1, lastKey);
        }
        // Speed rates become fractions of top speed per second. With maxSpeed 140 km/h (about 38.9
        // m/s), braking at 40 gives about 1.03 per second, coasting at 1.5 gives about 0.039, and
        // the turn loss at 2 gives about 0.051.
        percentOfBrakeSpeed = BrakeReduceSpeed / (maxSpeed * 0.2778f);
        percentOfReduceSpeed = 1.5f / (maxSpeed * 0.2778f);
        // A car that can stop has a minimum fraction of 0. Otherwise the minimum fraction is found
        // by searching speedCurve for MinSpeedConst.
        if (canStop)
        {
            percentOfMinSpeed = 0;
            currentMinSpeed = 0.2778f;
        }
        else
        {
            percentOfMinSpeed = MathHelper.CurveBinarySearchForTime(speedCurve, MinSpeedConst, 100, 0.5f, maxSpeed * 0.2778f);
        }
        percentOfTurnningReduceSpeed = 2f / (maxSpeed * 0.2778f);
        Impact = GetComponent<ImpactMomentum>();
        // Falls back to three overlapping default gears when none are set.
        if (GearsData.Length == 0)
        {
            GearsData = new GearData[3];
            GearsData[0] = new GearData();
            GearsData[0].minSpeed = -1;
            GearsData[0].maxSpeed = 40;
            GearsData[1] = new GearData();
            GearsData[1].minSpeed = 20;
            GearsData[1].maxSpeed = 90;
            GearsData[2] = new GearData();
            GearsData[2].minSpeed = 50;
            GearsData[2].maxSpeed = 150;
        }
        // The first gear starts at -1 so that zero speed matches. The last gear's upper bound is
        // ten times its max so any higher speed still lands in it. Where gears overlap (for
        // example 20–40), UpdateGearData picks the lowest index.
        for (int i = 0; i < GearsData.Length; i++)
        {
            if (i == 0)
            {
                GearsSpeedTree.AddInterval(-1, GearsData[i].maxSpeed, i);
            }
            else if (i == GearsData.Length - 1)
            {
                GearsSpeedTree.AddInterval(GearsData[i].minSpeed, GearsData[i].maxSpeed * 10, i);
            }
            else
            {
                GearsSpeedTree.AddInterval(GearsData[i].minSpeed, GearsData[i].maxSpeed, i);
            }
        }
    }

    void Start()
    {
        myTransfom = transform;
        // UnCrash calls Start itself if these references are not cached yet.
        myRigidbody = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        lastPosition = transform.position;
    }

    void FixedUpdate()
    {
        // Measured velocity is computed before the crash check, so Speed and the gear data stay
        // current while crashed.
        myRealVelocity = MathHelper.AbsVector(myRigidbody.position - lastPosition) / Time.fixedDeltaTime;
        lastPosition = myRigidbody.position;
        if (Crached)
        {
            accelerating = false;
            braking = true;
            nitroInUse = false;
            // When crashed, velocity decays toward zero by a factor of fixedDeltaTime ×
            // BrakeReduceSpeed × 0.05 each step. For example, 0.02 × 40 × 0.05 = 0.04.
            myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, Vector3.zero, Time.fixedDeltaTime * BrakeReduceSpeed * .5f * .1f);
            m_Steer = 0;
            UpdateGearData();
            return;
        }
        

        // Sideways velocity eases toward Steer × roadWhith, so full steer aims for 12 m/s of
        // sideways speed.
        newVelocity.x = Mathf.Lerp(newVelocity.x, m_Steer * roadWhith, Time.fixedDeltaTime * steerSpeed);

        // Braking only lowers speed while above the minimum and stops at it. Braking at the
        // minimum falls through to the coast branch.
        if (braking && currentPercentOfSpeed > percentOfMinSpeed)
        {
            currentPercentOfSpeed = Mathf.Clamp(currentPercentOfSpeed - percentOfBrakeSpeed * Time.fixedDeltaTime, percentOfMinSpeed, Mathf.Infinity);
            nitroInUse = false;
        }
        else if (!IsChangingGear)
        {
            // Below the minimum the car always accelerates, even without throttle.
            if (accelerating || currentPercentOfSpeed < percentOfMinSpeed)
            {
                if (nitroInUse && nitroVolume > 0)
                {
                    // Dividing the Lerp factor by the remaining distance turns the move into a
                    // fixed step per frame. The step is fixedDeltaTime / acceleration × target ×
                    // 1.1, about 0.0075 at 0.02 s with target 1.2. Lerp's clamp lands the value
                    // exactly on the target.
                    currentPercentOfSpeed = Mathf.Lerp(currentPercentOfSpeed, nitroPower * doubleNitroMultiplayer, Time.fixedDeltaTime * (1f / acceleration) * nitroPower * doubleNitroMultiplayer * doubleNitroAccelertorMultiplayer / Mathf.Abs((nitroPower * doubleNitroMultiplayer) - currentPercentOfSpeed));
                    // Nitro drains 0.2 per second, so a full tank lasts 5 s; in double mode it
                    // drains 0.24 per second. When the volume drops to zero, OnNitroEnd fires. The
                    // next step then clears nitroInUse in the else branch.
                    nitroVolume -= nitroUnitUsePerSec * doubleNitroMultiplayer * Time.fixedDeltaTime;
                    if (nitroVolume < 0)
                    {
                        nitroVolume = 0;
                        if (OnNitroEnd != null)
                        {
                            OnNitroEnd();
                        }
                    }
                }
                else
                {
                    nitroInUse = false;
                    // Without nitro the fixed step is fixedDeltaTime / acceleration, so going from
                    // 0 to 1 takes about 3.5 s. A value above 1 left over from nitro falls back
                    // toward 1 at the same rate.
                    currentPercentOfSpeed = Mathf.Lerp(currentPercentOfSpeed, 1, Time.fixedDeltaTime * (1f / acceleration) / Mathf.Abs(1 - currentPercentOfSpeed));
                }
            }
            else
            {
                // Coasting loses percentOfReduceSpeed per second, stopping at the minimum.
                currentPercentOfSpeed = Mathf.Clamp(currentPercentOfSpeed - percentOfReduceSpeed * Time.fixedDeltaTime, percentOfMinSpeed, Mathf.Infinity);
                nitroInUse = false;
            }
        }
        else
        {
            // The countdown starts at 1 and falls by deltaTime / GearChangingTime. With 0.1, speed
            // stays frozen for about 0.1 s.
            GearChangingTimeCountdown -= Time.deltaTime * (1f / GearChangingTime);
        }
        UpdateGearData();
        // Turning costs speed in proportion to |Steer|. The large upper bound leaves room for the
        // nitro range above 1.
        currentPercentOfSpeed = Mathf.Clamp(currentPercentOfSpeed - Mathf.Abs(Steer) * percentOfTurnningReduceSpeed * Time.fixedDeltaTime, percentOfMinSpeed, 1000000);
        // The curve value times maxSpeed is in km/h, and 0.2778 converts it to m/s.
        newVelocity.z = speedCurve.Evaluate(currentPercentOfSpeed) * maxSpeed * 0.2778f;
        myRigidbody.velocity = newVelocity;
        if (Impact != null && Impact.Momentum.sqrMagnitude > 0)
        {
            myRigidbody.velocity += Impact.Momentum;
        }

        // Refilling starts whenever nitro is idle and not full, which also drops double mode.
        // Using nitro cancels a refill in progress.
        if (!nitroInUse && !FillingNitroUp && nitroVolume < 1)
        {
            doubleNitroMultiplayer = 1;
            StartCoroutine("NitroFillUp");
        }
        else if (nitroInUse && FillingNitroUp)
        {
            StopCoroutine("NitroFillUp");
            FillingNitroUp = false;
        }
    }

    public void Crach()
    {
        Crached = true;
        newVelocity = Vector3.zero;
        GetComponent<Collider>().material = crachPhysicMaterial;
        myRigidbody.drag = 2;
        myRigidbody.angularDrag = 4;
        // Crash physics frees rotation around Y so the car can spin, and drag slows it down.
        // UnCrash freezes all rotations again.
        myRigidbody.constraints = RigidbodyConstraints.FreezePositionY |
                                RigidbodyConstraints.FreezeRotationX |
                                RigidbodyConstraints.FreezeRotationZ;
        CurrentMinSpeed = 0;
    }

    public void UnCrash()
    {
        if (myTransfom == null)
        {
            Start();
        }
        myTransfom.rotation = Quaternion.identity;
        currentPercentOfSpeed = 0;
        Crached = false;
        GetComponent<Collider>().material = null;
        myRigidbody.drag = 0;
        myRigidbody.angularDrag = 0;
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX |
                                RigidbodyConstraints.FreezeRotationY |
                                RigidbodyConstraints.FreezeRotationZ |
                                RigidbodyConstraints.FreezePositionY;
        CurrentMinSpeed = MinSpeedConst;
        braking = false;
        accelerating = false;
        nitroInUse = false;
    }

    public void UseDoubleNitroPower()
    {
        doubleNitroMultiplayer = DoubleNitroPower;
    }

    IEnumerator NitroFillUp()
    {
        FillingNitroUp = true;
        // After a 0.5 s delay, the tank fills linearly from its current level to 1. The time taken
        // is in proportion to what is missing: 0.35 with nitroTimeTakeToFull 20 takes 13 s.
        yield return new WaitForSeconds(.5f);
        float NitroFirstVolume = nitroVolume;
        float FillTime = nitroTimeTakeToFull - nitroVolume * nitroTimeTakeToFull;
        float fillProgress = 0;
        while (fillProgress < 1)
        {
            if (nitroVolume >= 1)
            {
                break;
            }
            fillProgress += Time.deltaTime * (1f / FillTime);
            nitroVolume = Mathf.Lerp(NitroFirstVolume, 1f, fillProgress);
            yield return null;
        }
        yield return null;
        nitroVolume = 1;
        FillingNitroUp = false;
    }

    void UpdateGearData()
    {
        lastGearIndex = m_GearInfo.currentGearIndex;
        // GearsData.Length works as a "none found" start value. The lowest gear index whose km/h
        // interval contains Speed replaces it.
        m_GearInfo.currentGearIndex = GearsData.Length;

        var ChosenGears = GearsSpeedTree.GetIntervals(Speed);

        foreach (var gear in ChosenGears)
        {
            m_GearInfo.currentGearIndex = Mathf.Min(gear.Data, m_GearInfo.currentGearIndex);
        }

        // Maps the speed within the chosen gear's range onto MinRpm..1.
        m_GearInfo.CurrentGearPercent = MathHelper.ToNewRange(Speed, GearsData[m_GearInfo.currentGearIndex].minSpeed, GearsData[m_GearInfo.currentGearIndex].maxSpeed, GearsData[m_GearInfo.currentGearIndex].MinRpm, 1);

        if (lastGearIndex != m_GearInfo.currentGearIndex)
        {
            // A change of gear restarts the countdown, which pauses speed changes in FixedUpdate.
            GearChangingTimeCountdown = 1;
        }
    }
}
[Serializable]
public class GearData
{
    /// <summary>
    /// Speeds are in km/h and compared with Speed. MinRpm is the lower end of CurrentGearPercent.
    /// </summary>
    public float MinRpm;
    public float minSpeed;
    public float maxSpeed;
}

public class CarGearInfo
{
    public int currentGearIndex = 0;
    public float CurrentGearPercent;
}
