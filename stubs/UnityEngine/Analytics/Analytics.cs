// Stand-in for Unity Analytics: each call is recorded in StandIn.Records.Analytics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Nothing is sent to Unity's analytics service, and these calls return nothing where Unity's
    /// return an AnalyticsResult.
    /// </summary>
    public static class Analytics
    {
        public static void SetUserId(string userId)
        {
            StandIn.Records.Analytics.Add("SetUserId " + userId);
        }

        public static void Transaction(string productId, decimal amount, string currency)
        {
            StandIn.Records.Analytics.Add("Transaction " + productId + " " + amount + " " + currency);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StandIn.Records.Analytics.Add("CustomEvent " + customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
