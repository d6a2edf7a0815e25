/*
 * Runs a career-mode wave. At Start it loads the wave's goal data, builds the duty list, and hooks
 * the player game-over and enemy-health callbacks. Each frame, Update recounts enemies, latches
 * any goal that has been met, ticks the timer, activates enemies and obstacles by distance, and
 * fills a busting meter. The seven goals share the Wins array, and IndexToDuty maps each required
 * goal to a packed duty UI slot. Winning or losing stores stats in CareerModeStats and loads the
 * result scene after DelayForLost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One obstacle prefab and the world z where it is placed; SetUpObstacles spawns it once the player
/// comes within 50 units of that z.
/// </summary>
[Serializable]
public class ObstacleData
{
    public GameObject ObjToInstance;
    public float DistToInstantiate=500;
}
public class CareerWinManager : MonoBehaviour
{
    /// <summary>
    /// Goal and spawn settings for this wave, picked from CareerJobs by GameManager's wave index in
    /// Start; every check reads from it.
    /// </summary>
    private CareerData data;

    /// <summary>
    /// Time left, starting at DesiredTime minutes and lowered by each frame's delta; it can go
    /// below zero, and it is stored in CareerModeStats on a win or a loss.
    /// </summary>
    [HideInInspector]
    public TimeSpan timer;



    public UILabel TimeLabel;
    public UIProgressBar EnemyHealthBar;
    /// <summary>
    /// Invoked only when a helicopter is instantiated; car activations do not raise it.
    /// </summary>
    public Action OnEnemySpawn;
    

    /// <summary>
    /// Full health of the wave, counted as 100 per entry in data.Enemies, so 3 enemies give 300; it
    /// is the denominator for the health bar and the damage goal.
    /// </summary>
    private float initialEnemyHealth;
    private int InitialEnemyCount;
    private Transform Player; 
    private float InitialPlayerZ;
    /// <summary>
    /// One latched flag per goal, by index: 0 distance, 1 close takes, 2 zigzags, 3 whole damage, 4
    /// cars, 5 helicopters, 6 motors. The switch in UpdateStatus relies on this order and length.
    /// </summary>
    public bool[] Wins = new bool[7];
    private bool HasWon;

    private DutyUI[] Duties;

    /// <summary>
    /// Maps a goal index to the Duties slot showing it; goals set to -1 have no entry, so no text
    /// is updated for them.
    /// </summary>
    private Dictionary<int, int> IndexToDuty;
    /// <summary>
    /// Parallel to data.Enemies; an entry is set once it has been handled, so ActivateEnemies skips
    /// it afterwards.
    /// </summary>
    private bool[] EnemiesCreated;
    /// <summary>
    /// Enemies not yet activated; each still counts as a living enemy with 100 health in the status
    /// and bar totals.
    /// </summary>
    int EnemyUntouched;
    bool[] ObstaclesCreated;

    /// <summary>
    /// Objects tagged Enemy, looked up on the first UpdateStatus and reused; objects tagged later
    /// are not in it.
    /// </summary>
    GameObject[] enemies;

    UILabel[] DutiesStart;

    private float CurrentEnemyWholeHealth;
    /// <summary>
    /// Helicopters spawned so far, equal to HeliHealths.Count because destroyed entries stay in
    /// that list as null.
    /// </summary>
    int MaxHelicopterCount;
    int CurrentCopterCount;
    int MotorsDestroyed;

    private List<EnemyHealth> HeliHealths = new List<EnemyHealth>();

   
    private bool Lost;

    /// <summary>
    /// Searches the scene on every call and gives null when no active instance exists.
    /// </summary>
    public static CareerWinManager GetWinManager()
    {
        return FindObjectOfType<CareerWinManager>();
    }


    // Use this for initialization
    void Start() {
        // The UI references must be set before CheckWinInit, which writes into Duties and
        // DutiesStart.
        InGameUIController inGameUIController = FindObjectOfType<InGameUIController>();
        Duties = inGameUIController.Duties;
        TimeLabel = inGameUIController.TimerLabel;
        EnemyHealthBar = inGameUIController.EnemyHealthProgress;
        DutiesStart = inGameUIController.DutyStartLabels;
        BustingUIObj = inGameUIController.BustingObj;
        BustingProgress = inGameUIController.BustingProgress;

        int  waveIndex=GameManager.Instance.CareerModeWaveIndex;

        // The wave index selects an entry in the CareerWin object's CareerJobs list; an index
        // outside that list throws here.
        data = GameObject.Find("CareerWin").GetComponent<CareerJobs>().datas[waveIndex];
        // A missing key is only logged, and the tip keeps whatever text it already held.
        if (!string.IsNullOrEmpty(data.KEY_TO_LOCALIZATION))
        {
            if (Localization.dictionary.ContainsKey(data.KEY_TO_LOCALIZATION))
            {
                inGameUIController.Tip.text = Localization.dictionary[data.KEY_TO_LOCALIZATION][Localization.languageIndex];
            }
            else
                Debug.LogError("Key Not found: " + data.KEY_TO_LOCALIZATION);

        }
        inGameUIController.DutyStartPopUp.Show();

        if (data.Obstacles != null)
        {
            ObstaclesCreated = new bool[data.Obstacles.Length];
        }

        timer = TimeSpan.FromMinutes(data.DesiredTime);
        if (data.Enemies != null)
        {
            EnemiesCreated = new bool[data.Enemies.Length];
        }


        // Every enemy starts untouched and is assumed to hold 100 health, so 4 enemies give a wave
        // total of 400.
        EnemyUntouched = data.Enemies.Length;
        EnemyHealth[] enemyHealths = FindObjectsOfType<EnemyHealth>();
        InitialEnemyCount = data.Enemies.Length;
        initialEnemyHealth = (data.Enemies.Length) * 100;
        // Only EnemyHealth components that exist at Start receive the bar callback.
        foreach (EnemyHealth health in enemyHealths)
        {
            health.Register(UpdateEnemyBar);
        }

        
        Player = GameObject.FindWithTag("Player").transform;
        // Losing comes through this callback or through UpdateBusting, and both paths end in
        // OnGameOver.
        Player.GetComponent<Health>().RegisterOnGameOver(OnGameOver);
        PlayerCarMove = Player.GetComponent<CarMove>();
        InitialPlayerZ = Player.position.z;


        
        // IndexToDuty must exist before CheckWinInit fills it.
        IndexToDuty = new Dictionary<int, int>();
        CheckWinInit();
        
        GenerateStartUpObj();
    }

    /// <summary>
    /// Ignored after a win, so a late death cannot overturn it. Setting Lost stops Update, so the
    /// busting meter cannot call this again, and the scene loads after DelayForLost seconds.
    /// </summary>
    private void OnGameOver()
    {
        if (!HasWon)
        {
            Lost = true;
            CareerModeStats.Instance.Reset();
            CareerModeStats.Instance.SetTimer(timer);
            Invoke("LoadGameOverScene", DelayForLost);
        }
    }

    private void LoadGameOverScene()
    {
        // OnGameOver and OnWon both schedule this same scene load.
        LevelChange.LoadLevelAsync("CareerWon",true,false);
    }

    private void GenerateStartUpObj()
    {
        // Extra objects listed for the wave are spawned once, at their prefab's own position.
        for (int i = 0; data.GeneratedObjs != null && i < data.GeneratedObjs.Length; i++)
        {
            Instantiate(data.GeneratedObjs[i]);
        }
    }

    /// <summary>
    /// A goal set to -1 is not required and is marked won at once. Each required goal takes the
    /// next free Duties slot, so the slots stay packed. For example, with only CloseTakes and Cars
    /// set, CloseTakes uses slot 0 and Cars uses slot 1, and IndexToDuty maps 1 to 0 and 4 to 1.
    /// Duties and DutiesStart need at least as many entries as there are required goals.
    /// </summary>
    private void CheckWinInit()
    {
        int index = 0;

        if (data.Dist==-1)
        {
            Wins[0] = true;
        }
        else
        {
            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Go {0} Meters", data.Dist));

            // The start label shows the distance divided by 1000, so 2500 becomes 2.5.
            string text = Localization.dictionary["DISTDUTY"][Localization.languageIndex];

          DutiesStart[index].text=  string.Format(text, data.Dist / 1000f);
            

            IndexToDuty.Add(0, index);
            index++;
        }

        if (data.CloseTakes == -1)
        {
            Wins[1] = true;
        }
        else
        {

            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Do {0} CloseTakes", data.CloseTakes));

            string text = Localization.dictionary["CLOSEDUTY"][Localization.languageIndex];
            // Removing the {1} placeholder and every slash lets the template, later formatted with
            // current and target values, be formatted with the target alone.
            text = text.Replace("{1}", string.Empty);
            text = text.Replace("/", string.Empty);




            DutiesStart[index].text = string.Format(text, data.CloseTakes);
            IndexToDuty.Add(1, index);
            index++;
        }




        if (data.ZicZacs == -1)
        {
            Wins[2] = true;
        }
        else
        {
            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Do {0} ZicZacs", data.ZicZacs));



            // The zigzag and motor goals use fixed English text instead of localized keys.
            DutiesStart[index].text =string.Format("Do {0} ZicZacs", data.ZicZacs);
            IndexToDuty.Add(2, index);
            index++;
        }

        if (data.WholeDamage == -1)
        {
            Wins[3] = true;
        }
        else
        {
            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Damage Polices {0}%", data.WholeDamage));

            string text = Localization.dictionary["WHOLDE_DAMAGE_DUTY"][Localization.languageIndex];
            DutiesStart[index].text = string.Format(text, data.WholeDamage);
            IndexToDuty.Add(3, index);
            index++;
        }

        if (data.Cars == -1)
        {
            Wins[4] = true;
        }
        else
        {
            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Destroy {0} Police Cars", data.Cars));

            string text = Localization.dictionary["CAR_DEST_DUTY"][Localization.languageIndex];
            text = text.Replace("{1}", string.Empty);
            text = text.Replace("/", string.Empty);
            DutiesStart[index].text = string.Format(text, data.Cars);
            IndexToDuty.Add(4, index);
            index++;
        }

        if (data.HeliCopters == -1)
        {
            Wins[5] = true;
        }
        else
        {
            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Destroy {0} Police HeliCopters", data.HeliCopters));

            string text = Localization.dictionary["COPTER_DEST_DUTY"][Localization.languageIndex];
            text = text.Replace("{1}", string.Empty);
            text = text.Replace("/", string.Empty);
            DutiesStart[index].text = string.Format(text,data.HeliCopters);
            IndexToDuty.Add(5, index);
            index++;
        }

        if (data.Motors == -1)
        {
            Wins[6] = true;
        }
        else
        {
            Duties[index].gameObject.SetActive(true);
            Duties[index].SetMarkState(false);
            Duties[index].SetText(string.Format("Destroy {0} Police Motors", data.Motors));


            DutiesStart[index].text = string.Format("Destroy {0} Police Motors", data.Motors);
            IndexToDuty.Add(6, index);
            index++;
        }




    }

    /// <summary>
    /// True only when all seven flags are set, whether or not each goal was required.
    /// </summary>
    private bool IsWon()
    {
        int len = Wins.Length;
        for (int i = 0; i < len; ++i)
        {
            if (!Wins[i])
                return false;
        }
        return true;
    }



    private bool CheckDist()
    {
        // Distance is measured along z from the start position and must strictly exceed the goal.
        return Player.position.z - InitialPlayerZ > data.Dist;
    }

    private bool CheckCloseTakes()
    {
        return ScoreManager.Instance.currentClassicStat.OverTakeAmount >= data.CloseTakes;
    }

    private bool CheckZiczacs()
    {
        return ScoreManager.Instance.currentClassicStat.ZicZacAmount >= data.ZicZacs;
    }

    /// <summary>
    /// Met when remaining health, as a percentage of the wave total, drops below 100 minus the
    /// goal. With a total of 300 and a goal of 40, health must fall below 60%, that is under 180.
    /// </summary>
    private bool CheckWholeDamage(float CurHealth)
    {
        return ((CurHealth / initialEnemyHealth) * 100f) < (100 - data.WholeDamage);
    }

    /// <summary>
    /// EnemiesCount includes untouched enemies, active cars with an enabled CarMove and live
    /// helicopters, so every other enemy counts as destroyed. For example, 5 enemies with 1
    /// untouched, 2 active and no helicopters give 2 destroyed.
    /// </summary>
    private bool CheckCarDestroyed(int EnemiesCount)
    {
        return InitialEnemyCount - EnemiesCount >= data.Cars;
    }

    private bool CheckCopter()
    {
        // Destroyed helicopters are the count spawned so far minus the count alive now, so one
        // killed before the next spawns still counts.
        return MaxHelicopterCount - CurrentCopterCount >= data.HeliCopters;
    }

    /// <summary>
    /// Shows only the goal, not progress, using the same division by 1000 as the start label.
    /// </summary>
    private void SetDistText(int index)
    {

        string text = Localization.dictionary["DISTDUTY"][Localization.languageIndex];

        Duties[index].SetText(string.Format(text, data.Dist / 1000f));
    }

    private void SetCloseText(int index)
    {
        string text = Localization.dictionary["CLOSEDUTY"][Localization.languageIndex];


        // Argument {0} is the current count and {1} is the target.
        Duties[index].SetText(string.Format(text, ScoreManager.Instance.currentClassicStat.OverTakeAmount, data.CloseTakes));
    }

    private void SetZicZacText(int index)
    {
        Duties[index].SetText(string.Format("Do {0}/{1} ZicZacs", ScoreManager.Instance.currentClassicStat.ZicZacAmount, data.ZicZacs));
    }
    private void SetCarsText(int index, int EnemiesCount)
    {
        string text = Localization.dictionary["CAR_DEST_DUTY"][Localization.languageIndex];


        Duties[index].SetText(string.Format(text, InitialEnemyCount - EnemiesCount, data.Cars));
    }
    private void SetCopterText(int index)
    {
        string text = Localization.dictionary["COPTER_DEST_DUTY"][Localization.languageIndex];


        Duties[index].SetText(string.Format(text, MaxHelicopterCount - CurrentCopterCount,data.HeliCopters));
    }

    private void SetWholeDamageText(int index)
    {

        string text = Localization.dictionary["WHOLDE_DAMAGE_DUTY"][Localization.languageIndex];
      

        // Shows only the target percentage, not the damage dealt so far.
        Duties[index].SetText(string.Format(text, data.WholeDamage));
    }



    /// <summary>
    /// Recounts enemies from scratch each frame, then re-evaluates each goal not yet met and
    /// refreshes its duty text. A met goal is never checked again, so its flag and text stay as
    /// they were when it was met. MinDistWithEnemy is also refreshed here for UpdateBusting later
    /// in the same frame.
    /// </summary>
    private void UpdateStatus()
    {
        if(enemies==null)
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        int EnemiesCount = EnemyUntouched;

        // Untouched enemies add 100 each, and live enemies add their current health in the loops
        // below.
        CurrentEnemyWholeHealth = EnemyUntouched*100;

        // It stays infinite when no active car is found, which keeps the busting condition false.
        MinDistWithEnemy = float.PositiveInfinity;
        MotorsDestroyed = 0;
        for (int i = 0; i < enemies.Length; ++i)
        {
            // Destroyed Unity objects compare equal to null and are skipped.
            if (enemies[i] == null)
                continue;
            CarMove move = enemies[i].GetComponent<CarMove>();
            // Motors are enemy cars whose AI type is Motor; one at zero health counts as destroyed.
            DozdMoveMentAI ai = enemies[i].GetComponent<DozdMoveMentAI>();
            if (ai != null && ai.type == EnemyVehichleData.Type.Motor && enemies[i].GetComponent<EnemyHealth>().Health <= 0)
                MotorsDestroyed++;
            // Enemies without an enabled CarMove add nothing to the count or the health total, so
            // CheckCarDestroyed treats them as destroyed.
            if (move == null || !move.enabled)
                continue;

            // The distance to the nearest active car is measured along z only.
            MinDistWithEnemy = Mathf.Min(MinDistWithEnemy, Mathf.Abs(Player.position.z - enemies[i].transform.position.z));



            EnemiesCount++;
            // Negative health is clamped to 0, so overkill cannot push the total lower.
            CurrentEnemyWholeHealth += Mathf.Max(enemies[i].GetComponent<EnemyHealth>().Health, 0);
        }

        CurrentCopterCount = 0;
        // A destroyed helicopter leaves a null entry, which is skipped, so only live helicopters
        // add to the counts and health.
        for (int i = 0; HeliHealths != null && i < HeliHealths.Count; i++)
        {
            if (HeliHealths[i] == null)
            {
                continue;
            }
            CurrentCopterCount++;
            EnemiesCount++;
            CurrentEnemyWholeHealth += Mathf.Max(HeliHealths[i].Health, 0);
        }

        if (HeliHealths != null)
            MaxHelicopterCount = HeliHealths.Count;
        else
            CurrentCopterCount = 0;


        for (int i = 0; i < Wins.Length; i++)
        {
            if (!Wins[i])
            {
                switch (i)
                {
                    case 0:
                        Wins[i] = CheckDist();

                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            SetDistText(index);
                            if (Wins[i])
                                Duties[index].SetMarkState(true);
                        }
                        break;
                    case 1:
                        Wins[i] = CheckCloseTakes();

                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            SetCloseText(index);
                            if (Wins[i])
                                Duties[index].SetMarkState(true);
                        }
                        break;
                    case 2:
                        Wins[i] = CheckZiczacs();
                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            SetZicZacText(index);
                            if (Wins[i])
                                Duties[index].SetMarkState(true);
                        }
                        break;
                    case 3:
                        Wins[i] = CheckWholeDamage(CurrentEnemyWholeHealth);

                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            SetWholeDamageText(index);
                            if (Wins[i])
                                Duties[index].SetMarkState(true);
                        }
                        break;
                    case 4:
                        Wins[i] = CheckCarDestroyed(EnemiesCount);


                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            SetCarsText(index, EnemiesCount);
                            if (Wins[i])
                                Duties[index].SetMarkState(true);

                        }
                        break;
                    case 5:
                        Wins[i] = CheckCopter();

                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            SetCopterText(index);
                            if (Wins[i])
                                Duties[index].SetMarkState(true);
                        }
                        break;
                    case 6:
                        // MotorsDestroyed is rebuilt each frame from motor enemies at zero health
                        // or below.
                        Wins[i] = MotorsDestroyed >= data.Motors;

                        if (IndexToDuty.ContainsKey(i))
                        {
                            int index = IndexToDuty[i];
                            Duties[index].SetText(string.Format("Destroy {0}/{1} Police Motors", MotorsDestroyed, data.Motors));
                            if (Wins[i])
                                Duties[index].SetMarkState(true);
                        }
                        break;

                }

            }
        }
    }
    private void UpdateEnemyBar()
    {
        // Same total as UpdateStatus, but helicopters are found by the "Copter" tag. It relies on
        // enemies having been filled by an earlier Update.
        float CurHealth = EnemyUntouched * 100;
        for (int i = 0; i < enemies.Length; ++i)
        {
            if (enemies[i] == null)
                continue;
            CarMove move = enemies[i].GetComponent<CarMove>();
            if (move==null||!move.enabled)
                continue;

            CurHealth += Mathf.Max(enemies[i].GetComponent<EnemyHealth>().Health, 0);
        }


        GameObject[] Helicopters = GameObject.FindGameObjectsWithTag("Copter");
        for (int i = 0; Helicopters != null && i < Helicopters.Length; i++)
        {
            if (Helicopters[i] == null)
            {
                continue;
            }
            EnemyHealth copterHealth = Helicopters[i].GetComponent<EnemyHealth>();
            if (copterHealth == null)
                continue;
            CurHealth += Mathf.Max(copterHealth.Health, 0);
        }
        // The bar shows a fraction of the wave total, so 150 of 300 gives 0.5.
        EnemyHealthBar.value = CurHealth / initialEnemyHealth;
    }




    /// <summary>
    /// HasWon makes any later game-over callback be ignored. Stats are reset first. Check 0 marks
    /// the win, check 1 is added when time remains, and check 2 when the player has at least 50
    /// health.
    /// </summary>
    private void OnWon()
    {
        HasWon = true;
        ScoreManager.Instance.SaveAndResetClassicParams();
        CareerModeStats.Instance.Reset();
        CareerModeStats.Instance.SetCheck(0);



        // Only the minutes and seconds parts are tested; once the timer is at or below zero both
        // are zero or negative, so no time check is given.
        if (timer.Minutes > 0 || timer.Seconds > 0)
        {
            CareerModeStats.Instance.SetCheck(1);
        }

        if (Player.GetComponent<Health>().health >= 50)
        {
            CareerModeStats.Instance.SetCheck(2);
        }
        CareerModeStats.Instance.SetTimer(timer);

        Invoke("LoadGameOverScene", DelayForLost);
    }






    /// <summary>
    /// Seconds to wait before the result scene loads, used after a loss and after a win alike.
    /// </summary>
    public float DelayForLost=3;
   



    /// <summary>
    /// Turns on an existing enemy car and moves it 30 units behind the player, at the player's x
    /// and at ground height. Lowering EnemyUntouched swaps its assumed 100 for its live health in
    /// the totals.
    /// </summary>
    private void ActivateEnemyCar(EnemyVehichleData EnemyData)
    {
        GameManagerAgent.SetEnemyAdtiveState(EnemyData.Obj, true);


        Vector3 pos =  EnemyData.Obj.transform.position;
        pos.z = Player.position.z - 30;
        pos.y = 0.0f;
        pos.x = Player.position.x;

        EnemyData.Obj.transform.position = pos;

        EnemyUntouched--;
    }
    /// <summary>
    /// Spawns a new helicopter 40 units behind the player at x 2.1; adding it to HeliHealths is how
    /// it enters the counts and totals.
    /// </summary>
    private void InstantiateCopter(EnemyVehichleData EnemyData)
    {
        GameObject copter = Instantiate(EnemyData.Obj);
        copter.transform.position = new Vector3(2.1f, 0, Player.position.z - 40);
        HeliHealths.Add(copter.GetComponent<EnemyHealth>());
        // It now counts through its live health, so its placeholder 100 is removed.
        EnemyUntouched--;
        if (OnEnemySpawn != null)
            OnEnemySpawn();
    }

    /// <summary>
    /// Each entry is handled once, when the distance travelled from the start passes its
    /// DistToActive. Types other than Car and Copter are only marked as created, and EnemyUntouched
    /// is not lowered for them.
    /// </summary>
    private void ActivateEnemies()
    {
        for (int i = 0; i < EnemiesCreated.Length; i++)
        {
            if (EnemiesCreated[i])
                continue;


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

    /// <summary>
    /// Fires once an obstacle's z is less than 50 units ahead of the player, or already behind.
    /// Unlike enemy activation, this compares absolute world z rather than distance from the start.
    /// </summary>
    private void SetUpObstacles()
    {
        for (int i = 0; data.Obstacles != null && i < data.Obstacles.Length; ++i)
        {
            if (ObstaclesCreated[i])
                continue;

            if (data.Obstacles[i].DistToInstantiate - Player.position.z < 50.0f)
            {
                RaycastHit[] hits = null;
                const float radius = 0.57f;

                // The sphere starts at x 5.23 and sweeps 10.46 units left to x -5.23, so with
                // radius 0.57 it covers x from -5.8 to 5.8 at the obstacle's z.
                Vector3 startpos = new Vector3(5.8f- radius, 0, data.Obstacles[i].DistToInstantiate);
                float dist = -5.8f+radius - startpos.x;
                dist = Math.Abs(dist);
                hits = Physics.SphereCastAll(startpos, radius, Vector3.left,dist);

                for (int j = 0; hits != null && j < hits.Length; ++j)
                {
                    // Each traffic car found in that band is asked to remove itself if it is not
                    // visible, before the obstacle is placed; the hit collider is expected to
                    // carry a TrafficAI.
                    if (hits[j].transform.root.CompareTag("Traffic"))
                    {
                        hits[j].collider.GetComponent<TrafficAI>().RemoveIfNotVisibel();
                    }
                }



                // Placed at x 0, y 0 and the obstacle's z, with no rotation.
                Instantiate(data.Obstacles[i].ObjToInstance, Vector3.forward * data.Obstacles[i].DistToInstantiate, Quaternion.identity);
                ObstaclesCreated[i] = true;
            }
        }
    }

    /// <summary>
    /// The bust meter fills at 0.25 per second, so it is full in 4 seconds, while the player's
    /// speed fraction is below 0.1 and an active car is within 10 units along z. At 1 it ends the
    /// run. Otherwise the meter drains at 0.2 per second and its UI is hidden; the progress bar is
    /// only updated while the meter fills.
    /// </summary>
    private void UpdateBusting()
    {
        bool bustCond = PlayerCarMove.CurrentPercentOfSpeed < 0.1f && MinDistWithEnemy < 10.0f;
        if (bustCond)
        {
            BustingUIObj.SetActive(true);
            BustingValue = Mathf.MoveTowards(BustingValue, 1, 0.25f*Time.deltaTime);
            BustingProgress.value = BustingValue;
            if (BustingValue >= 1)
            {
                OnGameOver();
            }
        }
        else
        {
            BustingUIObj.SetActive(false);
            BustingValue = Mathf.MoveTowards(BustingValue, 0, 0.2f * Time.deltaTime);
        }
    }

    private GameObject BustingUIObj;
    private UIProgressBar BustingProgress;
    /// <summary>
    /// Bust meter level between 0 and 1, kept from frame to frame.
    /// </summary>
    private float BustingValue;
    private CarMove PlayerCarMove;
    private float MinDistWithEnemy;

    // Update is called once per frame
    void Update()
    {

        // After a loss nothing more runs, including the timer and spawning.
        if (Lost)
        {
            return;
        }

        UpdateStatus();



        // After a win, UpdateStatus still runs each frame while the timer, spawning and busting
        // stop, and HasWon keeps OnWon from running twice.
        if (IsWon())
        {
            print("Won");
            if (HasWon==false)
                OnWon();
            return;
        }

        timer -= TimeSpan.FromSeconds(Time.deltaTime);
        TimeLabel.text = timer.ToMinutesString();

        ActivateEnemies();
        SetUpObstacles();
        // This must run after UpdateStatus, which refreshed MinDistWithEnemy this frame.
        UpdateBusting();

    }
}
