/*
 * Builds the career race level and its result screens from bare GameObjects and checks how a
 * mission runs from start to finish. Race() sets the GameManager mode, fills a CarFactory with
 * player and enemy car data, then lets CareerJobs.SetUpEnemies and CarFactory.CreateCar make the
 * cars, with an optional garage step. It then adds the camera, traffic, countdown, HUD and a flow
 * or win manager, in that order. The factory, hud, flow and player fields hold that level for the
 * test body, which steers the run through Drive, Place, Frames and SendMessage. The tests then
 * assert on HUD text, CareerModeStats and the loaded level name.
 */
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
    /// <summary>
    /// Set by Race() for each test; the police-items test sets its Sos prefabs from inside the
    /// garage callback, after the level selector has already used this factory.
    /// </summary>
    CarFactory factory;
    InGameUIController hud;
    /// <summary>
    /// Null when Race runs with win, because a CareerWinManager is added instead; only the
    /// wanted-items test reads its timer.
    /// </summary>
    CareerFlowManager flow;
    /// <summary>
    /// The car CreateCar made from CarDatas[mission.PlayerCarIndex]; Drive and Place measure all
    /// positions from its z.
    /// </summary>
    GameObject player;

    // A car prefab as the factory expects it: CarMove, body, collider, health and the Body/Engine
    // place for its smoke; the player's has the combo counters the HUD reads.
    static GameObject CarPrefab(string path, bool enemy)
    {
        // canStop is set on every car, player and enemy alike, before the factory clones the
        // prefab.
        GameObject car = Vehicle(path);
        car.GetComponent<CarMove>().canStop = true;
        GameObject body = new GameObject("Body");
        body.transform.SetParent(car.transform);
        // Engine sits under Body so the Body/Engine path the comment above names exists for the
        // smoke.
        new GameObject("Engine").transform.SetParent(body.transform);
        // The seat AddCharacter fills; the fleeing-enemy test puts the player's gunner here by
        // this name.
        new GameObject("Character FR").transform.SetParent(body.transform);
        if (enemy)
        {
            // Enemies get EnemyHealth, which the tests damage with ModifyHealth; the player gets
            // Health instead.
            car.AddComponent<EnemyHealth>();
        }
        else
        {
            car.AddComponent<Health>();
            car.AddComponent<CollisionListener>();
            // Each controller sits on its own child GameObject under the car.
            new GameObject("OverTake").AddComponent<OverTakeController>().transform.SetParent(car.transform);
            new GameObject("ZicZac").AddComponent<ZicZacController>().transform.SetParent(car.transform);
        }
        return car;
    }

    static GameObject Vehicle(string path)
    {
        // Only the parts CarMove needs are added: a body, a collider and a linear speed curve from
        // (0,0) to (1,1) with an empty gear table.
        GameObject car = Engine.Prefab(path);
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        CarMove move = car.AddComponent<CarMove>();
        move.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        move.GearsData = new GearData[0];
        return car;
    }

    /// <summary>
    /// Fills one car data entry in place and returns the same object, so one call sets both the
    /// shared fields and the subtype's own ID or type set in the initializer.
    /// </summary>
    static T Data<T>(T car, string path, bool enemy) where T : CareerCarData
    {
        car.Prefab = CarPrefab(path, enemy);
        car.OnePiece = true;
        car.SmokePart = Engine.Prefab("Smoke");
        car.SmokePart.AddComponent<ParticleSystem>();
        // Burned keeps its Rigidbody; the destruction tests look for "Burned(Clone)" once a car's
        // health is gone.
        car.Burned = Engine.Prefab("Burned").AddComponent<Rigidbody>();
        car.ExplosionParticle = Engine.Prefab("Explosion");
        return car;
    }

    // A gunner as CarFactory.AddCharacter seats him: his body (first child, with the spine)
    // holds a rocket launcher; the rocket explodes around what it touches.
    static GameObject Gunner(string path, float damage)
    {
        // The prefab name decides the rocket's name below: "EnemyGunner" gives "EnemyGunnerRocket"
        // and "Gunner" gives "GunnerRocket". Hit() finds the right shot by that "(Clone)" name.
        GameObject gunner = Engine.Prefab(path);
        GameObject man = new GameObject("Man");
        man.transform.SetParent(gunner.transform);
        // The spine goes on the first child, which is where AddCharacter looks for the body.
        man.AddComponent<ChacacterSpine>();
        EnemyShot gun = new GameObject("Gun").AddComponent<EnemyShot>();
        gun.transform.SetParent(man.transform);
        // The rocket leaves from the gun's own transform.
        gun.BulletTransform = gun.transform;
        gun.IsProjectile = true;
        gun.Damage = damage;
        gun.BulletTrace = Engine.Prefab(path + "Rocket");
        gun.BulletTrace.AddComponent<Rigidbody>();
        Projectile rocket = gun.BulletTrace.AddComponent<Projectile>();
        // The blast radius; its explosion clone is named "Blast(Clone)", which the smoke test
        // counts.
        rocket.EffectRange = 30;
        rocket.ExploParticle = Engine.Prefab("Blast");
        return gunner;
    }

    static CareerData Mission()
    {
        // Starts with no enemies and a DesiredTime of 1, so each test sets only the goals and
        // enemies it checks.
        return new CareerData { Enemies = new EnemyVehichleData[0], DesiredTime = 1 };
    }

    static EnemyVehichleData Enemy(string id, int distToActive)
    {
        // Every enemy made here is a Car; tests that need a motor or copter set the type
        // themselves or pick a data ID whose entry has it.
        return new EnemyVehichleData { ID = id, DistToActive = distToActive, type = EnemyVehichleData.Type.Car };
    }

    // Builds the race level for the mission on the given side and runs its first frames; win runs
    // the mission with a CareerWinManager in place of the CareerFlowManager.
    void Race(CareerData mission, CareerGameMode mode = CareerGameMode.wanted, Action<GameObject> garage = null, bool win = false)
    {
        // Kept only as the last mission built; the tests read the mission they passed in.
        data = mission;
        GameManager.Instance.gameMode = GameMode.Career;
        GameManager.Instance.careerGameMode = mode;
        // Wave 0 is the first CareerData in the CareerJobs datas array set a few lines below.
        GameManager.Instance.CareerModeWaveIndex = 0;

        factory = new GameObject("CarFactory").AddComponent<CarFactory>();
        // Only one player car, so mission.PlayerCarIndex must stay 0.
        factory.CarDatas = new[] { Data(new CareerCarData(), "PlayerCar", false) };
        CareerEnemyCarData cop = Data(new CareerEnemyCarData { ID = "cop" }, "CopCar", true);
        CareerEnemyCarData bike = Data(new CareerEnemyCarData { ID = "bike", type = EnemyVehichleData.Type.Motor }, "CopBike", true);
        // Only the "gun" enemy carries a gunner, which deals 40 damage per rocket.
        CareerEnemyCarData gunCar = Data(new CareerEnemyCarData { ID = "gun", CharacterFRResource = Gunner("EnemyGunner", 40) }, "GunCar", true);
        // The SOS Venus is looked up by this ID when the police item calls it.
        CareerEnemyCarData venus = Data(new CareerEnemyCarData { ID = "venus_police_sos" }, "Venus", true);
        factory.EnemyCarDatas = new[] { cop, bike, gunCar, venus };
        new GameObject("CareerWin").AddComponent<CareerJobs>().datas = new[] { mission };
        // One frame lets the new components start before SetUpEnemies reads the mission.
        Frames(1);
        UnityEngine.Object.FindObjectOfType<CareerJobs>().SetUpEnemies();
        // The enemies are made first and the player car second, the order in which their real
        // scenes build them.
        player = factory.CreateCar(factory.CarDatas[mission.PlayerCarIndex]);
        // The garage points the enemies' drivers at the player's car (SetUpPlayerCar).
        foreach (DozdMoveMentAI ai in UnityEngine.Object.FindObjectsOfType<DozdMoveMentAI>())
            ai.Target = player.transform;
        // The garage callback runs after CreateCar, so it can add characters or items to the made
        // car, but before the HUD exists.
        if (garage != null)
            garage(player);

        new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
        GameObject traffic = new GameObject("Traffic");
        // The GameObject stays inactive while TrafficManager is added, so its pool size is already
        // 0 when Unity wakes it on SetActive(true); no traffic cars are made.
        traffic.SetActive(false);
        traffic.AddComponent<TrafficManager>().numberOfCarsInPool = 0;
        traffic.SetActive(true);
        new GameObject("Countdown").AddComponent<UILabel>().gameObject.AddComponent<CountdownAnimation>();
        // The HUD must exist before the flow manager is added, so the manager's start-up can show
        // the goals on it.
        hud = Hud();
        if (win)
            new GameObject("CareerFlow").AddComponent<CareerWinManager>();
        else
            flow = new GameObject("CareerFlow").AddComponent<CareerFlowManager>();
        // Two frames let the flow manager fill the duty rows before the test body asserts on them.
        Frames(2);
    }

    // The race HUD with a placeholder for each widget the scene would link, and its duty rows.
    static InGameUIController Hud()
    {
        GameObject go = new GameObject("HUD");
        // Unity does not wake components on an inactive GameObject, so every field below is filled
        // before the controller's Awake runs at the final SetActive(true).
        go.SetActive(false);
        InGameUIController hud = go.AddComponent<InGameUIController>();
        // Fills every public field by its type. UIWidget fields get a UILabel, GameObject fields
        // get an empty object named after the field, and each other non-abstract Component type
        // gets a new component of that type. Arrays and abstract types are skipped here and set by
        // hand below.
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
        // Seven duty rows, each hidden at first; the flow manager turns on one row per goal, so
        // with distance and cars goals rows 0 and 1 show and row 2 stays off.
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
        // Eight item buttons, each hidden until an item fills it; the wanted-items test uses all
        // eight.
        hud.Items = new ItemGameUI[8];
        for (int i = 0; i < 8; i++)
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
        // Moves the player straight along z without physics, then runs the frames, so the goals
        // and enemy activation see the new distance at once.
        Vector3 pos = player.transform.position;
        pos.z += meters;
        player.transform.position = pos;
        Frames(frames);
    }

    /// <summary>
    /// Dist 1000 with Cars 1 gives two goals. The cop has DistToActive 100: it stays stopped until
    /// the player drives 200 m, then the test expects it 70 m ahead. Destroying it marks the cars
    /// goal (row 1). Driving 900 m more, 1100 in all, marks the distance goal (row 0), sets stat 0
    /// and loads CareerWon within 120 frames.
    /// </summary>
    [Fact]
    public void A_mission_lists_its_goals_counts_them_and_is_won_into_CareerWon()
    {
        CareerData mission = Mission();
        mission.Dist = 1000;
        mission.Cars = 1;
        mission.Enemies = new[] { Enemy("cop", 100) };
        Race(mission);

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

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void A_motors_goal_is_met_when_the_motor_is_destroyed(bool win)
    {
        CareerData mission = Mission();
        mission.Motors = 1;
        mission.Enemies = new[] { Enemy("bike", 10), Enemy("cop", 10) };
        // Runs once with the flow manager and once with the win manager; both must count the goal
        // the same way.
        Race(mission, win: win);
        Drive(20, 5);
        Assert.Equal("Destroy 0/1 Police Motors", hud.Duties[0].Label.text);

        // Picks the car-type cop by its AI's type; destroying it must not move the motors goal.
        Array.Find(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<DozdMoveMentAI>().type == EnemyVehichleData.Type.Car).GetComponent<EnemyHealth>().ModifyHealth(200);
        Frames(5);
        Assert.False(hud.Duties[0].Mark.activeSelf);

        // Only the motor kill raises the count from 0/1 to 1/1.
        Array.Find(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<DozdMoveMentAI>().type == EnemyVehichleData.Type.Motor).GetComponent<EnemyHealth>().ModifyHealth(200);
        Frames(5);
        Assert.Equal("Destroy 1/1 Police Motors", hud.Duties[0].Label.text);
        Assert.True(CareerModeStats.Instance.GetStat(0));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Each_downed_copter_counts_and_a_spawned_copter_counts_by_its_live_health(bool win)
    {
        // Both copter entries share this one prefab, and its Destroy final job removes a copter
        // when its health is gone.
        GameObject copter = Engine.Prefab("EnemyCopter");
        copter.AddComponent<EnemyHealth>().finalJob = EnemyHealth.FinalJob.Destroy;
        CareerData mission = Mission();
        mission.WholeDamage = 25;
        mission.HeliCopters = 2;
        // The first copter appears at 10 m; the second only after a further 200 m drive.
        mission.Enemies = new[] { new EnemyVehichleData { DistToActive = 10, type = EnemyVehichleData.Type.Copter, Obj = copter },
            new EnemyVehichleData { DistToActive = 200, type = EnemyVehichleData.Type.Copter, Obj = copter } };
        Race(mission, win: win);
        Drive(20, 5);
        EnemyHealth first = UnityEngine.Object.FindObjectOfType<EnemyHealth>();
        // A 60-point hit is more than the mission's WholeDamage of 25, so the damage goal in row 0
        // is marked after one hit.
        first.ModifyHealth(60);
        Frames(5);
        Assert.True(hud.Duties[0].Mark.activeSelf);

        // A second hit on the same copter downs it; the test then drives on to spawn the second
        // one and destroys it with a 200-point hit, so the copter row reads "2 2".
        first.ModifyHealth(60);
        Frames(5);
        Drive(200, 5);
        UnityEngine.Object.FindObjectOfType<EnemyHealth>().ModifyHealth(200);
        Frames(5);
        Assert.Equal("COPTER_DEST_DUTY 2 2", hud.Duties[1].Label.text);
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerWon", 120));
        Assert.True(CareerModeStats.Instance.GetStat(0));
    }

    // The physics engine's contact of a rocket with a car.
    static void Hit(string rocket, GameObject car)
    {
        GameObject shot = null;
        Assert.True(RunUntil(() => (shot = GameObject.Find(rocket + "(Clone)")) != null, 60));
        shot.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
        Frames(1);
    }

    [Fact]
    public void A_fleeing_enemy_boosts_away_its_gunner_hits_the_player_and_the_players_gunner_blows_it_up()
    {
        CareerData mission = Mission();
        mission.Cars = 1;
        mission.Enemies = new[] { Enemy("gun", 10) };
        // In police mode the player's car gets its own gunner seated at "Character FR", aiming at
        // the Enemy and Scort tags with 300 damage per rocket.
        Race(mission, CareerGameMode.police, car => factory.AddCharacter(car, "Character FR", "Enemy,Scort", false, Gunner("Gunner", 300)));
        Drive(20, 5);
        GameObject enemy = GameObject.FindWithTag("Enemy");
        // In police mode the enemy's driver is an EvadeAI.
        Assert.IsType<EvadeAI>(enemy.GetComponent<DozdMoveMentAI>());

        // 10 m behind the player the fleeing enemy must fire its nitro within 60 frames.
        Place(enemy, -10);
        Assert.True(RunUntil(() => enemy.GetComponent<CarMove>().nitroInUse, 60));
        Hit("EnemyGunnerRocket", player);
        // The enemy rocket's 40 damage leaves the player hurt but alive.
        Assert.InRange(player.GetComponent<Health>().health, 1, 99);

        Place(enemy, 15);
        Hit("GunnerRocket", enemy);
        // One 300-damage rocket destroys the enemy: the test expects its car moved to y 50000, a
        // burned wreck in its place and the mission won.
        Assert.Equal(50000, enemy.transform.position.y);
        Assert.NotNull(GameObject.Find("Burned(Clone)"));
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerWon", 120));
        Assert.True(CareerModeStats.Instance.GetStat(0));
    }

    [Fact]
    public void A_chaser_takes_the_players_lane_only_when_close_and_an_escort_keeps_to_it_ahead()
    {
        CareerData mission = Mission();
        mission.Cars = 1;
        EnemyVehichleData escort = Enemy("cop", 10);
        // The escort is found below by the Scort tag, the chaser by the Enemy tag.
        escort.IsScort = true;
        mission.Enemies = new[] { Enemy("cop", 10), escort };
        Race(mission);
        // The player starts at x 5.8, in the lane the test expects as index 3.
        player.transform.position = new Vector3(5.8f, 0, 0);
        Drive(20, 30);
        DozdMoveMentAI chaser = GameObject.FindWithTag("Enemy").GetComponent<DozdMoveMentAI>();
        ScortAI guard = GameObject.FindWithTag("Scort").GetComponent<ScortAI>();
        // From 10 m and more away the chaser keeps lane 0, while the escort already holds lane 3
        // ahead and steers right (Steer > 0).
        Assert.Equal(0, chaser.LineIndex);
        Assert.Equal(3, guard.LineIndex);
        Assert.True(guard.controller.Steer > 0);

        // Within 5 m the chaser moves to lane 3 too.
        Place(chaser.gameObject, 5);
        Frames(10);
        Assert.Equal(3, chaser.LineIndex);
        Assert.True(chaser.controller.Steer > 0);
    }

    [Fact]
    public void A_gunner_aims_at_the_nearest_target_of_its_tags_in_its_arc_a_priority_tag_first()
    {
        // Exercises TargetFinder alone, without a race level.
        EnemyShot gun = new GameObject("Gun").AddComponent<EnemyShot>();
        TargetFinder finder = new GameObject("Seat").AddComponent<TargetFinder>();
        finder.TargetScript = gun;
        // A comma-separated tag list; the finder's target goes to TargetScript.
        finder.TargetTag = "Enemy,Copter";
        finder.Angle = 50;
        Func<string, float, Transform> target = (tag, z) =>
        {
            GameObject go = new GameObject(tag + z);
            go.tag = tag;
            go.transform.position = new Vector3(0, 0, z);
            return go.transform;
        };
        // Traffic at 5 m is not a listed tag and is passed over; the Enemy at -8 m is behind,
        // outside the 50-degree arc. That leaves the Enemy at 10 m as nearest over the Copter at
        // 40 m.
        target("Traffic", 5);
        target("Enemy", -8);
        Transform near = target("Enemy", 10);
        Transform copter = target("Copter", 40);
        Frames(3);
        Assert.Equal(near, gun.Target);

        // With a priority entry for Copter, the copter at 40 m wins over the nearer enemy.
        finder.Priority.Add("Copter", 1);
        Frames(3);
        Assert.Equal(copter, gun.Target);
    }

    // The garage puts the chosen items on the car (CareerGarageUIManager.AddItemsToCar).
    static void Fit(GameObject car, BaseCareerItemsData saved, int amount, params Type[] kinds)
    {
        CareerItemsInGameManager items = car.AddComponent<CareerItemsInGameManager>();
        items.data = saved;
        foreach (Type kind in kinds)
        {
            // Each item is a component on the car itself; its icon name is its type name, which
            // the button shows.
            CareerItemBase item = (CareerItemBase)car.AddComponent(kind);
            item.Amount = amount;
            item.IconSpriteName = kind.Name;
            items.Items.Add(item);
        }
    }

    [Fact]
    public void An_item_button_uses_one_charge_and_saves_the_count_left()
    {
        CareerData mission = Mission();
        mission.Dist = 1000;
        // The button starts with two charges while the saved data holds ExtraHealth 3.
        Race(mission, CareerGameMode.wanted, car => Fit(car, new WantedItemsData { ExtraHealth = 3 }, 2, typeof(CareerExHealthItem)));
        ItemGameUI button = hud.Items[0];
        Assert.True(button.gameObject.activeSelf);
        Assert.Equal("CareerExHealthItem", button.Icon.spriteName);
        Assert.Equal("2", button.CountLabel.text);

        // At full health a press spends nothing: the count stays 2 and the HUD shows
        // HEALTH_WARNING.
        button.SendMessage("OnClick");
        Assert.Equal("2", button.CountLabel.text);
        Assert.Equal("HEALTH_WARNING", hud.WarningLabel.text);

        // After a 50-point hit one press brings health to 70 and the button to 1, and the saved
        // ExtraHealth falls from 3 to 2.
        player.GetComponent<Health>().ModifyHealth(50);
        button.SendMessage("OnClick");
        Assert.Equal(70, player.GetComponent<Health>().health);
        Assert.Equal("1", button.CountLabel.text);
        CareerItemsInGameManager items = player.GetComponent<CareerItemsInGameManager>();
        Assert.True(RunUntil(() => (int)items.ReadFromFile<WantedItemsData>("WantedCareerData.data").ExtraHealth == 2));

        // The last charge takes the count to 0 and disables the button.
        button.SendMessage("OnClick");
        Assert.Equal("0", button.CountLabel.text);
        Assert.False(button.GetComponent<UIButton>().isEnabled);
    }

    // Presses each item's button in turn: it spends its one charge and does what effects[i] holds.
    void Press(params Func<bool>[] effects)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            // Each press must drop its button from one charge to 0 at once; its effect then has up
            // to 60 frames. A failure names the item by its icon sprite.
            hud.Items[i].SendMessage("OnClick");
            Assert.Equal("0", hud.Items[i].CountLabel.text);
            Assert.True(RunUntil(effects[i], 60), hud.Items[i].Icon.spriteName);
        }
    }

    [Fact]
    public void Each_wanted_item_spends_its_charge_on_its_effect()
    {
        // Prefabs the pins and electric items spawn, found later by their "(Clone)" names.
        Engine.Prefab("PinsObj").AddComponent<Pins>();
        Engine.Prefab("lightning").AddComponent<LightningController>();
        CareerData mission = Mission();
        mission.Dist = 1000;
        mission.Enemies = new[] { Enemy("cop", 10) };
        Race(mission, CareerGameMode.wanted, car => Fit(car, new WantedItemsData(), 1, typeof(CareerNit), typeof(CareerNitroX2PowerItem),
            typeof(CareerNitroX2CapacityItem), typeof(CareerPinsItem), typeof(CareerSmokeItem), typeof(CareerElectricItem), typeof(CareerDamageItem), typeof(CareerExTimeItem)));
        Drive(20, 30);
        GameObject cop = GameObject.FindWithTag("Enemy");
        // The cop is set 10 m ahead and left of the player, where the electric item can reach it;
        // the test expects that item to stop its AI and steer it left.
        cop.transform.position = new Vector3(-1.7f, 0, player.transform.position.z + 10);
        CarMove car = player.GetComponent<CarMove>();
        // The tank is lowered to 0.2 first so the refill item's move to 1 is seen.
        car.nitroVolume = 0.2f;
        // Kept to check the doubling of nitroPower and the halving of nitroUnitUsePerSec.
        float power = car.nitroPower, use = car.nitroUnitUsePerSec;
        // The time item must add more than 10 seconds to this reading.
        TimeSpan time = flow.timer;

        Press(() => car.nitroVolume == 1,
            () => car.nitroPower == power * 2 && hud.NitroPowerX2Object.activeSelf,
            () => car.nitroUnitUsePerSec == use / 2 && hud.NitroCapacityX2Object.activeSelf,
            () => GameObject.Find("PinsObj(Clone)").transform.position.z == player.transform.position.z,
            () => CareerSmokeItem.IsInUse && player.transform.Find("SmokeWhite(Clone)") != null,
            () => !cop.GetComponent<DozdMoveMentAI>().enabled && cop.GetComponent<CarMove>().Steer < 0,
            () => cop.GetComponent<EnemyHealth>().MultiPlier == 2 && hud.DamageX2Obj.activeSelf,
            () => flow.timer - time > TimeSpan.FromSeconds(10));

        // The pins are set off under the cop after the damage item has doubled its MultiPlier, and
        // the test expects 60 health left.
        GameObject.Find("PinsObj(Clone)").SendMessage("OnTriggerEnter", cop.GetComponent<Collider>());
        Assert.Equal(60, cop.GetComponent<EnemyHealth>().Health);
    }

    [Fact]
    public void The_electric_item_passes_over_a_destroyed_enemy_for_a_live_one()
    {
        Engine.Prefab("lightning").AddComponent<LightningController>();
        CareerData mission = Mission();
        mission.Dist = 1000;
        mission.Enemies = new[] { Enemy("cop", 10), Enemy("cop", 10) };
        Race(mission, CareerGameMode.wanted, car => Fit(car, new WantedItemsData(), 1, typeof(CareerElectricItem)));
        Drive(20, 30);
        GameObject[] cops = GameObject.FindGameObjectsWithTag("Enemy");
        Place(cops[0], 5);
        Place(cops[1], 15);
        // The first cop is removed when its health is gone, so the electric item must find the
        // second one at 15 m.
        cops[0].GetComponent<EnemyHealth>().finalJob = EnemyHealth.FinalJob.Destroy;
        cops[0].GetComponent<EnemyHealth>().ModifyHealth(200);
        Frames(1);

        Press(() => cops[1].GetComponent<ElectricJob>() != null);
    }

    [Fact]
    public void An_enemy_gunner_holds_fire_in_smoke_and_its_rocket_explodes_once()
    {
        CareerData mission = Mission();
        mission.Dist = 1000;
        mission.Enemies = new[] { Enemy("gun", 10) };
        Race(mission, CareerGameMode.wanted, car => Fit(car, new WantedItemsData(), 1, typeof(CareerSmokeItem)));
        Drive(20, 30);
        GameObject enemy = GameObject.FindWithTag("Enemy");
        // 15 m behind the player the enemy gunner fires.
        Place(enemy, -15);
        GameObject shot = null;
        Assert.True(RunUntil(() => (shot = GameObject.Find("EnemyGunnerRocket(Clone)")) != null, 60));
        // The same rocket touches the player and then a wall, but only one "Blast(Clone)" may
        // appear.
        shot.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        shot.SendMessage("OnTriggerEnter", new GameObject("Wall").AddComponent<BoxCollider>());
        Frames(1);
        Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType<GameObject>(), o => o.name == "Blast(Clone)"));

        Place(enemy, -15);
        // With the smoke item on, the rocket count taken here must not rise over the next 30
        // frames.
        hud.Items[0].SendMessage("OnClick");
        int rockets = UnityEngine.Object.FindObjectsOfType<Projectile>().Length;
        Frames(30);
        Assert.Equal(rockets, UnityEngine.Object.FindObjectsOfType<Projectile>().Length);
    }

    [Fact]
    public void A_stopped_enemy_touching_a_resting_body_takes_the_least_hit()
    {
        CareerData mission = Mission();
        mission.Cars = 1;
        // DistToActive 100 keeps the cop stopped, since the player never drives.
        mission.Enemies = new[] { Enemy("cop", 100) };
        Race(mission);
        GameObject cop = GameObject.FindWithTag("Enemy");
        Collider crate = new GameObject("Crate").AddComponent<BoxCollider>();
        crate.gameObject.AddComponent<Rigidbody>();

        // A contact with a resting crate and no relative velocity; the test expects 99.2 health,
        // read to three decimals.
        cop.SendMessage("OnCollisionEnter", new Collision(crate, Vector3.zero));
        Assert.Equal(99.2f, cop.GetComponent<EnemyHealth>().Health, 3);
    }

    // A helper the police call: its driver (an AI the SosController points at the nearest
    // enemy) and its gunner's seat.
    static GameObject Helper(string path)
    {
        // Gives the helper a movable car with its own AI and a TargetFinder seat.
        GameObject car = Vehicle(path);
        car.AddComponent<DozdMoveMentAI>();
        new GameObject("Seat").AddComponent<TargetFinder>().transform.SetParent(car.transform);
        return car;
    }

    [Fact]
    public void Each_police_item_spends_its_charge_on_its_roadblock_or_helper()
    {
        CareerData mission = Mission();
        mission.Cars = 1;
        mission.Enemies = new[] { Enemy("cop", 10) };
        // The Sos prefabs are set from the garage callback, after the factory has made the enemies
        // but before any item is pressed.
        Race(mission, CareerGameMode.police, car =>
        {
            factory.RahBandPrefab = Engine.Prefab("Roadblock");
            factory.SosMotorPrefab = Helper("SosMotor");
            factory.SosCopPrefab = Engine.Prefab("Copter");
            factory.SosCopPrefab.AddComponent<CopterAI>();
            factory.SosCopPrefab.AddComponent<CopterTargetFinder>();
            new GameObject("Seat").AddComponent<TargetFinder>().transform.SetParent(factory.SosCopPrefab.transform);
            Fit(car, new CopItemsData(), 1, typeof(CopItemRahBand), typeof(CopItemSosCopter), typeof(CopItemSosMotor), typeof(CopItemSosVenus));
        });
        Drive(20, 5);
        Transform enemy = GameObject.FindWithTag("Enemy").transform;
        // The enemy is set 30 m ahead, and the camera 10 m behind and 5 m above the player.
        Place(enemy.gameObject, 30);
        Camera.main.transform.position = new Vector3(0, 5, player.transform.position.z - 10);

        // Checks the items in button order: the roadblock 100 m ahead of the enemy, then a copter,
        // a motor and a Venus, each aimed at that enemy.
        Press(() => GameObject.Find("Roadblock(Clone)").transform.position.z == enemy.position.z + 100,
            () => GameObject.Find("Copter(Clone)").GetComponent<CopterAI>().Target == enemy,
            () => GameObject.Find("SosMotor(Clone)").GetComponent<DozdMoveMentAI>().Target == enemy,
            () => GameObject.Find("Venus(Clone)").GetComponent<DozdMoveMentAI>().Target == enemy);

        // The helper motor shows its health and, off screen, where it is.
        GameObject motor = GameObject.Find("SosMotor(Clone)");
        // A 30-point hit leaves the helper's health slider at 0.7.
        motor.GetComponent<EnemyHealth>().ModifyHealth(30);
        Frames(2);
        Assert.Equal(0.7f, motor.GetComponentInChildren<UnityEngine.UI.Slider>().value, 2);
        // The indicator for the motor is found by its Me transform; the test expects its label to
        // read "8".
        PosIndicator pointer = Array.Find(UnityEngine.Object.FindObjectsOfType<PosIndicator>(), p => p.Me == motor.transform);
        Assert.Equal("8", pointer.GetComponentInChildren<UILabel>().text);
    }

    void Place(GameObject car, float ahead)
    {
        // Keeps the car's lane (x) but sets y to 0 and z to the player's z plus the given metres.
        car.transform.position = new Vector3(car.transform.position.x, 0, player.transform.position.z + ahead);
    }

    void AssertLost(CareerModeStats.LoseReason reason)
    {
        // A lost mission still loads CareerWon, within 200 frames, but leaves stat 0 false and
        // records the reason.
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerWon", 200));
        Assert.False(CareerModeStats.Instance.GetStat(0));
        Assert.Equal(reason, CareerModeStats.Instance.Reason);
    }

    [Fact]
    public void Slow_beside_an_enemy_fills_the_busting_meter_which_drains_otherwise()
    {
        CareerData mission = Mission();
        mission.Cars = 1;
        mission.Enemies = new[] { Enemy("cop", 10) };
        // The police mode gives the cop an EvadeAI.
        Race(mission, CareerGameMode.police);
        Drive(20, 30);
        GameObject cop = GameObject.FindWithTag("Enemy");
        Assert.NotNull(cop.GetComponent<EvadeAI>());
        Assert.False(hud.BustingObj.activeSelf);

        // Held 5 m ahead for 60 frames, the meter shows and reads about 0.5, with the COP_LOSING
        // key.
        Place(cop, 5);
        Frames(60);
        Assert.True(hud.BustingObj.activeSelf);
        Assert.Equal(0.5f, hud.BustingProgress.value, 1);
        Assert.Equal("COP_LOSING", hud.BustingLocalize.key);

        // At 40 m the meter hides; coming back to 5 m for 3 frames, it reads about 0.3, so it
        // drained meanwhile.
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
        CareerData mission = Mission();
        mission.Cars = 1;
        mission.Enemies = new[] { Enemy("cop", 10) };
        Race(mission);
        Drive(20, 60);
        Assert.False(hud.BustingObj.activeSelf);

        // 160 m ahead the suspect counts as getting away.
        Place(GameObject.FindWithTag("Enemy"), 160);
        Frames(5);
        Assert.True(hud.BustingObj.activeSelf);
        Assert.Equal("LOSING_SUSPECT", hud.BustingLocalize.key);
        AssertLost(CareerModeStats.LoseReason.LostTarget);
    }

    [Fact]
    public void On_a_hostage_level_coming_too_close_is_lost()
    {
        CareerData mission = Mission();
        mission.Dist = 1000;
        mission.HostageLevel = true;
        mission.Enemies = new[] { Enemy("cop", 10) };
        Race(mission);
        // On a hostage level the start label shows a pursuit goal instead of the distance goal.
        Assert.Equal("PERSUIT 1", hud.DutyStartLabels[0].text);
        Drive(20, 60);
        // Coming within 10 m of the suspect gets the player seen.
        Place(GameObject.FindWithTag("Enemy"), 10);
        Frames(5);
        Assert.Equal("SUSPECT_DETECTING", hud.BustingLocalize.key);
        AssertLost(CareerModeStats.LoseReason.SuspectDetectedYou);
    }

    [Fact]
    public void On_a_hostage_level_each_crash_costs_a_life_and_the_last_loses()
    {
        CareerData mission = Mission();
        mission.Dist = 1000;
        mission.HostageLevel = true;
        // Two lives: one wall hit and two traffic hits, in that order, still leave the race going
        // after 30 frames, and the third traffic hit ends it with StarsEnded.
        mission.LifesCount = 2;
        Race(mission);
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
        CareerData mission = Mission();
        mission.Dist = 1000;
        Race(mission);
        // A CameraFixed is added for the player's death.
        new GameObject("Camera").AddComponent<CameraFixed>();
        // A 101-point hit leaves no health; the test expects the car moved to y 50000, a burned
        // wreck in its place and a loss with no reason set.
        player.GetComponent<Health>().ModifyHealth(101);
        Frames(2);
        Assert.Equal(50000, player.transform.position.y);
        Assert.NotNull(GameObject.Find("Burned(Clone)"));
        AssertLost(CareerModeStats.LoseReason.None);
    }

    // The CareerWon level: the wave's stars, the reward and the retry and next buttons.
    static GameObject Result()
    {
        // Rebuilds the CareerWon level's parts the SaveWonData reads.
        GameObject go = new GameObject("Result");
        go.AddComponent<AudioSource>();
        SaveWonData save = go.AddComponent<SaveWonData>();
        save.CreditGotLabel = new GameObject("Got").AddComponent<UILabel>();
        save.CreditTotalLabel = new GameObject("Total").AddComponent<UILabel>();
        save.IconSpr = new GameObject("Icon").AddComponent<UISprite>();
        for (int i = 0; i < 3; i++)
        {
            GameObject row = new GameObject("Check" + i);
            // Each row is filled while inactive, so its CheckStar and ChangeCheckStarKey wake with
            // Index, Label, Star and their keys already set.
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
        // The perfect part; with only two of three checks met, the test expects it gone.
        new GameObject("Perfect").AddComponent<PerfectPart>();
        return go;
    }

    [Fact]
    public void A_won_wave_saves_its_stars_and_reward_and_next_goes_to_the_level_selector()
    {
        GameManager.Instance.careerGameMode = CareerGameMode.police;
        // Wave 6 in police mode; checks 0 and 2 set give TaskDone and Health but not Time.
        GameManager.Instance.CareerModeWaveIndex = 6;
        CareerModeStats.Instance.SetCheck(0);
        CareerModeStats.Instance.SetCheck(2);
        SaveWonData save = Result().GetComponent<SaveWonData>();
        Frames(1);

        CareerSaveDataElement wave = null;
        // The save is written asynchronously, so the test polls until element 6 of CopData.data
        // reads back.
        Assert.True(RunUntil(() => (wave = save.ReadFromFile<CareerSaveData>("CopData.data").Elements?[6]) != null));
        Assert.True(wave.TaskDone && wave.Health && !wave.Time);
        Assert.True(GameObject.Find("Check0/Star").activeSelf);
        Assert.False(GameObject.Find("Check1").transform.Find("Star").gameObject.activeSelf);
        Assert.Equal("TIME_STAR", GameObject.Find("Check1").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("Perfect"));
        // The total shows 1580 at once, while the gained-credit label counts up to 600 over up to
        // 200 frames.
        Assert.Equal("1580", save.CreditTotalLabel.text);
        Assert.True(RunUntil(() => save.CreditGotLabel.text == "600", 200));

        // Next leads to the police level selector.
        new GameObject("Next").AddComponent<NextRound>().SendMessage("OnClick");
        Assert.True(RunUntil(() => Application.loadedLevelName == "CareerCopLevelSelector"));
    }

    [Fact]
    public void A_lost_wave_shows_its_reason_and_retry_reloads_the_race()
    {
        CareerModeStats.Instance.Reason = CareerModeStats.LoseReason.Busted;
        GameObject go = new GameObject("Lose");
        // The Lose component is filled while inactive, so its start-up reads the reason keys and
        // object lists when SetActive(true) runs.
        go.SetActive(false);
        Lose lose = go.AddComponent<Lose>();
        lose.LoseLabel = go.AddComponent<UILabel>();
        GameObject won = new GameObject("WonParts");
        lose.DisableObjsOnLost = new[] { won };
        // All three lists share one empty array, so only the won parts change.
        lose.EnableObjsOnLost = lose.CopEnabledObjs = lose.WantedEnabledObjs = new GameObject[0];
        // Only the Busted reason has a key, which the label shows.
        lose.ReasonTexts = new[] { new Lose.KeyValue { Reason = CareerModeStats.LoseReason.Busted, LocalizationKey = "BUSTING" } };
        go.SetActive(true);
        Assert.False(won.activeSelf);
        Assert.Equal("BUSTING", lose.LoseLabel.text);

        new GameObject("Retry").AddComponent<RestartButton>();
        Frames(1);
        GameObject.Find("Retry").SendMessage("OnClick");
        // Retry loads the level the test run started in, "TestLevel".
        Assert.True(RunUntil(() => Application.loadedLevelName == "TestLevel"));
    }
}
