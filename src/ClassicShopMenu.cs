/*
 * Fills the shop's cards with prices and click handlers, opens the tab asked for, and sells every
 * card through the shared buy popup. Start gives coin and car cards a callback that opens the
 * popup and, on success, credits coins or marks the car bought. Item cards reach BuyItem through
 * their Buy methods instead. Prices always come through ShopPrices.Get, so a list entry wins over
 * the inspector price. Item cards read and write ClassicItems by reflection, with ItemTable
 * mapping a card name to its store id and field name; after each item purchase the file is saved
 * and all item cards are redrawn.
 */
using System;
using UnityEngine;
using Soomla.Store;

/// <summary>
/// The classic shop, the additive level "ClassicShop": coin packs, cars and items. Each card is
/// named after what it sells, and that name is its key in ShopPrices.PriceList["Classic"]
/// ["CoinPack" / "CarPack" / "Item"]; where the list has no price, the card's inspector Price
/// stands. Every buy goes through ClassicShopBuyPopupMenu.
/// </summary>
public class ClassicShopMenu : MonoBehaviour
{
    /// <summary>
    /// The order matters: ShowExpectedMenu casts a group index to Menus, so Credits, Cars and Items
    /// must stay in the order of CoinPacks, CarPacks and Items there.
    /// </summary>
    public enum Menus
    {
        Credits,
        Cars,
        Items
    }

    /// <summary>
    /// Static, so it outlives scene loads; ShowExpectedMenu reads it once and puts it back to
    /// Items.
    /// </summary>
    public static Menus ExpectedMenu = Menus.Items;
    /// <summary>
    /// Name of a card to centre on; when it matches a card, that card's group also decides the tab,
    /// overriding ExpectedMenu.
    /// </summary>
    public static string centerCardName;

    [Serializable]
    public class Card
    {
        public GameObject Object;
        /// <summary>
        /// Real-money price, used only when the price list has no entry for the card.
        /// </summary>
        public float Price;
        /// <summary>
        /// Zero or less hides the card's game-money option in UpdateItemCards.
        /// </summary>
        public float GameMoneyPrice;
    }

    public UIToggle CreditsTab, CarsTab, ItemsTab;
    // The i-th coin card sells the i-th of CoinPackItems, the i-th car card the i-th of CarItems.
    public Card[] CoinPacks, CarPacks;
    // Item cards are named ExtraLife, StartSpeed, NitroStarter, NitroBooster, ExtraNitro,
    // DoubleCoins or BrakeBooster, and sold by the method "Buy" + that name.
    public Card[] Items;
    public int ExtraLifesInPack = 1;
    public float BoostHours = 24;

    /// <summary>
    /// Six packs matched by index, so CoinPacks must hold at most six cards or Start throws
    /// IndexOutOfRangeException.
    /// </summary>
    static readonly VirtualCurrencyPack[] CoinPackItems = { PaymentItems.CLASSIC_MONEY_PACK20000, PaymentItems.CLASSIC_MONEY_PACK42000,
        PaymentItems.CLASSIC_MONEY_PACK115000, PaymentItems.CLASSIC_MONEY_PACK560000, PaymentItems.CLASSIC_MONEY_PACK960000,
        PaymentItems.CLASSIC_MONEY_PACK2000000 };
    /// <summary>
    /// Five cars matched by index; CarPacks likewise must not outnumber them.
    /// </summary>
    static readonly string[] CarItems = { PaymentItems.CLASSIC_CAR_NISSANVANET_ID, PaymentItems.CLASSIC_CAR_SOREN_ID,
        PaymentItems.CLASSIC_CAR_INTIMIDAR_ID, PaymentItems.CLASSIC_CAR_XANTIA_ID, PaymentItems.CLASSIC_CAR_206RC_ID };

    // Item card name, its store item, and its field in ClassicItems.
    static readonly string[,] ItemTable = {
        { "ExtraLife", PaymentItems.CLASSIC_ITEM_EXTRALIFE_ID, "ExtraLifes" },
        { "StartSpeed", PaymentItems.CLASSIC_ITEM_STARTSPEED_ID, "MoreSpeedOnStartExpireTime" },
        { "NitroStarter", PaymentItems.CLASSIC_ITEM_NITROSTARTER_ID, "FullNitroVolumeExpireTime" },
        { "NitroBooster", PaymentItems.CLASSIC_ITEM_NITROBOOSTER_ID, "x2NitroPowerExpireTime" },
        { "ExtraNitro", PaymentItems.CLASSIC_ITEM_EXTERANITRO_ID, "x2NitroVolumeExpireTime" },
        { "DoubleCoins", PaymentItems.CLASSIC_ITEM_DOUBLECOINS_ID, "x2CoinExpireTime" },
        { "BrakeBooster", PaymentItems.CLASSIC_ITEM_BRAKEBOOSTER_ID, "x2BrakeExpireTime" } };

