/*
 * Declares the store catalogue handed to Soomla: string item IDs, three virtual currencies,
 * currency packs bought through the platform market, single-use goods for career slots, classic
 * cars and classic items, and three categories grouping some of those goods. Every catalogue
 * object is a static field built once when the type is first used. The IStoreAssets getters below
 * only gather those shared objects into new arrays, so every PaymentItems instance returns the
 * same objects. PaymentStartUp creates one instance, registers its packs and goods with
 * PaymentHelper and passes it to SoomlaStore.Initialize.
 */
using System.Collections.Generic;
using Soomla;
using Soomla.Store;
using UnityEngine;

public class PaymentItems : IStoreAssets
{
	/// <summary>
	/// Item IDs are the keys that link packs to their currency and categories to their goods, so
	/// changing a constant's value changes every object built from it.
	/// </summary>
	public const string CAREER_WANTED_MONEY_ID = "career_wanted_money";
	public const string CAREER_COP_MONEY_ID = "career_wanted_money";
	public const string CLASSIC_MONEY_ID = "classic_money";
	/// <summary>
	/// Each pack ID ends with the amount its pack credits; for example, wanted_money_pack2100 is
	/// built with an amount of 2100.
	/// </summary>
	public const string CAREER_WANTED_MONEY_PACK1000_ID = "wanted_money_pack1000";
	public const string CAREER_WANTED_MONEY_PACK2100_ID = "wanted_money_pack2100";
	public const string CAREER_WANTED_MONEY_PACK5750_ID = "wanted_money_pack5750";
	public const string CAREER_WANTED_MONEY_PACK26000_ID = "wanted_money_pack26000";
	public const string CAREER_WANTED_MONEY_PACK42000_ID = "wanted_money_pack42000";
	public const string CAREER_WANTED_MONEY_PACK75000_ID = "wanted_money_pack75000";
	public const string CAREER_COP_MONEY_PACK1000_ID = "cop_money_pack1000";
	public const string CAREER_COP_MONEY_PACK2100_ID = "cop_money_pack2100";
	public const string CAREER_COP_MONEY_PACK5750_ID = "cop_money_pack5750";
	public const string CAREER_COP_MONEY_PACK26000_ID = "cop_money_pack26000";
	public const string CAREER_COP_MONEY_PACK42000_ID = "cop_money_pack42000";
	public const string CAREER_COP_MONEY_PACK75000_ID = "cop_money_pack75000";

	public const string CLASSIC_MONEY_PACK20000_ID = "classic_money_pack20000";
	public const string CLASSIC_MONEY_PACK42000_ID = "classic_money_pack42000";
	public const string CLASSIC_MONEY_PACK115000_ID = "classic_money_pack115000";
	public const string CLASSIC_MONEY_PACK560000_ID = "classic_money_pack560000";
	public const string CLASSIC_MONEY_PACK960000_ID = "classic_money_pack960000";
	public const string CLASSIC_MONEY_PACK2000000_ID = "classic_money_pack2000000";

    /// <summary>
    /// Slot IDs for the two career slot goods and their cop counterparts.
    /// </summary>
    public const string CAREER_ITEMSLOT_ID = "career_item_slot";
    public const string CAREER_CHARSLOT_ID = "career_char_slot";

    public const string CAREER_COP_ITEMSLOT_ID = "career_cop_item_slot";
    public const string CAREER_COP_CHARSLOT_ID = "career_wanted_char_slot";

    public const string TEST_ITEM_ID = "test_item";
    public const string TEST_ITEM_ID2 = "test_item2";

