/*
 * Advances SeamlessTrackCreator when the player enters this trigger; the static id shared by all
 * movers stops the same mover from firing twice in a row.
 */
using UnityEngine;

public class SeamlessMover : MonoBehaviour {

    static int lastMoverId;

    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if(GetInstanceID() != lastMoverId)
            {
                lastMoverId = GetInstanceID();
                SeamlessTrackCreator.Instance.NextTrack();
            }
        }
    }
}
