/*
 * At startup, checks the running build against the server's version list while holding the splash
 * screen. Start raises SplashController.LockLevel and starts a timeout. Depending on the outcome,
 * the lock is lowered again by the server reply, the timeout or the update dialog's cancel. A
 * reply for this market also sets the DailyAwards server time. It then shows the forced update
 * menu or the optional one, or releases the lock when the build is current.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
public class VersionCheck : MonoBehaviour
{


    /// <summary>
    /// Static so that other code can read the result; it stays false on failure or timeout.
    /// </summary>
    public static bool isValidVersion = false;

    public  static readonly string marketName = "cafebazaar";

    public static readonly Version Version = new Version(1,1,3,1);

    public GameObject updateMenu;
    public GameObject foreceUpdateMenu;


    Dictionary<string, VersionDetail> ServerData;

    /// <summary>
    /// Once the timer has fired a late reply is ignored, so the lock is lowered by only one of the
    /// two paths.
    /// </summary>
    bool isTimedOut = false;

    public float TimeOut = 3f;
    void Start()
    {

        isTimedOut = false;
        StartCoroutine(Timer());
        SplashController.LockLevel++;




        HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/version", " ",
            new OnHttpWebRequestComplete(validate), true, false, 5000);

    }


    void validate(HttpPostResponseData Data)
    {
        if(isTimedOut)
        {
            return;
        }
        // Stops the Timer so it cannot lower the lock a second time.
        StopAllCoroutines();


        if (Data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            try
            {
                ServerData = JsonConvert.DeserializeObject<Dictionary<string, VersionDetail>>(Data.Response);
                // A reply without this market's key throws here, and the catch then releases the
                // lock.
                DailyAwards._timeStamp = ServerData[marketName].time;
                DailyAwards.GotFromServer = true;
                print("Got Time: " + DailyAwards._timeStamp + " bool:" + DailyAwards.GotFromServer);


                // Version compares part by part, so 1.1.10 is greater than 1.1.3. Example: min
                // "1.1.4" shows the forced update menu, and the lock stays held.
                if (new Version(ServerData[marketName].min) > Version)
                {
                    foreceUpdateMenu.SetActive(true);
                }
                else if (new Version(ServerData[marketName].latest) > Version)
                {
                    // Optional update: the lock is held until CancelButton lowers it or
                    // GoForUpdate quits.
                    updateMenu.SetActive(true);
                    isValidVersion = true;
                }
                else if (new Version(ServerData[marketName].latest) <= Version)
                {
                    // Up to date, so the splash is released.
                    isValidVersion = true;
                    SplashController.LockLevel--;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Could not parse " + Data.Response + " In VersionCheck"
                                +" Message: "+e.Message);
                SplashController.LockLevel--;
            }

        }
        else
        {
            // A non-OK reply marks the award time as not from the server and releases the lock.
            DailyAwards.GotFromServer = false;
            isValidVersion = false;
            SplashController.LockLevel--;

        }

    }

    public void GoForUpdate()
    {

        // Needs ServerData from an OK reply. Opens this market's update link, then quits.
        Application.OpenURL(ServerData[marketName].updatelink);
        Application.Quit();
    }

    public void CancelButton()
    {
        SplashController.LockLevel--;
        Cloce();
    }

    public void Cloce()
    {
        updateMenu.SetActive(false);
    }

    private struct VersionDetail
    {
        public string min;
        public string latest;
        public string updatelink;
        public long time;
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(TimeOut);
        // Marks the timeout so a later reply is dropped, and releases the lock.
        isTimedOut = true;
        isValidVersion = false;
        SplashController.LockLevel--;
    }
}
