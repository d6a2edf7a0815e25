/*
 * Runs one career level. Start loads the level's CareerData, fills the duty HUD, and starts
 * UpdateFlow repeating every UpdateTime seconds. Each tick, UpdateStatus recounts enemy health and
 * counts and sets a bit in Tasks for each goal met. Goals set to -1 in the data get their bit at
 * start and so count as met. Once every bit is set the level is won. Until then, each tick counts
 * the timer down, spawns enemies and obstacles by the player's z, and runs the DistanceLoseBase
 * losing rules. HasWon and Lost latch, and both outcomes load the "CareerWon" scene after a delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class CareerFlowManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. GetFlowManager searches the scene instead of reading this field.
    /// </summary>
    public static CareerFlowManager Instance { get { return instance; } }

    public enum TaskStatues
    {
        /// <summary>
        /// None must stay 0. IsWon and UpdateStatus skip index 0 of Enum.GetValues, which lists
        /// the values sorted, so None comes first.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each goal has its own bit, so Tasks can hold any mix of goals already met.
        /// </summary>
        Distance = 1 << 0,
        CloseTakes = 1 << 1,
        ZicZacs = 1 << 2,
        WholeDamage = 1 << 3,
        Cars = 1 << 4,
        HeliCopters = 1 << 5,
        Motors = 1 << 6
    }

    /// <summary>
    /// Starts as an empty delegate, so the spawn methods call it without a null check.
    /// </summary>
    public Action OnSosSpawn = () => { };
    /// <summary>
    /// Gets the health of each spawned copter and never removes it. Its Count is the number of
    /// copters spawned so far, and destroyed copters show up as null entries.
    /// </summary>
    private List<EnemyHealth> HeliHealths = new List<EnemyHealth>();
    /// <summary>
    /// Holds one bit for each goal that is met or not required for this level. Bits are only added,
    /// never cleared.
    /// </summary>
    public TaskStatues Tasks;
    /// <summary>
    /// Lives left on a hostage level. UIInit loads it from data.LifesCount and OnPlayerCollision
    /// lowers it.
    /// </summary>
    private safeInt HostageLives = 0;

    /// <summary>
    /// Serves as the repeat interval of UpdateFlow, the step taken off the timer, and the time step
    /// passed to each DistanceLoseBase.
    /// </summary>
    const float UpdateTime = 0.1f;

    /// <summary>
    /// Negative infinity lets the very first collision pass the 0.7 s cooldown.
    /// </summary>
    private float LastHitTime = float.NegativeInfinity;

    [System.NonSerialized]
    [HideInInspector]
    public System.TimeSpan timer;
    public UILabel TimeLabel;
    public UIProgressBar EnemyHealthBar;
    public Action OnEnemySpawn;
    /// <summary>
    /// 100 for each non-escort enemy in the level data. It divides current health in
    /// CheckWholeDamage and UpdateEnemyBar.
    /// </summary>
    float initialEnemyHealth;
    int InitialEnemyCount;

    Transform Player;
    float InitialPlayerZ;

    static CareerFlowManager instance = null;

    CareerData data;
    bool HasWon;
    DutyUI[] Duties;
    Dictionary<TaskStatues, int> IndexToDuty;
    bool[] EnemiesCreated;
    /// <summary>
    /// Non-escort enemies not yet spawned. Each one counts as 100 health and one living enemy until
    /// it spawns and its real health takes over.
    /// </summary>
    int EnemyUntouched;
    bool[] ObstaclesCreated;
    /// <summary>
    /// Filled once, on the first UpdateStatus, from objects tagged Enemy at that moment, and never
    /// refreshed afterwards.
    /// </summary>
    GameObject[] enemies;
    UILabel[] DutiesStart;

    float CurrentEnemyWholeHealth;
    int MaxHelicopterCount;
    int CurrentCopterCount;
    int MotorsDestroyed;

    bool Lost;

    GameObject BustingUIObj;
    UIProgressBar BustingProgress;
    CarMove PlayerCarMove;
    /// <summary>
    /// Smallest absolute z gap between the player and an active enemy car. The Max field below
    /// holds how far the enemy furthest ahead leads the player, or 0.
    /// </summary>
    float MinDistWithEnemy;
    float MaxDistanceWithEnemy;

    /// <summary>
    /// Every TaskStatues value in ascending order, with None at index 0.
    /// </summary>
    TaskStatues[] TaskValues;

    UILocalize bustingLocalize;

    LifeUIController lifeUIcontroller;

    /// <summary>
    /// Pointer prefab that ActivateEnemyCar attaches to each non-escort car it spawns.
    /// </summary>
    GameObject EnemyPointerPrefab;

    /// <summary>
    /// Losing rules checked in array order. UpdateProgressiveLosing stops at the first rule that
    /// reports active.
    /// </summary>
    DistanceLoseBase[] DistanceLoses;

    public static CareerFlowManager GetFlowManager()
    {
        return GameObject.FindObjectOfType<CareerFlowManager>();
    }

    void Awake()
    {
        instance = this;


    }
    // Use this for initialization
    void Start()
    {
        EnemyPointerPrefab = Resources.Load<GameObject>("SuspectPointer");

        // UIInit must run next, because it loads data and the duty HUD that everything after it
        // reads.
        Player = GameObject.FindWithTag("Player").transform;
        UIInit();
        // Read after UIInit has loaded data. The order of this array drives both IsWon and
        // UpdateStatus.
        TaskValues = (TaskStatues[])Enum.GetValues(typeof(TaskStatues));
        // Wanted mode uses the suspect-losing rule, and adds HostageLogic on hostage levels. Other
        // modes use BustingLogic.
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            if (data.HostageLevel)
            {
                DistanceLoses = new DistanceLoseBase[2] { new LosingSuspectLogic(57), new HostageLogic() };
            }
            else
            {

                DistanceLoses = new DistanceLoseBase[1] { new LosingSuspectLogic(150f) };
            }
        }
        else
        {
            DistanceLoses = new DistanceLoseBase[1] { new BustingLogic() };
        }

        // SetUpObstacles checks the same null condition before it indexes ObstaclesCreated.
        if (data.Obstacles != null)
        {
            ObstaclesCreated = new bool[data.Obstacles.Length];
        }

        timer = TimeSpan.FromMinutes(data.DesiredTime);
        if (data.Enemies != null)
        {
            EnemiesCreated = new bool[data.Enemies.Length];
        }
        EnemyUntouched = 0;
        // Escorts are left out of the count. With 4 enemies, one of them an escort, EnemyUntouched
        // is 3 and initialEnemyHealth is 300.
        for (int i = 0; i < data.Enemies.Length; i++)
        {
            if (!data.Enemies[i].IsScort)
            {
                EnemyUntouched++;
            }
        }

        // This local array shadows the enemies field. UpdateEnemyBar is registered only on the
        // EnemyHealth objects present now.
        EnemyHealth[] enemies = GameObject.FindObjectsOfType<EnemyHealth>();
        InitialEnemyCount = EnemyUntouched;
        initialEnemyHealth = InitialEnemyCount * 100;
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].Register(UpdateEnemyBar);
        }
        // Game over through the player's Health uses the 3 s overload.
        Player.GetComponent<Health>().RegisterOnGameOver(OnGameOver);
        PlayerCarMove = Player.GetComponent<CarMove>();
        InitialPlayerZ = Player.position.z;
        IndexToDuty = new Dictionary<TaskStatues, int>();
        // CheckWinInit fills IndexToDuty, so the dictionary must be created first.
        CheckWinInit();
        GenerateStartUpObj();
        // The items the garage put on the car get their buttons in the race HUD.
        CareerItemsInGameManager items = Player.GetComponent<CareerItemsInGameManager>();
        if (items != null)
        {
            items.Init();
        }
    }

    void OnDestroy()
    {
        // The collision handler is registered only on hostage levels, in UIInit.
        if (Player != null)
        {
            Player.GetComponent<CollisionListener>().UnRegister(OnPlayerCollision);
        }
    }

    /// <summary>
    /// Caches HUD references from InGameUIController and selects the busting label key for the
    /// mode. It loads this level's CareerData by the wave index from CareerJobs on the "CareerWin"
    /// object. On hostage levels it sets up the life HUD and listens for player collisions. Then it
    /// shows the tip and duty popup and starts the repeating UpdateFlow.
    /// </summary>
    private void UIInit()
    {
        InGameUIController controller = GameObject.FindObjectOfType<InGameUIController>();
        Duties = controller.Duties;
        this.TimeLabel = controller.TimerLabel;
        this.EnemyHealthBar = controller.EnemyHealthProgress;
        DutiesStart = controller.DutyStartLabels;
        BustingUIObj = controller.BustingObj;
        BustingProgress = controller.BustingProgress;
        bustingLocalize = controller.BustingLocalize;

        if (bustingLocalize != null)
        {
            bustingLocalize.key = GameManager.Instance.careerGameMode == CareerGameMode.wanted ? "BUSTING" : "COP_LOSING";
            bustingLocalize.OnLocalize();
        }
        else
        {
            Debug.LogError("Assign the BustingLocalize to InGameUIController");
        }

        int index = GameManager.Instance.CareerModeWaveIndex;
        data = GameObject.Find("CareerWin").GetComponent<CareerJobs>().datas[index];


        lifeUIcontroller = controller.LifeUIController;
        if (data.HostageLevel)
        {
            controller.LifeUIController.Init(data.LifesCount);
            HostageLives = data.LifesCount;

            // The life HUD gets alpha 0 before Show.
            controller.LifeUIController.SetAlpha(0f);
            controller.LifeUIController.Show();
        }

        if (data.HostageLevel)
        {
            Player.GetComponent<CollisionListener>().Register(OnPlayerCollision);
        }

        if (!string.IsNullOrEmpty(data.KEY_TO_LOCALIZATION))
        {
            if (Localization.dictionary.ContainsKey(data.KEY_TO_LOCALIZATION))
            {
                controller.Tip.text = Localization.dictionary[data.KEY_TO_LOCALIZATION][Localization.languageIndex];
            }
            else
            {
                Debug.LogError("Key Not found: " + data.KEY_TO_LOCALIZATION);
            }

        }
        controller.DutyStartPopUp.Show();
        // The method name given to InvokeRepeating comes from the UpdateFlow delegate. The first
        // call has no delay and later calls come every UpdateTime seconds.
        InvokeRepeating(ReflectionHelper.GetFunctionName(new Action(UpdateFlow)), 0f, UpdateTime);
    }

    void OnPlayerCollision(Collision collision)
    {
        // Collisions within 0.7 s of the last counted hit are ignored. Collisions with anything
        // not tagged Traffic or Enemy never move LastHitTime.
        if (Time.time > LastHitTime + 0.7f)
        {
            if (!collision.collider.CompareTag("Traffic") && !collision.collider.CompareTag("Enemy"))
            {
                return;
            }
            LastHitTime = Time.time;
            HostageLives--;

            lifeUIcontroller.RemoveALife(0.25f);
            lifeUIcontroller.Show();

            // Losing the last life ends the level after 1 s with reason StarsEnded.
            if (HostageLives <= 0)
            {
                OnGameOver(1f, CareerModeStats.LoseReason.StarsEnded);
            }
        }
    }

    void OnGameOver()
    {
        // Callback for the player's Health: a 3 s delay and reason None.
        OnGameOver(3f);
    }

    void OnGameOver(float DelayForLost, CareerModeStats.LoseReason reason = CareerModeStats.LoseReason.None)
    {
        // Any call after a win or a first loss is ignored. The game ends right away, and the
        // results scene loads after the delay.
        if (!HasWon && !Lost)
        {
            Lost = true;
            CareerModeStats.Instance.Reset();
            CareerModeStats.Instance.SetTimer(timer);
            CareerModeStats.Instance.Reason = reason;
            Invoke("LoadGameOverScene", DelayForLost);
            GameManager.Instance.EndGame();
        }
    }

    void LoadGameOverScene()
    {
        // The same scene is loaded on a loss here and on a win in OnWon.
        LevelChange.LoadLevelAsync("CareerWon", true, false);
    }

    void GenerateStartUpObj()
    {
        // Each prefab listed in GeneratedObjs is spawned once, at level start.
        for (int i = 0; data.GeneratedObjs != null && i < data.GeneratedObjs.Length; i++)
        {
            GameObject.Instantiate(data.GeneratedObjs[i]);
        }
    }

    /// <summary>
    /// Goals are walked in enum order. A -1 target marks the goal as met. Any other target takes
    /// the next free duty slot, so used slots are packed from 0 and IndexToDuty maps each goal to
    /// its slot. Duties and DutiesStart need at least as many entries as goals in use.
    /// </summary>
    void CheckWinInit()
    {
        Tasks = TaskStatues.None;
        int StartIndex = 0;
        if (data.Dist == -1)
        {
            Tasks |= TaskStatues.Distance;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Go {0} Meters", data.Dist));

            string text = Localization.dictionary["DISTDUTY"][Localization.languageIndex];
            if (data.HostageLevel)
            {
                text = Localization.dictionary["PERSUIT"][Localization.languageIndex];
            }
            // Dist is in meters and shown in kilometers, for example 2500 shows as 2.5.
            DutiesStart[StartIndex].text = string.Format(text, data.Dist / 1000);

            IndexToDuty.Add(TaskStatues.Distance, StartIndex);
            StartIndex++;

        }

        if (data.CloseTakes == -1)
        {
            Tasks |= TaskStatues.CloseTakes;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Do {0} CloseTakes", data.CloseTakes));

            string text = Localization.dictionary["CLOSEDUTY"][Localization.languageIndex];
            // The start popup needs only the target. Removing "{1}" and "/" lets this format
            // string, also used for "current/target" progress in SetCloseText, take one argument.
            text = text.Replace("{1}", string.Empty);
            text = text.Replace("/", string.Empty);
            DutiesStart[StartIndex].text = string.Format(text, data.CloseTakes);
            IndexToDuty.Add(TaskStatues.CloseTakes, StartIndex);
            StartIndex++;
        }

        if (data.ZicZacs == -1)
        {
            Tasks |= TaskStatues.ZicZacs;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Do {0} ZicZacs", data.ZicZacs));
            DutiesStart[StartIndex].text = string.Format("Do {0} ZicZacs", data.ZicZacs);
            IndexToDuty.Add(TaskStatues.ZicZacs, StartIndex);
            StartIndex++;
        }

        if (data.WholeDamage == -1)
        {
            Tasks |= TaskStatues.WholeDamage;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Damage Polices {0}%", data.WholeDamage));
            string text = Localization.dictionary["WHOLDE_DAMAGE_DUTY"][Localization.languageIndex];
            DutiesStart[StartIndex].text = string.Format(text, data.WholeDamage);
            IndexToDuty.Add(TaskStatues.WholeDamage, StartIndex);
            StartIndex++;
        }

        if (data.Cars == -1)
        {
            Tasks |= TaskStatues.Cars;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Destroy {0} Police Cars", data.Cars));

            // The car goal text key depends on the career mode. SetCarsText uses the same choice.
            string key = GameManager.Instance.careerGameMode == CareerGameMode.wanted ? "CAR_DEST_DUTY" : "DESTORY_DOZD_CAR";
            string text = Localization.dictionary[key][Localization.languageIndex];
            text = text.Replace("{1}", string.Empty);
            text = text.Replace("/", string.Empty);
            DutiesStart[StartIndex].text = string.Format(text, data.Cars);
            IndexToDuty.Add(TaskStatues.Cars, StartIndex);
            StartIndex++;
        }

        if (data.HeliCopters == -1)
        {
            Tasks |= TaskStatues.HeliCopters;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Destroy {0} Police HeliCopters", data.HeliCopters));

            string text = Localization.dictionary["COPTER_DEST_DUTY"][Localization.languageIndex];
            text = text.Replace("{1}", string.Empty);
            text = text.Replace("/", string.Empty);
            DutiesStart[StartIndex].text = string.Format(text, data.HeliCopters);
            IndexToDuty.Add(TaskStatues.HeliCopters, StartIndex);
            StartIndex++;
        }

        if (data.Motors == -1)
        {
            Tasks |= TaskStatues.Motors;
        }
        else
        {
            Duties[StartIndex].gameObject.SetActive(true);
            Duties[StartIndex].SetMarkState(false);
            Duties[StartIndex].SetText(string.Format("Destroy {0} Police Motors", data.Motors));
            DutiesStart[StartIndex].text = string.Format("Destroy {0} Police Motors", data.Motors);
            IndexToDuty.Add(TaskStatues.Motors, StartIndex);
            StartIndex++;
        }
    }

    bool IsWon()
    {

        // Starts at 1 to skip None. Returns true only when every goal bit is set.
        for (int i = 1; i < TaskValues.Length; i++)
        {

            if ((Tasks & TaskValues[i]) == 0)
            {
                return false;
            }
        }
        return true;
    }

    bool CheckDist()
    {
        // Distance is measured along z from the player's start, and the test is strictly greater.
        return (Player.position.z - InitialPlayerZ) > data.Dist;
    }

    bool CheckCloseTakes()
    {
        return ScoreManager.Instance.currentClassicStat.OverTakeAmount >= data.CloseTakes;
    }


    bool CheckZiczacs()
    {
        return ScoreManager.Instance.currentClassicStat.ZicZacAmount >= data.ZicZacs;
    }

    bool CheckWholeDamage(float CurHealth)
    {
        // With initialEnemyHealth 300 and WholeDamage 40, total health must fall below 60%, that
        // is below 180.
        return ((CurHealth / initialEnemyHealth) * 100f) < (100 - data.WholeDamage);
    }

    bool CheckCarDestroyed(int EnemiesCount)
    {
        // EnemiesCount is unspawned placeholders plus living active cars and copters. With 5
        // initial, 1 unspawned and 2 alive, 5 - 3 = 2 are counted as destroyed. A copter's death
        // also raises this difference.
        return (InitialEnemyCount - EnemiesCount) >= data.Cars;
    }

    bool CheckCopter()
    {
        // Copters spawned so far minus those alive now, so each destroyed copter counts even when
        // it falls before the next one spawns.
        return (MaxHelicopterCount - CurrentCopterCount) >= data.HeliCopters;
    }

    void SetDistText(int index)
    {

        string text = Localization.dictionary["DISTDUTY"][Localization.languageIndex];
        if (data.HostageLevel)
        {
            text = Localization.dictionary["PERSUIT"][Localization.languageIndex];
        }
        Duties[index].SetText(string.Format(text, data.Dist / 1000));
    }

    void SetCloseText(int index)
    {

        string text = Localization.dictionary["CLOSEDUTY"][Localization.languageIndex];
        // The format gets current close takes and target. The start popup's copy had "{1}"
        // removed.
        Duties[index].SetText(string.Format(text, ScoreManager.Instance.currentClassicStat.OverTakeAmount, data.CloseTakes));
    }

    void SetZicZacText(int index)
    {
        Duties[index].SetText(string.Format("Do {0}/{1} ZicZacs", ScoreManager.Instance.currentClassicStat.ZicZacAmount, data.ZicZacs));
    }

    void SetCarsText(int index, int EnemiesCount)
    {

        string key = GameManager.Instance.careerGameMode == CareerGameMode.wanted ? "CAR_DEST_DUTY" : "DESTORY_DOZD_CAR";
        string text = Localization.dictionary[key][Localization.languageIndex];
        Duties[index].SetText(string.Format(text, InitialEnemyCount - EnemiesCount, data.Cars));
    }

    void SetCopterText(int index)
    {

        string text = Localization.dictionary["COPTER_DEST_DUTY"][Localization.languageIndex];
        Duties[index].SetText(string.Format(text, (MaxHelicopterCount - CurrentCopterCount), data.HeliCopters));
    }

    void SetWholeDamageText(int index)
    {

        string text = Localization.dictionary["WHOLDE_DAMAGE_DUTY"][Localization.languageIndex];
        // Shows only the target percentage, not current progress.
        Duties[index].SetText(string.Format(text, data.WholeDamage));
    }

    /// <summary>
    /// Recomputes enemy counts, health and distances from scratch, then checks each goal not yet
    /// met. It refreshes the goal's duty text and tick, and sets the goal's bit once its check
    /// passes.
    /// </summary>
    void UpdateStatus()
    {
        if (enemies == null)
        {
            enemies = GameObject.FindGameObjectsWithTag("Enemy");
        }
        int EnemiesCount = EnemyUntouched;
        // Starts with 100 for each unspawned non-escort enemy. With 2 unspawned, the total starts
        // at 200 before live health is added.
        CurrentEnemyWholeHealth = EnemyUntouched * 100;
        MinDistWithEnemy = float.PositiveInfinity;
        MaxDistanceWithEnemy = 0f;
        MotorsDestroyed = 0;
        for (int i = 0; i < enemies.Length; i++)
        {

            // Destroyed Unity objects compare equal to null, so they drop out here.
            if (enemies[i] == null) continue;
            CarMove move = enemies[i].GetComponent<CarMove>();
            // Motors are enemy cars whose AI type is Motor; one at zero health counts as destroyed.
            DozdMoveMentAI ai = enemies[i].GetComponent<DozdMoveMentAI>();
            // Runs before the enabled check, so a disabled Motor at zero health still counts. The
            // count is rebuilt each tick.
            if (ai != null && ai.type == EnemyVehichleData.Type.Motor && enemies[i].GetComponent<EnemyHealth>().Health <= 0)
            {
                MotorsDestroyed++;
            }

            // Only enemies with an enabled CarMove count toward distance, living count and health.
            if (move == null || move.enabled == false) continue;

            MinDistWithEnemy = Mathf.Min(MinDistWithEnemy, Mathf.Abs(Player.position.z - enemies[i].transform.position.z));
            // Enemy z minus player z, so enemies behind the player add nothing, since the floor is
            // 0.
            MaxDistanceWithEnemy = Mathf.Max(MaxDistanceWithEnemy, -(Player.position.z - enemies[i].transform.position.z));
            float health = enemies[i].GetComponent<EnemyHealth>().Health;
            if (health > 0)
            {
                EnemiesCount++;
            }
            CurrentEnemyWholeHealth += Mathf.Max(health, 0f);

        }

        CurrentCopterCount = 0;


        for (int i = 0; HeliHealths != null && i < HeliHealths.Count; i++)
        {
            if (HeliHealths[i] == null) continue;
            CurrentCopterCount++;
            if (HeliHealths[i].Health > 0)
            {
                EnemiesCount++;
            }
            // Copter health adds to the same total as cars, so copters count toward WholeDamage.
            CurrentEnemyWholeHealth += Mathf.Max(HeliHealths[i].Health, 0f);
        }
        if (HeliHealths != null)
        {
            MaxHelicopterCount = HeliHealths.Count;
        }
        else CurrentCopterCount = 0;


        for (int i = 1; i < TaskValues.Length; i++)
        {

            // Goals already met, or not required, are skipped, so their duty text stops updating.
            if ((TaskValues[i] & Tasks) != 0)
            {
                continue;
            }
            bool Result = false;
            switch (TaskValues[i])
            {
                case TaskStatues.Distance:
                    Result = CheckDist();
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        SetDistText(index);
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }
                    }
                    break;

                case TaskStatues.CloseTakes:
                    Result = CheckCloseTakes();
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        SetCloseText(index);
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }

                    }
                    break;

                case TaskStatues.ZicZacs:
                    Result = CheckZiczacs();
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        SetZicZacText(index);
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }

                    }
                    break;

                case TaskStatues.WholeDamage:
                    Result = CheckWholeDamage(CurrentEnemyWholeHealth);
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        SetWholeDamageText(index);
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }

                    }
                    break;

                case TaskStatues.Cars:
                    Result = CheckCarDestroyed(EnemiesCount);
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        SetCarsText(index, EnemiesCount);
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }

                    }
                    break;

                case TaskStatues.HeliCopters:
                    Result = CheckCopter();
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        SetCopterText(index);
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }

                    }
                    break;

                case TaskStatues.Motors:
                    Result = MotorsDestroyed >= data.Motors;
                    if (IndexToDuty.ContainsKey(TaskValues[i]))
                    {
                        int index = IndexToDuty[TaskValues[i]];
                        Duties[index].SetText(string.Format("Destroy {0}/{1} Police Motors", MotorsDestroyed, data.Motors));
                        if (Result)
                        {
                            Duties[index].SetMarkState(true);
                        }

                    }
                    break;
            }

            if (Result)
            {
                Tasks |= TaskValues[i];
            }
        }
    }

    /// <summary>
    /// Health bar callback for EnemyHealth. It uses the same 100-per-unspawned rule, divided by
    /// initialEnemyHealth.
    /// </summary>
    void UpdateEnemyBar()
    {
        // Same placeholder and CarMove filter as UpdateStatus, but this method reads the enemies
        // field without filling it.
        float health = EnemyUntouched * 100;
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] == null)
            {
                continue;
            }
            CarMove move = enemies[i].GetComponent<CarMove>();

            if (move == null || !move.enabled) continue;

            health += Mathf.Max(enemies[i].GetComponent<EnemyHealth>().Health, 0f);
        }

        // Copters are looked up by tag here, while UpdateStatus uses HeliHealths. Both count
        // copter health on top of the car total.
        GameObject[] copters = GameObject.FindGameObjectsWithTag("Copter");
        for (int i = 0; copters != null && i < copters.Length; i++)
        {
            if (copters[i] == null) continue;
            EnemyHealth copterHealth = copters[i].GetComponent<EnemyHealth>();
            if (copterHealth == null) continue;
            health += Mathf.Max(copterHealth.Health, 0f);
        }


        // With initialEnemyHealth 300 and 150 health left, the bar shows 0.5.
        EnemyHealthBar.value = health / initialEnemyHealth;
    }

    /// <summary>
    /// Runs once, since UpdateFlow checks HasWon. Check 0 is always given. Check 1 needs no lives
    /// lost on a hostage level, or time left on the timer otherwise. Check 2 needs the player's
    /// health at 50 or more. The results scene loads after 2 s.
    /// </summary>
    void OnWon()
    {
        HasWon = true;
        ScoreManager.Instance.SaveAndResetClassicParams();
        CareerModeStats.Instance.Reset();
        CareerModeStats.Instance.SetCheck(0);
        if (data.HostageLevel)
        {
            if (data.LifesCount == HostageLives)
            {
                CareerModeStats.Instance.SetCheck(1);
            }
        }
        else if (timer.Minutes > 0 || timer.Seconds > 0)
        {
            CareerModeStats.Instance.SetCheck(1);
        }

        if (Player.GetComponent<Health>().health >= 50)
        {
            CareerModeStats.Instance.SetCheck(2);
        }
        CareerModeStats.Instance.SetTimer(timer);

        Invoke("LoadGameOverScene", 2f);
    }


    /// <summary>
    /// Lane x positions, shared by all instances and set on first use.
    /// </summary>
    static float[] lines = null;
    /// <summary>
    /// Tries the lanes in order. In each lane it tests a capsule of radius 2 along z, spanning the
    /// car's half length plus 1 on each side, and returns the first lane with no collider. With
    /// extents.z 2 the capsule runs from z-3 to z+3. If every lane is blocked, the last lane is
    /// used.
    /// </summary>
    float GetFreeX(Vector3 pos, Bounds size)
    {
        if (lines == null)
        {
            lines = new float[] { -5.8f, -1.7f, 1.7f, 5.8f };
        }

        for (int i = 0; i < lines.Length; i++)
        {
            pos.x = lines[i];
            if (!Physics.CheckCapsule(pos - (size.extents.z + 1f) * Vector3.forward, pos + (size.extents.z + 1f) * Vector3.forward, 2f))
            {
                return lines[i];
            }
        }
        return lines[lines.Length - 1];
    }

    void ActivateEnemyCar(EnemyVehichleData EnemyData)
    {
        GameObject car = EnemyData.Obj;
        if (!EnemyData.IsScort)
        {
            GameObject pointer = GameObject.Instantiate(EnemyPointerPrefab);
            pointer.transform.SetParent(car.transform);
            pointer.transform.localPosition = Vector3.zero;
            pointer.transform.localScale = Vector3.one;
        }

        // The car is moved 30 behind the player, or 70 ahead in wanted mode, into a free lane.
        Vector3 pos = EnemyData.Obj.transform.position;
        pos.z = Player.position.z - 30;
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            pos.z = Player.position.z + 70;
        }

        pos.y = 0f;
        pos.x = GetFreeX(pos, car.GetComponent<BoxCollider>().bounds);
        EnemyData.Obj.transform.position = pos;
        float activeDelay = 0f;
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            activeDelay = .6f;
        }
        // Wanted mode activates the car after 0.6 s, other modes at once.
        GameManagerAgent.SetEnemyAdtiveState(car, true, activeDelay);

        if (!EnemyData.IsScort)
        {
            // The car's live health now counts in UpdateStatus, so its placeholder is dropped.
            EnemyUntouched--;
        }
        if (OnEnemySpawn != null)
        {
            OnEnemySpawn();
        }
    }

    void InstantiateCopter(EnemyVehichleData EnemyData)
    {
        // A new copter is created from Obj as a prefab, unlike cars, which are moved and activated
        // in place.
        GameObject copter = SpawnCopter(EnemyData.Obj);
        HeliHealths.Add(copter.GetComponent<EnemyHealth>());
        if (!EnemyData.IsScort)
        {
            // This copter now counts through its live health, so its placeholder 100 is removed.
            EnemyUntouched--;
        }

        if (OnEnemySpawn != null)
        {
            OnEnemySpawn();
        }
    }

    void ActivateEnemies()
    {
        // Each enemy spawns once, as soon as the player has gone further than DistToActive from
        // the start z. Types other than Car and Copter are marked as created without spawning.
        for (int i = 0; i < EnemiesCreated.Length; i++)
        {
            if (EnemiesCreated[i]) continue;
            if ((Player.position.z - InitialPlayerZ) > data.Enemies[i].DistToActive)
            {
                switch (data.Enemies[i].type)
                {
                    case EnemyVehichleData.Type.Car:
                        ActivateEnemyCar(data.Enemies[i]);
                        break;

                    case EnemyVehichleData.Type.Copter:
                        InstantiateCopter(data.Enemies[i]);
                        break;
                }
                EnemiesCreated[i] = true;
            }
        }
    }

    void SetUpObstacles()
    {
        for (int i = 0; data.Obstacles != null && i < data.Obstacles.Length; i++)
        {

            if (!ObstaclesCreated[i])
            {

                // Unlike enemy spawning, this compares absolute z: an obstacle spawns once the
                // player is within 50 of its z, or past it.
                if (data.Obstacles[i].DistToInstantiate - Player.position.z < 50)
                {
                    RaycastHit[] results = null;
                    float CarRadius = 0.57f;
                    Vector3 pos = new Vector3(5.8f - CarRadius, 0, data.Obstacles[i].DistToInstantiate);
                    // The sweep runs from the right lane edge to the left lane edge, each 0.57
                    // inside the outer lanes. That gives length 10.46.
                    float length = -5.8f + CarRadius - pos.x;
                    length = Math.Abs(length);
                    results = Physics.SphereCastAll(pos, CarRadius, Vector3.left, length);
                    for (int j = 0; results != null && j < results.Length; j++)
                    {

                        if (results[j].transform.root.CompareTag("Traffic"))
                        {
                            // Traffic in the obstacle's row is asked to remove itself before the
                            // obstacle is placed at x 0.
                            results[j].collider.GetComponent<TrafficAI>().RemoveIfNotVisibel();
                        }
                    }
                    GameObject.Instantiate(data.Obstacles[i].ObjToInstance, Vector3.forward * data.Obstacles[i].DistToInstantiate, Quaternion.identity);
                    ObstaclesCreated[i] = true;
                }
            }
        }
    }


    void UpdateProgressiveLosing()
    {
        bool IsActive = false;
        for (int i = 0; i < DistanceLoses.Length; i++)
        {

            // The first rule that reports active drives the HUD, and later rules are not updated
            // that tick. A rule that reports game over ends the level after 0.5 s with its own
            // reason.
            if (DistanceLoses[i].Update(MinDistWithEnemy, MaxDistanceWithEnemy, PlayerCarMove.CurrentPercentOfSpeed, UpdateTime))
            {
                IsActive = true;
                if (DistanceLoses[i].IsGameOver)
                {
                    OnGameOver(0.5f, DistanceLoses[i].ReasonForLost);
                }
                DistanceLoses[i].UpdateUI(BustingProgress, bustingLocalize);
                break;
            }
        }

        if (IsActive)
        {
            BustingUIObj.SetActive(true);
        }
        else
        {
            BustingUIObj.SetActive(false);
        }
    }

    void UpdateFlow()
    {
        // After a loss nothing updates. After a win the method returns before the timer, spawning
        // and losing rules.
        if (Lost)
        {
            return;
        }
        UpdateStatus();

        if (IsWon())
        {
            if (!HasWon)
            {
                OnWon();
            }
            return;
        }

        // The timer only counts down while the level is neither won nor lost.
        timer -= TimeSpan.FromSeconds(UpdateTime);
        TimeLabel.text = timer.ToMinutesString();

        ActivateEnemies();

        SetUpObstacles();

        UpdateProgressiveLosing();
    }


    public void SpawnSos(GameObject sos)//Not a Copter
    {
        // Moves an existing object 8 behind the player in the player's lane, tags it SOS and
        // activates it after 0.7 s.
        Vector3 pos = sos.transform.position;
        pos.z = Player.position.z - 8f;
        pos.y = 0;
        pos.x = Player.position.x;
        sos.transform.position = pos;
        sos.tag = "SOS";
        GameManagerAgent.SetEnemyAdtiveState(sos, true, 0.7f);
        OnSosSpawn();
    }

    public GameObject SpawnMotorSos(GameObject MotorPrefab)//Not a Copter
    {
        Vector3 pos = Vector3.zero;
        pos.z = Player.position.z - 8f;
        pos.y = 0;
        // The motor spawns 3 units off the player's x, toward x 0.
        if (Player.position.x > 0)
        {
            pos.x = Player.position.x - 3;
        }
        else
        {
            pos.x = Player.position.x + 3;
        }

        GameObject motor = GameObject.Instantiate(MotorPrefab, pos, Quaternion.identity) as GameObject;

        motor.transform.position = pos;
        motor.tag = "SOS";
        GameManagerAgent.SetEnemyAdtiveState(motor, true, 0.7f);
        OnSosSpawn();
        return motor;
    }

    public GameObject SpawnCopter(GameObject copterPrefab)
    {
        GameObject copter = GameObject.Instantiate(copterPrefab);
        // Copters spawn 40 behind the player at x 2.1. The "Copter" tag is what UpdateEnemyBar
        // searches for. Copter spawns also fire OnSosSpawn.
        copter.transform.position = new Vector3(2.1f, 0f, Player.position.z - 40);
        copter.tag = "Copter";
        OnSosSpawn();
        return copter;
    }

    public bool IsHostageLevel()
    {
        // data is loaded in UIInit during Start, so this is valid only after Start.
        return data.HostageLevel;
    }

}
