/*
 * In Start, hides this object's renderer when its TwoWay flag disagrees with the game manager's
 * mode; the renderer is never switched back on here.
 */
using UnityEngine;

public class RoadTypeActivator : MonoBehaviour
{
    public bool TwoWay;

    // Use this for initialization
    void Start()
    {
        if (GameManager.Instance.IsTowWayGame)
        {
            if (TwoWay == false)
                GetComponent<Renderer>().enabled = false;
        }
        else
        {
            if (TwoWay)
                GetComponent<Renderer>().enabled = false;
        }

    }
}