	/// <summary>
	/// Car IDs equal their constant names and are listed again in CLASSIC_CARS_CATEGORY.
	/// </summary>
	public const string CLASSIC_CAR_NISSANVANET_ID = "CLASSIC_CAR_NISSANVANET";
	public const string CLASSIC_CAR_SOREN_ID = "CLASSIC_CAR_SOREN";
	public const string CLASSIC_CAR_INTIMIDAR_ID = "CLASSIC_CAR_INTIMIDAR";
	public const string CLASSIC_CAR_XANTIA_ID = "CLASSIC_CAR_XANTIA";
	public const string CLASSIC_CAR_206RC_ID = "CLASSIC_CAR_206RC";

	/// <summary>
	/// These item ID strings repeat the constant name including the _ID suffix, and all seven
	/// appear in CLASSIC_ITEMS_CATEGORY.
	/// </summary>
	public const string CLASSIC_ITEM_STARTSPEED_ID = "CLASSIC_ITEM_STARTSPEED_ID";
	public const string CLASSIC_ITEM_NITROSTARTER_ID = "CLASSIC_ITEM_NITROSTARTER_ID";
	public const string CLASSIC_ITEM_NITROBOOSTER_ID = "CLASSIC_ITEM_NITROBOOSTER_ID";
	public const string CLASSIC_ITEM_EXTERANITRO_ID = "CLASSIC_ITEM_EXTERANITRO_ID";
	public const string CLASSIC_ITEM_DOUBLECOINS_ID = "CLASSIC_ITEM_DOUBLECOINS_ID";
	public const string CLASSIC_ITEM_BRAKEBOOSTER_ID = "CLASSIC_ITEM_BRAKEBOOSTER_ID";
	public const string CLASSIC_ITEM_EXTRALIFE_ID = "CLASSIC_ITEM_EXTRALIFE_ID";
	#region Currencies
	/// <summary>
	/// VirtualCurrency takes a name, a description and the item ID that packs name as the currency
	/// they credit.
	/// </summary>
	public static VirtualCurrency CAREER_WANTED_MONEY = new VirtualCurrency("Wanted_Money", "Career Wanted money", CAREER_WANTED_MONEY_ID);
	
	public static VirtualCurrency CAREER_COP_MONEY = new VirtualCurrency("Cop_Money", "Career Cop money", CAREER_COP_MONEY_ID);

	public static VirtualCurrency CLASSIC_MONEY = new VirtualCurrency("CLASSIC_MONEY", "CLASSIC MONEY", CLASSIC_MONEY_ID);
	#endregion

	#region Currency Packs
	/// <summary>
	/// Arguments are name, description, pack item ID, the amount credited per purchase, the item ID
	/// of the credited currency, and a market purchase made of a product ID and a price. The
	/// credited amount is the fourth argument, whatever the name text says, so buying this pack
	/// adds 1000 for a price of 1000.
	/// </summary>
	public static VirtualCurrencyPack CAREER_WANTED_MONEY_PACK1000 = new VirtualCurrencyPack(
		"100 Wanted Money",
		"A pack containing 100 Wanted Money",
		CAREER_WANTED_MONEY_PACK1000_ID,
		1000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("wanted_money_1000", 1000d));
	
	/// <summary>
	/// Larger packs credit more than their price: 2100 for 2000, 5750 for 5000, 26000 for 20000,
	/// 42000 for 30000 and 75000 for 50000, so the largest adds 50 percent over its price.
	/// </summary>
	public static VirtualCurrencyPack CAREER_WANTED_MONEY_PACK2100 = new VirtualCurrencyPack(
		"100 Wanted Money",
		"A pack containing 100 Wanted Money",
		CAREER_WANTED_MONEY_PACK2100_ID,
		2100,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("wanted_money_2100", 2000d));
	
	public static VirtualCurrencyPack CAREER_WANTED_MONEY_PACK5750 = new VirtualCurrencyPack(
		"100 Wanted Money",
		"A pack containing 100 Wanted Money",
		CAREER_WANTED_MONEY_PACK5750_ID,
		5750,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("wanted_money_5750", 5000d));

