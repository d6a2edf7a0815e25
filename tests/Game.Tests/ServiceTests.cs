/*
 * Exercises the store, achievements and platform services through Store, GameServer, Android,
 * GooglePlay, Ads and Records, whose recorded calls and queued answers the tests assert on. The
 * store tests build the shop's popup and one coin-pack card, buy through the popup or
 * PaymentHelper.BuyItem, and check cash, analytics and the Payments/submitPayment request. The
 * achievement tests build the persistent Achievements object and check thresholds, the save file,
 * the card claim and the menu badge. The last class covers sign-in, ads, analytics timing, the
 * screenshot, and the alarm and push setup.
 */
using System.Collections.Generic;
using Soomla.Store;
using StandIn;
using UnityEngine;
using Xunit;

// Store purchases: the store's start, the buy path behind its checks, and a recovered purchase.
public class ServiceStoreTests : GameTest
{
    const string Pack = PaymentItems.CLASSIC_MONEY_PACK20000_ID;
    const string Submit = "Payments/submitPayment";

    /// <summary>
    /// Shared with the achievement tests, which need the same kind of bare label.
    /// </summary>
    internal static UILabel Label()
    {
        return new GameObject("Label").AddComponent<UILabel>();
    }

    // The classic shop level: its buy popup and one coin pack card priced 5000.
    static ClassicShopCoinPackCardLogic Shop(out ClassicShopBuyPopupMenu popup)
    {
        // The popup, the card and the shop receive every reference the buy path reads, including
        // the three tabs and an empty car and item list.
        popup = new GameObject("BuyPopup").AddComponent<ClassicShopBuyPopupMenu>();
        popup.titelLabel = Label();
        popup.messageLabel = Label();
        popup.priceLabel = Label();
        popup.icon = new GameObject("Icon").AddComponent<UISprite>();
        popup.GameMoneySign = new GameObject("GameMoney");
        popup.TomanSign = new GameObject("Toman");
        GameObject cardObject = new GameObject("CoinPack1");
        ClassicShopCoinPackCardLogic card = cardObject.AddComponent<ClassicShopCoinPackCardLogic>();
        card.DiscountRootObject = new GameObject("Discount");
        card.DiscountValue = Label();
        card.MainPrice = Label();
        card.PriceAfterDiscount = Label();
        card.TomanLabel = Label();
        ClassicShopMenu shop = new GameObject("ClassicShop").AddComponent<ClassicShopMenu>();
        shop.CreditsTab = new GameObject("Credits").AddComponent<UIToggle>();
        shop.CarsTab = new GameObject("Cars").AddComponent<UIToggle>();
        shop.ItemsTab = new GameObject("Items").AddComponent<UIToggle>();
        shop.CoinPacks = new[] { new ClassicShopMenu.Card { Object = cardObject, Price = 5000 } };
        shop.CarPacks = new ClassicShopMenu.Card[0];
        shop.Items = new ClassicShopMenu.Card[0];
        return card;
    }

    // What Bazaar gives with a purchase: its token, which is also its order id.
    static Dictionary<string, string> Token(string token)
    {
        return new Dictionary<string, string> { { "purchaseToken", token }, { "orderId", token } };
    }

