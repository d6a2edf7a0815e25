/*
 * Collects purchase handlers into one delegate and attaches it to PaymentHelper.OnMarketPurchase
 * when Init runs.
 */
using UnityEngine;
using Soomla.Store;
using System;
using System.Collections.Generic;


/// <summary>
/// Code For Adding our events to PaymentHelper After Validating Bazaar
/// </summary>
public static class PaymentEvents
{
    static Action<PurchasableVirtualItem,string, Dictionary<string,string>> onMarketBuy;

    public static void Init()
    {
        // Adds the delegate as it stands at this moment, so handlers registered or removed after
        // Init do not change what PaymentHelper invokes, and calling Init twice attaches them
        // twice.
        PaymentHelper.OnMarketPurchase += onMarketBuy;
    }

    public static void RegisterOnMarketPurchase(Action<PurchasableVirtualItem, string, Dictionary<string,string>> BuyEvent)
    {
        if (onMarketBuy == null) onMarketBuy = BuyEvent;
        else onMarketBuy += BuyEvent;
    }

    public static void UnRegisterOnMarketPurchase(Action<PurchasableVirtualItem, string, Dictionary<string, string>> BuyEvent)
    {
        onMarketBuy -= BuyEvent;
    }
}