	public static VirtualCurrencyPack CAREER_WANTED_MONEY_PACK26000 = new VirtualCurrencyPack(
		"26000 Wanted Money",
		"A pack containing 26000 Gem",
		CAREER_WANTED_MONEY_PACK26000_ID,
		26000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("wanted_money_26000", 20000d));
	
	public static VirtualCurrencyPack CAREER_WANTED_MONEY_PACK42000 = new VirtualCurrencyPack(
		"42000 Wanted Money",
		"A pack containing 42000 Gem",
		CAREER_WANTED_MONEY_PACK42000_ID,
		42000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("wanted_money_42000", 30000d));
	
	public static VirtualCurrencyPack CAREER_WANTED_MONEY_PACK75000 = new VirtualCurrencyPack(
		"75000 Wanted Money",
		"A pack containing 75000 Gem",
		CAREER_WANTED_MONEY_PACK75000_ID,
		75000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("wanted_money_75000", 50000d));



	/// <summary>
	/// The cop packs have their own pack IDs and cop_money_* product IDs, credit the currency named
	/// in their fifth argument, and repeat the wanted packs' amounts and prices exactly.
	/// </summary>
	public static VirtualCurrencyPack CAREER_COP_MONEY_PACK1000 = new VirtualCurrencyPack(
		"100 Wanted Money",
		"A pack containing 100 Wanted Money",
		CAREER_COP_MONEY_PACK1000_ID,
		1000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("cop_money_1000", 1000d));
	
	public static VirtualCurrencyPack CAREER_COP_MONEY_PACK2100 = new VirtualCurrencyPack(
		"100 COP Money",
		"A pack containing 100 Wanted Money",
		CAREER_COP_MONEY_PACK2100_ID,
		2100,
	    CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("cop_money_2100", 2000d));
	
	public static VirtualCurrencyPack CAREER_COP_MONEY_PACK5750 = new VirtualCurrencyPack(
		"100 Wanted Money",
		"A pack containing 100 Cop Money",
		CAREER_COP_MONEY_PACK5750_ID,
		5750,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("cop_money_5750", 5000d));
	
	public static VirtualCurrencyPack CAREER_COP_MONEY_PACK26000 = new VirtualCurrencyPack(
		"26000 Wanted Money",
		"A pack containing 26000 Gem",
		CAREER_COP_MONEY_PACK26000_ID,
		26000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("cop_money_26000", 20000d));
	
	public static VirtualCurrencyPack CAREER_COP_MONEY_PACK42000 = new VirtualCurrencyPack(
		"42000 Wanted Money",
		"A pack containing 42000 Gem",
		CAREER_COP_MONEY_PACK42000_ID,
		42000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("cop_money_42000", 30000d));
	
	public static VirtualCurrencyPack CAREER_COP_MONEY_PACK75000 = new VirtualCurrencyPack(
		"75000 Wanted Money",
		"A pack containing 75000 Gem",
		CAREER_COP_MONEY_PACK75000_ID,
		75000,
		CAREER_WANTED_MONEY_ID,
		new PurchaseWithMarket("cop_money_75000", 50000d));




	/// <summary>
	/// Classic packs credit the currency with CLASSIC_MONEY_ID, each through its own
	/// classic_money_* product ID.
	/// </summary>
	public static VirtualCurrencyPack CLASSIC_MONEY_PACK20000 = new VirtualCurrencyPack(
		"20000 classic Money",
		"A pack containing 75000 Gem",
		CLASSIC_MONEY_PACK20000_ID,
		20000,
		CLASSIC_MONEY_ID,
		new PurchaseWithMarket("classic_money_20000", 50000d));
	
	public static VirtualCurrencyPack CLASSIC_MONEY_PACK42000 = new VirtualCurrencyPack(
		"42000 classic Money",
		"A pack containing 42000 Gem",
		CLASSIC_MONEY_PACK42000_ID,
		42000,
		CLASSIC_MONEY_ID,
		new PurchaseWithMarket("classic_money_42000", 50000d));
	
