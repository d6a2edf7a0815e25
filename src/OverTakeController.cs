/*
 * Counts close overtakes of objects tagged Traffic and chains them into combos. An object entering
 * the trigger becomes pending, and leaving it scores an overtake unless a physical collision with
 * it, reported through the root's CollisionListener, cleared it first. Each scored object is
 * blacklisted for 15 seconds so it can't score twice. FixedUpdate keeps calling CheckCombo so the
 * combo drops to zero once maxComboTime passes without an exit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OverTakeController : MonoBehaviour {

    CarMove myCar;
    void Awake()
    {
        // The crash flag and layer checked on every trigger come from the CarMove on the root
        // object.
        myCar = transform.root.GetComponent<CarMove>();
        RegisterForCollision();
    }

    public int CurrentComboCount
    {
        get { return comboCount; }
    }
    public void Reset()
    {
        comboCount = 0;
        // With infinity, Time.time minus lastExitTime is negative infinity, so CheckCombo neither
        // adds to nor clears the combo until the next exit.
        lastExitTime = float.PositiveInfinity;
        BlackList.Clear();
    }

    #region CollisionSupport

    void RegisterForCollision()
    {
        CollisionListener listener = transform.root.GetComponent<CollisionListener>();
        if (listener == null)
        {
            listener = transform.root.gameObject.AddComponent<CollisionListener>();
        }
        listener.Register(OnCollision);
    }

    #endregion

    #region Fields
    public AudioSource overTakeSound;
    public float maxComboTime = 3.0f; //time between two overTake to make combo
    float lastExitTime = float.PositiveInfinity;

    safeInt comboCount;
    List<GameObject> BlackList = new List<GameObject>();
    /// <summary>
    /// A no-op default lets OnOverTake be invoked without a null check.
    /// </summary>
    public System.Action<Collider> OnOverTake = (a) => { };
    List<Collider> PendingColliders = new List<Collider>();
    #endregion

    #region Losses
    void OnTriggerEnter(Collider other)
    {
        if (!myCar.Crached && other.tag == "Traffic" && !BlackList.Contains(other.gameObject))
        {
            if (GetComponent<AudioSource>())
            {
                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
            }
            if (!PendingColliders.Contains(other))
            {
                PendingColliders.Add(other);

            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        // Only colliders that went pending on entry and weren't hit since count.
        if (!myCar.Crached && other.tag == "Traffic" && !BlackList.Contains(other.gameObject) && PendingColliders.Contains(other))
        {
           
            StartCoroutine(AddToBlackList(other.gameObject));
            PendingColliders.Remove(other);
            // On the PlayerGhost layer the object is still blacklisted but nothing is scored.
            if (myCar.gameObject.layer != LayerMask.NameToLayer("PlayerGhost"))
            {
                ScoreManager.Instance.IncCloseOvertake();
                lastExitTime = Time.time;
                CheckCombo();
                OnOverTake(other);
            }
        }
    }
    #endregion

    IEnumerator AddToBlackList(GameObject obj)
    {
        BlackList.Add(obj);
        yield return new WaitForSeconds(15);
        BlackList.Remove(obj);
    }

    void CheckCombo()
    {
        // With maxComboTime 3, exits at 10 and 12 give counts 1 and 2, then FixedUpdate clears it
        // at 15.
        if ((Time.time - lastExitTime) < maxComboTime)
        {
            // This is true only in the call made right after an exit stamps the time, so
            // FixedUpdate calls never increase the count.
            if (lastExitTime == Time.time)
            {
                comboCount = comboCount + 1;
                if (overTakeSound != null)
                {
                    overTakeSound.Play();
                }
                ScoreManager.Instance.ComboInGame(comboCount);
                ScoreManager.Instance.SetComboOverTake(comboCount);
            }
        }
        else
        {
            comboCount = 0;
        }
    }



    void OnCollision(Collision collision)
    {
        // A real hit removes the pending entry, so leaving the trigger afterwards earns nothing.
        if (PendingColliders.Contains(collision.collider))
        {
            PendingColliders.Remove(collision.collider);
        }
    }
    void FixedUpdate()
    {
        CheckCombo();
    }
}
