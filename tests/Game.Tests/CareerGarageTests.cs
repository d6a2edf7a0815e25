/*
 * Builds career-mode screens in code from bare components, writes the save files those screens
 * read, drives them by calling their handlers or sending OnClick, and then checks labels, popups,
 * the loaded level and what ends up saved. Each test writes its state first (stars, money, store
 * behaviour) and creates every scene object before its first Frames call, then steps with the
 * GameTest base's Frames and polls file writes with RunUntil. The cop side keeps its money and
 * items in CopCareerData.data and its stars in CopData.data. The wanted side uses
 * WantedCareerData.data and WantedData.data, and GameManager.Instance carries the chosen side and
 * mission between screens.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class CareerGarageTests : GameTest
{
    /// <summary>
    /// Every widget gets a fresh GameObject of its own, so no two helpers ever share an object;
    /// NewSeat builds on this by adding a CharacterSlot to a UITexture widget's object.
    /// </summary>
    static T Widget<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// Each mission's Enemies is replaced by an empty array, and the missions then become datas in
    /// argument order, so the second argument is wave index 1.
    /// </summary>
    static CareerJobs Jobs(params CareerData[] missions)
    {
        foreach (CareerData mission in missions)
            mission.Enemies = new EnemyVehichleData[0];
        CareerJobs jobs = Widget<CareerJobs>("Jobs");
        jobs.datas = missions;
        return jobs;
    }

    // The side's saved stars, as SaveWonData writes them: {TaskDone, Time, Health} a wave.
    static void SavedStars(string file, params bool[][] waves)
    {
        // Twenty elements are always written, and waves not given get three false flags. Each
        // given wave needs at least three flags, or the indexing below throws. Example:
        // SavedStars(f, {true, true, false}) gives element 0 TaskDone and Time true with Health
        // false, and elements 1 to 19 all false.
        CareerSaveData data = new CareerSaveData { Elements = new CareerSaveDataElement[20] };
        for (int i = 0; i < 20; i++)
        {
            bool[] wave = i < waves.Length ? waves[i] : new bool[3];
            data.Elements[i] = new CareerSaveDataElement { TaskDone = wave[0], Time = wave[1], Health = wave[2] };
        }
        EzSaverExtension.WriteToFile(null, data, file, true);
    }

    static CopLevelCard Card(int wave, int minStars = 0)
    {
        // The UIButton sits on the card's own object, which the tests read for isEnabled; the lock
        // object and the three stars start inactive, so only what the card turns on shows up.
        CopLevelCard card = Widget<CopLevelCard>("Wave" + wave);
        card.gameObject.AddComponent<UIButton>();
        card.WaveIndex = wave;
        card.MinStarsToUnlock = minStars;
        card.LockObj = new GameObject("Lock");
        card.LockObj.SetActive(false);
        card.LockLabel = Widget<UILabel>("LockLabel");
        card.WaveNumLabel = Widget<UILabel>("Num");
        card.StarObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            card.StarObjects[i] = new GameObject("Star");
            card.StarObjects[i].SetActive(false);
        }
        return card;
    }

    static RestoreWaveStatues Selector()
    {
        RestoreWaveStatues statues = Widget<RestoreWaveStatues>("Selector");
        statues.StarsLabel = Widget<UILabel>("Stars");
        statues.LevelLabel = Widget<UILabel>("Levels");
        return statues;
    }

    /// <summary>
    /// Counts the star objects set active, e.g. 2 for a wave saved as {true, true, false}.
    /// </summary>
    static int StarsShown(CopLevelCard card)
    {
        return Array.FindAll(card.StarObjects, s => s.activeSelf).Length;
    }

    // Awake reads inspector fields, so those scripts are added inactive and woken once filled.
    static T Asleep<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static Transform Child(Transform parent, string name)
    {
        // The child keeps the given name, so paths such as Body/body and Body/Character RR find it
        // through Transform.Find.
        Transform child = new GameObject(name).transform;
        child.SetParent(parent);
        return child;
    }

    static void SavedMoney(float money)
    {
        // Overwrites the cop side's save with an object that sets only Money; tests call it before
        // building the garage, whose money label then shows that amount (1000 gives "1000").
        EzSaverExtension.WriteToFile(null, new CopItemsData { Money = money }, "CopCareerData.data", true);
    }

    static CopItemsData Saved()
    {
        // Reads the file again on every call, so RunUntil conditions see writes that land after
        // the action under test.
        return EzSaverExtension.ReadFromFile<CopItemsData>(null, "CopCareerData.data");
    }

    // The mission's car as the factory's data holds it: a prefab with its body, rim dummies,
    // engine and gunner seat, a ring, and the engine smoke.
    static CareerCarData PlayerCar()
    {
        GameObject car = Engine.Prefab("Cars/Pride");
        car.AddComponent<Rigidbody>();
        car.AddComponent<WheelsRotator>();
        car.AddComponent<DontDestroyMe>();
        Transform body = Child(car.transform, "Body");
        Transform shell = Child(body, "body");
        foreach (string dummy in new[] { "RimsDummyFR", "RimsDummyRR", "RimsDummyFL", "RimsDummyRL" })
            Child(shell, dummy);
        Child(body, "Engine");
        // This is the only seat child made. The hire test looks for its TargetFinder here, and no
        // front-right seat child exists, which matches CharacterFrontRightEnabled false below.
        Child(body, "Character RR");
        GameObject ring = Engine.Prefab("Rims/Ring");
        ring.AddComponent<MeshRenderer>();
        GameObject smoke = Engine.Prefab("Fx/Smoke");
        smoke.AddComponent<ParticleSystem>();
        // ShieldValue 2 and CarModelName "Pride" are what the race test reads back from the built
        // car's HealthShield and from the model label.
        return new CareerCarData { Prefab = car, Ring = ring, SmokePart = smoke, ShieldValue = 2, CarBrandName = "Saipa", CarModelName = "Pride", CarLogoName = "saipa", CharacterFrontRightEnabled = false };
    }

    // The garage scene: the factory (kept from the selector), the jobs, two item slots (the last
    // is the extra slot), one item card, the gunner seats and a gunner card.
    class Garage
    {
        public CareerGarageUIManager Manager;
        public ItemSlot[] Slots = new ItemSlot[2];
        public ItemUI Smoke;
        public CharacterSlot Seat, FrontSeat;
        public CharacterCard Gunner;

        public Garage(CareerData mission = null)
        {
            // The factory is made first and holds only this car; the jobs hold only the given
            // mission, or an empty CareerData when none is given.
            CarFactory factory = Widget<CarFactory>("CarFactory");
            factory.CarDatas = new[] { PlayerCar() };
            Jobs(mission ?? new CareerData());
            Manager = Widget<CareerGarageUIManager>("Garage");
            Manager.MoneyLabel = Widget<UILabel>("Money");
            Manager.MaxSlot = Widget<PopUp>("MaxSlot");
            Manager.NotEnoughMoney = Widget<PopUp>("NotEnoughMoney");
            Manager.BoughtPopUp = Widget<PopUp>("Bought");
            Manager.CharacterWarningPopUp = Widget<PopUp>("CharacterWarning");
            Manager.ItemsWarningPopUp = Widget<PopUp>("ItemsWarning");
            Manager.SlotFull = Widget<PopUp>("SlotFull");
            Manager.CarBrandNameLabel = Widget<UILabel>("Brand");
            Manager.CarModelNameLabel = Widget<UILabel>("Model");
            Manager.CarLogo = Widget<UISprite>("Logo");
            Manager.ItemsObj = new GameObject("Items");
            Manager.CharactersObj = new GameObject("Characters");
            Manager.CharactersSlotRoot = new GameObject("Seats");
            for (int i = 0; i < Slots.Length; i++)
            {
                ItemSlot slot = Slots[i] = Asleep<ItemSlot>("Slot" + i);
                slot.gameObject.AddComponent<UIButton>();
                slot.Icon = Widget<UISprite>("Icon");
                // Both slots start with the "plus" icon; the unpaid-market test expects the extra
                // slot to show "icon-lock", and the paid test expects "plus" again.
                slot.Icon.spriteName = "plus";
                slot.CountLabel = Widget<UILabel>("Count");
                slot.TextLabel = Widget<UILabel>("Text");
                slot.LockedPopUp = Widget<PopUp>("SlotLocked");
                slot.Selector = new GameObject("Selector");
                slot.MinesObj = new GameObject("Mines");
                // MinesScr points back at its slot; clicking MinesObj is how a test takes an item
                // out of the slot again.
                slot.MinesObj.AddComponent<MinesScr>().Slot = slot;
                slot.gameObject.SetActive(true);
            }
            Manager.itemSlots = Slots;
            Smoke = Widget<ItemUI>("SmokeCard");
            Smoke.type = ItemUI.Type.smoke;
            // Price 300 drives the money checks: 1000 - 300 = 700 after one smoke, 1500 buys
            // exactly five, and 200 buys none.
            Smoke.Price = 300;
            Smoke.Label = Widget<UILabel>("Amount");
            Smoke.Icon = Widget<UISprite>("SmokeIcon");
            Smoke.Icon.spriteName = "smoke";
            Smoke.Text = Widget<UILabel>("SmokeText");
            Smoke.PriceLable = Widget<UILabel>("Price");

            // The gunner prefab is loaded under the same resource path that changer.CopPrefab is
            // given below, with a Gunner child carrying ChacacterSpine and EnemyShot.
            Transform gunner = Child(Engine.Prefab("Characters/CopGunner").transform, "Gunner");
            gunner.gameObject.AddComponent<ChacacterSpine>();
            gunner.gameObject.AddComponent<EnemyShot>();
            CharacterCardDataChanger changer = Asleep<CharacterCardDataChanger>("GunnerCard");
            Gunner = changer.gameObject.AddComponent<CharacterCard>();
            // Price 400: hiring from 1000 leaves 600, and 200 is too little.
            Gunner.Price = 400;
            Gunner.PriceLabel = Widget<UILabel>("GunnerPrice");
            Gunner.BuyObj = new GameObject("Hire");
            changer.CopPrefab = new DynamicGameObject { ResourcePath = "Characters/CopGunner" };
            changer.texture = Widget<UITexture>("GunnerTexture");
            changer.gameObject.SetActive(true);
            // The three seats are rear right, front right and rear left; the rear-left one becomes
            // the manager's LastCharSlot, which the seat test expects to stay locked.
            Seat = NewSeat(CharacterSlot.Type.RearRight);
            FrontSeat = NewSeat(CharacterSlot.Type.FrontRight);
            Manager.LastCharSlot = NewSeat(CharacterSlot.Type.RearLeft);
        }

        CharacterSlot NewSeat(CharacterSlot.Type type)
        {
            // Each seat has its own UITexture object and locked popup, but all share the one
            // Gunner card, so Gunner has to exist before NewSeat is called.
            CharacterSlot seat = Widget<UITexture>("Seat" + type).gameObject.AddComponent<CharacterSlot>();
            seat.type = type;
            seat.Card = Gunner;
            seat.LockedPopUp = Widget<PopUp>("SeatLocked");
            return seat;
        }
    }

    // The store as the start leaves it. The test's own call makes the build genuine, and a paid
    // purchase carries the market's token.
    static void Store(bool paid)
    {
        Engine.Genuine = true;
        Started();
        // Tests pass true where a purchase is expected to be credited and false where it must not
        // be, always before the garage or shop is built.
        StandIn.Store.NextPurchasePaid = paid;
        StandIn.Store.Extra = new Dictionary<string, string> { { "purchaseToken", "t" }, { "orderId", "t" } };
    }

    static ItemBuyWithMarket MarketPopup(ItemSlot slot)
    {
        ItemBuyWithMarket market = Widget<PopUp>("ExtraSlot").gameObject.AddComponent<ItemBuyWithMarket>();
        market.type = ItemBuyWithMarket.Type.ItemSlot;
        market.PriceLabel = Widget<UILabel>("Price");
        market.DiscountObj = new GameObject("Discount");
        market.DiscountLabel = Widget<UILabel>("DiscountLabel");
        market.TomanLabel = Widget<UILabel>("Toman");
        // Replaces the locked popup that Garage gave the slot with this one, so clicking the
        // locked extra slot opens the market popup; call it only after Garage is built.
        slot.LockedPopUp = market.GetComponent<PopUp>();
        return market;
    }

    // The additive level "CareerShop": its menu and two money pack cards with their inspector prices.
    static ShopMenuManager Shop()
    {
        ShopMenuManager shop = Widget<ShopMenuManager>("CareerShop");
        shop.CreditLabel = Widget<UILabel>("Credit");
        shop.BoughtPopUp = Widget<PopUp>("Bought");
        // Inspector prices are strings; the tests expect pack1 to show count "1000" and pack2
        // "2100", beside prices "9000" and "18000".
        PackCard(shop, "pack1", "9000", PaymentItems.CAREER_COP_MONEY_PACK1000_ID);
        PackCard(shop, "pack2", "18000", PaymentItems.CAREER_COP_MONEY_PACK2100_ID);
        return shop;
    }

    static void PackCard(ShopMenuManager shop, string key, string price, string copItemID)
    {
        BuyCard card = Widget<BuyCard>(key);
        card.ServerDataKey = key;
        card.Price = price;
        card.CopItemID = copItemID;
        // Parented under the shop so GetComponentsInChildren finds the cards; the tests take index
        // 0 as pack1 and index 1 as pack2.
        card.transform.SetParent(shop.transform);
        card.PriceLabel = Widget<UILabel>("Price");
        card.CountLabel = Widget<UILabel>("Count");
        card.DiscountedPriceLabel = Widget<UILabel>("Discounted");
        card.DiscountAmountLabel = Widget<UILabel>("Discount");
        card.TakhfifObj = new GameObject("Takhfif");
        card.TomanLabel = Widget<UILabel>("Toman");
    }

    [Fact]
    public void Side_choice_sets_the_career_side_and_loads_its_level_selector()
    {
        // Each press uses a fresh menu, and both the mode and the loaded level are checked only
        // after two frames.
        Widget<CareerGameModeMenu>("Menu").WantedButton();
        Frames(2);
        Assert.Equal(CareerGameMode.wanted, GameManager.Instance.careerGameMode);
        Assert.Equal("CareerWantedLevelSelector", Application.loadedLevelName);

        Widget<CareerGameModeMenu>("Menu").CopButton();
        Frames(2);
        Assert.Equal(CareerGameMode.police, GameManager.Instance.careerGameMode);
        Assert.Equal("CareerCopLevelSelector", Application.loadedLevelName);

        Widget<CareerGameModeMenu>("Menu").BackButton();
        Frames(2);
        Assert.Equal("GameMode", Application.loadedLevelName);
    }

    [Fact]
    public void A_wave_card_shows_its_stars_and_takes_its_mission_to_the_garage()
    {
        // One wave saved as {true, true, false}: TaskDone and Time are won and Health is not, so
        // card 0 shows 2 stars and wave 0 counts as passed.
        SavedStars("CopData.data", new[] { true, true, false });
        Jobs(new CareerData(), new CareerData { HostageLevel = true, TrafficPerTrack = 7, LocationName = "Desert" });
        CopLevelCard first = Card(0), second = Card(1);
        Selector();
        Frames(2);

        Assert.Equal(2, StarsShown(first));
        // The label is one-based: wave index 1 shows as WAVE_NUMBER 2.
        Assert.Equal("WAVE_NUMBER 2", second.WaveNumLabel.text);
        Assert.True(second.GetComponent<UIButton>().isEnabled);

        // The click copies mission 1's data into the GameManager: HostageLevel, TrafficPerTrack 7
        // (read back as TrafficDensity), and the location name.
        second.SendMessage("OnClick");
        Frames(2);
        Assert.Equal(1, GameManager.Instance.CareerModeWaveIndex);
        Assert.True(GameManager.Instance.careerState.HostageLevel);
        Assert.Equal(7, GameManager.Instance.careerState.TrafficDensity);
        Assert.Equal("Desert", GameManager.Instance.LocationName);
        Assert.Equal("CareerGarage", Application.loadedLevelName);
    }

    [Fact]
    public void A_wave_is_locked_until_the_one_before_is_passed_and_enough_stars_are_won()
    {
        // Wave 0 wins all three stars and wave 1 only its task star: 3 + 1 = 4 stars out of 20 × 3
        // = 60, and 2 of the 20 waves are passed.
        SavedStars("CopData.data", new[] { true, true, true }, new[] { true, false, false });
        Jobs(new CareerData(), new CareerData(), new CareerData(), new CareerData());
        // Card 1 needs 4 stars and wave 0 is passed, so it opens. Card 2 needs 5 > 4 stars,
        // although wave 1 is passed. Card 3 follows wave 2, which was never passed.
        CopLevelCard open = Card(1, 4), fewStars = Card(2, 5), notPassed = Card(3);
        RestoreWaveStatues statues = Selector();
        Frames(2);

        Assert.Equal("4/60", statues.StarsLabel.text);
        Assert.Equal("2/20", statues.LevelLabel.text);
        Assert.True(open.GetComponent<UIButton>().isEnabled);
        Assert.Equal("MIN_STAR 5", fewStars.LockLabel.text);
        Assert.True(fewStars.LockObj.activeSelf);
        Assert.Equal("DONEPREVIOUS", notPassed.LockLabel.text);
        Assert.False(notPassed.GetComponent<UIButton>().isEnabled);

        notPassed.SendMessage("OnClick");
        Frames(2);
        Assert.NotEqual("CareerGarage", Application.loadedLevelName);
    }

    [Fact]
    public void An_item_is_bought_with_career_money_put_in_a_slot_and_taken_out_again()
    {
        SavedMoney(1000);
        Garage garage = new Garage();
        Frames(2);
        Assert.Equal("1000", garage.Manager.MoneyLabel.text);

        // Clicking the empty slot selects it; clicking the smoke card then buys one for 300 and
        // puts it in that slot.
        garage.Slots[0].SendMessage("OnClick");
        garage.Smoke.SendMessage("OnClick");
        Assert.Equal(1, garage.Slots[0].Filled);
        Assert.Equal("smoke", garage.Slots[0].Icon.spriteName);
        Assert.Equal("700", garage.Manager.MoneyLabel.text);
        // The saved count is polled rather than read at once; once it reads 1, Money in the same
        // file must be 700.
        Assert.True(RunUntil(() => Saved()[ItemUI.Type.smoke] == 1));
        Assert.Equal(700f, (float)Saved().Money);

        Frames(1);
        // Taking the item out returns it to the card's stock (Amount 1) without a refund, so
        // putting it back costs nothing and the label stays at 700.
        garage.Slots[0].MinesObj.SendMessage("OnClick");
        Assert.Equal(0, garage.Slots[0].Filled);
        Assert.Equal(1, garage.Smoke.Amount);
        garage.Smoke.SendMessage("OnClick");
        Assert.Equal(1, garage.Slots[0].Filled);
        Assert.Equal("700", garage.Manager.MoneyLabel.text);
    }

    [Fact]
    public void A_full_slot_takes_no_sixth_item()
    {
        SavedMoney(1500);
        Garage garage = new Garage();
        Frames(2);
        garage.Slots[0].SendMessage("OnClick");
        // 1500 / 300 = 5 purchases use up all the money; the sixth call is refused with the
        // MaxSlot popup instead of adding a sixth item.
        for (int i = 0; i < 6; i++)
            garage.Smoke.AddtoSlot();

        Assert.Equal(5, garage.Slots[0].Filled);
        Assert.True(garage.Manager.MaxSlot.gameObject.activeSelf);
        Assert.Equal("0", garage.Manager.MoneyLabel.text);
    }

    [Fact]
    public void Without_enough_money_nothing_is_bought_and_the_popup_opens()
    {
        SavedMoney(200);
        Garage garage = new Garage();
        Frames(2);
        garage.Slots[0].SendMessage("OnClick");
        // 200 is below both the smoke price 300 and the gunner's 400, so both the slot purchase
        // and the hire are refused.
        garage.Smoke.AddtoSlot();
        garage.Seat.SendMessage("OnClick");
        garage.Gunner.Buy();

        Assert.True(garage.Manager.NotEnoughMoney.gameObject.activeSelf);
        Assert.Equal(0, garage.Slots[0].Filled);
        Assert.False(garage.Seat.Purchased);
        Assert.Equal("200", garage.Manager.MoneyLabel.text);
        // Read at once, not polled: the file must still show no smoke.
        Assert.Equal(0, (int)Saved()[ItemUI.Type.smoke]);
    }

    [Fact]
    public void A_gunner_is_hired_onto_a_free_seat_and_back_refunds_him()
    {
        SavedMoney(1000);
        Garage garage = new Garage();
        GarageBacButton back = Widget<GarageBacButton>("Back");
        Frames(2);

        // Selecting a free seat switches the manager to ShowPeople, and Gunner.Buy then hires onto
        // that seat: 1000 - 400 = 600.
        garage.Seat.SendMessage("OnClick");
        Assert.Equal(CareerGarageUIManager.State.ShowPeople, garage.Manager.GetState());
        garage.Gunner.Buy();
        Assert.True(garage.Seat.Purchased);
        Assert.Equal("600", garage.Manager.MoneyLabel.text);
        Assert.True(RunUntil(() => (float)Saved().Money == 600f));
        // The hire shows on the car tagged Player: a character child under Body, and a
        // TargetFinder on the Character RR seat that PlayerCar built.
        GameObject car = GameObject.FindWithTag("Player");
        Assert.NotNull(car.transform.Find("Body/character"));
        Assert.NotNull(car.transform.Find("Body/Character RR").GetComponent<TargetFinder>());

        // Back refunds the hire in the manager's data at once (600 + 400 = 1000), before the level
        // change and before the save is polled.
        back.SendMessage("OnClick");
        Assert.Equal(1000f, (float)garage.Manager.data.Money);
        Frames(2);
        Assert.Equal("CareerCopLevelSelector", Application.loadedLevelName);
        Assert.True(RunUntil(() => (float)Saved().Money == 1000f));
    }

    [Fact]
    public void Seats_the_car_lacks_are_hidden_and_the_extra_seat_stays_locked()
    {
        SavedMoney(1000);
        Garage garage = new Garage();
        Frames(2);

        // PlayerCar sets CharacterFrontRightEnabled false and has no front-right seat child, and
        // the front seat is expected hidden.
        Assert.False(garage.FrontSeat.gameObject.activeSelf);
        garage.Manager.LastCharSlot.SendMessage("OnClick");
        Assert.True(garage.Manager.LastCharSlot.LockedPopUp.gameObject.activeSelf);
        Assert.Null(garage.Manager.SelectedCharacterSlot);
    }

    [Fact]
    public void The_extra_slot_is_bought_through_the_market_and_stays_locked_while_unpaid()
    {
        SavedMoney(1000);
        Store(false);
        Garage garage = new Garage();
        ItemBuyWithMarket market = MarketPopup(garage.Slots[1]);
        Frames(2);

        // Slot 1 is the extra slot: clicking it opens the market popup that MarketPopup made its
        // locked popup, and Buy asks the store for the career_cop_item_slot product.
        garage.Slots[1].SendMessage("OnClick");
        Frames(1);
        market.Buy();
        Frames(2);
        Assert.Equal(new[] { "career_cop_item_slot" }, StandIn.Store.Purchases);
        // The purchase was unpaid, so the slot keeps its lock icon and the extra slot is not
        // owned.
        Assert.Equal("icon-lock", garage.Slots[1].Icon.spriteName);
        Assert.False(garage.Manager.data.ExtraSlot);
        Assert.False(garage.Manager.BoughtPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void A_paid_extra_slot_opens_and_is_saved()
    {
        SavedMoney(1000);
        Store(true);
        Garage garage = new Garage();
        ItemBuyWithMarket market = MarketPopup(garage.Slots[1]);
        Frames(2);

        garage.Slots[1].SendMessage("OnClick");
        Frames(1);
        market.Buy();
        // Checked with no frames after Buy, so a paid purchase has to open the slot at once; only
        // the save is polled.
        Assert.Equal("plus", garage.Slots[1].Icon.spriteName);
        Assert.True(garage.Manager.BoughtPopUp.gameObject.activeSelf);
        Assert.False(market.gameObject.activeSelf);
        Assert.True(RunUntil(() => Saved().ExtraSlot));
    }

    [Fact]
    public void Race_fits_the_chosen_items_to_the_built_car_and_loads_the_race()
    {
        SavedMoney(1000);
        Garage garage = new Garage();
        RaceButton race = Widget<RaceButton>("Race");
        race.Manager = garage.Manager;
        race.LoadLevelName = "CareerCity";
        Frames(2);
        // The car is taken as it stands after the first two frames; PlayerCar has four rim
        // dummies, and four wheels are expected.
        GameObject car = GameObject.FindWithTag("Player");
        Assert.Equal(4, car.GetComponent<WheelsRotator>().wheels.Count);
        Assert.Equal(2f, car.GetComponent<HealthShield>().ShieldValue);
        Assert.Equal("Pride", garage.Manager.CarModelNameLabel.text);
        garage.Slots[0].SendMessage("OnClick");
        garage.Smoke.AddtoSlot();
        // Two smokes added to the same slot must arrive in the race as one item of Amount 2, not
        // as two items.
        garage.Smoke.AddtoSlot();

        race.OnClick();
        Frames(2);
        Assert.Equal("CareerCity", Application.loadedLevelName);
        // Compared with != rather than Assert.NotNull, because a destroyed Unity object compares
        // equal to null only through Unity's own operator; this checks that the car survived the
        // level load.
        Assert.True(car != null);
        CareerItemBase smoke = Assert.Single(car.GetComponent<CareerItemsInGameManager>().Items);
        Assert.IsType<CareerSmokeItem>(smoke);
        Assert.Equal(2, smoke.Amount);
        Assert.Equal("smoke", smoke.IconSpriteName);
    }

    [Fact]
    public void Two_cars_of_one_model_built_in_turn_each_wear_their_own_paint()
    {
        CarFactory factory = Widget<CarFactory>("CarFactory");
        Material paint = new Material { name = "Paint" };
        Renderer[] bodies = new Renderer[2];
        Color[] colours = { Color.red, Color.green };
        // Both cars start from one shared Material named "Paint", and each is built with a
        // different colour before the next one is made.
        for (int i = 0; i < 2; i++)
        {
            CareerCarData car = PlayerCar();
            car.Prefab.transform.Find("Body/body").gameObject.AddComponent<MeshRenderer>().sharedMaterial = paint;
            car.ModifyMaterial = true;
            car.mat = paint;
            car.color = colours[i];
            bodies[i] = factory.CreateCar(car).transform.Find("Body/body").GetComponent<Renderer>();
        }
        // Each body ends with its own colour while the shared paint keeps its white default, so
        // recolouring the shared material in place would fail these checks.
        Assert.Equal(Color.red, bodies[0].sharedMaterial.color);
        Assert.Equal(Color.green, bodies[1].sharedMaterial.color);
        Assert.Equal(Color.white, paint.color);
    }

    [Fact]
    public void A_mission_that_recommends_items_warns_before_the_race_unless_forced()
    {
        SavedMoney(1000);
        Garage garage = new Garage(new CareerData { ItemRecommended = true });
        RaceButton race = Widget<RaceButton>("Race");
        race.Manager = garage.Manager;
        race.LoadLevelName = "CareerCity";
        Frames(2);

        // The mission recommends items and none are chosen, so the first click only opens the
        // items warning; ForceLevelLoad loads the race anyway.
        race.OnClick();
        Frames(2);
        Assert.True(garage.Manager.ItemsWarningPopUp.gameObject.activeSelf);
        Assert.NotEqual("CareerCity", Application.loadedLevelName);
        race.ForceLevelLoad();
        Frames(2);
        Assert.Equal("CareerCity", Application.loadedLevelName);
    }

    [Fact]
    public void The_career_shop_sells_money_packs_through_the_market_and_back_returns_to_the_garage()
    {
        SavedMoney(1000);
        Store(false);
        Garage garage = new Garage();
        Frames(2);
        // The shop button loads CareerShop additively; once that load is seen, Shop() builds its
        // content by hand.
        garage.Manager.ShopButtuon();
        Frames(1);
        Assert.Contains("CareerShop", Engine.Additive);

        ShopMenuManager shop = Shop();
        Frames(2);
        BuyCard[] cards = shop.GetComponentsInChildren<BuyCard>();
        BuyCard card = cards[0];
        // The credit label shows the side's 1000, and the cards show their inspector prices and
        // pack sizes.
        Assert.Equal("1000", shop.CreditLabel.text);
        Assert.Equal("9000", card.PriceLabel.text);
        Assert.Equal("1000", card.CountLabel.text);
        Assert.Equal("18000", cards[1].PriceLabel.text);
        Assert.Equal("2100", cards[1].CountLabel.text);
        // An unpaid purchase is recorded as cop_money_pack1000 but credits nothing.
        card.SendMessage("OnClick");
        Frames(2);
        Assert.Equal(new[] { "cop_money_pack1000" }, StandIn.Store.Purchases);
        Assert.Equal("1000", shop.CreditLabel.text);

        shop.BackButton();
        Frames(1);
        // shop == null uses Unity's equality, which is true once the shop object is destroyed; the
        // garage label is unchanged because nothing was credited.
        Assert.True(shop == null);
        Assert.Equal("1000", garage.Manager.MoneyLabel.text);
    }

    [Fact]
    public void A_paid_money_pack_is_credited_to_the_side_and_saved()
    {
        SavedMoney(1000);
        Store(true);
        Garage garage = new Garage();
        ShopMenuManager shop = Shop();
        Frames(2);

        // Card 1 is the 2100 pack: 1000 + 2100 = 3100, credited without waiting a frame; the
        // garage label takes the new amount after BackButton, also without frames.
        shop.GetComponentsInChildren<BuyCard>()[1].SendMessage("OnClick");
        Assert.Equal("3100", shop.CreditLabel.text);
        Assert.True(shop.BoughtPopUp.gameObject.activeSelf);
        Assert.True(RunUntil(() => (float)Saved().Money == 3100f));
        shop.BackButton();
        Assert.Equal("3100", garage.Manager.MoneyLabel.text);
    }

    [Fact]
    public void The_wanted_side_reads_and_saves_its_own_files()
    {
        // The mode is set before anything is built, so the selector and garage read the wanted
        // files: the cop stars file holds a full wave, yet 0/60 shows, and the label shows the
        // wanted 500, not the cop 1000.
        GameManager.Instance.careerGameMode = CareerGameMode.wanted;
        SavedStars("CopData.data", new[] { true, true, true });
        SavedStars("WantedData.data");
        SavedMoney(1000);
        EzSaverExtension.WriteToFile(null, new WantedItemsData { Money = 500 }, "WantedCareerData.data", true);
        Card(0);
        RestoreWaveStatues statues = Selector();
        Garage garage = new Garage();
        Frames(2);
        Assert.Equal("0/60", statues.StarsLabel.text);
        Assert.Equal("500", garage.Manager.MoneyLabel.text);

        garage.Slots[0].SendMessage("OnClick");
        // Buying a smoke writes the wanted file (500 - 300 = 200, with one smoke) and leaves the
        // cop file's 1000 untouched.
        garage.Smoke.AddtoSlot();
        Assert.True(RunUntil(() => (int)EzSaverExtension.ReadFromFile<WantedItemsData>(null, "WantedCareerData.data").Smoke == 1));
        Assert.Equal(200f, (float)EzSaverExtension.ReadFromFile<WantedItemsData>(null, "WantedCareerData.data").Money);
        Assert.Equal(1000f, (float)Saved().Money);
    }
}