	public static VirtualCurrencyPack CLASSIC_MONEY_PACK115000 = new VirtualCurrencyPack(
		"115000 classic Money",
		"A pack containing 115000 Gem",
		CLASSIC_MONEY_PACK115000_ID,
		115000,
		CLASSIC_MONEY_ID,
		new PurchaseWithMarket("classic_money_115000", 50000d));
	
	public static VirtualCurrencyPack CLASSIC_MONEY_PACK560000 = new VirtualCurrencyPack(
		"560000 classic Money",
		"A pack containing 560000 Gem",
		CLASSIC_MONEY_PACK560000_ID,
		560000,
		CLASSIC_MONEY_ID,
		new PurchaseWithMarket("classic_money_560000", 50000d));
	
	public static VirtualCurrencyPack CLASSIC_MONEY_PACK960000 = new VirtualCurrencyPack(
		"960000 classic Money",
		"A pack containing 960000 Gem",
		CLASSIC_MONEY_PACK960000_ID,
		960000,
		CLASSIC_MONEY_ID,
		new PurchaseWithMarket("classic_money_960000", 50000d));
	
	public static VirtualCurrencyPack CLASSIC_MONEY_PACK2000000 = new VirtualCurrencyPack(
		"2000000 classic Money",
		"A pack containing 2000000 Gem",
		CLASSIC_MONEY_PACK2000000_ID,
		2000000,
		CLASSIC_MONEY_ID,
		new PurchaseWithMarket("classic_money_2000000", 50000d));
	#endregion

	#region VirtualGood
	/// <summary>
	/// SingleUseVG is the Soomla good that can be bought repeatedly, each purchase adding one to
	/// its balance; this one is bought from the market under product ID item_slot for 1000.
	/// </summary>
	public static VirtualGood CAREER_ITEM_SLOT = new SingleUseVG(
		"career item slot",
		"causes the enemies to lose their control",
		CAREER_ITEMSLOT_ID,
		new PurchaseWithMarket("item_slot", 1000d));

    /// <summary>
    /// Same kind of good as the career item slot, but with its own item ID and product ID
    /// char_slot.
    /// </summary>
    public static VirtualGood CAREER_CHAR_SLOT = new SingleUseVG(
        "career item slot",
        "causes the enemies to lose their control",
        CAREER_CHARSLOT_ID,
        new PurchaseWithMarket("char_slot", 1000d));

    /// <summary>
    /// The cop slots use separate item IDs and the product IDs item_cop_slot and char_cop_slot, so
    /// their balances are kept apart from the career slots.
    /// </summary>
    public static VirtualGood CAREER_COP_ITEM_SLOT = new SingleUseVG(
        "career item slot",
        "causes the enemies to lose their control",
        CAREER_COP_ITEMSLOT_ID,
        new PurchaseWithMarket("item_cop_slot", 1000d));

