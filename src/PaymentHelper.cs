/*
 * Maps store items to market product IDs and routes purchase results from the Myket, Iran Apps and
 * Soomla paths into OnMarketPurchase; AddItems must run first, because every handler looks items
 * up through its maps. A purchase awaiting server approval is held in CacheBuyInfo, and if
 * approval keeps failing it is written to the "PaymentBackUps" file. RecoverBuyCache later replays
 * the stored entries one request at a time.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store;
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Reflection;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// This Class is responsible for Helping Fucking User To Buy Something
/// If The Payment Service Doesn't Respond , We will Backup The Soomla BuyItem Action To A File
/// On The next Time User Starts The game , We will Recover The Payment
/// This Class Has To Be Initialized After Soomla Assets Initialize 
/// </summary>
public static class PaymentHelper
{
    /// <summary>
    /// AddItems fills both maps in pairs, so either ID resolves to the other.
    /// </summary>
    public static Dictionary<string, string> ItemIDToMarketID;
    public static Dictionary<string, string> MarketIDToItemID;

    static IranAppsInAppBillingHelper iranAppsHelper;

    static Dictionary<string, VirtualItem> _items;
    /// <summary>
    /// Starts as an empty delegate, so raising it never needs a null check.
    /// </summary>
    public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
    public static bool initialized = false;

    /// <summary>
    /// The shape of the approval server's JSON reply; only response is read, to accept or reject a
    /// purchase.
    /// </summary>
    public class ProveAnswer
    {
        public string ok;
        public bool response;
        public string token;
    }

	/// <summary>
	/// Persisted under the "PaymentBackUps" key through EzSaverExtension; BackUpCache appends to it
	/// and RecoverBuyCache reads from the front.
	/// </summary>
	private class PaymentBackUp
	{
		public List<PaymentBuyInfo> items = new List<PaymentBuyInfo>();
	}
	
	/// <summary>
	/// One purchase with its payload and extra fields such as purchaseToken and orderId, kept for a
	/// later approval attempt.
	/// </summary>
	private class PaymentBuyInfo
	{
		public PurchasableVirtualItem Item;
		public string Payload;
        public Dictionary<string, string> extra;
		
		public  PaymentBuyInfo(PurchasableVirtualItem Item, string Payload, Dictionary<string, string> extra)
		{
			this.Item = Item;
			this.Payload = Payload;
            this.extra = extra;
        }
	}

    public static void AddItems(IEnumerable items)
    {
        if (ItemIDToMarketID == null)
        {
            ItemIDToMarketID = new Dictionary<string, string>();
            MarketIDToItemID = new Dictionary<string, string>();
            _items = new Dictionary<string, VirtualItem>();
        }

        // Every item must be a PurchasableVirtualItem bought with PurchaseWithMarket, or the cast
        // or the MarketItem access throws; a repeated item ID or product ID makes Dictionary.Add
        // throw.
        foreach (VirtualItem item in items)
        {
            _items.Add(item.ID, item);
            var purchasable = (PurchasableVirtualItem)item;
            var purchase_type = purchasable.PurchaseType as PurchaseWithMarket;

            ItemIDToMarketID.Add(item.ID, purchase_type.MarketItem.ProductId);
            MarketIDToItemID.Add(purchase_type.MarketItem.ProductId, item.ID);
        }
    }

    public static int InitIranApps(IranAppsInAppBillingHelper helper)
    {
        iranAppsHelper = helper;
        // Returns the helper's setup result; the connection outcome arrives later through
        // OnIranAppsInitStatus.
        return iranAppsHelper.SetupInAppBilling();
    }

    public static void OnIranAppsInitStatus(bool connected)
    {
        // A failed connection starts setup again with no retry limit. Success marks billing as
        // ready and asks for owned purchases.
        if (!connected)
        {
            iranAppsHelper.SetupInAppBilling();
            return;
        }
        else
        {
            initialized = true;
            iranAppsHelper.GetPurchases();
        }
    }

    public static void OnIranAppsRecovery(string MartketID, string payLoad, string Token, string orderId)
    {
        // Throws KeyNotFoundException if the market product ID was never added through AddItems.
        VirtualItem item = GetItemByID(MarketIDToItemID[MartketID]);
        var extra = new Dictionary<string, string>();
        extra.Add("purchaseToken", Token);
        extra.Add("orderId", orderId);
        AndroidHelper.Instance.Toast("خرید انجام شد");
        OnSoomlaRecovery(item, payLoad, extra);
    }

    public static void OnSoomlaRecovery(VirtualItem item, string payLoad, Dictionary<string, string> extra)
    {
        // Scans every type in the running assembly for RecoveryAttribute and calls each type's
        // static OnRecovery with the item, payload and extra. A type whose OnRecovery is missing,
        // not static, not void or does not take a VirtualItem first is logged and skipped.
        var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
        foreach (var type in types)
        {
            if (type.GetCustomAttributes(typeof(RecoveryAttribute), true).Length > 0)
            {
                var funcOnRecovery = type.GetMethod("OnRecovery");
                if (funcOnRecovery == null || !funcOnRecovery.IsStatic || funcOnRecovery.ReturnType != typeof(void) || funcOnRecovery.GetParameters()[0].ParameterType != typeof(VirtualItem))
                {
                    Debug.LogError("The class marked with RecoveryAttribute but doesn't have OnRecovery method , OnRecovery must be a STATIC VOID method having only one parameter of type Soomla.Store.VirtualItem");
                    continue;
                }
                funcOnRecovery.Invoke(null, new object[] { item, payLoad, extra });
            }
        }
    }

    public static void OnMyketBuy(MyketWrapper.PurchaseInfo info)
    {
        string MarketID = info.productId;
        PurchasableVirtualItem item = (PurchasableVirtualItem)GetItemByID(MarketIDToItemID[MarketID]);
        // Puts the token and order ID into extra, so subscribers get the same keys as on the Iran
        // Apps recovery path.
        var extra = new Dictionary<string, string>();
        extra.Add("purchaseToken", info.purchaseToken);
        extra.Add("orderId", info.orderID);
        OnMarketPurchase(item, info.developerPayload, extra);
    }

    public static void OnIranAppsBuy(SimpleJSON.BuyResult result)
    {
        string MarketID = result.GetPurchaseItem().GetProductId();
        PurchasableVirtualItem item = (PurchasableVirtualItem)GetItemByID(MarketIDToItemID[MarketID]);
        // Passes null for extra, so OnMarketPurchase subscribers must handle a missing dictionary.
        OnMarketPurchase(item, result.GetPurchaseItem().GetDeveloperPayload(), null);
    }

    public static void OnSoomlaBuy(PurchasableVirtualItem pItem, string payLoad, Dictionary<string, string> extra)
    {
        // The expected payload is the user name followed by the item ID, the same string BuyItem
        // sends, so a purchase made under another user or for another item stops here.
        string checkPayLoad = GameManager.Instance.UserName + pItem.ID;
        Debug.Log("Got PayLoad: " + payLoad);
        if (payLoad != checkPayLoad)
        {
            Debug.Log("Hacker Go Home");
            return;
        }

        if (extra["purchaseToken"] != extra["orderId"])
        {
            Debug.Log("Go Home Hacker");
            return;
        }

        OnMarketPurchase(pItem, payLoad, extra);
    }

    /// <summary>
    /// Shared between a request and its response handler: CacheBuyInfoRecovery holds the backup
    /// entry being replayed and CacheBuyInfo holds the purchase awaiting approval. Each field holds
    /// a single entry, so a second request overwrites the first.
    /// </summary>
    static PaymentBuyInfo CacheBuyInfoRecovery = null;
    static PaymentBuyInfo CacheBuyInfo = null;

    /// <summary>
    /// Counts consecutive failed approval responses for CacheBuyInfo; it resets on any OK response
    /// or after a backup.
    /// </summary>
    private static int TriedCount = 0;

    /// <summary>
    /// What To Do On Bazaar Wait Response
    /// </summary>
    /// <param name="data"></param>
    private static void OnBazaarApproved(HttpPostResponseData data)
    {
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Debug.Log(data.Response);
            ProveAnswer answer = JsonConvert.DeserializeObject<ProveAnswer>(data.Response);

            if (answer.response)
            {
                Debug.Log("Kharid Taeed Shod");
                if (UserManager.Instance.userProfile.PaymentHacked)
                {
                    OnMarketPurchase(CacheBuyInfo.Item, CacheBuyInfo.Payload, CacheBuyInfo.extra);
                }
            }
            else
            {
                Debug.Log("The Bitch Hacked Us !!!");
                // A negative answer flags the profile and saves it immediately.
                UserManager.Instance.userProfile.PaymentHacked = true;
                UserManager.Instance.SaveToFile(false);
            }
            CacheBuyInfo = null;
            TriedCount = 0;
        }
        else
        {
            // With TriedCount starting at 0, the first three failures pass the purchase back
            // through OnSoomlaBuy. The fourth failure makes it 4, and the purchase is written to
            // the backup file instead.
            TriedCount++;
            if (TriedCount > 3)
            {
                BackUpCache();
                return;
            }
            OnSoomlaBuy(CacheBuyInfo.Item, CacheBuyInfo.Payload, CacheBuyInfo.extra);
        }
    }

    private static void OnBazaarApprovedBackup(HttpPostResponseData data)
    {
        // A non-OK status does nothing here, so the entry stays in the file and recovery stops
        // until RecoverBuyCache is called again.
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            ProveAnswer answer = JsonConvert.DeserializeObject<ProveAnswer>(data.Response);
            PaymentBackUp bck = EzSaverExtension.ReadFromFile<PaymentBackUp>(null, "PaymentBackUps");
            if (answer.response)
            {
                if (UserManager.Instance.userProfile.PaymentHacked)
                {
                    OnSoomlaRecovery(CacheBuyInfoRecovery.Item, CacheBuyInfoRecovery.Payload, CacheBuyInfoRecovery.extra);
                    AndroidHelper.Instance.Toast("خرید بازیابی شد");
                }
            }
            else
            {
                UserManager.Instance.userProfile.PaymentHacked = true;
                UserManager.Instance.SaveToFile(false);
            }
            // Once the answer is handled, the list is written back, the cache is cleared and
            // RecoverBuyCache runs again, so stored entries are handled one request at a time.
            bck.items.Remove(CacheBuyInfoRecovery);
            EzSaverExtension.WriteToFile(null, bck, "PaymentBackUps", false);
            CacheBuyInfoRecovery = null;
            RecoverBuyCache();
        }
    }

    /// <summary>
    /// Do The Real Purchasing
    /// </summary>
    /// <param name="ItemID"></param>
    public static void BuyItem(string ItemID)
    {
        Debug.Log("BuyItem Called");
        if (!Application.genuine) return;
        Debug.Log("BuyItem Prcedure");

        // This is the payload that OnSoomlaBuy later compares against.
        string payLoad = GameManager.Instance.UserName + ItemID;

        if (!initialized)
        {
            ShowToast("برای خرید نیاز به برنامه کافه بازار دارید");
            return;
        }
        StoreInventory.BuyItem(ItemID, payLoad);
    }

    /// <summary>
    /// Recover Buy Cache From File
    /// </summary>
    public static void RecoverBuyCache()
    {
        var bck = EzSaverExtension.ReadFromFile<PaymentBackUp>(null, "PaymentBackUps");
        if (bck.items.Count > 0)
        {
            CacheBuyInfoRecovery = bck.items[0];
            var contentManager = HttpWebRequestSender.Instance;
            CacheBuyInfo = new PaymentBuyInfo(CacheBuyInfoRecovery.Item, CacheBuyInfoRecovery.Payload, CacheBuyInfoRecovery.extra);
            // Posts the stored purchase token, the item's market product ID and the user name to
            // payments/bazaarprove/; the reply goes to OnBazaarApprovedBackup.
            contentManager.SendPostRequest("payments/bazaarprove/", "token=" + CacheBuyInfoRecovery.extra["purchaseToken"] + "&marketID=" + ItemIDToMarketID[CacheBuyInfo.Item.ID] + "&id=" + GameManager.Instance.UserName, OnBazaarApprovedBackup, true, false, 10000);
        }
    }

    /// <summary>
    /// Shitty Function For Getting ItemInfo :/
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static VirtualItem GetItemByID(string ID)
    {
        try
        {
          // A missing key becomes an Exception that names the ID.
          return _items[ID];
        }
        catch (Exception)
        {
            throw new Exception("Virtual Item not found by ID: " + ID);
        }
    }

    public static string GetGooglePlayPriceAndCurrency(string ItemID)
    {
        PurchasableVirtualItem item;
        try
        {
            // An unknown item ID yields "$0" instead of an exception, and so does an item with an
            // empty market price.
            item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(ItemID);
        }
        catch (VirtualItemNotFoundException ex)
        {
            Debug.LogError(ex.Message + "  \n  " + ex.StackTrace);
            return "$0";
        }
        PurchaseWithMarket marketPurchase = item.PurchaseType as PurchaseWithMarket;
        if (string.IsNullOrEmpty(marketPurchase.MarketItem.MarketPriceAndCurrency))
        {
            return "$0";
        }
        return marketPurchase.MarketItem.MarketPriceAndCurrency;
    }

    /// <summary>
    /// price=4.99 ==> Returns 4.99
    /// price=$4.99 ==> Returns 4.99
    /// price=4.99TL ==> Returns 4.99
    /// price=500.000 ==> Returns 500.000
    /// price=500.000TL ==> Returns 500.000
    /// </summary>
    /// <param name="ItemID"></param>
    /// <returns></returns>
    public static float GetGooglePlayPrice(string ItemID)
    {
        string price = GetGooglePlayPriceAndCurrency(ItemID);
        string result = string.Empty;

        // Keeps digits, '.' and ',' and parses with the invariant culture, where '.' is the
        // decimal point. For example, "$4.99" becomes "4.99" and then 4.99f, and "$0" gives 0; a
        // price with no digits leaves an empty string, and float.Parse throws.
        for (int i = 0; i < price.Length; i++)
        {
            if ((price[i] >= '0' && price[i] <= '9') || price[i] == ',' || price[i] == '.')
            {
                result += price[i];
            }
        }
        
        return float.Parse(result, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// price=4.99
    /// price=$4.99
    /// price=4.99TL
    /// </summary>
    /// <param name="ItemID"></param>
    /// <returns></returns>
    public static string GetGooglePlayCurrency(string ItemID)
    {
        string price = GetGooglePlayPriceAndCurrency(ItemID);
        string result = string.Empty;

        // Keeps every character that IsDigit rejects, so "$4.99" gives "$" and "4.99TL" gives
        // "TL"; a bare number leaves nothing and falls back to "$".
        for (int i = 0; i < price.Length; i++)
        {
            if (!IsDigit(price[i]))
            {
                result += (price[i]);
            }
        }

        if (string.IsNullOrEmpty(result)) result = "$";
        return result;
    }

    static bool IsDigit(char c)
    {
        return (c >= '0' && c <= '9') || c == '.' || c == ',';
    }

    static void ShowToast(string Message)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidHelper.Instance.Toast(Message);
        }
    }

    private static void BackUpCache()
    {
        // Reads the stored list, appends the pending purchase, writes the list back, then clears
        // CacheBuyInfo and TriedCount so the next purchase starts fresh.
        var bck = EzSaverExtension.ReadFromFile<PaymentBackUp>(null, "PaymentBackUps");
        if (!bck.items.Contains(CacheBuyInfo))
        {
            bck.items.Add(CacheBuyInfo);
        }
        EzSaverExtension.WriteToFile(null, bck, "PaymentBackUps", false);

        CacheBuyInfo = null;
        TriedCount = 0;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidHelper.Instance.Toast("خطا در برقراری ارتباط. خرید شما ثبت شد و در اجرای مجدد بازی بازیابی خواهد شد");
        }
    }
}
