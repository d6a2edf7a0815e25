/*
 * At start, prints a message only when the Android helper reports that Google Play services are
 * available.
 */
using UnityEngine;

public class GoogleTest : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        if (AndroidHelper.Instance.IsGooglePlayAvailable())
        {
            print("Google Play Service is available");
        }
    }


}
