/*
 * Serves prices from a three-level dictionary that is read once from the save file and then kept
 * in memory. Get creates any missing mode and group and stores a default entry, so the first call
 * for a key fixes its price for the rest of the session. GetItemPriceBySoomlaItemID searches every
 * entry, including those Get added.
 */
using System.Collections.Generic;

/// <summary>
/// The server's price list, PriceList[mode][group][key], kept in the save file "PriceList.data".
/// Get puts an item's own (inspector) price in where the list has none.
/// </summary>
public static class ShopPrices
{
    public class ItemPrices
    {
        public string SoomlaItemID;
        public float Price;
        public float PriceAfterDiscount;
        public float Discount;
    }

    static Dictionary<string, Dictionary<string, Dictionary<string, ItemPrices>>> priceList;

    public static Dictionary<string, Dictionary<string, Dictionary<string, ItemPrices>>> PriceList
    {
        get
        {
            // Read on first use only; entries that Get adds later stay in memory and are not
            // written back here.
            if (priceList == null)
            {
                priceList = EzSaverExtension.ReadFromFile<Dictionary<string, Dictionary<string, Dictionary<string, ItemPrices>>>>(null, "PriceList.data");
            }
            return priceList;
        }
    }

    public static ItemPrices Get(string mode, string group, string key, float price, string soomlaItemID = null)
    {
        if (!PriceList.ContainsKey(mode))
        {
            PriceList[mode] = new Dictionary<string, Dictionary<string, ItemPrices>>();
        }
        if (!PriceList[mode].ContainsKey(group))
        {
            PriceList[mode][group] = new Dictionary<string, ItemPrices>();
        }
        ItemPrices item;
        // An existing entry is returned as is, and the price and soomlaItemID arguments are then
        // ignored.
        if (!PriceList[mode][group].TryGetValue(key, out item))
        {
            // Example: a missing key with price 1.99 gives Price 1.99, PriceAfterDiscount 1.99 and
            // Discount 0.
            item = new ItemPrices { SoomlaItemID = soomlaItemID, Price = price, PriceAfterDiscount = price };
            PriceList[mode][group][key] = item;
        }
        return item;
    }

    /// <summary>
    /// Null when the list has no price for the item.
    /// </summary>
    public static ItemPrices GetItemPriceBySoomlaItemID(string itemID)
    {
        foreach (var mode in PriceList.Values)
        {
            foreach (var group in mode.Values)
            {
                foreach (ItemPrices item in group.Values)
                {
                    // Returns the first match in dictionary enumeration order, so when two entries
                    // share an id, which one comes back is not fixed.
                    if (item.SoomlaItemID == itemID)
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }
}
