// Stand-in for Soomla Store's item types and store assets: plain values the game's catalogue is built from.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public abstract class VirtualItem
    {
        public string Name;
        public string Description;
        public string ID;

        protected VirtualItem(string name, string description, string id)
        {
            Name = name;
            Description = description;
            ID = id;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string id, PurchaseType purchaseType) : base(name, description, id)
        {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string id) : base(name, description, id)
        {
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string id, int currencyAmount, string currencyItemId, PurchaseType purchaseType) : base(name, description, id, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string id, PurchaseType purchaseType) : base(name, description, id, purchaseType)
        {
        }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string id, PurchaseType purchaseType) : base(name, description, id, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
        public string Name;
        public List<string> GoodItemIds;

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
            GoodItemIds = goodItemIds;
        }
    }

    public abstract class PurchaseType
    {
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }

    // No market is reached, so MarketPriceAndCurrency stays empty.
    public class MarketItem
    {
        public string ProductId;
        public double Price;
        public string MarketPriceAndCurrency = "";

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    /// <summary>
    /// Only three lists are asked for, whereas Soomla's IStoreAssets also declares GetVersion and
    /// GetCategories.
    /// </summary>
    public interface IStoreAssets
    {
        VirtualCurrency[] GetCurrencies();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualGood[] GetGoods();
    }

    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string lookupBy, string value) : base("Virtual item was not found when searching with " + lookupBy + "=" + value)
        {
        }
    }
}
