/*
 * Reports market purchases to the server: Purchase forwards to OnRecovery, which posts the item's
 * market ID, the purchase token, the store name and the user name to Payments/submitPayment.
 */
using System;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

using Newtonsoft.Json;
using Soomla;

[Recovery]
public class PurchaseSender
{
    private static string CachedToken;
    private static string CachedID;

    public static void Purchase(PurchasableVirtualItem item, string payLoad, Dictionary<string, string> extra)
    {
        OnRecovery(item, payLoad, extra);
    }

    public static void OnRecovery(VirtualItem item, string payLoad, Dictionary<string, string> extra)
    {
        // Inside the Unity editor on macOS or Windows, nothing is sent.
        if (Application.platform == RuntimePlatform.OSXEditor || 
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            return;
        }

        try 
        { 
            // A missing purchaseToken key or an unmapped item ID throws here, which the catch
            // logs, and then no request goes out.
            string purchaseToken = extra["purchaseToken"];
            var sku = PaymentHelper.ItemIDToMarketID[item.ID];

            HttpWebRequestSender.Instance.SendPostRequest(
                "Payments/submitPayment", 
                "itemStoreId=" + sku 
                + "&token=" + purchaseToken 
                + "&storeName=" + VersionCheck.marketName
                + "&id=" + GameManager.Instance.UserName, 
                new OnHttpWebRequestComplete(OnComplete),
                true, 
                false,
                12000);
        }
        catch (Exception ex)
        {
           Debug.LogError(ex.Message);
        }
    }

	private static void OnComplete(HttpPostResponseData data)
	{

	}
}
