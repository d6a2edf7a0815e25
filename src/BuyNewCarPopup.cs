/*
 * Shows the price of the currently selected car and buys it with game cash or through the store.
 * Show captures the car from CarsDataCollection, so BuyButton must only run after Show. The label
 * shows the car's own Price for game money, or the discounted store price looked up by prefab name
 * for real money. A game-money purchase withdraws the cash and marks the car bought on the spot. A
 * real-money purchase only starts the store flow, and the car is granted later in OnBuy when
 * PaymentHelper raises OnMarketPurchase.
 */
using UnityEngine;
using Soomla.Store;
using System.Collections.Generic;

public class BuyNewCarPopup : MonoBehaviour
{

    public UISprite carLogo;

    public UILabel priceLabel;
    public GameObject GameMoneySign;
    public GameObject TomanSign;

    private CarData currentCar;

    public static BuyNewCarPopup Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogWarning("There are tow or more NewCarPopup in this scene");
            GameObject.Destroy(gameObject);
            // Returning here keeps the duplicate from running Close on an object that is already
            // being destroyed.
            return;
        }
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        currentCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        carLogo.spriteName = currentCar.CarLogoName;
        if (currentCar.PayType == CarData.PriceType.GameMoney)
        {
            // The "#,0" format rounds to a whole number and groups digits, so 25000 shows as
            // "25,000" under a culture that uses commas.
            priceLabel.text = currentCar.Price.ToString("#,0");
        }
        else
        {
            // The price table is indexed by "Classic", then "CarPack", then the name of the car's
            // main prefab.
            priceLabel.text = ShopPrices.PriceList["Classic"]["CarPack"][currentCar.MainObjectPrefab.name].PriceAfterDiscount.ToString("#,0");

        }
        // Only one currency sign is shown, the one that matches the car's PayType.
        GameMoneySign.SetActive(currentCar.PayType == CarData.PriceType.GameMoney);
        TomanSign.SetActive(currentCar.PayType == CarData.PriceType.RealMoney);

        gameObject.SetActive(true);
    }


    public void BuyButton()
    {
        if (currentCar.PayType == CarData.PriceType.GameMoney)
        {
            BuyWithGameMoney();
        }
        else
        {
            BuyWithRealMoney();
        }
    }
    void BuyWithGameMoney()
    {
        if (ScoreManager.Instance.userTotalClassicCash < currentCar.Price)
        {
            transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
            Close();
            return;
        }
        ScoreManager.Instance.ClassicCashWithdrawing(currentCar.Price);

        currentCar.userCarData.IsUserBought = true;
        FindObjectOfType<ClassicGarageMenu>().UpdateUI();
        Close();

    }
    void BuyWithRealMoney()
    {
        PaymentHelper.BuyItem(currentCar.StoreID);

    }
    /// <summary>
    /// The handler is attached only while the popup is enabled, so OnBuy only receives purchases
    /// reported while the popup is active.
    /// </summary>
    void OnEnable()
    {
        PaymentHelper.OnMarketPurchase += OnBuy;
    }
    void OnDisable()
    {
        PaymentHelper.OnMarketPurchase -= OnBuy;
    }
    void OnBuy(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        // The car is granted by the purchased item's store ID, not by currentCar.
        CarsDataCollection.BuyWithStoreID(item.ID);
        Close();
    }
}
