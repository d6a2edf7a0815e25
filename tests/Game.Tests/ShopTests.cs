/*
 * Builds the ClassicShop level's objects by hand under one root and runs a frame so the shop
 * wakes. It then drives the cards and popups the way a player's clicks would and checks cash,
 * owned items, store purchases and tab state. Each test calls Build only after any setup the shop
 * reads when it wakes, such as a saved garage file or a starting cash amount. The buy popup and
 * the not-enough-money popup are reached through their components, so Build puts them under the
 * same root before the shop is activated.
 */
using StandIn;
using UnityEngine;
using Xunit;

// The additive level "ClassicShop" has no scene file: these tests build what it holds, the shop
// with its tabs, a coin pack, a car pack and two item cards (these on a centring list in a
// panel), and under the same root the buy popup and the not-enough-money popup.
public class ShopTests : GameTest
{
    /// <summary>
    /// Handles kept from Build so tests can reach the shop, the not-enough-money popup and each
    /// card's GameObject.
    /// </summary>
    ClassicShopMenu shop;
    NotEnoughMoneyPopup notEnough;
    GameObject coins, vanet, extraLife, doubleCoins, itemsPanel;

    /// <summary>
    /// Adds a T component to a new child named name under parent, passes it through
    /// GarageTests.Fill and returns the child's GameObject.
    /// </summary>
    static GameObject Card<T>(GameObject parent, string name) where T : Component
    {
        return GarageTests.Fill(GarageTests.Child(parent, name).AddComponent<T>()).gameObject;
    }

    void Build()
    {
        GameObject root = new GameObject("ClassicShop");
        GameObject panel = GarageTests.Child(root, "NotEnoughMoney");
        panel.AddComponent<UIPanel>();
        notEnough = panel.AddComponent<NotEnoughMoneyPopup>();
        // The buy popup starts active, so a test that needs it hidden closes it first, as the
        // owned-car test does.
        GarageTests.Sleeping<ClassicShopBuyPopupMenu>(root, "BuyPopup").gameObject.SetActive(true);
        GarageTests.Child(root, "Close").AddComponent<ClosePanelOnClick>();

        // The shop stays inactive while its tabs and card arrays are set and is only activated on
        // the last line of Build, so it sees the full setup when it wakes.
        shop = GarageTests.Sleeping<ClassicShopMenu>(root, "Shop");
        // Putting the three tabs in one toggle group makes them exclusive, which is why turning on
        // credits clears the items tab.
        foreach (UIToggle tab in new[] { shop.CreditsTab, shop.CarsTab, shop.ItemsTab })
            tab.group = 1;
        coins = Card<ClassicShopCoinPackCardLogic>(shop.gameObject, "Coins20000");
        vanet = Card<ClassicShopCarPackCardLogic>(shop.gameObject, "NissanVanet");
        itemsPanel = GarageTests.Child(shop.gameObject, "ItemsPanel");
        itemsPanel.AddComponent<UIPanel>();
        GameObject list = GarageTests.Child(itemsPanel, "Items");
        list.AddComponent<UICenterOnChild>();
        doubleCoins = Card<ClassicShopItemCardLogic>(list, "DoubleCoins");
        extraLife = Card<ClassicShopItemCardLogic>(list, "ExtraLife");
        // Moved 400 to the right so that centring on this card can be seen: the save-me test
        // expects the panel's spring target at -400.
        extraLife.transform.localPosition = new Vector3(400, 0, 0);
        // Price is the real-money price the cards and buy popup show, and GameMoneyPrice is what a
        // buy with in-game cash charges.
        shop.CoinPacks = new[] { new ClassicShopMenu.Card { Object = coins, Price = 20000 } };
        shop.CarPacks = new[] { new ClassicShopMenu.Card { Object = vanet, Price = 90000 } };
        shop.Items = new[] { new ClassicShopMenu.Card { Object = doubleCoins, Price = 8000, GameMoneyPrice = 3000 },
            new ClassicShopMenu.Card { Object = extraLife, Price = 5000, GameMoneyPrice = 2000 } };
        shop.gameObject.SetActive(true);
    }

