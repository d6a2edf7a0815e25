using System;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

// The career race level has no scene file: these tests build what it holds. The level selector
// (CareerJobs.SetUpEnemies) and the garage (CarFactory.CreateCar) make the cars, then the HUD
// and the CareerFlowManager run the mission.
public class CareerMissionTests : GameTest
{
    CareerData data;
    CarFactory factory;
    InGameUIController hud;
    CareerFlowManager flow;
    GameObject player;

    // A car prefab as the factory expects it: CarMove, body, collider, health and the Body/Engine
    // place for its smoke; the player's has the combo counters the HUD reads.
    static GameObject CarPrefab(string path, bool enemy)
    {
        GameObject car = Engine.Prefab(path);
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        CarMove move = car.AddComponent<CarMove>();
        move.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        move.GearsData = new GearData[0];
        move.canStop = true;
        GameObject body = new GameObject("Body");
        body.transform.SetParent(car.transform);
        new GameObject("Engine").transform.SetParent(body.transform);
        if (enemy)
        {
            car.AddComponent<EnemyHealth>();
        }
        else
        {
            car.AddComponent<Health>();
            car.AddComponent<CollisionListener>();
            new GameObject("OverTake").AddComponent<OverTakeController>().transform.SetParent(car.transform);
            new GameObject("ZicZac").AddComponent<ZicZacController>().transform.SetParent(car.transform);
        }
        return car;
    }

    static T Data<T>(T car, string path, bool enemy) where T : CareerCarData
    {
        car.Prefab = CarPrefab(path, enemy);
        car.OnePiece = true;
        car.SmokePart = Engine.Prefab("Smoke");
        car.SmokePart.AddComponent<ParticleSystem>();
        car.Burned = Engine.Prefab("Burned").AddComponent<Rigidbody>();
        car.ExplosionParticle = Engine.Prefab("Explosion");
        return car;
    }

    static CareerData Mission()
    {
        return new CareerData { Enemies = new EnemyVehichleData[0], DesiredTime = 1 };
    }

    static EnemyVehichleData Enemy(string id, int distToActive)
    {
        return new EnemyVehichleData { ID = id, DistToActive = distToActive, type = EnemyVehichleData.Type.Car };
    }

    // Builds the race level for mission m on the given side and runs its first frames.
    void Race(CareerData m, CareerGameMode mode = CareerGameMode.wanted, Action<GameObject> garage = null)
    {
        data = m;
        GameManager.Instance.gameMode = GameMode.Career;
        GameManager.Instance.careerGameMode = mode;
        GameManager.Instance.CareerModeWaveIndex = 0;

        factory = new GameObject("CarFactory").AddComponent<CarFactory>();
        factory.CarDatas = new[] { Data(new CareerCarData(), "PlayerCar", false) };
        CareerEnemyCarData cop = Data(new CareerEnemyCarData { ID = "cop" }, "CopCar", true);
        CareerEnemyCarData bike = Data(new CareerEnemyCarData { ID = "bike", type = EnemyVehichleData.Type.Motor }, "CopBike", true);
        factory.EnemyCarDatas = new[] { cop, bike };
        new GameObject("CareerWin").AddComponent<CareerJobs>().datas = new[] { m };
        Frames(1);
        UnityEngine.Object.FindObjectOfType<CareerJobs>().SetUpEnemies();
        player = factory.CreateCar(factory.CarDatas[m.PlayerCarIndex]);
        if (garage != null)
            garage(player);

        new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
        GameObject traffic = new GameObject("Traffic");
        traffic.SetActive(false);
        traffic.AddComponent<TrafficManager>().numberOfCarsInPool = 0;
        traffic.SetActive(true);
        new GameObject("Countdown").AddComponent<UILabel>().gameObject.AddComponent<CountdownAnimation>();
        hud = Hud();
        flow = new GameObject("CareerFlow").AddComponent<CareerFlowManager>();
        Frames(2);
    }

