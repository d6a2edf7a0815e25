// The host's controls for the outside services (billing, ads, Google Play, analytics, push, screenshots); each starts refusing.
using System.Collections.Generic;

namespace StandIn
{
    // Market billing: every purchase answers cancelled unless a test sets NextPurchasePaid.
    public static class Store
    {
        public static bool NextPurchasePaid;
        public static string Payload;                    // null: the payload the game gave
        public static Dictionary<string, string> Extra;  // e.g. purchaseToken, orderId
        public static List<string> Purchases = new List<string>();

        public static void Reset()
        {
            NextPurchasePaid = false;
            Payload = null;
            Extra = null;
            Purchases.Clear();
            // A new process: the SDK's catalogue and its event subscribers start empty.
            Soomla.Store.StoreInfo.Items.Clear();
            Soomla.Store.StoreEvents.OnMarketPurchase = delegate { };
            Soomla.Store.StoreEvents.OnMarketPurchaseCancelled = delegate { };
        }
    }

    // Video ads (Unity Ads, Tapsell): none available unless a test sets VideoAvailable.
    public static class Ads
    {
        public static bool VideoAvailable;
        public static bool Completed = true;
        public static int Reward = 10;
        public static int Shown;

        public static void Reset()
        {
            VideoAvailable = false;
            Completed = true;
            Reward = 10;
            Shown = 0;
        }
    }

    // Google Play Games: sign-in fails unless a test sets SignInSucceeds.
    public static class GooglePlay
    {
        public static bool SignInSucceeds;
        public static bool SignedIn;
        public static List<string> Achievements = new List<string>();

        public static void Reset()
        {
            SignInSucceeds = false;
            SignedIn = false;
            Achievements.Clear();
        }
    }

    // Calls to analytics, push and the screenshot saver, one line each.
    public static class Records
    {
        public static List<string> Analytics = new List<string>();
        public static List<string> Push = new List<string>();
        public static List<string> Screenshots = new List<string>();

        public static void Reset()
        {
            Analytics.Clear();
            Push.Clear();
            Screenshots.Clear();
        }
    }
}