    [Fact]
    public void Boosts_bought_with_game_money_are_added_to_the_items_and_shown_in_the_race()
    {
        Build();
        // One frame lets the shop and its cards run their start-up and fill their labels from the
        // arrays set in Build.
        Frames(1);
        // With nothing else asked for, the shop opens on the items tab.
        Assert.True(shop.ItemsTab.value);
        ClassicShopItemCardLogic card = doubleCoins.GetComponent<ClassicShopItemCardLogic>();
        Assert.Equal("BuyDoubleCoins", card.FunctionName);
        Assert.Equal("3,000", card.GameMoneyLabel.text);
        Assert.False(card.RemainingRootObj.activeSelf);

        card.BuyWithGameMoneyClick();
        Assert.True(ClassicShopBuyPopupMenu.Instance.GameMoneySign.activeSelf);
        ClassicShopBuyPopupMenu.Instance.YesButton();
        extraLife.GetComponent<ClassicShopItemCardLogic>().BuyWithGameMoneyClick();
        ClassicShopBuyPopupMenu.Instance.YesButton();
        // Starting cash is 50000, as the unpaid test shows, so 50000 - 3000 - 2000 leaves 45000.
        Assert.Equal(45000, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(1, ClassicItemManager.Instance.Items.ExtraLifes);
        // Once bought, the double-coins card shows its remaining count instead of hiding it.
        Assert.True(card.RemainingRootObj.activeSelf);
        Assert.Equal("24", card.RemainingCountLabel.text);

        // A new in-game item bar, woken after the purchases, shows only the boosts now owned.
        ClassicItemsSpeiteMenu icons = GarageTests.Sleeping<ClassicItemsSpeiteMenu>(new GameObject("InGameUI"), "Items");
        icons.gameObject.SetActive(true);
        Assert.True(icons.x2CoinSprite.gameObject.activeSelf);
        Assert.True(icons.ExtraLifeSprite.gameObject.activeSelf);
        Assert.False(icons.x2BrakeSprite.gameObject.activeSelf);
    }

    [Fact]
    public void Coin_packs_and_boosts_go_to_billing_and_credit_nothing_when_unpaid()
    {
        // Genuine mode together with Started lets real-money buys reach the store, which records
        // each requested product in Store.Purchases.
        Engine.Genuine = true;
        Started();
        Build();
        Frames(1);
        // Clicking a coin pack opens the buy popup with its real-money sign and price.
        coins.SendMessage("OnClick");
        Assert.True(ClassicShopBuyPopupMenu.Instance.TomanSign.activeSelf);
        Assert.Equal("20,000", ClassicShopBuyPopupMenu.Instance.priceLabel.text);
        ClassicShopBuyPopupMenu.Instance.YesButton();
        extraLife.GetComponent<ClassicShopItemCardLogic>().BuyWithRealMoneyClick();
        ClassicShopBuyPopupMenu.Instance.YesButton();

        Assert.Equal(new[] { PaymentItems.CLASSIC_MONEY_PACK20000_ID, PaymentItems.CLASSIC_ITEM_EXTRALIFE_ID }, Store.Purchases);
        Assert.False(ClassicShopBuyPopupMenu.Instance.gameObject.activeSelf);
        // No purchase completes here, so cash stays at its starting 50000 and no extra life is
        // added.
        Assert.Equal(50000, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(0, ClassicItemManager.Instance.Items.ExtraLifes);
    }

    [Fact]
    public void Cards_show_the_inspector_price_and_an_owned_car_as_bought()
    {
        // The garage save is written before Build so that the car card reads this car as already
        // bought when it wakes.
        CarsDataCollection.SaveData garage = new CarsDataCollection.SaveData();
        garage.Cars[PaymentItems.CLASSIC_CAR_NISSANVANET_ID] = new UserCarData { IsUserBought = true };
        EzSaverExtension.WriteToFile(null, garage, "ClassicCars.data", true);
        Build();
        Frames(1);
        ClassicShopCoinPackCardLogic coin = coins.GetComponent<ClassicShopCoinPackCardLogic>();
        Assert.Equal("20,000", coin.PriceAfterDiscount.text);
        // With only one price set, the card shows that price and hides its discount root.
        Assert.False(coin.DiscountRootObject.activeSelf);
        Assert.Equal("5,000", extraLife.GetComponent<ClassicShopItemCardLogic>().RealMoneyLabel.text);

        ClassicShopCarPackCardLogic car = vanet.GetComponent<ClassicShopCarPackCardLogic>();
        Assert.True(car.BoughtRootObject.activeSelf);
        Assert.Equal("90,000", car.PriceAfterDiscount.text);
        // Closed first so that the check below proves the owned car's click does not open the
        // popup again.
        ClassicShopBuyPopupMenu.Instance.Close();
        vanet.SendMessage("OnClick");
        Assert.False(ClassicShopBuyPopupMenu.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void Without_enough_cash_a_boost_opens_the_not_enough_money_popup_which_turns_the_shop_to_its_credits()
    {
        // 1000 is below the extra life's game-money price of 2000.
        GarageTests.StartCash(1000);
        Build();
        Frames(1);
        extraLife.GetComponent<ClassicShopItemCardLogic>().BuyWithGameMoneyClick();
        ClassicShopBuyPopupMenu.Instance.YesButton();
        // An alpha of 1 means the not-enough-money panel is shown, and no extra life is added.
        Assert.Equal(1, notEnough.GetComponent<UIPanel>().alpha);
        Assert.Equal(0, ClassicItemManager.Instance.Items.ExtraLifes);

        // Buying more switches the shop that is already open to its credits tab.
        notEnough.BuyMoreButton();
        Assert.True(shop.CreditsTab.value);
        Assert.False(shop.ItemsTab.value);
        // Two frames give any level load time to start, and none is asked for because the shop is
        // already open.
        Frames(2);
        Assert.Empty(Engine.Additive);
    }

    [Fact]
    public void Save_me_and_a_new_challenge_open_the_shop_on_the_card_or_tab_they_ask_for()
    {
        // The save-me button asks for the ClassicShop level additively, and the test then builds
        // the level's contents itself.
        new GameObject("SaveMe").AddComponent<SaveMeMenu>().SaveMeButton();
        Frames(2);
        Assert.Equal(new[] { "ClassicShop" }, Engine.Additive);
        Build();
        Frames(1);
        Assert.True(shop.ItemsTab.value);
        // A shop opened from save-me lands on the items tab and centres the list on the extra-life
        // card.
        Assert.Equal(-400, itemsPanel.GetComponent<SpringPanel>().target.x);

        // Closing removes the shop, so the next Build makes a new one.
        shop.transform.root.GetComponentInChildren<ClosePanelOnClick>().OnClick();
        Frames(1);
        Assert.Null(Object.FindObjectOfType<ClassicShopMenu>());
        GameObject challenge = new GameObject("NewChallenge");
        // The challenge menu's object stays inactive, and only the request made by its coin button
        // is used.
        challenge.SetActive(false);
        challenge.AddComponent<NewChallengeMenu>().ShopCoinButton();
        Build();
        Frames(1);
        // The coin button's request opens the rebuilt shop on credits.
        Assert.True(shop.CreditsTab.value);
    }
}