    [Fact]
    public void The_store_starts_and_a_purchase_stops_at_the_genuine_check_then_comes_back_cancelled()
    {
        Started();
        ClassicShopBuyPopupMenu popup;
        ClassicShopCoinPackCardLogic card = Shop(out popup);
        Frames(1);
        // One frame after Started the store is initialized, and each listed id resolves to an item
        // with the same ID.
        Assert.True(PaymentHelper.initialized);
        foreach (string id in new[] { PaymentItems.CLASSIC_MONEY_ID, Pack, PaymentItems.CAREER_ITEMSLOT_ID, PaymentItems.CLASSIC_CAR_206RC_ID, PaymentItems.CLASSIC_ITEM_EXTRALIFE_ID })
            Assert.Equal(id, StoreInfo.GetItemByItemId(id).ID);
        float cash = ScoreManager.Instance.userTotalClassicCash;

        // Clicking the card opens the popup for the pack. Yes without the genuine check buys
        // nothing and leaves the popup open.
        card.SendMessage("OnClick");
        popup.YesButton();
        Assert.Empty(Store.Purchases);
        Assert.True(popup.gameObject.activeSelf);

        // With Genuine set, the purchase reaches the store and the popup closes. Because the
        // purchase is not paid, cash is unchanged and nothing is submitted within 30 frames.
        Engine.Genuine = true;
        popup.YesButton();
        Assert.Equal(new[] { Pack }, Store.Purchases);
        Assert.False(popup.gameObject.activeSelf);
        Frames(30);
        Assert.Equal(cash, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(0, Sent(Submit));
    }

    [Fact]
    public void A_paid_purchase_that_passes_the_checks_is_credited_and_reported_once()
    {
        Started();
        ClassicShopBuyPopupMenu popup;
        ClassicShopCoinPackCardLogic card = Shop(out popup);
        Achievements achievements = ServiceAchievementTests.Build();
        float cash = ScoreManager.Instance.userTotalClassicCash;

        // Submit is answered with empty JSON. A paid purchase with token T1 credits 20000 at once,
        // closes the popup, sets the Buy achievement and logs the transaction.
        GameServer.Reply(Submit, "{}");
        Engine.Genuine = true;
        Store.NextPurchasePaid = true;
        Store.Extra = Token("T1");
        card.SendMessage("OnClick");
        popup.YesButton();

        Assert.Equal(cash + 20000, ScoreManager.Instance.userTotalClassicCash);
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(achievements.data[Achievements.NotificationType.Buy].Got);
        Assert.Contains("Transaction " + Pack + " 50000 IRR", Records.Analytics);
        // Exactly one submit is made, and still only one after 30 more frames. Its body carries
        // the store id, the token, the store name and the user name.
        Assert.True(RunUntil(() => Sent(Submit) == 1));
        Frames(30);
        Assert.Equal(1, Sent(Submit));
        Assert.Equal("itemStoreId=classic_money_20000&token=T1&storeName=cafebazaar&id=" + GameManager.Instance.UserName,
            GameServer.Requests.Find(r => r.Route == Submit).Body);
    }

    [Fact]
    public void A_purchase_is_refused_before_the_store_starts_and_with_another_payload_or_token()
    {
        // Before Started the purchase is refused with a toast and never reaches the store.
        Engine.Genuine = true;
        PaymentHelper.BuyItem(Pack);
        Assert.Empty(Store.Purchases);
        Assert.Contains(Android.Calls, c => c.Method == "Toast");

        Started();
        Store.NextPurchasePaid = true;
        // A payload made for another user is refused, and so is a token that differs from orderId,
        // each with its own log line.
        Store.Payload = "someone-else" + Pack;
        Store.Extra = Token("T1");
        PaymentHelper.BuyItem(Pack);
        Assert.Contains("Hacker Go Home", Engine.Log);

        Store.NextPurchasePaid = true;
        Store.Payload = null;
        Store.Extra = new Dictionary<string, string> { { "purchaseToken", "T1" }, { "orderId", "T2" } };
        PaymentHelper.BuyItem(Pack);
        Assert.Contains("Go Home Hacker", Engine.Log);

        // Both refused purchases reached the store, yet no submit is sent within 60 frames.
        Assert.Equal(2, Store.Purchases.Count);
        Frames(60);
        Assert.Equal(0, Sent(Submit));
    }

    [Fact]
    public void A_purchase_recovered_at_the_store_start_is_credited_by_its_recovery_handlers_and_reported_once()
    {
        // The splash scene starts the store. A paid purchase after that is credited 20000 and
        // reported exactly once.
        SplashScene.Build();
        Frames(1);
        float cash = ScoreManager.Instance.userTotalClassicCash;

        GameServer.Reply(Submit, "{}");
        Engine.Genuine = true;
        Store.NextPurchasePaid = true;
        Store.Extra = Token("T2");
        PaymentHelper.BuyItem(Pack);

        Assert.Equal(cash + 20000, ScoreManager.Instance.userTotalClassicCash);
        Assert.Contains(Records.Analytics, line => line.StartsWith("Transaction " + Pack + " "));
        Assert.True(RunUntil(() => Sent(Submit) == 1));
        Frames(60);
        Assert.Equal(1, Sent(Submit));
    }
}

// Achievements: thresholds, the notification, the save, the screen's claim and the menu badge.
public class ServiceAchievementTests : GameTest
{
    static UISprite Sprite(Transform parent = null)
    {
        UISprite sprite = new GameObject("Sprite").AddComponent<UISprite>();
        sprite.transform.SetParent(parent);
        return sprite;
    }

