/*
 * Fills a coin pack shop card with its item ID, prices and discount, and forwards every click to
 * ClickAction when one is set.
 */
using System;
using UnityEngine;

public class ClassicShopCoinPackCardLogic : MonoBehaviour
{
    public GameObject DiscountRootObject;
    public UILabel DiscountValue, MainPrice, PriceAfterDiscount, TomanLabel;

    [HideInInspector]
    public string ItemID;

    public Action ClickAction;

    public void Initialize(float mainPrice, float discountPercent, float priceAfterDiscount, string ItemID)
    {
        this.ItemID = ItemID;

        TomanLabel.enabled = true;

        // A discount of 0 or less hides the badge, although its label text is still set.
        DiscountRootObject.SetActive(discountPercent > 0);
        DiscountValue.text = discountPercent.ToString() + "%";
        MainPrice.text = mainPrice.ToString("#,0");
        PriceAfterDiscount.text = priceAfterDiscount.ToString("#,0");
    }

    void OnClick()
    {
        if (ClickAction != null)
            ClickAction();
    }
}