    void Start()
    {
        // The closures below capture locals declared inside the loop, so each card keeps its own
        // pack, price and card; capturing i instead would leave every handler with the final
        // index.
        for (int i = 0; i < CoinPacks.Length; i++)
        {
            VirtualCurrencyPack pack = CoinPackItems[i];
            ShopPrices.ItemPrices price = ShopPrices.Get("Classic", "CoinPack", CoinPacks[i].Object.name, CoinPacks[i].Price, pack.ID);
            ClassicShopCoinPackCardLogic card = CoinPacks[i].Object.GetComponent<ClassicShopCoinPackCardLogic>();
            card.Initialize(price.Price, price.Discount, price.PriceAfterDiscount, pack.ID);
            // The popup always charges real money at the discounted price; IncUserClassicCash runs
            // only if the popup reports success.
            card.ClickAction = () => ShowPopup(ClassicShopBuyPopupMenu.PayTypeEnam.RealMoney, price.PriceAfterDiscount, card.name, pack.ID,
                () => ScoreManager.Instance.IncUserClassicCash(pack.CurrencyAmount));
        }
        for (int i = 0; i < CarPacks.Length; i++)
        {
            string id = CarItems[i];
            ShopPrices.ItemPrices price = ShopPrices.Get("Classic", "CarPack", CarPacks[i].Object.name, CarPacks[i].Price, id);
            ClassicShopCarPackCardLogic card = CarPacks[i].Object.GetComponent<ClassicShopCarPackCardLogic>();
            // The last argument tells the card whether the car is already owned, looked up by its
            // store id.
            card.Initialize(price.Price, price.Discount, price.PriceAfterDiscount, CarsDataCollection.IsBoughtWithStoreID(id));
            card.ClickAction = () => ShowPopup(ClassicShopBuyPopupMenu.PayTypeEnam.RealMoney, price.PriceAfterDiscount, card.name, id,
                () => CarsDataCollection.BuyWithStoreID(id));
        }
        UpdateItemCards();
        ShowExpectedMenu();
    }

    void UpdateItemCards()
    {
        ClassicItemManager.Instance.ClockManipulationCheck();
        foreach (Card item in Items)
        {
            // Throws ArgumentException if a card's name has no ItemTable row, so renaming a card
            // also means renaming its row and its Buy method.
            int row = ItemRow(item.Object.name);
            ClassicShopItemCardLogic card = item.Object.GetComponent<ClassicShopItemCardLogic>();
            card.FunctionName = "Buy" + item.Object.name;
            // Looks up or inserts the list price; "#,0" rounds to whole units and groups
            // thousands, so 1.99 shows as 2 and 42000 as 42,000 in a culture that groups with
            // commas.
            card.RealMoneyLabel.text = ShopPrices.Get("Classic", "Item", item.Object.name, item.Price, ItemTable[row, 1]).PriceAfterDiscount.ToString("#,0");
            card.GameMoneyRootObj.SetActive(item.GameMoneyPrice > 0);
            card.GameMoneyLabel.text = item.GameMoneyPrice.ToString("#,0");

            // The field named in the third column must exist on ClassicItems and hold an int (a
            // count) or a DateTime (a UTC expiry), as the casts below assume.
            object value = typeof(ClassicItems).GetField(ItemTable[row, 2]).GetValue(ClassicItemManager.Instance.Items);
            // A count is shown as is; an expiry becomes whole hours left, rounded up: 2.3 hours
            // left gives 3, and an expiry 1.5 hours past gives -1, which the next lines hide.
            double remaining = value is int ? (int)value : Math.Ceiling(((DateTime)value - DateTime.UtcNow).TotalHours);
            // The pack size shown is ExtraLifesInPack for the count field and BoostHours for the
            // timed ones, matching what BuyItem adds.
            card.PackCountLabel.text = (value is int ? ExtraLifesInPack : BoostHours).ToString();
            card.RemainingRootObj.SetActive(remaining > 0);
            card.RemainingCountLabel.text = remaining.ToString();
        }
    }

    /// <summary>
    /// Finds the ItemTable row whose first column equals name, by exact, case-sensitive comparison.
    /// </summary>
    static int ItemRow(string name)
    {
        for (int i = 0; i < ItemTable.GetLength(0); i++)
        {
            if (ItemTable[i, 0] == name)
            {
                return i;
            }
        }
        throw new ArgumentException("No shop item named " + name);
    }

