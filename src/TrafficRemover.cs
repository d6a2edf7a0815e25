/*
 * Sits on the Ignore Raycast layer and asks any Traffic-tagged collider entering its trigger to
 * remove its car if it is not visible.
 */
using UnityEngine;

public class TrafficRemover : MonoBehaviour
{
    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Traffic"))
        {
            other.GetComponent<TrafficAI>().RemoveIfNotVisibel();
        }
    }
}
