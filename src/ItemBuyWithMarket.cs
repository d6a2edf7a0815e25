/*
 * Sells an extra character slot or item slot through the store via PaymentHelper. Start picks the
 * store ID from the game mode and slot type, caches the garage manager, reads price and discount
 * from ShopPrices and fills the labels. A completed purchase with that ID unlocks the slot through
 * the manager and closes the PopUp on this object. If CardToGive is set, it also seats that card
 * for free.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class ItemBuyWithMarket : MonoBehaviour
{
    public enum Type
    {
        CharacterSlot, ItemSlot
    }
    public Type type;
    public string Price = "5000";
    public String ServerDataKey = "characterSlot";
    public UILabel PriceLabel;
    public GameObject DiscountObj;
    public UILabel DiscountLabel;
    public CharacterCard CardToGive;

    string ItemID;
    CareerGarageUIManager manager;

    float Discount;
    public UILabel TomanLabel;
    void Start()
    {
        AutoSetID();
        manager = CareerGarageUIManager.GetMenager();


        UpdateFromServer();
        UpdateUI();
    }
    void AutoSetID()
    {

        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            if (type == Type.CharacterSlot)
            {
                ItemID = "career_char_slot";
            }
            else if (type == Type.ItemSlot)
            {
                ItemID = "career_item_slot";
            }
        }
        else
        {
            if (type == Type.CharacterSlot)
            {
                ItemID = "career_wanted_char_slot";
            }
            else if (type == Type.ItemSlot)
            {
                ItemID = "career_cop_item_slot";
            }
        }
    }
    /// <summary>
    /// The handler is attached only while this object is enabled and detached on disable.
    /// </summary>
    void OnEnable()
    {
        PaymentHelper.OnMarketPurchase += OnMarketBuy;
    }
    void OnDisable()
    {
        PaymentHelper.OnMarketPurchase -= OnMarketBuy;
    }
    public void Buy()
    {
        PaymentHelper.BuyItem(ItemID);
    }
    /// <summary>
    /// Sets ItemID with the same mapping as AutoSetID.
    /// </summary>
    void AutoSetItemID()
    {
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            if (type == Type.CharacterSlot)
            {
                ItemID = "career_char_slot";
            }
            else if (type == Type.ItemSlot)
            {
                ItemID = "career_item_slot";
            }
        }
        else
        {
            if (type == Type.CharacterSlot)
            {
                ItemID = "career_wanted_char_slot";
            }
            else if (type == Type.ItemSlot)
            {
                ItemID = "career_cop_item_slot";
            }
        }
    }
    private void OnMarketBuy(PurchasableVirtualItem item, string payLoad, Dictionary<string, string> extra)
    {
        // The event fires for every store purchase, so only the ID chosen in AutoSetID is handled.
        if (item.ID == ItemID)
        {

            manager.OnMarketBuy(this.type);
            GetComponent<PopUp>().Close();
            if (CardToGive != null)
            {
                CardToGive.BuyFree();
            }
        }
    }

    void UpdateFromServer()
    {
        // A missing key or any other exception leaves the defaults: price 5000 and no discount.
        try
        {
            Price = ShopPrices.PriceList["Career"]["Slot"][ServerDataKey].PriceAfterDiscount.ToString();
            Discount = ShopPrices.PriceList["Career"]["Slot"][ServerDataKey].Discount;
        }
        catch { }
    }

    void UpdateUI()
    {
        TomanLabel.enabled = true;
        PriceLabel.text = Price.ToString();

        // The discount badge shows only for a positive discount; 20 reads as "20%".
        DiscountObj.SetActive(Discount>0);
        DiscountLabel.text = Discount + "%";
    }
}
