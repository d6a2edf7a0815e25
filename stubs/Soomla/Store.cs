// Stand-in for Soomla Store: the catalogue lookup and local balances are real (saved in PlayerPrefs); market billing asks StandIn.Store and answers cancelled unless a test made it paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla
{
    // Soomla's saved key/value pairs, kept in PlayerPrefs.
    public static class KeyValueStorage
    {
        public static string GetValue(string key)
        {
            return PlayerPrefs.GetString("soomla." + key, null);
        }

        public static void SetValue(string key, string value)
        {
            PlayerPrefs.SetString("soomla." + key, value);
            PlayerPrefs.Save();
        }
    }
}

namespace Soomla.Profile
{
    // Only the namespace is named by the game (a using line).
    public static class SoomlaProfile
    {
    }
}

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets assets)
        {
            StoreInfo.Items.Clear();
            foreach (VirtualItem item in assets.GetCurrencies())
            {
                StoreInfo.Items[item.ID] = item;
            }
            foreach (VirtualItem item in assets.GetCurrencyPacks())
            {
                StoreInfo.Items[item.ID] = item;
            }
            foreach (VirtualItem item in assets.GetGoods())
            {
                StoreInfo.Items[item.ID] = item;
            }
        }
    }

    public static class StoreInfo
    {
        public static Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();

        public static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            if (!Items.TryGetValue(itemId, out item))
            {
                throw new VirtualItemNotFoundException("itemId", itemId);
            }
            return item;
        }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
    }

    public static class StoreInventory
    {
        public static void BuyItem(string itemId, string payload)
        {
            PurchasableVirtualItem item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
            StandIn.Store.Purchases.Add(itemId);
            if (!StandIn.Store.NextPurchasePaid)
            {
                StoreEvents.OnMarketPurchaseCancelled(item);
                return;
            }
            StandIn.Store.NextPurchasePaid = false;
            // Only OnMarketPurchase is raised on success; Soomla's store also raises events such
            // as OnItemPurchased and balance changes, which do not exist here.
            StoreEvents.OnMarketPurchase(item, StandIn.Store.Payload ?? payload, StandIn.Store.Extra ?? new Dictionary<string, string>());
            VirtualCurrencyPack pack = item as VirtualCurrencyPack;
            if (pack != null)
            {
                GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
            }
            else
            {
                GiveItem(itemId, 1);
            }
        }

        /// <summary>
        /// Any id is accepted, even one missing from the catalogue, whereas Soomla's GiveItem
        /// throws VirtualItemNotFoundException for such an id.
        /// </summary>
        public static void GiveItem(string itemId, int amount)
        {
            KeyValueStorage.SetValue("balance." + itemId, (GetItemBalance(itemId) + amount).ToString());
        }

        public static int GetItemBalance(string itemId)
        {
            string value = KeyValueStorage.GetValue("balance." + itemId);
            return value == null ? 0 : int.Parse(value);
        }
    }
}
