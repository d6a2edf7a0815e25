/*
 * Fills a car pack shop card with its prices and discount, and forwards clicks to ClickAction only
 * while the pack is not bought.
 */
using System;
using UnityEngine;

public class ClassicShopCarPackCardLogic : MonoBehaviour
{
    public GameObject DiscountRootObject, BoughtRootObject;
    public UILabel DiscountValue, MainPrice, PriceAfterDiscount;

    public Action ClickAction;

    bool BoughtState;

    public void Initialize(float mainPrice, float discountPercent, float priceAfterDiscount, bool isBought)
    {
        BoughtState = isBought;
        BoughtRootObject.SetActive(isBought);

        // The discount badge shows only for unbought packs with a positive discount; the labels
        // are filled either way.
        DiscountRootObject.SetActive((discountPercent > 0 && !isBought));
        DiscountValue.text = discountPercent.ToString() + "%";
        MainPrice.text = mainPrice.ToString("#,0");
        PriceAfterDiscount.text = priceAfterDiscount.ToString("#,0");
    }

    void OnClick()
    {
        if (!BoughtState)
            if (ClickAction != null)
                ClickAction();
    }
}
