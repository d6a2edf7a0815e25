/*
 * At start, fires a purchase of one store item through the payment helper, with a purchase token
 * in the extra parameters, and logs whenever the market purchase event reports a buy.
 */
using System.Collections.Generic;
using UnityEngine;

public class BazaarTest : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {
        Dictionary<string, string> extraParams = new Dictionary<string, string>();
        extraParams.Add("purchaseToken", "PURCHASE_TOKEN_PLACEHOLDER");
        PaymentHelper.OnSoomlaBuy(PaymentHelper.GetItemByID("classic_money_pack42000") as Soomla.Store.PurchasableVirtualItem, null, extraParams);
        // The handler is attached after the purchase call, so only purchase events raised after
        // this point reach OnBuy.
        PaymentHelper.OnMarketPurchase += OnBuy;
    }

    void OnBuy(Soomla.Store.PurchasableVirtualItem item, string PayLoad, System.Collections.Generic.Dictionary<string, string> extra)
    {
        Debug.Log("!-- Bought ---!");
    }
}
