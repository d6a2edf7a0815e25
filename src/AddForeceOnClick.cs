/*
 * Puts the rigidbody to sleep on Awake, then on each click kicks it with an impulse whose three
 * axes each get a separate random value from 0 to foreceScale.
 */
using UnityEngine;

public class AddForeceOnClick : MonoBehaviour
{

    public float foreceScale = 1;

    void Awake()
    {
        GetComponent<Rigidbody>().Sleep();
    }

    public void OnClick()
    {
        GetComponent<Rigidbody>().AddForce(Random.value * foreceScale, Random.value * foreceScale, Random.value * foreceScale, ForceMode.Impulse);
    }
}