    // The race HUD with a placeholder for each widget the scene would link, and its duty rows.
    static InGameUIController Hud()
    {
        GameObject go = new GameObject("HUD");
        go.SetActive(false);
        InGameUIController hud = go.AddComponent<InGameUIController>();
        foreach (FieldInfo field in typeof(InGameUIController).GetFields())
        {
            Type type = field.FieldType == typeof(UIWidget) ? typeof(UILabel) : field.FieldType;
            if (type == typeof(GameObject))
                field.SetValue(hud, new GameObject(field.Name));
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // A HUD label sits in its popup, which tweens it in and out.
                GameObject popup = new GameObject(field.Name + "Popup");
                popup.AddComponent<UISprite>();
                popup.AddComponent<UIPlayTween>();
                Component widget = new GameObject(field.Name).AddComponent(type);
                widget.transform.SetParent(popup.transform);
                field.SetValue(hud, widget);
            }
        }
        hud.Duties = new DutyUI[7];
        hud.DutyStartLabels = new UILabel[7];
        for (int i = 0; i < 7; i++)
        {
            hud.Duties[i] = new GameObject("Duty").AddComponent<DutyUI>();
            hud.Duties[i].Label = hud.Duties[i].gameObject.AddComponent<UILabel>();
            hud.Duties[i].Mark = new GameObject("Mark");
            hud.Duties[i].gameObject.SetActive(false);
            hud.DutyStartLabels[i] = new GameObject("DutyStart").AddComponent<UILabel>();
        }
        hud.LifeUIController.LifePrefab = Engine.Prefab("Life");
        hud.LifeUIController.LifePrefab.AddComponent<UISprite>();
        hud.LifeUIController.Container = new GameObject("Lifes").AddComponent<UIGrid>().transform;
        hud.Items = new ItemGameUI[2];
        for (int i = 0; i < 2; i++)
        {
            hud.Items[i] = new GameObject("Item").AddComponent<ItemGameUI>();
            hud.Items[i].gameObject.AddComponent<UIButton>();
            hud.Items[i].Icon = hud.Items[i].gameObject.AddComponent<UISprite>();
            hud.Items[i].CountLabel = new GameObject("Count").AddComponent<UILabel>();
            hud.Items[i].gameObject.SetActive(false);
        }
        go.SetActive(true);
        return hud;
    }

    void Drive(float meters, int frames = 1)
    {
        Vector3 pos = player.transform.position;
        pos.z += meters;
        player.transform.position = pos;
        Frames(frames);
    }

    [Fact]
    public void A_mission_lists_its_goals_counts_them_and_is_won_into_CareerWon()
    {
        CareerData m = Mission();
        m.Dist = 1000;
        m.Cars = 1;
        m.Enemies = new[] { Enemy("cop", 100) };
        Race(m);

        Assert.True(hud.Duties[0].gameObject.activeSelf);
        Assert.True(hud.Duties[1].gameObject.activeSelf);
        Assert.False(hud.Duties[2].gameObject.activeSelf);
        Assert.Equal("DISTDUTY 1", hud.DutyStartLabels[0].text);

        GameObject cop = GameObject.FindWithTag("Enemy");
        Assert.False(cop.GetComponent<CarMove>().enabled);
        Drive(200, 30);
        Assert.True(cop.GetComponent<CarMove>().enabled);
        Assert.Equal(player.transform.position.z + 70, cop.transform.position.z, 1);

        cop.GetComponent<EnemyHealth>().ModifyHealth(200);
        Frames(5);
        Assert.True(hud.Duties[1].Mark.activeSelf);
        Assert.False(hud.Duties[0].Mark.activeSelf);

        Drive(900, 5);
        Assert.True(hud.Duties[0].Mark.activeSelf);
        Assert.True(CareerModeStats.Instance.GetStat(0));
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerWon", 120));
    }

    [Fact]
    public void A_motors_goal_is_met_when_the_motor_is_destroyed()
    {
        CareerData m = Mission();
        m.Motors = 1;
        m.Enemies = new[] { Enemy("bike", 10), Enemy("cop", 10) };
        Race(m);
        Drive(20, 5);
        Assert.Equal("Destroy 0/1 Police Motors", hud.Duties[0].Label.text);

        Array.Find(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<DozdMoveMentAI>().type == EnemyVehichleData.Type.Car).GetComponent<EnemyHealth>().ModifyHealth(200);
        Frames(5);
        Assert.False(hud.Duties[0].Mark.activeSelf);

        Array.Find(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<DozdMoveMentAI>().type == EnemyVehichleData.Type.Motor).GetComponent<EnemyHealth>().ModifyHealth(200);
        Frames(5);
        Assert.Equal("Destroy 1/1 Police Motors", hud.Duties[0].Label.text);
        Assert.True(CareerModeStats.Instance.GetStat(0));
    }

    // The garage puts the chosen items on the car (CareerGarageUIManager.AddItemsToCar).
    static void HealthItems(GameObject car)
    {
        CareerItemsInGameManager items = car.AddComponent<CareerItemsInGameManager>();
        WantedItemsData saved = new WantedItemsData();
        saved.ExtraHealth = 3;
        items.data = saved;
        CareerExHealthItem health = car.AddComponent<CareerExHealthItem>();
        health.Amount = 2;
        health.IconSpriteName = "health";
        items.Items.Add(health);
    }

    [Fact]
    public void An_item_button_uses_one_charge_and_saves_the_count_left()
    {
        CareerData m = Mission();
        m.Dist = 1000;
        Race(m, CareerGameMode.wanted, HealthItems);
        ItemGameUI button = hud.Items[0];
        Assert.True(button.gameObject.activeSelf);
        Assert.Equal("health", button.Icon.spriteName);
        Assert.Equal("2", button.CountLabel.text);

        button.SendMessage("OnClick");
        Assert.Equal("2", button.CountLabel.text);
        Assert.Equal("HEALTH_WARNING", hud.WarningLabel.text);

        player.GetComponent<Health>().ModifyHealth(50);
        button.SendMessage("OnClick");
        Assert.Equal(70, player.GetComponent<Health>().health);
        Assert.Equal("1", button.CountLabel.text);
        CareerItemsInGameManager items = player.GetComponent<CareerItemsInGameManager>();
        Assert.True(RunUntil(() => (int)items.ReadFromFile<WantedItemsData>("WantedCareerData.data").ExtraHealth == 2));

        button.SendMessage("OnClick");
        Assert.Equal("0", button.CountLabel.text);
        Assert.False(button.GetComponent<UIButton>().isEnabled);
    }

    void Place(GameObject car, float ahead)
    {
        car.transform.position = new Vector3(car.transform.position.x, 0, player.transform.position.z + ahead);
    }

    void AssertLost(CareerModeStats.LoseReason reason)
    {
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerWon", 200));
        Assert.False(CareerModeStats.Instance.GetStat(0));
        Assert.Equal(reason, CareerModeStats.Instance.Reason);
    }

    [Fact]
    public void Slow_beside_an_enemy_fills_the_busting_meter_which_drains_otherwise()
    {
        CareerData m = Mission();
        m.Cars = 1;
        m.Enemies = new[] { Enemy("cop", 10) };
        Race(m, CareerGameMode.police);
        Drive(20, 30);
        GameObject cop = GameObject.FindWithTag("Enemy");
        Assert.NotNull(cop.GetComponent<EvadeAI>());
        Assert.False(hud.BustingObj.activeSelf);

        Place(cop, 5);
        Frames(60);
        Assert.True(hud.BustingObj.activeSelf);
        Assert.Equal(0.5f, hud.BustingProgress.value, 1);
        Assert.Equal("COP_LOSING", hud.BustingLocalize.key);

        Place(cop, 40);
        Frames(30);
        Assert.False(hud.BustingObj.activeSelf);
        Place(cop, 5);
        Frames(3);
        Assert.Equal(0.3f, hud.BustingProgress.value, 1);
        AssertLost(CareerModeStats.LoseReason.Busted);
    }

    [Fact]
    public void A_suspect_left_too_far_ahead_is_lost()
    {
        CareerData m = Mission();
        m.Cars = 1;
        m.Enemies = new[] { Enemy("cop", 10) };
        Race(m);
        Drive(20, 60);
        Assert.False(hud.BustingObj.activeSelf);

        Place(GameObject.FindWithTag("Enemy"), 160);
        Frames(5);
        Assert.True(hud.BustingObj.activeSelf);
        Assert.Equal("LOSING_SUSPECT", hud.BustingLocalize.key);
        AssertLost(CareerModeStats.LoseReason.LostTarget);
    }

    [Fact]
    public void On_a_hostage_level_coming_too_close_is_lost()
    {
        CareerData m = Mission();
        m.Dist = 1000;
        m.HostageLevel = true;
        m.Enemies = new[] { Enemy("cop", 10) };
        Race(m);
        Assert.Equal("PERSUIT 1", hud.DutyStartLabels[0].text);
        Drive(20, 60);
        Place(GameObject.FindWithTag("Enemy"), 10);
        Frames(5);
        Assert.Equal("SUSPECT_DETECTING", hud.BustingLocalize.key);
        AssertLost(CareerModeStats.LoseReason.SuspectDetectedYou);
    }

    [Fact]
    public void On_a_hostage_level_each_crash_costs_a_life_and_the_last_loses()
    {
        CareerData m = Mission();
        m.Dist = 1000;
        m.HostageLevel = true;
        m.LifesCount = 2;
        Race(m);
        Collider wall = new GameObject("Wall").AddComponent<BoxCollider>();
        Collider traffic = new GameObject("Traffic").AddComponent<BoxCollider>();
        traffic.tag = "Traffic";

        player.SendMessage("OnCollisionEnter", new Collision(wall, Vector3.forward));
        player.SendMessage("OnCollisionEnter", new Collision(traffic, Vector3.forward));
        player.SendMessage("OnCollisionEnter", new Collision(traffic, Vector3.forward));
        Frames(30);
        Assert.NotEqual("CareerWon", Application.loadedLevelName);
        player.SendMessage("OnCollisionEnter", new Collision(traffic, Vector3.forward));
        AssertLost(CareerModeStats.LoseReason.StarsEnded);
    }

    [Fact]
    public void A_player_without_health_loses_and_explodes()
    {
        CareerData m = Mission();
        m.Dist = 1000;
        Race(m);
        new GameObject("Camera").AddComponent<CameraFixed>();
        player.GetComponent<Health>().ModifyHealth(101);
        Frames(2);
        Assert.Equal(50000, player.transform.position.y);
        Assert.NotNull(GameObject.Find("Burned(Clone)"));
        AssertLost(CareerModeStats.LoseReason.None);
    }

    // The CareerWon level: the wave's stars, the reward and the retry and next buttons.
    static GameObject Result()
    {
        GameObject go = new GameObject("Result");
        go.AddComponent<AudioSource>();
        SaveWonData save = go.AddComponent<SaveWonData>();
        save.CreditGotLabel = new GameObject("Got").AddComponent<UILabel>();
        save.CreditTotalLabel = new GameObject("Total").AddComponent<UILabel>();
        save.IconSpr = new GameObject("Icon").AddComponent<UISprite>();
        for (int i = 0; i < 3; i++)
        {
            GameObject row = new GameObject("Check" + i);
            row.SetActive(false);
            CheckStar check = row.AddComponent<CheckStar>();
            check.Index = i;
            check.Label = row.AddComponent<UILabel>();
            check.Star = new GameObject("Star");
            check.Star.transform.SetParent(row.transform);
            ChangeCheckStarKey keys = row.AddComponent<ChangeCheckStarKey>();
            keys.NoramlKey = "TIME_STAR";
            keys.HostageKey = "LIFES_STAR";
            row.SetActive(true);
        }
        new GameObject("Perfect").AddComponent<PerfectPart>();
        return go;
    }

    [Fact]
    public void A_won_wave_saves_its_stars_and_reward_and_next_goes_to_the_level_selector()
    {
        GameManager.Instance.careerGameMode = CareerGameMode.police;
        GameManager.Instance.CareerModeWaveIndex = 6;
        CareerModeStats.Instance.SetCheck(0);
        CareerModeStats.Instance.SetCheck(2);
        SaveWonData save = Result().GetComponent<SaveWonData>();
        Frames(1);

        CareerSaveDataElement wave = null;
        Assert.True(RunUntil(() => (wave = save.ReadFromFile<CareerSaveData>("CopData.data").Elements?[6]) != null));
        Assert.True(wave.TaskDone && wave.Health && !wave.Time);
        Assert.True(GameObject.Find("Check0/Star").activeSelf);
        Assert.False(GameObject.Find("Check1").transform.Find("Star").gameObject.activeSelf);
        Assert.Equal("TIME_STAR", GameObject.Find("Check1").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("Perfect"));
        Assert.Equal("1580", save.CreditTotalLabel.text);
        Assert.True(RunUntil(() => save.CreditGotLabel.text == "600", 200));

        new GameObject("Next").AddComponent<NextRound>().SendMessage("OnClick");
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerCopLevelSelector"));
    }

    [Fact]
    public void A_lost_wave_shows_its_reason_and_retry_reloads_the_race()
    {
        CareerModeStats.Instance.Reason = CareerModeStats.LoseReason.Busted;
        GameObject go = new GameObject("Lose");
        go.SetActive(false);
        Lose lose = go.AddComponent<Lose>();
        lose.LoseLabel = go.AddComponent<UILabel>();
        GameObject won = new GameObject("WonParts");
        lose.DisableObjsOnLost = new[] { won };
        lose.EnableObjsOnLost = lose.CopEnabledObjs = lose.WantedEnabledObjs = new GameObject[0];
        lose.ReasonTexts = new[] { new Lose.KeyValue { Reason = CareerModeStats.LoseReason.Busted, LocalizationKey = "BUSTING" } };
        go.SetActive(true);
        Assert.False(won.activeSelf);
        Assert.Equal("BUSTING", lose.LoseLabel.text);

        new GameObject("Retry").AddComponent<RestartButton>();
        Frames(1);
        GameObject.Find("Retry").SendMessage("OnClick");
        Assert.True(RunUntil(() => Application.loadedLevelName == "TestLevel"));
    }
}
