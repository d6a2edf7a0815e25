// Stand-in for the Tapsell video-ad SDK (its old TapsellDeveloper/DeveloperCtaInterface calls and the TapsellWrapper component): no ad unless StandIn.Ads says so.
using System;
using UnityEngine;

namespace TapsellSDK
{
    public class TapsellWrapper : MonoBehaviour
    {
    }
}

public class TapsellDeveloper
{
    static readonly TapsellDeveloper instance = new TapsellDeveloper();

    public bool IsInitialized;

    public static TapsellDeveloper getInstance()
    {
        return instance;
    }

    public void setKey(string key)
    {
        IsInitialized = true;
    }
}

public class DeveloperCtaInterface
{
    public const int VIDEO_PLAY = 1;
    static readonly DeveloperCtaInterface instance = new DeveloperCtaInterface();

    public static DeveloperCtaInterface getInstance()
    {
        return instance;
    }

    // Answers (connected, available).
    public void checkCtaAvailability(int ctaType, int minimumAward, bool isVideo, Action<bool, bool> callback)
    {
        callback(StandIn.Ads.VideoAvailable, StandIn.Ads.VideoAvailable);
    }

    // Answers (connected, completed, award).
    public void showNewCta(int ctaType, int minimumAward, Action<bool, bool, int> callback)
    {
        if (!StandIn.Ads.VideoAvailable)
        {
            callback(false, false, 0);
            return;
        }
        StandIn.Ads.Shown++;
        callback(true, StandIn.Ads.Completed, StandIn.Ads.Completed ? StandIn.Ads.Reward : 0);
    }
}
