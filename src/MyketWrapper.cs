/*
 * A lazily built singleton that binds the native Myket helper class and forwards Init and Buy to
 * its static methods. It exposes OnMarketPurchase, which the listener raises with purchase JSON
 * parsed into PurchaseInfo.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class MyketWrapper
{
    static MyketWrapper instance = null;

    AndroidJavaClass MyketClass = null;

    /// <summary>
    /// Starts as an empty delegate, so the listener can invoke it before anyone subscribes.
    /// </summary>
    public Action<PurchaseInfo> OnMarketPurchase = delegate { };

    private MyketWrapper()
    {
        MyketClass = new AndroidJavaClass("com.mykethelper.payment.MyketHelper");
    }

    public static MyketWrapper Instance
    {
        get 
        {
            if (instance == null)
            {
                instance = new MyketWrapper();
                
                // Any leftover listener is destroyed before a fresh one is created on a GameObject
                // kept across scene loads, so exactly one MyketListener receives callbacks.
                MyketListener oldListener = UnityEngine.Object.FindObjectOfType<MyketListener>() as MyketListener;

                if (oldListener != null) UnityEngine.Object.Destroy(oldListener.gameObject);

                GameObject go = new GameObject("MyketListener");
                UnityEngine.Object.DontDestroyOnLoad(go);
                go.AddComponent<MyketListener>();
            }

            return instance; 
        }
    }

    public void SetUpIAB(string Base64EncodedPublicKey)
    {
        Debug.Log("Here");
        // Raised before the native call, so the lock holds until a query or init-failure callback
        // lowers it; the catch undoes the increment if the call itself throws.
        SplashController.LockLevel++;
        try
        {
            MyketClass.CallStatic("Init", Base64EncodedPublicKey);
        }
        catch (Exception ex)
        {
            SplashController.LockLevel--;
            throw ex;
        }

    }

    public void Buy(string SKU, string payLoad, bool Consumeable = true)
    {
        MyketClass.CallStatic("Buy", SKU, payLoad, Consumeable);
    }

    public class PurchaseInfo
    {
        public string orderID;
        public string packageName;
        public string productId;
        public string PurchaseTime;
        public string developerPayload;
        public string purchaseToken;

        public PurchaseInfo(string json)
        {
            // Each field is read from the parsed object by its JSON key, and orderID comes from
            // "orderId".
            JSONNode data = JSON.Parse(json);
            orderID = (string)data["orderId"];
            packageName = (string)data["packageName"];
            productId = (string)data["productId"];
            PurchaseTime = (string)data["purchaseTime"];
            developerPayload = (string)data["developerPayload"];
            purchaseToken = (string)data["purchaseToken"];
        }
    }
}
