/*
 * Static wrapper over two ad channels. An Android-only banner is created and toggled through the
 * ir.adad.AdadUnityPlugin Java class. Rewarded video is chosen by CarsDataCollection.Region: Unity
 * Ads for International and Tapsell for Iran. StartAdvertise creates the banner on its first call
 * with internet and only toggles it afterwards, while RefreshVideoAddAvailability updates
 * VideoAddAvailable.
 */
using UnityEngine;
using ZenvoTor;
using UnityEngine.Advertisements;
using System;

public static class AdvertiseController
{
    private const string tapsellKey = "YOUR_TAPSELL_KEY";
    public static bool VideoAddAvailable { get; private set; }

    public static void StartAdvertise()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if (AndroidHelper.Instance.IsInternetAvailable())
        {
            // Intialized is set only after a call made with internet, so calls without internet
            // leave creating the view to a later call.
            if (Intialized == false)
            {
                InitAddad();
                Intialized = true;
            }
            else
            {
                ChangeAdvertiseState(true);
            }
        }
    }

    /// <summary>
    /// Turning the banner on is kept only when internet is available. The plugin takes the opposite
    /// flag as a string, so show true sends "false" to setDisabled.
    /// </summary>
    public static void ChangeAdvertiseState(bool show)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if(show)
            show &=  AndroidHelper.Instance.IsInternetAvailable();
        AndroidJavaClass adadPlugin = new AndroidJavaClass("ir.adad.AdadUnityPlugin");
        adadPlugin.CallStatic("setDisabled", show ? "false" : "true");
    }

    /// <summary>
    /// Reports through OnResult(connected, completed, amount). Unity Ads counts only a Finished
    /// result, reporting it as both flags with an amount of 100. For Region values other than the
    /// two handled here, OnResult is never called.
    /// </summary>
    public static void ShowVideoAdd(Action<bool, bool, int> OnResult)
    {
        if (CarsDataCollection.Region == Region.International)
        {
			Advertisement.Show("rewardedVideo", new ShowOptions() {
				resultCallback = (result) => {
                bool Shown = result == ShowResult.Finished;
				OnResult(Shown ,Shown, 100);
				}
			});
        }
        else if (CarsDataCollection.Region == Region.Iran)
        {
            if (!TapsellDeveloper.getInstance().IsInitialized)
                TapsellDeveloper.getInstance().setKey(tapsellKey);

            // Requests a video with 10. A completed view of at least 10 is also sent to analytics
            // as amountGot * 10 IRR, so an amount of 10 reports 100.
            DeveloperCtaInterface.getInstance().showNewCta(DeveloperCtaInterface.VIDEO_PLAY, 10, (connected, completed, amountGot) =>
            {
                if(connected && completed && amountGot >= 10)
                    UnityAnalyticsIntegration.SendAddMonetization("TapsellVideoAd", amountGot * 10, "IRR");
                OnResult(connected, completed, amountGot);
            });
        }
    }

    public static void RefreshVideoAddAvailability()
    {
        if(CarsDataCollection.Region == Region.International)
        {
            //Unity
            VideoAddAvailable = Advertisement.IsReady("rewardedVideo");
        }
        else if (CarsDataCollection.Region == Region.Iran)
        {
            if (!TapsellDeveloper.getInstance().IsInitialized)
                TapsellDeveloper.getInstance().setKey(tapsellKey);

            // The Tapsell answer arrives in a callback, so VideoAddAvailable keeps its old value
            // until then; the Unity Ads branch sets it right away.
            DeveloperCtaInterface.getInstance().checkCtaAvailability(DeveloperCtaInterface.VIDEO_PLAY, 10, true, (connected, available) =>
            {
                VideoAddAvailable = connected && available;

                Debug.Log("Connection to Tapsell: " + connected);
                Debug.Log("Tapsell Video available: " + available);
            });
            
        }
    }
    
    static bool Intialized = false;

    private static void InitAddad()
    {
		string verticalpos = "bottom";
		string horizontalpos = "right";
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass adadPlugin = new AndroidJavaClass("ir.adad.AdadUnityPlugin");

        adadPlugin.CallStatic("createAdView", currentActivity, verticalpos, horizontalpos);
    }

}