    // The main menu's Achievements object, kept across levels, with one inspector row: three
    // zigzags, rewarded with 500 classic money.
    internal static Achievements Build()
    {
        GameObject root = new GameObject("Achievements");
        Achievements achievements = root.AddComponent<Achievements>();
        // The container, label and icon are parented to the root so that they go wherever it goes.
        achievements.Container = Sprite(root.transform);
        achievements.TextLabel = ServiceStoreTests.Label();
        achievements.TextLabel.transform.SetParent(root.transform);
        achievements.IconSpr = Sprite(root.transform);
        achievements.DefaultText = "ACHIEVED";
        achievements.IconsKeyList = new[] { new KeyValue { type = Achievements.NotificationType.ZicZac_3, IconName = "zigzag3", LocalizationKey = "ACH_ZIGZAG_3",
            rewardObject = new ItemMaster.ItemComplex { itemType = ItemMaster.ItemType.ClassicMoney, Count = 500 } } };
        // One frame lets Achievements start and load its data before that data is cleared.
        Frames(1);
        // A player who has reached none yet (the tests share one save folder).
        achievements.data.AchivementState.Clear();
        achievements.data.AccidentsAmount = 0;
        return achievements;
    }

    static bool Got(Achievements.NotificationType type)
    {
        return Achievements.Instance.data[type].Got;
    }

    static bool Saved(Achievements.NotificationType type)
    {
        AchivementData saved = EzSaverExtension.ReadFromFile<AchivementData>(null, "AchivementsNEW.data");
        // Returns false when the file has no state dictionary or no entry for the type.
        return saved.AchivementState != null && saved.AchivementState.ContainsKey(type) && saved.AchivementState[type].Got;
    }

    // A card of the achievements screen, and the main menu's badge.
    static AchievementCard Card(Achievements.NotificationType type)
    {
        AchievementCard card = new GameObject("Card").AddComponent<AchievementCard>();
        card.type = type;
        card.Icon = Sprite();
        card.TitleLabel = ServiceStoreTests.Label();
        card.DescLabel = ServiceStoreTests.Label();
        card.LockObj = new GameObject("Lock");
        card.ClaimButton = new GameObject("Claim");
        card.ClaimDoneObject = new GameObject("Done");
        card.RewardIcon = Sprite();
        card.RewardLabel = ServiceStoreTests.Label();
        return card;
    }

    static AchievementReporter Badge()
    {
        AchievementReporter badge = new GameObject("Badge").AddComponent<AchievementReporter>();
        badge.label = ServiceStoreTests.Label();
        return badge;
    }

    [Fact]
    public void A_reached_achievement_is_shown_saved_and_its_reward_claimed_once_on_the_screen()
    {
        Achievements achievements = Build();
        // Three zigzags reach ZicZac_3 at once, setting the row's localization key and icon on the
        // notification, and the state is then saved to AchivementsNEW.data.
        for (int i = 0; i < 3; i++)
            ScoreManager.Instance.IncZicZac();
        Assert.True(Got(Achievements.NotificationType.ZicZac_3));
        Assert.Equal("ACH_ZIGZAG_3", achievements.TextLabel.text);
        Assert.Equal("zigzag3", achievements.IconSpr.spriteName);
        Assert.True(RunUntil(() => Saved(Achievements.NotificationType.ZicZac_3)));

        AchievementReporter badge = Badge();
        AchievementCard card = Card(Achievements.NotificationType.ZicZac_3);
        Frames(1);
        // After one frame the notification is visible, and the badge counts one unclaimed
        // achievement.
        Assert.True(achievements.Container.alpha > 0);
        Assert.True(badge.label.enabled);
        Assert.Equal("1", badge.label.text);
        Assert.Equal("ACH_ZIGZAG_3_DESC", card.DescLabel.text);
        Assert.Equal("X500", card.RewardLabel.text);
        Assert.False(card.LockObj.activeSelf);
        Assert.True(card.ClaimButton.activeSelf);

        // The player is signed in so that the claim also reports to Google Play.
        GooglePlay.SignInSucceeds = true;
        GooglePlayWrapper.Init();
        GooglePlayWrapper.Login(success => { }, false);
        float cash = ScoreManager.Instance.userTotalClassicCash;
        // Claiming adds the row's 500 money, reports the matching Google Play achievement with
        // 100, and hides the claim button.
        card.OnRewardButton();
        Assert.Equal(cash + 500, ScoreManager.Instance.userTotalClassicCash);
        Assert.Equal(new[] { GPGIDs.achievement_baby_zigzager_still_fresh + " 100" }, GooglePlay.Achievements);
        Assert.False(card.ClaimButton.activeSelf);

        // A fresh badge and card built after the claim show nothing left to claim and the card's
        // done marker instead.
        AchievementReporter badgeAgain = Badge();
        AchievementCard cardAgain = Card(Achievements.NotificationType.ZicZac_3);
        Frames(1);
        Assert.False(badgeAgain.label.enabled);
        Assert.False(cardAgain.ClaimButton.activeSelf);
        Assert.True(cardAgain.ClaimDoneObject.activeSelf);
    }

