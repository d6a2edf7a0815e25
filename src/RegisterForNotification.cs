/*
 * Initializes GameThrive push notifications on Start, passing an app ID, a Google project number
 * and a handler whose body is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegisterForNotification : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GameThrive.Init("YOUR_GAMETHRIVE_APP_ID",
                        "YOUR_GOOGLE_PROJECT_NUMBER",
                        HandleNotification);
    }

    private static void HandleNotification(string message,
          Dictionary<string, object> additionalData, bool isActive)
    {
    }
}