    /// <summary>
    /// Shows the expected menu, or the one holding the card named centerCardName, centred on that
    /// card; both requests are then forgotten.
    /// </summary>
    public void ShowExpectedMenu()
    {
        Menus menu = ExpectedMenu;
        GameObject center = null;
        // Group g becomes (Menus)g, so coin cards open Credits, car cards Cars and item cards
        // Items.
        Card[][] groups = { CoinPacks, CarPacks, Items };
        for (int g = 0; g < groups.Length; g++)
        {
            foreach (Card card in groups[g])
            {
                // Every card is checked, so if two cards share the name the last one found wins.
                if (card.Object.name == centerCardName)
                {
                    center = card.Object;
                    menu = (Menus)g;
                }
            }
        }

        (menu == Menus.Credits ? CreditsTab : menu == Menus.Cars ? CarsTab : ItemsTab).value = true;
        if (center != null)
        {
            // Centring needs a UICenterOnChild above the card; without one the tab still opens,
            // just not centred.
            UICenterOnChild centerOnChild = NGUITools.FindInParents<UICenterOnChild>(center);
            if (centerOnChild != null)
            {
                centerOnChild.CenterOn(center.transform);
            }
        }
        ExpectedMenu = Menus.Items;
        centerCardName = null;
    }

    void ShowPopup(ClassicShopBuyPopupMenu.PayTypeEnam payType, float price, string title, string storeID, ClassicShopBuyPopupMenu.OnSuccessBuyDelegate onSuccess)
    {
        // Show runs before OnSuccessBuy is set; the assignment replaces any earlier callback, so
        // only the latest purchase's success action is kept.
        ClassicShopBuyPopupMenu.Instance.Show(payType, price, title, title, storeID);
        ClassicShopBuyPopupMenu.Instance.OnSuccessBuy = onSuccess;
    }

    /// <summary>
    /// An extra life pack adds ExtraLifesInPack lives; a boost runs BoostHours more from now or
    /// from its current end, whichever is later.
    /// </summary>
    void BuyItem(ClassicShopBuyPopupMenu.PayTypeEnam payType, string name)
    {
        // Array.Find gives null when no Items card has this name, and the price lookup below would
        // then throw NullReferenceException.
        Card item = Array.Find(Items, c => c.Object.name == name);
        int row = ItemRow(name);
        // Game money uses the inspector's GameMoneyPrice as is; real money uses the list price
        // after discount, adding a list entry from the inspector Price when none exists.
        float price = payType == ClassicShopBuyPopupMenu.PayTypeEnam.GameMoney ? item.GameMoneyPrice
            : ShopPrices.Get("Classic", "Item", name, item.Price, ItemTable[row, 1]).PriceAfterDiscount;
        ShowPopup(payType, price, name, ItemTable[row, 1], () =>
        {
            ClassicItems items = ClassicItemManager.Instance.Items;
            var field = typeof(ClassicItems).GetField(ItemTable[row, 2]);
            // The field's declared type picks the branch, as in UpdateItemCards: an int count gets
            // a pack added, a DateTime expiry gets extended.
            if (field.FieldType == typeof(int))
            {
                field.SetValue(items, (int)field.GetValue(items) + ExtraLifesInPack);
            }
            else
            {
                DateTime end = (DateTime)field.GetValue(items);
                // Example with BoostHours 24: an end 5 hours ahead moves to 29 hours ahead; an end
                // already past restarts at now plus 24.
                field.SetValue(items, (end > DateTime.UtcNow ? end : DateTime.UtcNow).AddHours(BoostHours));
            }
            // The changed value is saved first, then UpdateItemCards redraws every item card's
            // remaining count.
            ClassicItemManager.Instance.SaveToFile();
            UpdateItemCards();
        });
    }

    /// <summary>
    /// Each Buy method is found through the card's FunctionName, "Buy" plus the card name, so these
    /// names must match the card names and ItemTable's first column.
    /// </summary>
    public void BuyExtraLife(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "ExtraLife");
    }

    public void BuyStartSpeed(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "StartSpeed");
    }

    public void BuyNitroStarter(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "NitroStarter");
    }

    public void BuyNitroBooster(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "NitroBooster");
    }

    public void BuyExtraNitro(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "ExtraNitro");
    }

    public void BuyDoubleCoins(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "DoubleCoins");
    }

    public void BuyBrakeBooster(ClassicShopBuyPopupMenu.PayTypeEnam payType)
    {
        BuyItem(payType, "BrakeBooster");
    }
}
