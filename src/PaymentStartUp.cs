/*
 * Registers the PaymentItems packs and goods with PaymentHelper, attaches the purchase handlers,
 * then initializes SoomlaStore with that catalogue.
 */
using System;
using Soomla;
using Soomla.Store;
using UnityEngine;

public class PaymentStartUp : MonoBehaviour 
{
    void Start()
    {
        InitItems();
    }

    public static void InitItems()
    {
        PaymentItems store = new PaymentItems();
		PaymentHelper.AddItems(store.GetCurrencyPacks());
		PaymentHelper.AddItems(store.GetGoods());
		
		PaymentHelper.OnMarketPurchase += PurchaseSender.Purchase;
		PaymentHelper.RecoverBuyCache();

		StoreEvents.OnMarketPurchase += PaymentHelper.OnSoomlaRecovery;
		
		try 
		{
			SoomlaStore.Initialize(store);
			// When Initialize throws, only the message is printed and initialized stays false.
			PaymentHelper.initialized = true;
		}
		catch (Exception ex) 
		{
			print(ex.Message);
			PaymentHelper.initialized = false;
		}
    }

    private void OnDestroy()
    {
        StoreEvents.OnMarketPurchase -= PaymentHelper.OnSoomlaRecovery;
        // After this object is destroyed, later market purchase events go to OnSoomlaBuy instead
        // of OnSoomlaRecovery.
        StoreEvents.OnMarketPurchase += PaymentHelper.OnSoomlaBuy;
    }
}
