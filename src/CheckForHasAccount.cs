/*
 * Asks the server at startup whether the user has an account, and exposes the answer as static
 * flags. SplashController.LockLevel is raised before the request and lowered in the callback on
 * every path. IsValidated becomes true once the reply parses into a dictionary. HasAccount becomes
 * true only when "fileExist" is "True".
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;


public class CheckForHasAccount : MonoBehaviour
{
    public static bool HasAccount { get; private set; }
    public static bool IsValidated { get; private set; }

    void Start()
    {
        SplashController.LockLevel++;
        HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/hasAccount", "hasData=1", ParsHasAccount, true, true, 5000);
    }
    void ParsHasAccount(HttpPostResponseData data)
    {
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            try
            {
                Dictionary<string, string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>>(data.Response);

                // Set before the key lookup. A reply without "fileExist" throws into the catch,
                // leaving IsValidated true and HasAccount false.
                IsValidated = true;
                if (reply["fileExist"] == "True")
                {
                    HasAccount = true;
                }
            }
            catch
            {
                Debug.LogError("Can not parse: '" + data.Response + "' in CheckForHasAccount");
            }
        }
        // Runs for non-OK statuses and parse failures too, so the lock count always returns to its
        // earlier value.
        SplashController.LockLevel--;
    }
}
