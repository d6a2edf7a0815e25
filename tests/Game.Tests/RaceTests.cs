/*
 * Drives the classic race mode from start to end by stepping frames and asserting on the scene's
 * components. It covers the mode and location menus, driving and pause, gears, traffic layout and
 * seam recycling, lighting, scoring and combos, boosts, crashes with save-me and lives, the final
 * score and its upload, video ad money, the tutorial and music. Most tests build a scene with
 * RaceScene.Build, set input through Device, and advance time with race.Drive, Frames or RunUntil
 * before checking state. Collisions and triggers arrive by SendMessage, so the three static
 * helpers are how a test makes the player car hit or pass traffic. Singletons such as GameManager,
 * ScoreManager and ClassicItemManager carry state between steps, and several tests set them before
 * Build so that the scene starts with them.
 */
using System;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RaceTests : GameTest
{
    /// <summary>
    /// Indexes into FindObjectsOfType order, so different indexes give different cars. An index at
    /// or past the number of cars throws IndexOutOfRangeException.
    /// </summary>
    static Collider TrafficCar(int index = 0)
    {
        return Object.FindObjectsOfType<TrafficAI>()[index].GetComponent<Collider>();
    }

    /// <summary>
    /// Sends OnCollisionEnter straight to the player car with speedZ as the relative velocity along
    /// z. The tests use 20 for a crash and 12 for a light bump, so the line between the two lies
    /// between those speeds.
    /// </summary>
    static void Hit(RaceScene race, Collider other, float speedZ)
    {
        race.Car.gameObject.SendMessage("OnCollisionEnter", new Collision(other, new Vector3(0, 0, speedZ)));
    }

    // A traffic car enters the trigger beside the player's car and is left behind.
    static void Pass(Component trigger, Collider other)
    {
        // Enter goes before Exit so that the trigger sees the car arrive and then leave, in the
        // order a real pass would produce.
        trigger.SendMessage("OnTriggerEnter", other);
        trigger.SendMessage("OnTriggerExit", other);
    }

    [Fact]
    public void Race_mode_menu_shows_best_scores_and_a_location_loads_the_race_after_its_tip()
    {
        // Writes a save with known time-trial bests and reloads it, so the values the menu shows
        // are the ones this test controls.
        UserData saved = new UserData();
        saved.TimeTrial.HighScore = 12345;
        saved.TimeTrial.MaxComboOverTake = 7;
        EzSaverExtension.WriteToFile(null, saved, "Score.data", true);
        ScoreManager.Instance.ReloadFromFile();
        GameObject menuObject = new GameObject("ClassicGameMode");
        // The menu stays inactive until every label field is filled, because Unity runs its Awake
        // and OnEnable on activation and they would otherwise read null labels.
        menuObject.SetActive(false);
        ClassicGameModeMenu modes = menuObject.AddComponent<ClassicGameModeMenu>();
        // Every public instance field declared on ClassicGameModeMenu gets a fresh UILabel named
        // after the field. A field of any other type would make SetValue throw.
        foreach (var field in typeof(ClassicGameModeMenu).GetFields(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            field.SetValue(modes, new GameObject(field.Name).AddComponent<UILabel>());
        menuObject.SetActive(true);
        // The stored 12345 shows with a thousands separator as 12,345, the combo shows as plain 7,
        // and cash shows as 50,000.
        Assert.Equal("12,345", modes.TimeTrialHighScore.text);
        Assert.Equal("7", modes.TimeTrialMaxOverTake.text);
        Assert.Equal("50,000", modes.cashLabel.text);

        // The two-way endless button sets both mode flags and starts loading the location level,
        // which RunUntil then waits for.
        modes.TowWayEndLeddButton();
        Assert.Equal(ClassicGameMode.Endless, GameManager.Instance.classicGameMode);
        Assert.True(GameManager.Instance.IsTowWayGame);
        Assert.True(RunUntil(() => Application.loadedLevelName == "ClassicLocation"));

        ClassicLocationMenu location = new GameObject("ClassicLocation").AddComponent<ClassicLocationMenu>();
        location.cashLabel = new GameObject("Cash").AddComponent<UILabel>();
        location.Tips = new[] { new GameObject("Tip") };
        location.Tips[0].SetActive(false);
        // Desert is pressed and then Forest, and Forest is the location that stays, so the last
        // choice wins; the press also shows the tip.
        location.DesertButton();
        location.ForestButton();
        Assert.Equal("Forest", GameManager.Instance.LocationName);
        Assert.True(location.Tips[0].activeSelf);
        // The level stays on ClassicLocation for at least 100 frames while the tip shows, and only
        // then moves to TestLevel within the shorter RunUntil limit of 30.
        Frames(100);
        Assert.Equal("ClassicLocation", Application.loadedLevelName);
        Assert.True(RunUntil(() => Application.loadedLevelName == "TestLevel", 30));
    }

    [Fact]
    public void Race_drives_after_the_countdown_and_pause_stops_it_until_resume_counts_down()
    {
        RaceScene race = RaceScene.Build();
        // Full throttle is held through the countdown. After 60 frames the label reads 2 and the
        // car is still not accelerating, so input has no effect until the count ends.
        Device.axes["Vertical"] = 1;
        race.Drive(60);
        Assert.False(race.Car.accelerating);
        Assert.Equal("2", race.Countdown.GetComponent<UILabel>().text);

        // After 200 more frames the game has started and the car has reached 140 in gear index 2.
        // The speed and score labels show those values as whole numbers.
        race.Drive(200);
        Assert.True(GameManager.Instance.GameStarted);
        Assert.Equal(140, race.Car.Speed, 1);
        Assert.Equal("140", race.UI.speedLabel.text);
        Assert.Equal(2, race.Car.GearInfo.currentGearIndex);
        Assert.Equal(ScoreManager.Instance.currentClassicStat.TotalScore.ToString("0"), race.UI.scoreLabel.text);

        // A sideways tilt steers the car. An x acceleration of 0.5 gives a lateral velocity that
        // rounds to 12 after 10 frames; precision 0 accepts 11.5 up to 12.5.
        Device.acceleration = new Vector3(0.5f, 0, 0);
        race.Drive(10);
        Assert.Equal(12, race.Car.GetComponent<Rigidbody>().velocity.x, 0);
        Device.acceleration = Vector3.zero;
        // Nitro held for 20 frames must be in use, push the speed past 150, and leave less volume
        // than was read before pressing.
        float nitro = race.Car.nitroVolume;
        race.Input.CarNitroPress();
        race.Drive(20);
        race.Input.CarNitroRelease();
        Assert.True(race.Car.nitroInUse);
        Assert.True(race.Car.Speed > 150);
        Assert.True(race.Car.nitroVolume < nitro);

        // Braking for 30 frames brings the speed under 100.
        race.Input.CarBrakePress();
        race.Drive(30);
        Assert.True(race.Car.Speed < 100);
        race.Input.CarBrakeRelease();

        // Pause sets timeScale to 0, swaps the race UI for the pause menu, and leaves the car
        // exactly where it was.
        race.UI.PauseButton();
        Vector3 paused = race.Car.transform.position;
        race.Drive(30);
        Assert.Equal(0, Time.timeScale);
        Assert.True(race.Pause.gameObject.activeSelf);
        Assert.False(race.UI.gameObject.activeSelf);
        Assert.Equal(paused, race.Car.transform.position);

        // Resume does not restart time at once. The countdown shows again, time stays at 0 through
        // 60 frames and runs within 45 more, and only then does the car leave the paused position.
        race.Pause.ResumeButton();
        Assert.True(race.Countdown.gameObject.activeSelf);
        race.Drive(60);
        Assert.Equal(0, Time.timeScale);
        race.Drive(45);
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(paused, race.Car.transform.position);
    }

    [Fact]
    public void Race_gear_is_the_lowest_whose_speed_range_holds_the_speed_and_a_change_starts_a_shift()
    {
        RaceScene race = RaceScene.Build();
        Rigidbody body = race.Car.GetComponent<Rigidbody>();
        // Each pair is a speed in km/h and the gear index expected for it. The run climbs to gear
        // 2 and comes back down, and 45 must fall to gear 1 rather than stay in 2.
        foreach (var (speedKmh, gear) in new[] { (30f, 0), (60f, 1), (100f, 2), (45f, 1), (10f, 0) })
        {
            for (int i = 0; i < 3; i++)
            {
                // The body is moved by hand instead of driven, so the speed the car sees comes
                // only from its change of position per step.
                Engine.Frame(1 / 30f);
                // Dividing by 3.6 turns km/h into metres per second: 30 km/h is about 8.33 m/s,
                // and multiplying by Time.fixedDeltaTime gives the length of one step.
                body.position += Vector3.forward * speedKmh / 3.6f * Time.fixedDeltaTime;
            }
            Engine.Frame(1 / 30f);
            Assert.Equal(gear, race.Car.GearInfo.currentGearIndex);
        }
        // The last pair went from gear 1 to gear 0, so a shift is still in progress right after
        // it.
        Assert.True(race.Car.IsChangingGear);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Race_traffic_goes_in_lanes_ahead_and_two_way_traffic_faces_the_player_on_the_left(bool twoWay)
    {
        // The flag is set before Build so that the scene starts in the chosen mode.
        GameManager.Instance.IsTowWayGame = twoWay;
        RaceScene race = RaceScene.Build();
        Frames(2);

        TrafficAI[] cars = Object.FindObjectsOfType<TrafficAI>();
        // Each of the first four track pieces, TracksLen long along z, holds exactly three traffic
        // cars.
        for (int piece = 0; piece < 4; piece++)
            Assert.Equal(3, Array.FindAll(cars, c => c.transform.position.z >= piece * race.Track.TracksLen && c.transform.position.z < (piece + 1) * race.Track.TracksLen).Length);
        foreach (TrafficAI car in cars)
        {
            Vector3 place = car.transform.position;
            // Cars behind the start are skipped; only the cars ahead must follow the lane rules.
            if (place.z < 0)
                continue;
            // Every car ahead sits exactly on one of TrafficManager.LinesX, starts at least 10
            // ahead, and lies within the four pieces.
            Assert.Contains(place.x, TrafficManager.LinesX);
            Assert.InRange(place.z, 10, 4 * race.Track.TracksLen);
            // In two-way mode, cars on the negative-x side face the player with a yaw of 180. All
            // other cars face forward at 0, checked to one decimal.
            Assert.Equal(twoWay && place.x < 0 ? 180 : 0, car.transform.eulerAngles.y, 1);
        }
        // The shared road material's texture also switches with the mode.
        Assert.Same(twoWay ? race.Track.twoWayRoad : race.Track.oneWayRoad, race.Track.roadMaterial.mainTexture);
    }

    [Fact]
    public void Race_passing_a_seam_moves_the_piece_behind_to_the_front_with_traffic_left_behind()
    {
        RaceScene race = RaceScene.Build();
        Frames(2);
        // The camera and the car are placed at z = 4 * TracksLen, the front end of the four
        // pieces.
        Camera.main.transform.position = new Vector3(0, 3, 4 * race.Track.TracksLen);
        race.Car.transform.position = Camera.main.transform.position;
        // The mover with negative z is the seam behind the start. Assert.NotNull stops the test if
        // there is none.
        SeamlessMover seam = Array.Find(Object.FindObjectsOfType<SeamlessMover>(), s => s.transform.position.z < 0);
        Assert.NotNull(seam);

        // Entering that seam moves it to 4 * TracksLen and the traffic remover one piece further,
        // to 5 * TracksLen. Three traffic cars end up beyond the new front.
        seam.SendMessage("OnTriggerEnter", race.Car.GetComponent<Collider>());
        Frames(2);
        Assert.Equal(4 * race.Track.TracksLen, seam.transform.position.z, 1);
        Assert.Equal(5 * race.Track.TracksLen, race.Track.TrafficRemover.transform.position.z, 1);
        TrafficAI[] cars = Object.FindObjectsOfType<TrafficAI>();
        Assert.Equal(3, Array.FindAll(cars, c => c.transform.position.z > 4 * race.Track.TracksLen).Length);
    }

    [Theory]
    [InlineData(DayTimeType.Night, true)]
    [InlineData(DayTimeType.Morning, false)]
    public void Race_clock_turns_the_street_lights_on_at_night(DayTimeType day, bool lit)
    {
        // The day type is set before Build, and three frames run before the lights are read.
        GameSettings.Instance.data.dayType = day;
        RaceScene race = RaceScene.Build();
        Frames(3);

        // At night the track reports its lights active, a non-directional light is on at intensity
        // 8, and the sun is off. In the morning each of these is the other way round. The scene
        // has five non-directional lights in both cases.
        Assert.Equal(lit, race.Track.LightsActive);
        Light[] lights = Array.FindAll(Object.FindObjectsOfType<Light>(), l => l.type != LightType.Directional);
        Assert.Equal(5, lights.Length);
        Assert.Equal(lit, Array.Exists(lights, l => l.enabled && l.intensity == 8));
        Assert.Equal(!lit, race.Clock.SunLight.enabled);
    }

    [Fact]
    public void Race_score_counts_distance_speed_opposite_lane_overtakes_and_zigzags()
    {
        GameManager.Instance.IsTowWayGame = true;
        RaceScene race = RaceScene.Build();
        // Throttle with a left tilt for 300 frames brings the car to the negative-x side, where
        // two-way traffic comes towards it. This builds opposite-lane time.
        Device.axes["Vertical"] = 1;
        Device.acceleration = new Vector3(-0.5f, 0, 0);
        race.Drive(300);
        Device.acceleration = Vector3.zero;
        race.Drive(3);
        // Car 1 goes one lane over (3.4 on x) and 30 ahead of car 0. Passing car 0 and then car 1
        // is therefore two overtakes in one combo plus one lane change, a zigzag.
        TrafficCar(1).transform.position = TrafficCar(0).transform.position + new Vector3(3.4f, 0, 30);
        Pass(race.OverTake, TrafficCar(0));
        race.Drive(15);
        Pass(race.OverTake, TrafficCar(1));
        race.Drive(1);

        CurrentClassicStat stat = ScoreManager.Instance.currentClassicStat;
        // DistanceAmount is z / 1000 and may lag that value by up to 0.001.
        Assert.InRange((float)stat.DistanceAmount, race.Car.transform.position.z / 1000 - 0.001f, race.Car.transform.position.z / 1000);
        // The above-100 amount must land in 1 to 4, and the opposite-lane amount in 1 up to the
        // above-100 amount.
        Assert.InRange((float)stat.KeepAbove100KmhAmount, 1, 4);
        Assert.InRange((float)stat.OppositLineAmount, 1, (float)stat.KeepAbove100KmhAmount);
        Assert.Equal(2, (int)stat.OverTakeAmount);
        Assert.Equal(2, (int)stat.OverTakeComboAmount);
        Assert.Equal(1, (int)stat.ZicZacAmount);
        Assert.Equal("2", race.UI.overtakeComboLabel.text);
        Assert.Equal("1", race.UI.ziczacComboLabel.text);
        Assert.Equal(stat.TotalScore.ToString("0"), race.UI.scoreLabel.text);
    }

    [Fact]
    public void Race_overtake_combo_ends_three_seconds_after_a_pass_and_zigzags_need_another_lane()
    {
        RaceScene race = RaceScene.Build();
        // The scene runs 100 frames before any pass is made.
        Frames(100);
        Collider first = TrafficCar(0), sameLane = TrafficCar(1), otherLane = TrafficCar(2);
        // sameLane stays in the first car's lane 30 ahead, while otherLane is one lane over and 60
        // ahead, so only the last of these passes changes lane.
        sameLane.transform.position = first.transform.position + Vector3.forward * 30;
        otherLane.transform.position = first.transform.position + new Vector3(3.4f, 0, 60);
        CurrentClassicStat stat = ScoreManager.Instance.currentClassicStat;
        // The first car is passed twice, 30 frames apart, and then sameLane is passed. Combo and
        // overtakes are both 2, so the repeated pass of the same car is not counted again.
        Pass(race.OverTake, first);
        Frames(30);
        Pass(race.OverTake, first);
        Pass(race.OverTake, sameLane);
        Assert.Equal(2, race.OverTake.CurrentComboCount);
        Assert.Equal(2, (int)stat.OverTakeAmount);
        Assert.Equal(0, (int)stat.ZicZacAmount);
        Frames(30);
        // Passing otherLane raises the combo to 3 and counts one zigzag, because the lane differs
        // from the pass before it.
        Pass(race.OverTake, otherLane);
        Assert.Equal(3, race.OverTake.CurrentComboCount);
        Assert.Equal(1, (int)stat.ZicZacAmount);

        // After 95 frames without a pass the combo is 0. The next pass starts a new combo at 1,
        // and OverTakeComboAmount stays at 3.
        Frames(95);
        Assert.Equal(0, race.OverTake.CurrentComboCount);
        Pass(race.OverTake, TrafficCar(3));
        Assert.Equal(1, race.OverTake.CurrentComboCount);
        Assert.Equal(3, (int)stat.OverTakeComboAmount);
    }

    [Fact]
    public void Race_score_and_money_follow_their_formulas_with_the_coin_boost()
    {
        // The stat is filled in by hand so the score and money formulas can be checked without
        // driving.
        CurrentClassicStat stat = new CurrentClassicStat
        {
            DistanceAmount = 2, OverTakeAmount = 3, OverTakeComboAmount = 10, ZicZacAmount = 2,
            ZicZacComboAmount = 2, KeepAbove100KmhAmount = 4, OppositLineAmount = 2
        };
        // A multiplier of 2 is what the coin boost sets, as the boost test below shows; here it
        // doubles the whole money sum.
        ScoreManager.Instance.ClassicMoneyMultiplier = 2;
        stat.UpdatedScoreAndMoneyData();

        // The combo amount 10 raised to 1.2 is about 15.85. This adds about 2377.7 to the score
        // and 237.8 to the money before doubling.
        float combo = Mathf.Pow(10, 1.2f);
        // Distance 2 gives 6250 points, which is 3125 per unit, and 240 money. The sums are
        // compared to one decimal.
        Assert.Equal(6250 + 750 + combo * 150 + 200 + 600 + 500 + 413, (float)stat.TotalScore, 1);
        Assert.Equal(2 * (240 + 30 + combo * 15 + 20 + 30 + 20 + 17), (float)stat.TotalMoney, 1);
    }

    [Fact]
    public void Race_boosts_apply_until_they_expire_and_a_clock_set_back_ends_them()
    {
        RaceScene race = RaceScene.Build();
        ClassicItems items = ClassicItemManager.Instance.Items;
        // The coin and brake boosts expire an hour from now and the nitro boost expired a second
        // ago, so only the first two may apply.
        items.x2CoinExpireTime = DateTime.UtcNow.AddHours(1);
        items.x2BrakeExpireTime = DateTime.UtcNow.AddHours(1);
        items.x2NitroPowerExpireTime = DateTime.UtcNow.AddSeconds(-1);
        ClassicItemManager.Instance.ApplyAvailableItems(race.Car.gameObject);
        Assert.Equal(2, ScoreManager.Instance.ClassicMoneyMultiplier);
        // The brake boost sets BrakeReduceSpeed to 80, and the expired nitro boost leaves
        // nitroPower at 1.2.
        Assert.Equal(80, race.Car.BrakeReduceSpeed);
        Assert.Equal(1.2f, race.Car.nitroPower);

        // A last-seen time a day ahead of now means the clock was set back. The next apply drops
        // the coin boost, returning the multiplier to 1 and the expiry to DateTime.MinValue.
        items.LastSeenTime = DateTime.UtcNow.AddDays(1);
        ClassicItemManager.Instance.ApplyAvailableItems(race.Car.gameObject);
        Assert.Equal(1, ScoreManager.Instance.ClassicMoneyMultiplier);
        Assert.Equal(DateTime.MinValue, items.x2CoinExpireTime);
    }

    [Fact]
    public void Race_crash_opens_save_me_and_an_extra_life_goes_on_blinking_until_none_is_left()
    {
        // One extra life is stored before Build so that save-me has a life to offer.
        ClassicItemManager.Instance.Items.ExtraLifes = 1;
        RaceScene race = RaceScene.Build();
        race.Drive(130);
        // A hit at 20 marks the car crashed at once. Save-me is checked 110 frames later, with
        // time stopped and one life on its label.
        Hit(race, TrafficCar(), 20);
        Assert.True(race.Car.Crached);
        race.Drive(110);
        Assert.True(race.SaveMe.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("1", race.SaveMe.LifeCountLabel.text);

        // Using the life spends it and brings the race UI back. After 105 frames time runs again
        // and the car is no longer crashed.
        race.SaveMe.SaveMeButton();
        Assert.Equal(0, ClassicItemManager.Instance.Items.ExtraLifes);
        Assert.True(race.UI.gameObject.activeSelf);
        race.Drive(105);
        Assert.Equal(1, Time.timeScale);
        Assert.False(race.Car.Crached);
        // While it blinks after the respawn the car sits on layer 8, and it is back on layer 0
        // within 70 more frames.
        Assert.Equal(8, race.Car.gameObject.layer);
        race.Drive(70);
        Assert.Equal(0, race.Car.gameObject.layer);

        // With no life left the label reads BUY, and the same button closes save-me and sends the
        // shop to its ExtraLife card.
        Hit(race, TrafficCar(), 20);
        race.Drive(110);
        Assert.Equal("BUY", race.SaveMe.LifeCountLabel.text);
        race.SaveMe.SaveMeButton();
        Assert.Equal("ExtraLife", ClassicShopMenu.centerCardName);
        Assert.False(race.SaveMe.gameObject.activeSelf);
    }

    [Fact]
    public void Race_a_light_bump_blinks_the_other_car_and_costs_a_tenth_of_the_speed()
    {
        RaceScene race = RaceScene.Build();
        Frames(2);
        // A speed of 0.8 becomes 0.7, so a light hit removes a tenth of full speed; a tenth of the
        // current speed would give 0.72.
        race.Car.CurrentPercentOfSpeed = 0.8f;
        Hit(race, TrafficCar(), 12);
        Assert.False(race.Car.Crached);
        Assert.Equal(0.7f, race.Car.CurrentPercentOfSpeed, 3);
        // The car that was hit blinks by moving to the layer named Water.
        Assert.Equal(LayerMask.NameToLayer("Water"), TrafficCar().gameObject.layer);
    }

    // Blinking stops in whichever phase the empty space is found; with 0.05 s frames the lives
    // car below is visible when it does.
    [Fact]
    public void Race_with_lives_every_crash_respawns_blinking_and_the_last_hands_over_to_save_me()
    {
        GameObject car = new GameObject("LivesCar");
        // The car is activated only after CarMove has a linear speed curve and an empty gear list
        // and the life count is 3, so its components start with these values set.
        car.SetActive(false);
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        CarMove move = car.AddComponent<CarMove>();
        move.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        move.GearsData = new GearData[0];
        car.AddComponent<UserCarBlinkAndResetOnCrash>().LifeCount = 3;
        car.SetActive(true);
        Collider other = new GameObject("Traffic").AddComponent<BoxCollider>();
        other.tag = "Traffic";
        Frames(1);

        // Each crash sets Crached at once, and 120 frames of 0.05 s (six seconds) bring the car
        // back. After the third crash the lives component is gone and exactly one
        // UserCarLogicClassicMode remains.
        for (int crash = 0; crash < 3; crash++)
        {
            car.SendMessage("OnCollisionEnter", new Collision(other, new Vector3(0, 0, 20)));
            Assert.True(move.Crached);
            Frames(120, 0.05f);
            Assert.False(move.Crached);
        }
        Assert.Single(car.GetComponents<UserCarLogicClassicMode>());
        Assert.Null(car.GetComponent<UserCarBlinkAndResetOnCrash>());
    }

    // A stopped kinematic body touching the stopped car: the hit counts by its impact speed, 10 of 20.
    [Fact]
    public void Race_a_touch_between_two_stopped_bodies_costs_health_by_the_impact_speed()
    {
        GameObject car = new GameObject("Car");
        car.AddComponent<Rigidbody>();
        Health health = car.AddComponent<Health>();
        // The other object has its own Rigidbody, and the collision carries a relative velocity of
        // 10 on z. Health reads 97 afterwards.
        Collider other = new GameObject("Kinematic").AddComponent<BoxCollider>();
        other.gameObject.AddComponent<Rigidbody>();
        car.SendMessage("OnCollisionEnter", new Collision(other, new Vector3(0, 0, 10)));
        Assert.Equal(97, health.GetHealth(), 3);
    }

    // One-way record of 125,000 points or more, from a save-me that ran out.
    [Fact]
    public void Race_final_score_adds_the_money_saves_the_record_sends_it_and_restart_loads_the_race()
    {
        // A key reply is queued so that the high-score upload at the end can be sent.
        GameServer.Reply("Highwayracerusers/getKey", "{\"key\":\"0123456789abcdef\"}");
        // With no extra lives, the crash runs out of save-me and goes on to the end screens.
        ClassicItemManager.Instance.Items.ExtraLifes = 0;
        float cash = ScoreManager.Instance.userTotalClassicCash;
        float best = ScoreManager.Instance.OnewayHighScore.HighScore;
        RaceScene race = RaceScene.Build();
        Achievements achievements = new GameObject("Achievements").AddComponent<Achievements>();
        achievements.Container = achievements.gameObject.AddComponent<UIWidget>();
        achievements.IconSpr = new GameObject("Icon").AddComponent<UISprite>();
        achievements.TextLabel = new GameObject("Text").AddComponent<UILabel>();
        race.Drive(100);
        // The high-score achievement is cleared after 100 frames so that only this run can set it
        // again.
        achievements.data[Achievements.NotificationType.HighScore_100000].Got = false;
        Hit(race, TrafficCar(), 20);
        // Forces the score past the record by at least 40 * 3125 = 125,000 points. At 3125 points
        // per km, (best / 3125 + 40) km is the record plus that margin; for a record of 0 this is
        // 40000 m.
        ScoreManager.Instance.SetDistanceAmount((best / 3125 + 40) * 1000);
        race.Drive(280);

        // The video-ad offer shows the run's money with thousands separators. Cancelling it opens
        // the final score without doubling the money.
        Assert.True(race.VideoAd.gameObject.activeSelf);
        CurrentClassicStat stat = ScoreManager.Instance.currentClassicStat;
        float money = stat.TotalMoney, score = stat.TotalScore;
        Assert.Equal(money.ToString("#,0"), race.VideoAd.MoneyLabel.text);
        race.VideoAd.OnCancelButton();
        Assert.True(race.FinalScore.gameObject.activeSelf);
        Assert.Equal(score.ToString("0"), race.FinalScore.totalScore.text);
        Assert.Equal(money.ToString("0"), race.FinalScore.totalMoney.text);
        // The money is added to the total cash once, the score becomes the one-way record, the
        // 100000 achievement is set, and the record is sent to saveHighscore.
        Assert.Equal(cash + money, ScoreManager.Instance.userTotalClassicCash, 0);
        Assert.Equal(score, (float)ScoreManager.Instance.OnewayHighScore.HighScore);
        Assert.True(achievements.data[Achievements.NotificationType.HighScore_100000].Got);
        Assert.True(RunUntil(() => Sent("Highwayracerusers/saveHighscore") > 0));

        // Restart reloads the race level and leaves time running.
        race.FinalScore.RestartButton();
        Assert.True(RunUntil(() => Application.loadedLevelName == "TestLevel"));
        Assert.Equal(1, Time.timeScale);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Race_video_ad_doubles_the_money_only_when_an_ad_is_watched(bool adWatched)
    {
        Ads.VideoAvailable = adWatched;
        Started();
        float cash = ScoreManager.Instance.userTotalClassicCash;
        RaceScene race = RaceScene.Build();
        Device.axes["Vertical"] = 1;
        race.Drive(200);
        // EndGame is called directly, so the money is fixed before the offer is answered.
        GameManager.Instance.EndGame();
        float money = ScoreManager.Instance.currentClassicStat.TotalMoney;

        // Yes doubles the run's money only when an ad is watched. Otherwise the money is added
        // once and a NOINTERNETACCESS toast is shown.
        race.VideoAd.OnYesButton();
        Assert.True(race.FinalScore.gameObject.activeSelf);
        Assert.Equal(cash + (adWatched ? 2 : 1) * money, ScoreManager.Instance.userTotalClassicCash, 0);
        Assert.Equal(!adWatched, Android.Calls.Exists(c => c.Method == "Toast" && (string)c.Args[1] == "NOINTERNETACCESS"));
    }

    [Fact]
    public void Race_tutorial_steps_come_in_order_each_pausing_until_done()
    {
        RaceScene race = RaceScene.Build();
        // Adding TutorialManager starts the steps. After 70 frames the first text, GASTUT, shows
        // with time stopped and the popup open.
        new GameObject("Tutorial").AddComponent<TutorialManager>();
        race.Drive(70);
        Func<string> text = () => race.UI.TutorialText.text;
        Assert.Equal("GASTUT", text());
        Assert.Equal(0, Time.timeScale);
        Assert.True(race.UI.TutorialPopUp.gameObject.activeSelf);

        // Each step holds time at 0 until its own action is done: throttle for the gas step, then
        // brake, nitro twice, and the OK button twice. RunUntil keeps stepping until the next text
        // appears.
        Device.axes["Vertical"] = 1;
        Assert.True(RunUntil(() => text() == "BRAKETUT" && Time.timeScale == 0));
        race.Input.CarBrakePress();
        Assert.True(RunUntil(() => Time.timeScale == 1));
        race.Input.CarBrakeRelease();
        Assert.True(RunUntil(() => text() == "NITROTUT" && Time.timeScale == 0));
        race.Input.CarNitroPress();
        Assert.True(RunUntil(() => text() == "NITROX2TUT" && Time.timeScale == 0));
        race.Input.CarNitroPress();
        Assert.True(RunUntil(() => text() == "DUTYTUT" && Time.timeScale == 0));
        race.UI.TutOkBut.OnClick();
        Assert.True(RunUntil(() => text() == "HEALTHTUT" && Time.timeScale == 0));
        race.UI.TutOkBut.OnClick();
        // After the last step the manager is gone, time runs, and the popup is hidden.
        Assert.True(RunUntil(() => Object.FindObjectOfType<TutorialManager>() == null));
        Assert.Equal(1, Time.timeScale);
        Assert.False(race.UI.TutorialPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void Race_music_paused_for_a_level_plays_on_after_it()
    {
        GameObject player = new GameObject("Music");
        // The player is filled in while inactive so that MusicController starts with its lists:
        // paused in TestLevel, resumed in MainMenu, destroyed nowhere.
        player.SetActive(false);
        MusicController music = player.AddComponent<MusicController>();
        player.AddComponent<AudioSource>();
        music.Musics = new[] { new AudioClip() };
        music.DestroyInScenes = new System.Collections.Generic.List<string>();
        music.PuaseInSenes = new System.Collections.Generic.List<string> { "TestLevel" };
        music.ResumeInSenes = new System.Collections.Generic.List<string> { "MainMenu" };
        player.SetActive(true);

        LevelChange.LoadLevelAsync("TestLevel");
        Frames(2);
        Assert.False(player.GetComponent<AudioSource>().isPlaying);
        LevelChange.LoadLevelAsync("MainMenu");
        Frames(2);
        // The source is stopped by hand after MainMenu, and the controller must have a track
        // playing again within 40 frames.
        player.GetComponent<AudioSource>().Stop();
        Frames(40);
        Assert.True(player.GetComponent<AudioSource>().isPlaying);
    }
}
