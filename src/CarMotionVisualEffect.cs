/*
 * Tilts and turns a car's visual body to match its movement, without touching physics. Each
 * FixedUpdate compares the car's x position with the previous step to get a sideways change. That
 * change drives a roll of the Body child and a yaw of the whole object. The change in
 * CarMove.Speed over the step gives an acceleration that pitches the body, except during a gear
 * change, which overrides the pitch with a fixed tilt. The suspension property sets the body's
 * height between two inspector distances.
 */
using UnityEngine;

public class CarMotionVisualEffect : MonoBehaviour
{


    public float minSuspensionDistance;
    public float maxSuspensionDistance;


    //Max Rotation on Z axis while steering.
    const float MaxZRot = 10f;
    #region Inspector

    public float PositiveAccelerationMultiplier = 1f;
    public float PositiveAccelerationMultiplierSpeed = 1f;

    public float NegativeAccelerationMultiplier = 1f;
    public float NegativeAccelerationMultiplierSpeed = 1f;

    public float MinRotationX = -30, MaxRotationX = 30f;

    public float SteerMultiplier = 600f, SteerMultiplierSpeed = 1f;
    public float SteerRotationExtremum = 280f, SteerRotationSpeed = 1f;
    public float GearChangingShockVolume = 0.03f, GearChangeEffectSpeed = 45f, GearXRotation = 4f;
    #endregion


    Transform body, myTransform;
    CarMove car;
    Vector3 newRotation, RotationY = Vector3.zero;
    float DeltaSteer, lastSteerValue, Acceleration, lastSpeed;



    #region Monobehaviour

    void Awake()
    {
        myTransform = this.transform;
        // Requires a child named "Body". If it is missing, Find returns null and the .transform
        // access throws.
        body = transform.Find("Body").transform;

        car = GetComponent<CarMove>();

        lastSpeed = car.Speed;
    }


    void OnLevelWasLoaded(int lvl)
    {
        ResetToDefault();
    }

    void ResetToDefault()
    {
        DeltaSteer = 0;
        lastSteerValue = 0;
        lastSpeed = 0;
        Acceleration = 0;
    }
    void FixedUpdate()
    {
        // Sideways movement since the last step. It is positive when the car moved toward negative
        // x, and it feeds both the roll and the yaw.
        DeltaSteer = lastSteerValue - myTransform.position.x;


        #region  Logic
        // Lerp with factor fixedDeltaTime / SteerMultiplierSpeed eases the roll toward its target,
        // and the clamp keeps it within ±10 degrees. Example: DeltaSteer 0.01 × 600 gives a target
        // of -6 degrees.
        newRotation.z = Mathf.Clamp(Mathf.Lerp(newRotation.z, -DeltaSteer * SteerMultiplier,
            Time.fixedDeltaTime * (1f / SteerMultiplierSpeed)), -MaxZRot, MaxZRot);

        // Once the car has crashed the yaw stops updating and keeps its last angle.
        if (!car.Crached)
        {
            RotationY.y = Mathf.Lerp(RotationY.y, -SteerRotationExtremum * DeltaSteer,
                Time.fixedDeltaTime * SteerRotationSpeed);
            // Only y is ever set on RotationY, so this overwrites any x and z local rotation on
            // this object with zero.
            myTransform.localEulerAngles = RotationY;
        }

        if (car.IsChangingGear)
        {

            // Time.deltaTime inside FixedUpdate returns the fixed step, so this matches the other
            // lerps' timing.
            newRotation.x = Mathf.Lerp(newRotation.x,
                GearXRotation
                , GearChangeEffectSpeed * Time.deltaTime);
        }
        else
        {
            if (Acceleration < 0)
            {

                newRotation.x = Mathf.Clamp(Mathf.Lerp(newRotation.x, Acceleration * NegativeAccelerationMultiplier,
                    Time.fixedDeltaTime * (1f / NegativeAccelerationMultiplierSpeed)), MinRotationX, MaxRotationX);
            }
            else
            {
                newRotation.x = Mathf.Clamp(Mathf.Lerp(newRotation.x, Acceleration * PositiveAccelerationMultiplier,
                    Time.fixedDeltaTime * (1f / PositiveAccelerationMultiplierSpeed)), MinRotationX, MaxRotationX);
            }
        }


        #endregion


        lastSteerValue = myTransform.position.x;

        //Setting Values
        body.localEulerAngles = newRotation;


        if (Time.timeScale > 0)

        {
            // The value is the previous speed minus the current speed, so it is positive when
            // slowing down. Example: speed falling from 30 to 29.8 over a 0.02 s step gives 10,
            // which is scaled by the positive multiplier and clamped to
            // MinRotationX..MaxRotationX. It is skipped while timeScale is zero.
            Acceleration = (lastSpeed - car.Speed) / Time.fixedDeltaTime;
            lastSpeed = car.Speed;
        }


    }
    #endregion


    float CurrentSuspentionPercent = .5f;
    public float SuspensionDistancePersent
    {
        get
        {
            return CurrentSuspentionPercent;
        }
        set
        {
            // If the body is not cached yet, Awake is run to find it before the body is moved.
            if (body == null)
                Awake();

            CurrentSuspentionPercent = Mathf.Clamp01(value);


            Vector3 pos = body.localPosition;

            // 0 maps to minSuspensionDistance and 1 to maxSuspensionDistance. Example: min 0.1 and
            // max 0.3 at the default 0.5 give a height of 0.2.
            pos.y = Mathf.Lerp(minSuspensionDistance, maxSuspensionDistance, CurrentSuspentionPercent);

            body.localPosition = pos;

        }
    }


}
