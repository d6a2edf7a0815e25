/*
 * Detects zigzags past traffic and reports them to ScoreManager. A zigzag counts when the trigger
 * holds exactly two traffic cars that are both unused for 15 seconds, or when two overtakes come
 * less than 1.5 seconds apart at different x positions. Each zigzag adds to the race count and to
 * a combo that continues if the previous zigzag was within ComboMaxTime seconds, or restarts at 1
 * otherwise.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class ZicZacController : MonoBehaviour
{
    public float ComboMaxTime = 10;
    /// <summary>
    /// Starting at infinity makes Time.time - LastTime equal to negative infinity. The first zigzag
    /// therefore takes the continue branch and raises comboCount from 0 to 1, and the expiry check
    /// cannot clear the combo early.
    /// </summary>
    private float LastTime = Mathf.Infinity;
    private safeInt comboCount;

    private const float MaxNewZicZacDeltaTime = 1.5f;

    private CarMove myCar;
    private System.Collections.Generic.List<GameObject> trafficsCars = new System.Collections.Generic.List<GameObject>();
    private System.Collections.Generic.List<GameObject> BlackList = new System.Collections.Generic.List<GameObject>();

    private System.Collections.Generic.List<Collider> PendingColliders = new System.Collections.Generic.List<Collider>(); 

    void Awake()
    {
        myCar = transform.root.GetComponent<CarMove>();
        RegisterForCollision();
        myCar.GetComponentInChildren<OverTakeController>().OnOverTake += OnOverTake;
    }

    public void Reset()
    {
        comboCount = 0;
        LastTime = Mathf.Infinity;
        BlackList.Clear();
    }

    private void RegisterForCollision()
    {
        var collisionListener = transform.root.GetComponent<CollisionListener>();

        if (collisionListener == null)
        {
            collisionListener = transform.root.gameObject.AddComponent<CollisionListener>();
        }

        collisionListener.Register(OnCollision);
    }

    public int CurrentComboCount
    {
        get { return comboCount; }
    }

    void OnTriggerEnter(Collider other)
    {
        if (myCar.Crached)
            return;

        if (other.CompareTag("Traffic"))
        {
            if (!trafficsCars.Contains(other.gameObject))
            {
                trafficsCars.Add(other.gameObject);
                CheckZicZac();


                if (!PendingColliders.Contains(other))
                {
                    PendingColliders.Add(other);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Traffic"))
        {
            trafficsCars.Remove(other.gameObject);
            PendingColliders.Remove(other);
        }

    }

    private void OnCollision(Collision collision)
    {
        if (PendingColliders.Contains(collision.collider))
        {
            PendingColliders.Remove(collision.collider);
        }
    }

    void CheckZicZac()
    {
        if (myCar.Crached)
            return;
        // Destroyed cars compare equal to null under Unity's equality. They are removed, and i
        // steps back to recheck the slot that shifted into place.
        for (int i = 0; i < trafficsCars.Count; i++)
        {
            if (trafficsCars[i] == null)
            {
                trafficsCars.RemoveAt(i);
                i--;
            }
        }

        // Exactly two: three or more cars in the trigger do not count, and a blacklisted car
        // blocks the pair.
        if (trafficsCars.Count == 2)
        {
            if (!BlackList.Contains(trafficsCars[0]) && !BlackList.Contains(trafficsCars[1]))
            {
                StartCoroutine(AddToBlackList(trafficsCars[0]));
                StartCoroutine(AddToBlackList(trafficsCars[1]));
                ScoreManager.Instance.IncZicZac();

                // Example: with ComboMaxTime 10 and the last zigzag at 20 s, a zigzag at 27 s
                // raises the combo, while one at 31 s restarts it at 1.
                if (Time.time - LastTime < ComboMaxTime)
                {
                    comboCount++;
                    ScoreManager.Instance.SetComboZicZac(comboCount);
                }
                else
                {
                    comboCount = 1;
                    ScoreManager.Instance.SetComboZicZac(comboCount);
                }

                LastTime = Time.time;
            }
        }
        else if (Time.time - LastTime > ComboMaxTime)
        {
            comboCount = 0;
        }
    }

    private float LastOverTakeTime;
    private float LastOverTakePos;

    private void OnOverTake(Collider other)
    {

        // Example: an overtake at x 2 at 5 s followed by one at x -2 at 6 s are 1 s and 4 units
        // apart, so they count as a zigzag. Positions within 0.1 of each other count as the same
        // lane.
        if (Time.time - LastOverTakeTime < MaxNewZicZacDeltaTime)
        {
            if (Mathf.Abs(other.transform.position.x - LastOverTakePos) > 0.1f)
            {

                if (myCar.Crached)
                    return;

                ScoreManager.Instance.IncZicZac();

                if (Time.time - LastTime < ComboMaxTime)
                {
                    comboCount++;
                    ScoreManager.Instance.SetComboZicZac(comboCount);
                }
                else
                {
                    comboCount = 1;
                    ScoreManager.Instance.SetComboZicZac(comboCount);
                }

                LastTime = Time.time;
            }
        }

        // Stored after the check, so each overtake is compared with the one before it. The crash
        // return above skips this update.
        LastOverTakeTime = Time.time;
        LastOverTakePos = other.transform.position.x;
    }

    private IEnumerator AddToBlackList(GameObject obj)
    {
        BlackList.Add(obj);
        yield return new WaitForSeconds(15);
        BlackList.Remove(obj);
    }

    void FixedUpdate()
    {
        CheckZicZac();
    }
}