    [Fact]
    public void Each_race_level_load_counts_the_player_cars_traffic_hits_once()
    {
        Achievements achievements = Build();
        GameObject car = new GameObject("PlayerCar");
        car.tag = "Player";
        car.AddComponent<CollisionListener>();
        Object.DontDestroyOnLoad(car);
        // A close overtake made before the level load is gone after it, since CloseTakeAmount
        // reads 0.
        ScoreManager.Instance.IncCloseOvertake();

        Application.LoadLevel("TestLevel");
        Frames(1);
        Assert.Equal(0, (int)achievements.CloseTakeAmount);
        Assert.NotNull(car.GetComponent<TopSpeedMonitor>());
        Collider traffic = new GameObject("Traffic").AddComponent<BoxCollider>();
        traffic.tag = "Traffic";
        // 99 hits in one level and one after a reload make 100 and reach Accidents_100. Only
        // ZicZac_3 has a row, and the notification text is DefaultText.
        for (int i = 0; i < 99; i++)
            car.SendMessage("OnCollisionEnter", new Collision(traffic, Vector3.zero));
        Assert.False(Got(Achievements.NotificationType.Accidents_100));

        Application.LoadLevel("TestLevel");
        Frames(1);
        traffic = new GameObject("Traffic").AddComponent<BoxCollider>();
        traffic.tag = "Traffic";
        car.SendMessage("OnCollisionEnter", new Collision(traffic, Vector3.zero));
        Assert.Equal(100, achievements.data.AccidentsAmount);
        Assert.True(Got(Achievements.NotificationType.Accidents_100));
        Assert.Equal("ACHIEVED", achievements.TextLabel.text);
    }

