// Stand-in for Unity Ads: no ad is ready unless StandIn.Ads says so; a shown ad ends at once with its result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return StandIn.Ads.VideoAvailable;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (StandIn.Ads.VideoAvailable)
            {
                StandIn.Ads.Shown++;
                result = StandIn.Ads.Completed ? ShowResult.Finished : ShowResult.Skipped;
            }
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}
