/*
 * Drives the classic garage through its menu and popups: browsing cars, buying with game or real
 * money, locking by owned-car count, painting, parts, upgrades, the camera and the tutorial. Build
 * makes a car-data collection from Car's prefabs and a UI root with the not-enough-money popup
 * plus sleeping popups and menu; Fill gives each empty public field a child object before any
 * script wakes. Cash starts at 50000 (buying the 20000 car leaves 30000). Results are read from
 * the menu's labels, the player's car data, the cash and the saved ClassicCars.data, and some
 * tests end by waiting for a level load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

// The garage level has no scene file: these tests build what it holds. CarsDataCollection gets
// its cars as the inspector sets them (a prefab with a Body, parts with the rim places), the menu
// and the popups get a placeholder object for each inspector field, and the popups sit under one
// root with the not-enough-money popup.
public class GarageTests : GameTest
{
    /// <summary>
    /// Set by Build and read by the tests afterwards.
    /// </summary>
    CarsDataCollection cars;
    ClassicGarageMenu menu;
    NotEnoughMoneyPopup notEnough;

    internal static void StartCash(float cash)
    {
        // Withdraws the whole balance before adding, so the cash ends at exactly the given amount
        // whatever it was before.
        ScoreManager.Instance.ClassicCashWithdrawing(ScoreManager.Instance.userTotalClassicCash);
        ScoreManager.Instance.IncUserClassicCash(cash);
    }

    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    // Gives each empty inspector field of the script a child: the GameObject itself, a grid for a
    // Transform, or an object holding the field's widget or engine component.
    internal static T Fill<T>(T script) where T : Component
    {
        // Only public instance fields of T itself are visited; fields already set, or marked
        // HideInInspector, are left alone.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(script) != null || field.IsDefined(typeof(HideInInspector)))
                continue;
            // A GameObject field gets the child itself, named after the field.
            if (field.FieldType == typeof(GameObject))
                field.SetValue(script, Child(script.gameObject, field.Name));
            else if (field.FieldType == typeof(Transform))
                field.SetValue(script, Child(script.gameObject, field.Name).AddComponent<UIGrid>().transform);
            else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == typeof(UILabel).Assembly)
                field.SetValue(script, Child(script.gameObject, field.Name).AddComponent(field.FieldType));
        }
        return script;
    }

    // An inactive object with the script, so that its fields are set before it wakes.
    internal static T Sleeping<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = Child(parent, name);
        go.SetActive(false);
        // Filling happens after AddComponent, while the object is still inactive, so the script's
        // wake-up code runs later with its fields already in place.
        return Fill(go.AddComponent<T>());
    }

    // A part prefab: a renderer, and the rim places that a body kit holds.
    static CarPartData Part(string path, float price)
    {
        GameObject prefab = Engine.Prefab(path);
        prefab.AddComponent<MeshRenderer>();
        // Each part prefab gets all four rim places, so a body kit has somewhere to hang the rims.
        foreach (string place in new[] { "RimsDummyFL", "RimsDummyFR", "RimsDummyRL", "RimsDummyRR" })
            Child(prefab, place);
        // The part points at the prefab by resource path, the same path the prefab was registered
        // under.
        return new CarPartData { Prefab = new DynamicGameObject { ResourcePath = path }, Price = price };
    }

    static CarData Car(string name, float price, int needed = 0)
    {
        GameObject prefab = Engine.Prefab("Cars/" + name);
        prefab.AddComponent<Rigidbody>();
        CarMove move = prefab.AddComponent<CarMove>();
        move.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        move.GearsData = new GearData[0];
        prefab.AddComponent<CarMotionVisualEffect>();
        prefab.AddComponent<WheelsRotator>().wheels = new List<Transform>();
        // The body holds a spoiler place; with a body kit added it has two children, the count the
        // opponent test expects.
        Child(Child(prefab, "Body"), "SpoilerDummy");
        CarData car = new CarData
        {
            CarBrandName = name, CarModelName = "GT", CarLogoName = name, Colors = new[] { Color.red, Color.green },
            Price = price, numberOfNeededPreviousCars = needed, MainObjectPrefab = new DynamicGameObject { ResourcePath = "Cars/" + name },
            BaseTopSpeed = 140, MaxTopSpeed = 200, BaseAcceleration = 10, MaxAcceleration = 6, BaseBraking = 40, MaxBraking = 80,
            BaseHandling = 30, MaxHandling = 50, BaseNitroPower = 1, MaxNitroPower = 1.5f,
            MaxTopSpeedLevel = 2, MaxAccelerationLevel = 2, MaxBrakingLevel = 2, maxHandlingLevel = 2, MaxNitroLevel = 2,
            TopSpeedBasePrice = 1000, TopSpeedUpgradeMultiplierPrice = 0.5f,
        };
        // Vinyl 0 uses the "Vinyls/Flames" texture; rims 0 and 1 cost 0 and 500, and spoiler 0
        // costs 400.
        car.SupportedVinlys.Add(new CarVinyData { Price = 300, UseTexturePath = "Vinyls/Flames" });
        car.SupportedBodyKit.Add(Part(name + "/Kit", 0));
        car.SupportedSpoilers.Add(Part(name + "/Wing", 400));
        car.SupportedRims.Add(Part(name + "/Steel", 0));
        car.SupportedRims.Add(Part(name + "/Alloy", 500));
        return car;
    }

    void Build(params CarData[] data)
    {
        GameObject root = new GameObject("UI Root");
        cars = new GameObject("Cars").AddComponent<CarsDataCollection>();
        cars.CarsData = data;
        // The not-enough-money popup is active from the start, unlike the others, and is later
        // checked by its panel's alpha.
        GameObject panel = Child(root, "NotEnoughMoney");
        panel.AddComponent<UIPanel>();
        notEnough = panel.AddComponent<NotEnoughMoneyPopup>();
        BuyNewCarPopup buyCar = Sleeping<BuyNewCarPopup>(root, "BuyNewCar");
        BuyCarPartsPopup buyPart = Sleeping<BuyCarPartsPopup>(root, "BuyPart");
        UpgradePopup upgrade = Sleeping<UpgradePopup>(root, "Upgrade");
        // The upgrade title label also needs a UILocalize, which Fill does not add for it.
        upgrade.titleLabel.gameObject.AddComponent<UILocalize>();

        menu = Sleeping<ClassicGarageMenu>(root, "Garage");
        // These members are Fill-made GameObjects, so the widgets the menu reads from them are
        // added by hand.
        menu.BuyButton.AddComponent<UIButton>();
        menu.LockMessage.AddComponent<UILabel>();
        menu.nextCarButton.gameObject.AddComponent<BoxCollider>();
        menu.previousCarButton.gameObject.AddComponent<BoxCollider>();
        menu.BodyMaterial = new Material();
        // Both lists share one empty array.
        menu.ExtraLifeObjects = menu.HideInBuyObjects = new GameObject[0];
        menu.ColorCardPrefab = Engine.Prefab("ColorCard");
        menu.ColorCardPrefab.AddComponent<UISprite>();
        menu.ColorCardPrefab.AddComponent<ColorButton>();
        menu.LandscapeCardPrefab = Engine.Prefab("LandscapeCard");
        menu.LandscapeCardPrefab.AddComponent<UIToggle>();
        // Fill is called on the card script here because the prefab is never woken by Build.
        Fill(menu.LandscapeCardPrefab.AddComponent<LandScapeCardLogic>());

        // The popups are woken first and the menu last.
        foreach (GameObject popup in new[] { buyCar.gameObject, buyPart.gameObject, upgrade.gameObject, menu.gameObject })
            popup.SetActive(true);
    }

    static CarsDataCollection.SaveData Saved()
    {
        // Reads what the garage has saved for its cars, including each car's bought flag and the
        // visited flag.
        return EzSaverExtension.ReadFromFile<CarsDataCollection.SaveData>(null, "ClassicCars.data");
    }

    // The part card of that index in a card list (cards replaced this frame are gone after it).
    static GameObject Card(Transform list, int index)
    {
        // Array.Find returns null when no card has the index, and the .gameObject then throws;
        // index -1 is the no-part card the tests click to take a part off.
        return Array.Find(list.GetComponentsInChildren<LandScapeCardLogic>(), c => c.myIndex == index).gameObject;
    }

    [Fact]
    public void Cars_are_browsed_a_game_money_car_is_bought_and_raced_and_the_purchase_is_saved()
    {
        GameManager.Instance.gameMode = GameMode.Classic;
        // Peykan costs 0 and starts owned, so the go button shows; Pride costs 20000.
        Build(Car("Peykan", 0), Car("Pride", 20000));
        Frames(1);
        Assert.Equal("Peykan", menu.CarBrandLabel.text);
        Assert.True(menu.GoButton.activeSelf);
        // On the first car only next is enabled, and on the last car only previous.
        Assert.False(menu.previousCarButton.isEnabled);
        Assert.True(menu.nextCarButton.isEnabled);

        menu.NextCarButton();
        Assert.Equal("Pride", menu.CarBrandLabel.text);
        // Prices are shown with thousands separators.
        Assert.Equal("20,000", menu.CarPriceLabel.text);
        Assert.False(menu.GoButton.activeSelf);
        Assert.True(menu.previousCarButton.isEnabled);
        Assert.False(menu.nextCarButton.isEnabled);

        menu.BuyCarButton();
        Assert.Equal("20,000", BuyNewCarPopup.Instance.priceLabel.text);
        BuyNewCarPopup.Instance.BuyButton();
        Assert.False(BuyNewCarPopup.Instance.gameObject.activeSelf);
        // Buying spends the price: 50000 - 20000 = 30000, and the car becomes raceable.
        Assert.Equal(30000, ScoreManager.Instance.userTotalClassicCash);
        Assert.True(menu.GoButton.activeSelf);

        menu.RaceButton();
        // The full car name joins brand and model, here "Pride" and "GT".
        Assert.Equal("Pride GT", GameManager.Instance.UserFullCarName);
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicGameMode"));
        // The purchase is saved by the time the race level has loaded, checked through the saved
        // file.
        Assert.True(RunUntil(() => Saved().Cars["Pride"].IsUserBought));
    }

    [Fact]
    public void Racing_merges_the_car_parts_of_one_paint_onto_a_part_that_has_a_mesh()
    {
        CarData peykan = Car("Peykan", 0);
        // The parts are added to the registered prefab's body, so every car spawned from it has
        // them.
        GameObject body = Resources.Load<GameObject>("Cars/Peykan").transform.Find("Body").gameObject;
        Material paint = new Material();
        // The badge shares the paint but has no mesh filter, so it has nothing to merge into.
        Child(body, "Badge").AddComponent<MeshRenderer>().sharedMaterial = paint;
        foreach (string name in new[] { "Hood", "Roof" })
        {
            GameObject part = Child(body, name);
            part.AddComponent<MeshRenderer>().sharedMaterial = paint;
            // Hood and roof each get one vertex and the same paint.
            part.AddComponent<MeshFilter>().mesh.vertices = new[] { Vector3.zero };
        }
        Build(peykan);
        Frames(1);

        menu.RaceButton();
        Transform car = UnityEngine.Object.FindObjectOfType<CarMove>().transform;
        // The hood now has both vertices, its own and the roof's, and keeps the shared paint.
        Assert.Equal(2, car.Find("Body/Hood").GetComponent<MeshFilter>().mesh.vertexCount);
        Assert.Same(paint, car.Find("Body/Hood").GetComponent<MeshRenderer>().sharedMaterial);
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicGameMode"));
    }

    [Fact]
    public void A_car_stays_locked_until_enough_earlier_cars_are_owned()
    {
        // Samand needs 2 earlier cars; only Peykan is owned, so one more is needed.
        Build(Car("Peykan", 0), Car("Pride", 20000), Car("Samand", 30000, 2));
        Frames(1);
        menu.NextCarButton();
        menu.NextCarButton();
        Assert.True(menu.LockMessage.activeSelf);
        // The lock text carries the key, the number still needed and a plural marker.
        Assert.Equal("NEEDPREVIOUSECAR  1 PLURAL", menu.LockMessage.GetComponent<UILabel>().text);
        Assert.False(menu.BuyButton.GetComponent<UIButton>().isEnabled);

        menu.PreviousCarButton();
        menu.BuyCarButton();
        BuyNewCarPopup.Instance.BuyButton();
        // With Pride bought, two earlier cars are owned and Samand unlocks.
        menu.NextCarButton();
        Assert.False(menu.LockMessage.activeSelf);
        Assert.True(menu.BuyButton.GetComponent<UIButton>().isEnabled);
    }

    [Fact]
    public void Without_enough_cash_a_car_or_an_upgrade_opens_the_not_enough_money_popup_which_opens_the_shop()
    {
        // Pride costs 60000, more than the starting 50000.
        Build(Car("Peykan", 0), Car("Pride", 60000));
        Frames(1);
        menu.NextCarButton();
        menu.BuyCarButton();
        BuyNewCarPopup.Instance.BuyButton();
        // The not-enough-money popup is shown through its panel's alpha, and the car stays
        // unbought.
        Assert.Equal(1, notEnough.GetComponent<UIPanel>().alpha);
        Assert.False(cars.CarsData[1].userCarData.IsUserBought);

        notEnough.Close();
        menu.PreviousCarButton();
        StartCash(500);
        // An 800 nitro upgrade with 500 cash must be refused, leaving both the level and the cash
        // unchanged.
        UpgradePopup.Instance.Show(UpgardeType.nitro, 800);
        UpgradePopup.Instance.YesButton();
        Assert.Equal(1, notEnough.GetComponent<UIPanel>().alpha);
        Assert.Equal(0, cars.CarsData[0].userCarData.CurrntNitroLevel);
        Assert.Equal(500, ScoreManager.Instance.userTotalClassicCash);

        notEnough.BuyMoreButton();
        // The shop is loaded additively a couple of frames later, set to open on its credits menu.
        Frames(2);
        Assert.Equal(new[] { "ClassicShop" }, Engine.Additive);
        Assert.Equal(ClassicShopMenu.Menus.Credits, ClassicShopMenu.ExpectedMenu);
    }

    [Fact]
    public void A_real_money_car_goes_to_billing_and_stays_unowned_when_unpaid()
    {
        // This test sets Engine.Genuine and calls Started before building.
        Engine.Genuine = true;
        Started();
        CarData soren = Car("Soren", 90000);
        soren.PayType = CarData.PriceType.RealMoney;
        soren.StoreID = PaymentItems.CLASSIC_CAR_SOREN_ID;
        Build(Car("Peykan", 0), soren);
        Frames(1);
        menu.NextCarButton();
        // The toman sign marks a real-money price.
        Assert.True(menu.TomanSign.activeSelf);

        menu.BuyCarButton();
        BuyNewCarPopup.Instance.BuyButton();
        // Buying a real-money car only starts a store purchase for its store id; no game cash is
        // spent, so 50000 stays.
        Assert.Equal(new[] { PaymentItems.CLASSIC_CAR_SOREN_ID }, Store.Purchases);
        Assert.False(soren.userCarData.IsUserBought);
        Assert.False(menu.GoButton.activeSelf);
        Assert.Equal(50000, ScoreManager.Instance.userTotalClassicCash);
    }

    [Fact]
    public void A_car_given_by_name_opens_selected_and_owned()
    {
        // The given car name is read when the menu wakes, and the menu clears it.
        ClassicGarageMenu.giveCar = "Pride";
        Build(Car("Peykan", 0), Car("Pride", 20000));
        Frames(1);
        Assert.Equal("Pride", menu.CarBrandLabel.text);
        Assert.True(menu.GoButton.activeSelf);
        Assert.Null(ClassicGarageMenu.giveCar);
    }

    [Fact]
    public void A_colour_is_painted_and_parts_are_bought_with_game_money_then_chosen()
    {
        Build(Car("Peykan", 0));
        Frames(1);
        UserCarData user = cars.CarsData[0].userCarData;
        // Colour buttons follow the car's colour list, so child 1 is green; the colour is stored
        // as an int made by MathHelper.ColorToInt.
        menu.ColorsParetObject.GetChild(1).GetComponent<ColorButton>().SetColor();
        Frames(10);
        Assert.Equal(Color.green, menu.BodyMaterial.color);
        Assert.Equal(MathHelper.ColorToInt(Color.green), user.Color);

        Card(menu.SpoilersParentObject, 0).SendMessage("OnClick");
        Assert.True(BuyCarPartsPopup.Instance.gameObject.activeSelf);
        Assert.Equal("400", BuyCarPartsPopup.Instance.priceLabel.text);
        BuyCarPartsPopup.Instance.YesButton();
        // The 400 spoiler leaves 50000 - 400 = 49600.
        Assert.Equal(49600, ScoreManager.Instance.userTotalClassicCash);
        // Bought spoilers are kept as a string of comma-led indices.
        Assert.Equal(",0", user.BoughtSpoilers);
        Assert.Equal(0, user.SpoilerIndex);
        Assert.NotNull(GameObject.Find("Peykan(Clone)/Body/spoiler"));

        // One frame passes so the card list rebuilt by the purchase settles before the no-spoiler
        // card is found.
        Frames(1);
        // Choosing the no-part card sets the index to -1 without charging anything.
        Card(menu.SpoilersParentObject, -1).SendMessage("OnClick");
        Assert.Equal(-1, user.SpoilerIndex);
        Card(menu.VinlysParentObject, 0).SendMessage("OnClick");
        BuyCarPartsPopup.Instance.YesButton();
        Frames(2);
        Assert.Equal(0, user.VinlyIndex);
        // The vinyl's texture is put on the body material, named after its path.
        Assert.Equal("Flames", menu.BodyMaterial.mainTexture.name);
    }

    [Fact]
    public void An_opponent_of_the_players_model_gets_its_parts_on_its_own_body()
    {
        Build(Car("Peykan", 0));
        Frames(1);
        Transform player = GameObject.Find("Peykan(Clone)").transform;
        GameObject opponent = menu.CreateOpponentFullCar(cars.CarsData[0]);
        // The opponent's body gets its parts on its own copy, and the player's body still has the
        // same two children.
        Assert.Equal(2, opponent.transform.Find("Body").childCount);
        Assert.Equal(2, player.Find("Body").childCount);
    }

    [Fact]
    public void In_a_menu_view_a_sideways_finger_drag_turns_the_camera_sideways_as_the_mouse_does()
    {
        GarageCamera cam = new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<GarageCamera>();
        cam.target = new GameObject("Car").transform;
        Transform view = new GameObject("View").transform;
        view.position = new Vector3(0, 2, 5);
        Frames(1);
        cam.SetTarget(view, null);
        Frames(60);
        // A finger moving 20 sideways must turn the camera about y while its pitch stays at 0.
        Device.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(20, 0) });
        Frames(1);
        Assert.True(cam.transform.eulerAngles.y > 1);
        Assert.InRange(Mathf.DeltaAngle(0, cam.transform.eulerAngles.x), -0.01f, 0.01f);
    }

    [Fact]
    public void A_part_purchase_said_no_to_takes_the_preview_off_and_keeps_the_cash()
    {
        Build(Car("Peykan", 0));
        Frames(1);
        // Clicking the 500 alloy rim previews it at once, before it is paid for.
        Card(menu.RimsParentObject, 1).SendMessage("OnClick");
        Assert.Equal(1, cars.CarsData[0].userCarData.RimIndex);

        BuyCarPartsPopup.Instance.Close();
        // Saying no restores rim 0; the bought rims stay "0" and the cash stays 50000.
        Assert.Equal(0, cars.CarsData[0].userCarData.RimIndex);
        Assert.Equal("0", cars.CarsData[0].userCarData.BoughtRims);
        Assert.Equal(50000, ScoreManager.Instance.userTotalClassicCash);
    }

    [Fact]
    public void Upgrades_rise_level_by_level_at_the_rising_price_up_to_the_maximum()
    {
        Build(Car("Peykan", 0));
        // The card is added under the menu and filled before it wakes, then woken after its level
        // sprites are set.
        UpgradeCardLogics card = Sleeping<UpgradeCardLogics>(menu.gameObject, "TopSpeed");
        card.gameObject.AddComponent<UIButton>();
        card.levelSprites = new[] { Child(card.gameObject, "1").AddComponent<UISprite>(), Child(card.gameObject, "2").AddComponent<UISprite>() };
        card.gameObject.SetActive(true);
        Frames(1);
        Assert.Equal("1000", card.PriceLabel.text);
        float bar = menu.CurrentTopSpeedProgress.value;

        card.OnClick();
        UpgradePopup.Instance.YesButton();
        Assert.Equal(1, cars.CarsData[0].userCarData.CurrentTopSpeedLevel);
        // One level at 1000 leaves 49000; the next price shown is 1500.
        Assert.Equal(49000, ScoreManager.Instance.userTotalClassicCash);
        Assert.True(menu.CurrentTopSpeedProgress.value > bar);
        // Reached levels are red and the rest gray.
        Assert.Equal(Color.red, card.levelSprites[0].color);
        Assert.Equal(Color.gray, card.levelSprites[1].color);
        Assert.Equal("1500", card.PriceLabel.text);

        card.OnClick();
        UpgradePopup.Instance.YesButton();
        // The second level at 1500 leaves 47500 and, at the maximum, hides the price.
        Assert.Equal(47500, ScoreManager.Instance.userTotalClassicCash);
        Assert.False(card.PriceLabel.gameObject.activeSelf);
        // At the maximum, clicking opens no popup and the level stays at 2.
        card.OnClick();
        Assert.False(UpgradePopup.Instance.gameObject.activeSelf);
        Assert.Equal(2, cars.CarsData[0].userCarData.CurrentTopSpeedLevel);
    }

    [Fact]
    public void The_tutorial_hints_show_on_the_first_visit_only()
    {
        Build(Car("Peykan", 0));
        ClassicGarageTutorial tutorial = Child(menu.gameObject, "Tutorial").AddComponent<ClassicGarageTutorial>();
        // Two hints; the children are found by the GARAGEDEC names, and the second starts hidden.
        tutorial.HintCount = 2;
        Child(tutorial.gameObject, "GARAGEDEC1");
        GameObject second = Child(tutorial.gameObject, "GARAGEDEC2");
        second.SetActive(false);
        Frames(1);
        Assert.True(tutorial.gameObject.activeSelf);
        tutorial.nextHint();
        Assert.True(second.activeSelf);
        tutorial.nextHint();
        Assert.False(tutorial.gameObject.activeSelf);

        menu.BackButton();
        // Going back loads the game-mode level and saves that the garage was visited.
        Assert.True(RunUntil(() => Application.loadedLevelName == "GameMode" && Saved().Visited));
        // On the next build the saved visit keeps the tutorial hidden.
        Build(Car("Peykan", 0));
        tutorial = Child(menu.gameObject, "Tutorial").AddComponent<ClassicGarageTutorial>();
        Frames(1);
        Assert.False(tutorial.gameObject.activeSelf);
    }
}