    [Fact]
    public void Achievements_are_reached_at_their_thresholds()
    {
        Achievements achievements = Build();
        for (int i = 0; i < 49; i++)
            ScoreManager.Instance.IncCloseOvertake();
        Assert.False(Got(Achievements.NotificationType.CloseTakes_50));
        ScoreManager.Instance.IncCloseOvertake();
        Assert.True(Got(Achievements.NotificationType.CloseTakes_50));

        // Distance is given in metres: 29990 stays under the 30 km achievement and 30010 passes
        // it. In Career mode even 60000 does not reach Gone50Km.
        ScoreManager.Instance.SetDistanceAmount(29990);
        Assert.False(Got(Achievements.NotificationType.Gone30Km));
        ScoreManager.Instance.SetDistanceAmount(30010);
        Assert.True(Got(Achievements.NotificationType.Gone30Km));
        GameManager.Instance.gameMode = GameMode.Career;
        ScoreManager.Instance.SetDistanceAmount(60000);
        Assert.False(Got(Achievements.NotificationType.Gone50Km));

        // The speed must be above 250, while the high score counts at 100000 exactly.
        achievements.SetCurrentSpeed(250);
        Assert.False(Got(Achievements.NotificationType.Speed250));
        achievements.SetCurrentSpeed(250.5f);
        Assert.True(Got(Achievements.NotificationType.Speed250));

        achievements.OnHighScore(99999);
        Assert.False(Got(Achievements.NotificationType.HighScore_100000));
        achievements.OnHighScore(100000);
        Assert.True(Got(Achievements.NotificationType.HighScore_100000));

        GameManager.Instance.gameMode = GameMode.Classic;
        // 40 one-second frames with the hold broken at i = 19 leave twenty held updates after the
        // break, which is not yet enough. The twenty-first reaches TopSpeedHolded_20.
        for (int i = 0; i < 40; i++)
        {
            Frames(1, 1f);
            achievements.UpdateTopSpeed(i != 19);
        }
        Assert.False(Got(Achievements.NotificationType.TopSpeedHolded_20));
        Frames(1, 1f);
        achievements.UpdateTopSpeed(true);
        Assert.True(Got(Achievements.NotificationType.TopSpeedHolded_20));

        GameManager.Instance.careerGameMode = CareerGameMode.wanted;
        // WantedPerfect needs every element to have TaskDone, Health and Time all set. In wanted
        // mode it never sets CopPerfect.
        CareerSaveDataElement perfect = new CareerSaveDataElement { TaskDone = true, Health = true, Time = true };
        achievements.OnCareerLevelComplete(new[] { perfect, new CareerSaveDataElement { TaskDone = true, Time = true } });
        Assert.False(Got(Achievements.NotificationType.WantedPerfect));
        achievements.OnCareerLevelComplete(new[] { perfect, perfect });
        Assert.True(Got(Achievements.NotificationType.WantedPerfect));
        Assert.False(Got(Achievements.NotificationType.CopPerfect));
    }
}

// Google Play sign-in, ads, analytics, the screenshot, the daily alarm and push registration.
public class ServiceTests : GameTest
{
    [Fact]
    public void Google_sign_in_connect_then_disconnect_switch_the_button()
    {
        GameObject button = new GameObject("Button");
        GameObject connect = new GameObject("Connect");
        GameObject disconnect = new GameObject("Disconnect");
        connect.transform.SetParent(button.transform);
        disconnect.transform.SetParent(button.transform);
        disconnect.SetActive(false);
        GoogleSignInButton signIn = new GameObject("GoogleSignIn").AddComponent<GoogleSignInButton>();
        signIn.Button = button;
        Frames(1);

        // The first GoogleLogin signs in and swaps Connect for Disconnect; the second signs out
        // and swaps them back.
        GooglePlay.SignInSucceeds = true;
        signIn.GoogleLogin();
        Assert.False(connect.activeSelf);
        Assert.True(disconnect.activeSelf);
        Assert.True(UserManager.Instance.userProfile.googleSignedIn);

        signIn.GoogleLogin();
        Assert.True(connect.activeSelf);
        Assert.False(disconnect.activeSelf);
        Assert.False(GooglePlayWrapper.IsLoggedIn);
    }

    [Fact]
    public void A_scenes_ad_agent_starts_or_stops_the_banner_and_the_video_answers_no_ad_by_region()
    {
        Android.Answers["IsInternetAvailable"] = true;
        new GameObject("Ads").AddComponent<AdvertiseAgent>();
        Frames(1);
        // One banner view is created. After 12 half-second frames (six seconds) the banner is
        // enabled with setDisabled false.
        Assert.Single(Android.Calls, c => c.Method == "createAdView");
        Frames(12, 0.5f);
        Assert.Contains(Android.Calls, c => c.Method == "setDisabled" && (string)c.Args[0] == "false");
        Android.Clear();
        // An agent with Stop sends setDisabled only as true.
        new GameObject("NoAds").AddComponent<AdvertiseAgent>().action = AdvertiseAgent.Action.Stop;
        Frames(1);
        Assert.All(Android.Calls.FindAll(c => c.Method == "setDisabled"), c => Assert.Equal("true", c.Args[0]));

        List<string> results = new List<string>();
        System.Action<bool, bool, int> answer = (connected, completed, award) => results.Add(connected + " " + completed + " " + award);
        // Neither call shows an ad; the award is 0 with the region as it is and 100 for
        // International.
        AdvertiseController.ShowVideoAdd(answer);
        CarsDataCollection.Region = ZenvoTor.Region.International;
        AdvertiseController.ShowVideoAdd(answer);
        Assert.Equal(new[] { "False False 0", "False False 100" }, results);
        Assert.Equal(0, Ads.Shown);
    }