    public static VirtualGood CAREER_COP_CHAR_SLOT = new SingleUseVG(
        "career item slot",
        "causes the enemies to lose their control",
        CAREER_COP_CHARSLOT_ID,
        new PurchaseWithMarket("char_cop_slot", 1000d));

	
	/// <summary>
	/// Cars have an empty name and description, so only the item ID and the classic_car_* product
	/// ID tell them apart; every car costs 1000 except CLASSIC_CAR_206RC at 3500.
	/// </summary>
	public static VirtualGood CLASSIC_CAR_NISSANVANET = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_CAR_NISSANVANET_ID,new PurchaseWithMarket("classic_car_nissanvanet", 1000d));

	public static VirtualGood CLASSIC_CAR_SOREN = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_CAR_SOREN_ID,new PurchaseWithMarket("classic_car_soren", 1000d));

	public static VirtualGood CLASSIC_CAR_INTIMIDAR = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_CAR_INTIMIDAR_ID,new PurchaseWithMarket("classic_car_intimidar", 1000d));

	public static VirtualGood CLASSIC_CAR_XANTIA = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_CAR_XANTIA_ID,new PurchaseWithMarket("classic_car_xantia", 1000d));

	public static VirtualGood CLASSIC_CAR_206RC = new SingleUseVG(
	    string.Empty, string.Empty,CLASSIC_CAR_206RC_ID,new PurchaseWithMarket("classic_car_206rc", 3500d));




	/// <summary>
	/// Start speed is the only classic item with a name and description; the other six leave both
	/// empty, and all seven cost 1000.
	/// </summary>
	public static VirtualGood CLASSIC_ITEM_STARTSPEED = new SingleUseVG(
	    "start speed", "More speed on start", CLASSIC_ITEM_STARTSPEED_ID,new PurchaseWithMarket("classic_item_startspeed", 1000d));

	public static VirtualGood CLASSIC_ITEM_NITROSTARTER = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_ITEM_NITROSTARTER_ID,new PurchaseWithMarket("classic_item_nitrostarter", 1000d));

	public static VirtualGood CLASSIC_ITEM_NITROBOOSTER = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_ITEM_NITROBOOSTER_ID,new PurchaseWithMarket("classic_item_nitrobooster", 1000d));

	public static VirtualGood CLASSIC_ITEM_EXTERANITRO = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_ITEM_EXTERANITRO_ID,new PurchaseWithMarket("classic_item_exteranitro", 1000d));

	public static VirtualGood CLASSIC_ITEM_DOUBLECOINS = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_ITEM_DOUBLECOINS_ID,new PurchaseWithMarket("classic_item_doublecoins", 1000d));

	public static VirtualGood CLASSIC_ITEM_BRAKEBOOSTER = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_ITEM_BRAKEBOOSTER_ID,new PurchaseWithMarket("classic_item_brakebooster", 1000d));

	public static VirtualGood CLASSIC_ITEM_EXTRALIFE = new SingleUseVG(
	    string.Empty, string.Empty, CLASSIC_ITEM_EXTRALIFE_ID,new PurchaseWithMarket("classic_item_extralife", 1000d));


	
	/// <summary>
	/// Two test goods with their own item IDs and the product IDs SKU_TEST and sku_test; GetGoods
	/// returns both, though no category lists them.
	/// </summary>
	public static VirtualGood TEST_ITEM = new SingleUseVG(
		"career item slot",
		"causes the enemies to lose their control",
		TEST_ITEM_ID,
		new PurchaseWithMarket("SKU_TEST", 1000d));

	public static VirtualGood TEST_ITEM2 = new SingleUseVG(
		"career item slot",
		"causes the enemies to lose their control",
        TEST_ITEM_ID2,
		new PurchaseWithMarket("sku_test", 1000d));

	
	#endregion

	#region VirtualCategory
	/// <summary>
	/// A category takes a name and the item IDs of its goods; because the IDs come from the same
	/// constants the goods use, the two stay in step when a value changes. General lists only the
	/// two career slots.
	/// </summary>
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
		"General", 
		new List<string>(
			new string[] { 
			CAREER_ITEMSLOT_ID, 
			CAREER_CHARSLOT_ID
		}));
	
	/// <summary>
	/// Lists all five classic car IDs.
	/// </summary>
	public static VirtualCategory CLASSIC_CARS_CATEGORY = new VirtualCategory(
		"ClassicCars", 
		new List<string>(
		new string[] { 
			CLASSIC_CAR_NISSANVANET_ID, 
			CLASSIC_CAR_SOREN_ID, 
			CLASSIC_CAR_INTIMIDAR_ID, 
			CLASSIC_CAR_XANTIA_ID, 
			CLASSIC_CAR_206RC_ID }));
	
	/// <summary>
	/// Lists all seven classic item IDs.
	/// </summary>
	public static VirtualCategory CLASSIC_ITEMS_CATEGORY = new VirtualCategory(
		"ClassicItems", 
		new List<string>(
			new string[] { 
			CLASSIC_ITEM_STARTSPEED_ID, 
			CLASSIC_ITEM_NITROSTARTER_ID, 
			CLASSIC_ITEM_NITROBOOSTER_ID, 
			CLASSIC_ITEM_EXTERANITRO_ID, 
			CLASSIC_ITEM_DOUBLECOINS_ID, 
			CLASSIC_ITEM_BRAKEBOOSTER_ID, 
			CLASSIC_ITEM_EXTRALIFE_ID }));
	#endregion
	
	/** IStoreAssets  **/
	
	// see IStoreAssets.cs
    public int GetVersion()
    {
        // Only Android asks AndroidHelper for the version code; every other platform, the editor
        // included, gets 0.
        if (Application.platform == RuntimePlatform.Android)
        {
            return AndroidHelper.Instance.GetVersionCode();
        }

        return 0;
    }
	/// <summary>
	/// Builds a new array around the shared static currencies on each call; the order here differs
	/// from the declaration order and changes no ID.
	/// </summary>
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{CAREER_WANTED_MONEY, CLASSIC_MONEY, CAREER_COP_MONEY};
	}
	
	// see IStoreAssets.cs
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		// Returns all eighteen packs, six wanted, six classic and then six cop; PaymentStartUp
		// registers only the packs returned here with PaymentHelper and SoomlaStore.
		return new VirtualCurrencyPack[] {CAREER_WANTED_MONEY_PACK1000, CAREER_WANTED_MONEY_PACK2100, 
			CAREER_WANTED_MONEY_PACK5750,CAREER_WANTED_MONEY_PACK26000,
            CAREER_WANTED_MONEY_PACK42000,CAREER_WANTED_MONEY_PACK75000, CLASSIC_MONEY_PACK20000, CLASSIC_MONEY_PACK42000, CLASSIC_MONEY_PACK115000, CLASSIC_MONEY_PACK560000,
            CLASSIC_MONEY_PACK960000, CLASSIC_MONEY_PACK2000000, CAREER_COP_MONEY_PACK1000, CAREER_COP_MONEY_PACK2100,
            CAREER_COP_MONEY_PACK5750, CAREER_COP_MONEY_PACK26000, CAREER_COP_MONEY_PACK42000,CAREER_COP_MONEY_PACK75000
			};
	}
	
	// see IStoreAssets.cs
	public VirtualGood[] GetGoods() {
		// Returns all eighteen goods: four slots, seven classic items, five classic cars and two
		// test goods.
		return new VirtualGood[] {CAREER_CHAR_SLOT, CAREER_ITEM_SLOT, CAREER_COP_CHAR_SLOT,
		    CAREER_COP_ITEM_SLOT,
		    CLASSIC_ITEM_STARTSPEED,
		    CLASSIC_ITEM_NITROSTARTER,
		    CLASSIC_ITEM_NITROBOOSTER,
		    CLASSIC_ITEM_EXTERANITRO,
		    CLASSIC_ITEM_DOUBLECOINS,
		    CLASSIC_ITEM_BRAKEBOOSTER,
		    CLASSIC_ITEM_EXTRALIFE,
			CLASSIC_CAR_NISSANVANET,
			CLASSIC_CAR_SOREN,
			CLASSIC_CAR_INTIMIDAR,
			CLASSIC_CAR_XANTIA,
			CLASSIC_CAR_206RC,
			
            TEST_ITEM,
            TEST_ITEM2};
	}
	
	// see IStoreAssets.cs
	public VirtualCategory[] GetCategories() {
		// Returns the three categories; goods that no category lists, such as the cop slots and
		// test goods, are still registered through GetGoods.
		return new VirtualCategory[] { GENERAL_CATEGORY, CLASSIC_CARS_CATEGORY, CLASSIC_ITEMS_CATEGORY };
	}
}
