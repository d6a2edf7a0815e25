/*
 * Singleton confirmation popup for classic shop purchases. Show fills the labels and stores the
 * price, pay type and store ID, and the caller then assigns OnSuccessBuy. YesButton either deducts
 * game cash directly or starts a store purchase; the store's reply arrives through purchase
 * events, which are subscribed only while the popup is enabled. Close hides the popup, drops the
 * callback and refreshes the garage menu when that scene is loaded.
 */
using System;
using UnityEngine;
using Soomla.Store;

public class ClassicShopBuyPopupMenu : MonoBehaviour
{
    public delegate void OnSuccessBuyDelegate();

    public static ClassicShopBuyPopupMenu Instance { get; private set; }

    public enum PayTypeEnam
    {
        non,
        RealMoney,
        GameMoney,
    }

    public UILabel titelLabel, messageLabel, priceLabel;
    public UISprite icon;
    public GameObject GameMoneySign, TomanSign;

    public OnSuccessBuyDelegate OnSuccessBuy;
    private float Price;
    PayTypeEnam PayType;
    private string StoreID;

    void Awake()
    {
        // A second instance closes and destroys itself, and the first one stays as Instance; in
        // both cases the popup starts hidden.
        if (Instance == null)
            Instance = this;
        else
        {
            Debug.LogWarning("There are to or more BuyCarPartsPopup in this scene");
            Close();
            Destroy(gameObject);
        }
        Close();
    }

    void OnPurchaseCancelled(PurchasableVirtualItem item)
    {
        Close();
    }

    void OnBuy(PurchasableVirtualItem item, string payload, System.Collections.Generic.Dictionary<string, string> extra)
    {
        // Purchase events can arrive for any item, so the callback runs only when the ID matches
        // the one passed to Show; the popup closes either way.
        if (item.ID == StoreID)
        {
            if (OnSuccessBuy != null)
                OnSuccessBuy();
        }

        Close();
    }

    public void YesButton()
    {
        if (PayType == PayTypeEnam.GameMoney)
        {
            // With too little cash, the not-enough-money popup under the same root is shown
            // instead, and no cash is taken.
            if (ScoreManager.Instance.userTotalClassicCash < Price)
            {
                print(transform.root.name);
                transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
                Close();
                return;
            }
            else
            {
                ScoreManager.Instance.ClassicCashWithdrawing(Price);
               
                if (OnSuccessBuy != null)
                    OnSuccessBuy();

                Close();
            }
        }
        else // buy with real money
        {
            try
            {
                // The popup stays open here; OnBuy or OnPurchaseCancelled closes it when the store
                // reports back.
                PaymentHelper.BuyItem(StoreID);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);

        // Because the callback is cleared here, each Show must be followed by a fresh assignment
        // of OnSuccessBuy.
        OnSuccessBuy = null;

        if (LevelChange.loadedLevelName == "ClassicGarage")
            GameObject.FindObjectOfType<ClassicGarageMenu>().UpdateUI();
    }

    void OnEnable()
    {
        PaymentHelper.OnMarketPurchase += OnBuy;
        StoreEvents.OnMarketPurchaseCancelled += OnPurchaseCancelled;
    }

    void OnDisable()
    {
        // Close deactivates the object, which triggers this, so store events only reach the popup
        // while it is open.
        OnSuccessBuy = null;
        PaymentHelper.OnMarketPurchase -= OnBuy;
        StoreEvents.OnMarketPurchaseCancelled -= OnPurchaseCancelled;
    }

    /// <summary>
    /// the CALLBACK MUST BE NULL everytime we call this method!!!!!!!!!!!!!!!
    /// </summary>
    public void Show(PayTypeEnam payType, float price, string title, string spriteName, string storeID)
    {

        PayType = payType;

        priceLabel.text = price.ToString("#,0");
        Price = price;
        titelLabel.text = title;
        GameMoneySign.SetActive(payType == PayTypeEnam.GameMoney);
        TomanSign.SetActive(payType == PayTypeEnam.RealMoney);

        icon.spriteName = spriteName;
        StoreID = storeID;

        gameObject.SetActive(true);

    }

}