    [Fact]
    public void Ad_rewards_play_time_per_mode_and_career_progress_reach_analytics()
    {
        Started();
        Ads.VideoAvailable = true;
        AdvertiseController.ShowVideoAdd((connected, completed, award) => { });
        // A watched reward ad is logged as a transaction of 100.
        Assert.Contains("Transaction TapsellVideoAd 100 IRR", Records.Analytics);

        LevelChange.LoadLevel("ClassicGameMode");
        Frames(1);
        LevelChange.LoadLevel("TestLevel");
        Frames(1);
        Frames(100);
        // Leaving TestLevel for MainMenu logs the screen, the play-time timing for endless
        // one-way, and the session's time played.
        LevelChange.LoadLevel("MainMenu");
        Frames(1);
        Assert.Contains("LogScreen ClassicGameMode", Records.Analytics);
        Assert.Contains("LogTiming dimension1=Endless dimension2=OneWay category=GamePlayTime interval=3 label=ClassicGameMode", Records.Analytics);
        Assert.Contains(Records.Analytics, line => line.StartsWith("CustomEvent Classic Session TimePlayed="));

        GameManager.Instance.careerGameMode = CareerGameMode.wanted;
        GameManager.Instance.CareerModeWaveIndex = 2;
        UnityAnalyticsIntegration.UnityInstance.ReportCareerProgress();
        // Wave index 2 is reported as Complete3, one above the index.
        Assert.Contains("CustomEvent Wanted_Complete3 completed=True", Records.Analytics);
    }

    [Fact]
    public void A_screenshot_is_saved_with_a_flash_and_shared()
    {
        GameObject hud = new GameObject("Hud");
        PopUp shotPop = new GameObject("ShotPop").AddComponent<PopUp>();
        GameObject flash = new GameObject("WhiteFlash");
        flash.AddComponent<TweenAlpha>().enabled = false;
        GameObject shotButton = new GameObject("ShotButton");
        UIButton button = shotButton.AddComponent<UIButton>();
        shotButton.AddComponent<UISprite>();
        TakePicture picture = shotButton.AddComponent<TakePicture>();
        picture.ShotPop = shotPop;
        picture.LoadingSprite = new GameObject("Loading").AddComponent<UISprite>();
        picture.WhiteFlash = flash;
        picture.HideInShot = new[] { hud };
        Frames(1);

        // During the shot the button is disabled and the hud is hidden. After 6 frames the flash
        // tween plays, one Shot.png is saved and shared by its path, everything is restored, and
        // the popup shows.
        picture.OnButton();
        Assert.False(button.isEnabled);
        Assert.False(hud.activeSelf);
        Frames(6);
        Assert.True(flash.activeSelf);
        Assert.True(flash.GetComponent<TweenAlpha>().enabled);
        string path = Assert.Single(Records.Screenshots);
        Assert.EndsWith("Shot.png", path);
        Assert.Contains(Android.Calls, c => c.Method == "ShareImage" && (string)c.Args[1] == path);
        Assert.True(button.isEnabled);
        Assert.True(hud.activeSelf);
        Assert.True(shotPop.gameObject.activeSelf);
    }

    [Fact]
    public void The_daily_alarm_is_set_with_its_localized_texts_and_push_registers()
    {
        new GameObject("Alarm").AddComponent<StartAlarmService>();
        new GameObject("Push").AddComponent<RegisterForNotification>();
        Frames(1);

        Android.Entry alarm = Assert.Single(Android.Calls, c => c.Method == "StartAlarm");
        Assert.EndsWith(".androidhelpers.Bridge", alarm.ClassName);
        // Args[1..] skips the first argument; the remaining two are the localization keys for the
        // alarm text.
        Assert.Equal(new object[] { "DAILYAWARD", "DAILY_AWARD_CONTENT" }, alarm.Args[1..]);
        // Push registration records a single Init carrying the two configured id strings.
        Assert.Equal(new[] { "Init YOUR_GAMETHRIVE_APP_ID YOUR_GOOGLE_PROJECT_NUMBER" }, Records.Push);
    }
}
