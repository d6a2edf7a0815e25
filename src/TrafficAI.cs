/*
 * Drives a traffic car straight along world z at a randomized cruise speed and slows it when
 * something with a rigidbody is ahead. The component runs only while enabled: visibility changes
 * switch it on and off, and enabling starts a repeating forward scan that adjusts speed, which
 * FixedUpdate applies as velocity. Any collision marks the car crashed and disables it for good,
 * since visibility never re-enables a crashed car.
 */
using UnityEngine;

[RequireComponent(typeof(ComponentControllerOnVisible))]
public class TrafficAI : MonoBehaviour
{
    public float minSpeed = 30f;

    public float maxSpeed = 90f;

    private const float scanRate = 0.05f;

    private const float rayDistance = 12f;

    public float speed;

    public TrafficState state;

    public bool IsCrashed
    {
        get
        {
            return state == TrafficState.Crashed;
        }
    }

    private Rigidbody myRigidbody;

    private Transform myTransform;

    private float myFirstSpeed;

    private Ray scanRay;

    private RaycastHit scanInfo;

    public bool isBraking
    {
        get;
        private set;
    }

    private Vector3 scanRayStartPointOffset;

    private float MyMoveDirection;

    private TrafficAI otherAI;

    private Transform PlayerTransform;

    public void Awake()
    {
        state = TrafficState.waiting;

        myRigidbody = GetComponent<Rigidbody>();

        myTransform = transform;

        // The random value is scaled by 0.2778 and stored again as myFirstSpeed, the speed the car
        // eases back to when its lane is clear.
        speed = Random.Range(minSpeed, maxSpeed) * 0.2778f;

        myFirstSpeed = speed;

        // The value is -1 only when the manager reports opposite lanes and the car starts at
        // negative x; the velocity and the ray offset both use it.
        MyMoveDirection = ((TrafficManager.Instance.HasOppositLines && myRigidbody.position.x < 0f) ? -1 : 1);

        // The ray starts just past the front of the collider bounds, 0.2 up, so the scan does not
        // begin inside the car's own body.
        scanRayStartPointOffset = Vector3.forward * (MyMoveDirection * GetComponent<Collider>().bounds.extents.z + 0.02f) + Vector3.up * 0.2f;

        myRigidbody.Sleep();

        var blinkVisual = GetComponent<BlinkVisual>();

        if(blinkVisual != null)
        {
            blinkVisual.Reset(); 
        }
    }

    void Start()
    {
        GetComponent<ComponentControllerOnVisible>().OnVisibleChange += OnVisibleChange;

        // Cars stay idle until ComponentControllerOnVisible reports them visible.
        enabled = false;

        PlayerTransform = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void OnDestroy()
    {
        CancelInvoke("ScanForward");
    }

    void OnEnable()
    {
        state = TrafficState.Moving;

        InvokeRepeating("ScanForward", 0f, scanRate);
    }

    void OnDisable()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;

        // Crach sets Crashed before disabling, so this check keeps that state instead of resetting
        // it to waiting.
        if (state != TrafficState.Crashed)
        {
            state = TrafficState.waiting;
        }

        CancelInvoke("ScanForward");

        StopCoroutine("BackToMyFirstSpeed");

        StopCoroutine("SyncSpeed");

        isBraking = false;

        myRigidbody.Sleep();
    }

    void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            if (!IsCrashed)
            {
                enabled = true;
            }
        }
        else
        {
            enabled = false;

            myRigidbody.Sleep();
        }
    }

    void FixedUpdate()
    {
        myRigidbody.velocity = Vector3.forward * speed * MyMoveDirection;
    }

    public void RemoveIfNotVisibel()
    {
        if (!GetComponent<ComponentControllerOnVisible>().IsVisible)
        {
            // Integer Random.Range excludes its maximum, so z is always -500 here.
            myTransform.position = new Vector3(0, 0, -500 * Random.Range(1, 2));

            myRigidbody.Sleep();
        }
    }

    void ScanForward()
    {
        scanRay.origin = myTransform.position + scanRayStartPointOffset;

        scanRay.direction = myTransform.forward;

        if (Physics.Raycast(scanRay, out scanInfo, rayDistance) &&
            scanInfo.collider.GetInstanceID() != GetComponent<Collider>().GetInstanceID() &&
            scanInfo.rigidbody != null)
        {
            // The hit point of this scan.
            float distance = Mathf.Abs(scanInfo.point.z - myTransform.position.z);

            otherAI = scanInfo.collider.GetComponent<TrafficAI>();

            if (otherAI != null)
            {
                // A car ahead of the player is woken unless crashed; otherwise this car and the
                // other one both stop.
                if (otherAI.GetComponent<Transform>().position.z > PlayerTransform.position.z)
                {
                    if (!otherAI.IsCrashed)
                    {
                        otherAI.enabled = true;
                    }
                }
                else
                {
                    enabled = false;
                    otherAI.enabled = false;
                }
            }

            float lerpValue = MathHelper.ToNewRange(distance, 0f, rayDistance, 5f, 2f);

            // The target speed is tiny: at distance 10, Clamp01 gives 0.5, so the target is
            // myFirstSpeed times 0.0005. The lerp factor is scanRate times lerpValue.
            speed = Mathf.Lerp(speed, myFirstSpeed * Mathf.Clamp01(distance / 20f) * 0.001f, scanRate * lerpValue);

            isBraking = true;
        }
        else
        {
            // With a clear lane, speed eases back toward myFirstSpeed.
            speed = Mathf.Lerp(speed, myFirstSpeed, Time.fixedDeltaTime * 2f);

            isBraking = false;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Any collision at all crashes the car.
        Crach();
    }

    void Crach()
    {
        state = TrafficState.Crashed;

        enabled = false;
    }
}
