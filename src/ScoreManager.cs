/*
 * Keeps the player's persisted score data and the running stats of the current race. A lazily
 * created singleton loads UserData from Score.data when it is first used. Gameplay components feed
 * events through the Set and Inc methods into currentClassicStat and Achievements, and the in-race
 * record checks raise the Update events. At race end SaveAndResetClassicParams logs analytics; for
 * classic non-free-ride races it also banks money and score, updates the per-mode record through
 * CalcHighScore, saves, and posts the record, while knockout races post to the league instead.
 * Restored currency packs credit classic money through OnRecovery.
 */
using Soomla.Profile;
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Soomla;
using Soomla.Store;


[Recovery]
public class ScoreManager : IEzSaver
{
    #region Events
    /// <summary>
    /// The End events fire from CalcHighScore at race end, and the Update events fire from
    /// HighScoreInGame and ComboInGame during the race. All four fire only when a previous record
    /// above zero exists, so a first-ever record raises none of them.
    /// </summary>
    public System.Action OnHighScoreRecordEnd;
    public System.Action OnComboRecordEnd;
    public System.Action OnHighScoreRecordUpdate;
    public System.Action OnComboRecordUpdate;
    #endregion
    /// <summary>
    /// Passed as the callback of the high-score post in SendScoreToServer.
    /// </summary>
    public OnHttpWebRequestComplete OnServerResponse;

    #region Singleton
    private static ScoreManager m_instance;
    /// <summary>
    /// Loaded in the constructor and replaced by LoadFromFile; every persistent change goes through
    /// this object and then SaveToFile.
    /// </summary>
    private UserData userScoreData;

    /// <summary>
    /// The constructor is private, so the only instance is the one Instance builds, and building it
    /// reads Score.data immediately.
    /// </summary>
    private ScoreManager()
    {
        LoadFromFile();
    }

    public static ScoreManager Instance
    {
        // Built on the first read and kept from then on; nothing here clears it.
        get { 
            if (m_instance!=null)
                return m_instance;
            m_instance = new ScoreManager();
            return m_instance;
        }
    }

    #endregion

    #region Properties

    private static Action sk;

    /// <summary>
    /// Scales both the score total and the money total in CurrentClassicStat.
    /// </summary>
    public float ScoreMultiplier = 1;
    /// <summary>
    /// Starts as an empty delegate so invoking it needs no subscribers; the null checks below cover
    /// the case where it is later assigned null.
    /// </summary>
    public Action OnClassicCashChange = () => { };

    public float userTotalClassicCash
    {
        get { return userScoreData.ClassicMoney; }
    }

    public float userTotalKnockoutXp
    {
        get { return userScoreData.KnockoutXp; }
    }

    /// <summary>
    /// ClassicHighScore is a struct, so these properties return copies, and changing a returned
    /// value does not change the stored record.
    /// </summary>
    public ClassicHighScore OnewayHighScore
    {
        get
        {
            return userScoreData.OneWay;
        }
    }

    public ClassicHighScore TwowayHighScore
    {
        get
        {
            return userScoreData.Twoway;
        }
    }

    public ClassicHighScore TimetrialHighScore
    {
        get
        {
            return userScoreData.TimeTrial;
        }
    }

    /// <summary>
    /// Replaced with a new instance at the end of SaveAndResetClassicParams, so any reference to it
    /// held elsewhere stops receiving updates after each race.
    /// </summary>
    public CurrentClassicStat currentClassicStat = new CurrentClassicStat();

    /// <summary>
    /// Scales money only, on top of ScoreMultiplier.
    /// </summary>
    public float ClassicMoneyMultiplier = 1;

    //--------------------Update Score Data---------------------
    public void SetDistanceAmount(float value)
    {
        // Overwrites rather than adds, so callers pass the running total. The value is stored at
        // one thousandth, e.g. 2500 becomes 2.5.
        currentClassicStat.DistanceAmount = value * 0.001f;
        // Achievements is optional; score tracking works the same without it.
        if (Achievements.Instance)
        {
            Achievements.Instance.Distance = currentClassicStat.DistanceAmount;
        }
    }

    public void IncCloseOvertake()
    {
        currentClassicStat.OverTakeAmount++;
        if (Achievements.Instance)
        {
            // The achievement counter is bumped and checked immediately, so achievement progress
            // does not wait for race end.
            Achievements.Instance.CloseTakeAmount++;
            Achievements.Instance.Check();
        }
    }

    public void SetComboOverTake(int value)
    {
        // Keeps the best combo of the race, not the latest one: reporting 5 and then 3 leaves 5.
        currentClassicStat.OverTakeComboAmount = Mathf.Max(value, currentClassicStat.OverTakeComboAmount);
    }

    public void IncZicZac()
    {
        currentClassicStat.ZicZacAmount++;
        if (Achievements.Instance)
        {
            Achievements.Instance.ZicZacAmount++;
            Achievements.Instance.Check();
        }
    }

    public void SetComboZicZac(int value)
    {
        currentClassicStat.ZicZacComboAmount = Mathf.Max(value, currentClassicStat.ZicZacComboAmount);
    }

    public void IncKeepSpeedAbove100Kmh(float value)
    {
        // Accumulates. SpeedDependedScoreController adds one fixed time step per physics step
        // above the speed threshold, so this amount counts seconds.
        currentClassicStat.KeepAbove100KmhAmount += value;
    }

    public void IncOppositLine(float value)
    {
        // Accumulates seconds spent in the opposite lane, fed the same way.
        currentClassicStat.OppositLineAmount += value;
    }

    public void IncKnockoutXp(float value)
    {
        // Mathf.Abs makes the sign irrelevant, so this can only add. The file is written on every
        // call.
        userScoreData.KnockoutXp += Mathf.Abs(value);
        SaveToFile();
    }

    public void IncUserClassicCash(float value)
    {
        // Only adds, saves, and then notifies listeners once the save call has returned.
        userScoreData.ClassicMoney += Mathf.Abs(value);
        SaveToFile();
        if (OnClassicCashChange != null)
            OnClassicCashChange();
    }

    public void ClassicCashWithdrawing(float amount)
    {
        // Subtracts the magnitude of amount, so passing a negative value still withdraws.
        userScoreData.ClassicMoney -= Mathf.Abs(amount);
        SaveToFile();
        if (OnClassicCashChange != null)
            OnClassicCashChange();
    }

    #endregion

    #region Save

    public void SaveToFile(bool fastUpdate = false)
    {
        // Writes the whole UserData under the same name that LoadFromFile reads.
        this.WriteToFile(userScoreData, "Score.data");
    }

    public void ReloadFromFile()
    {
        // Any in-memory changes that have not been saved are lost.
        this.LoadFromFile();
    }
    void LoadFromFile()
    {
        userScoreData = this.ReadFromFile<UserData>("Score.data");
    }

    #endregion


    public void SaveAndResetClassicParams()
    {
        // Only classic races other than FreeRide bank money and score or touch records. A classic
        // free ride falls through every branch straight to the reset.
        if (GameManager.Instance.gameMode == GameMode.Classic &&
            GameManager.Instance.classicGameMode != ClassicGameMode.FreeRide)
        {
            if (UnityAnalyticsIntegration.Instance != null)
            {
                // Metrics 1 to 7 are the seven raw amounts in field order, with floats formatted
                // to two decimals. Dimension 2 tells one-way from two-way races.
                UnityAnalyticsIntegration.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("RecordAmount")
                    .SetEventLabel("ClassicRecord")
                    .SetEventAction(GameManager.Instance.classicGameMode.ToString())
                    .SetEventValue(1)
                    .SetCustomMetric(
                        1, currentClassicStat.DistanceAmount.ToString("0.00"))
                    .SetCustomMetric(
                        2, currentClassicStat.OverTakeAmount.ToString())
                    .SetCustomMetric(
                        3, currentClassicStat.OverTakeComboAmount.ToString())
                    .SetCustomMetric(
                        4, currentClassicStat.ZicZacAmount.ToString())
                    .SetCustomMetric(
                        5, currentClassicStat.ZicZacComboAmount.ToString())
                    .SetCustomMetric(
                        6, currentClassicStat.KeepAbove100KmhAmount.ToString("0.00"))
                    .SetCustomMetric(
                        7, currentClassicStat.OppositLineAmount.ToString("0.00"))
                    .SetCustomDimension(
                        2, GameManager.Instance.IsTowWayGame ? "Twoway" : "Oneway"));
            }

            // Uses the totals from the last UpdatedScoreAndMoneyData call; nothing in this method
            // recomputes them.
            userScoreData.ClassicMoney += (float)currentClassicStat.TotalMoney;
            userScoreData.ClassicTotalScore += (float)currentClassicStat.TotalScore;
            // Must run before the reset at the end, since it reads currentClassicStat.
            CalcHighScore();

            SaveToFile();

            // Sent after the local save, so the local record does not depend on the server reply.
            SendScoreToServer(currentClassicStat.TotalScore,GameManager.Instance.classicGameMode);
        }
        else if(GameManager.Instance.gameMode == GameMode.Career)
        {
            // Career and KnockOut runs add no money or score and touch no local records; a
            // knockout run's record goes to the league below.
            if (UnityAnalyticsIntegration.Instance != null)
            {
                // Same metrics as the classic event, but dimension 2 carries the career level
                // index.
                UnityAnalyticsIntegration.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("RecordAmount")
                    .SetEventLabel("CareerRecord")
                    .SetEventAction(GameManager.Instance.careerGameMode.ToString())
                    .SetEventValue(1)
                    .SetCustomMetric(
                        1, currentClassicStat.DistanceAmount.ToString("0.00"))
                    .SetCustomMetric(
                        2, currentClassicStat.OverTakeAmount.ToString())
                    .SetCustomMetric(
                        3, currentClassicStat.OverTakeComboAmount.ToString())
                    .SetCustomMetric(
                        4, currentClassicStat.ZicZacAmount.ToString())
                    .SetCustomMetric(
                        5, currentClassicStat.ZicZacComboAmount.ToString())
                    .SetCustomMetric(
                        6, currentClassicStat.KeepAbove100KmhAmount.ToString("0.00"))
                    .SetCustomMetric(
                        7, currentClassicStat.OppositLineAmount.ToString("0.00"))
                    .SetCustomDimension(
                        2, "Level_" + GameManager.Instance.CareerModeWaveIndex));
            }
        }
        else if ( GameManager.Instance.gameMode == GameMode.KnockOut && UnityAnalyticsIntegration.Instance != null)
        {
            // Here analytics availability is part of the branch condition. The league submission
            // below is a separate check and runs either way.
            UnityAnalyticsIntegration.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("RecordAmount")
                .SetEventLabel("KnockOutRecord")
                .SetEventAction("LeagueType_"+GameManager.Instance.KnockoutLeagueType)
                .SetEventValue(1)
                .SetCustomMetric(
                    1, currentClassicStat.DistanceAmount.ToString("0.00"))
                .SetCustomMetric(
                    2, currentClassicStat.OverTakeAmount.ToString())
                .SetCustomMetric(
                    3, currentClassicStat.OverTakeComboAmount.ToString())
                .SetCustomMetric(
                    4, currentClassicStat.ZicZacAmount.ToString())
                .SetCustomMetric(
                    5, currentClassicStat.ZicZacComboAmount.ToString())
                .SetCustomMetric(
                    6, currentClassicStat.KeepAbove100KmhAmount.ToString("0.00"))
                .SetCustomMetric(
                    7, currentClassicStat.OppositLineAmount.ToString("0.00"))
                           );

        }
        // A knockout run's score is the player's record in the match (home_record or away_record
        // of the league table); the sender finishes only a request that has a callback.
        if (GameManager.Instance.gameMode == GameMode.KnockOut)
        {
            // The form body carries the user name and the total score as last computed.
            HttpWebRequestSender.Instance.SendPostRequest("Leagues/submitrecord",
                "username=" + GameManager.Instance.UserName + "&record=" + currentClassicStat.TotalScore, response => { }, true, true);
        }
        // Runs for every mode, so each race starts from zero amounts, zero combos and zero totals.
        currentClassicStat = new CurrentClassicStat();
    }

    /// <summary>
    /// Endless maps to Twoway or OneWay depending on IsTowWayGame, and every other mode is sent as
    /// TimeTrial; e.g. a two-way Endless race posts mode=Twoway. The record is serialized with
    /// Json.NET and appended to the form body.
    /// </summary>
    void SendScoreToServer(safeFloat totalScore,ClassicGameMode mode)
    {
        var highscore = createHighscoreFromStats(totalScore);

        string modeName;

        if (mode == ClassicGameMode.Endless)
        {
            if (GameManager.Instance.IsTowWayGame)
                modeName = "Twoway";
            else
                modeName = "OneWay";
        }
        else
        {
            modeName = "TimeTrial";
        }

        var serializedHighscore = JsonConvert.SerializeObject(highscore);

        HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/saveHighscore",
            "mode=" + modeName + "&score=" + serializedHighscore,OnServerResponse);

    }


    //------- اگه رکوردش رو زده تشویق بشه و صدای دیکه پخش بشه
    public void ComboInGame(int combo)
    {
        // Achievements see every combo in every mode; the record notifications below apply to
        // classic races only.
        if (Achievements.Instance)
        {
            Achievements.Instance.CheckCloseCombo(combo);
        }
        if(GameManager.Instance.gameMode != GameMode.Classic)
            return;

        switch (GameManager.Instance.classicGameMode)
        {
            case ClassicGameMode.Endless:
                if(GameManager.Instance.IsTowWayGame)
                {
                    // Fires on every call while the combo is above the stored best, not just once:
                    // with a stored best of 4, combos of 5 and then 6 fire twice. A stored best of
                    // 0 fires nothing.
                    if (userScoreData.Twoway.MaxComboOverTake < combo && userScoreData.Twoway.MaxComboOverTake > 0)
                    {
                        if(OnComboRecordUpdate != null)
                            OnComboRecordUpdate();
                    }
                }
                else
                {
                    if (userScoreData.OneWay.MaxComboOverTake < combo && userScoreData.OneWay.MaxComboOverTake > 0)
                    {
                        if (OnComboRecordUpdate != null)
                            OnComboRecordUpdate();
                    }
                }
                break;
            case ClassicGameMode.TimeTrial:
                if (userScoreData.TimeTrial.MaxComboOverTake < combo && userScoreData.TimeTrial.MaxComboOverTake > 0)
                {
                    if (OnComboRecordUpdate != null)
                        OnComboRecordUpdate();
                }
                break;
            // FreeRide and any other mode have no record to beat here.
            default: break;
        }
    }


    public void HighScoreInGame()
    {
        // Compares the stored record with currentClassicStat.TotalScore, which is only as fresh as
        // the last UpdatedScoreAndMoneyData call. Like ComboInGame, it fires on each call while
        // the race is ahead of a record above zero.
        if (GameManager.Instance.gameMode != GameMode.Classic)
            return;

        switch (GameManager.Instance.classicGameMode)
        {
            case ClassicGameMode.Endless:
                if (GameManager.Instance.IsTowWayGame)
                {
                    if (userScoreData.Twoway.HighScore > 0 && userScoreData.Twoway.HighScore < currentClassicStat.TotalScore)
                    {
                        if (OnHighScoreRecordUpdate != null)
                            OnHighScoreRecordUpdate();
                    }
                }
                else
                {
                    if (userScoreData.OneWay.HighScore > 0 && userScoreData.OneWay.HighScore < currentClassicStat.TotalScore)
                    {
                        if (OnHighScoreRecordUpdate != null)
                            OnHighScoreRecordUpdate();
                    }
                }
                break;
            case ClassicGameMode.TimeTrial:
                if (userScoreData.TimeTrial.HighScore > 0 && userScoreData.TimeTrial.HighScore < currentClassicStat.TotalScore)
                {
                    if (OnHighScoreRecordUpdate != null)
                        OnHighScoreRecordUpdate();
                }
                break;
            default: break;
        }
    }

    private void NotifyAchievementOnHighScore(float highScore)
    {
        if (Achievements.Instance)
        {
            Achievements.Instance.OnHighScore(highScore);
        }

    }

    /// <summary>
    /// ClassicHighScore is a struct built field by field, so every field must be set before it is
    /// returned. A positive NumberOfCombo becomes the record's combo; the default of -1, or a 0,
    /// falls back to this race's best combo.
    /// </summary>
    private ClassicHighScore createHighscoreFromStats(safeFloat totalScore, int NumberOfCombo = -1)
    {
        ClassicHighScore HighScore;
        HighScore.HighScore = totalScore;
        // Each item flag is true while that item's expiry time lies after the current UTC time.
        HighScore.MoreSpeed = ClassicItemManager.Instance.Items.MoreSpeedOnStartExpireTime > DateTime.UtcNow;
        HighScore.FullNitroVolum = ClassicItemManager.Instance.Items.FullNitroVolumeExpireTime > DateTime.UtcNow;
        HighScore.x2NitroPower = ClassicItemManager.Instance.Items.x2NitroPowerExpireTime > DateTime.UtcNow;
        HighScore.x2NitroVolume = ClassicItemManager.Instance.Items.x2NitroVolumeExpireTime > DateTime.UtcNow;
        HighScore.x2BrakeExpire = ClassicItemManager.Instance.Items.x2BrakeExpireTime > DateTime.UtcNow;
        HighScore.x2CoinExpire = ClassicItemManager.Instance.Items.x2CoinExpireTime > DateTime.UtcNow;
        HighScore.OneExtraLife = MenuManager.Instance.Menus["SaveMeUI"].GetComponent<SaveMeMenu>().IsSavedAnyone;
        // Unix time in whole seconds.
        HighScore.Time = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        HighScore.CarName = GameManager.Instance.UserFullCarName;
        if (NumberOfCombo > 0)
        {
            HighScore.MaxComboOverTake = NumberOfCombo;
        }
        else
        {
            HighScore.MaxComboOverTake = currentClassicStat.OverTakeComboAmount;
        }

        return HighScore;

    }

    /// <summary>
    /// For the current mode, a total above the stored score replaces the whole record, and the
    /// combo record is then checked separately. Example: with a stored record of 1000 and combo 4,
    /// a race total of 1500 with combo 6 fires OnHighScoreRecordEnd and stores 1500 with combo 4,
    /// then fires OnComboRecordEnd and sets the combo to 6. A first record, where the stored score
    /// is 0, is saved without firing any event.
    /// </summary>
    void CalcHighScore()
    {
        if (GameManager.Instance.gameMode != GameMode.Classic)
            return;

        // Stays 0 unless this run set a new record.
        float newHighScore = 0;

        switch (GameManager.Instance.classicGameMode)
        {
            case ClassicGameMode.Endless:
                if (GameManager.Instance.IsTowWayGame)
                {
                    if (userScoreData.Twoway.HighScore < currentClassicStat.TotalScore)
                    {
                        if (userScoreData.Twoway.HighScore > 0)
                        {
                            if (OnHighScoreRecordEnd != null)
                                OnHighScoreRecordEnd();
                        }
                        // Passing the stored combo stops a race with a smaller combo from lowering
                        // the combo record; if the stored combo is 0, the race's own combo is
                        // used.
                        userScoreData.Twoway = createHighscoreFromStats(currentClassicStat.TotalScore, userScoreData.Twoway.MaxComboOverTake);

                        newHighScore = userScoreData.Twoway.HighScore;

                    }

                    if (userScoreData.Twoway.MaxComboOverTake < currentClassicStat.OverTakeComboAmount)
                    {
                        if (userScoreData.Twoway.MaxComboOverTake > 0)
                        {
                            if (OnComboRecordEnd != null)
                                OnComboRecordEnd();
                        }

                        userScoreData.Twoway.MaxComboOverTake = currentClassicStat.OverTakeComboAmount;
                    }
                }
                else
                {
                    if (userScoreData.OneWay.HighScore < currentClassicStat.TotalScore)
                    {
                        if (userScoreData.OneWay.HighScore > 0)
                        {
                            if (OnHighScoreRecordEnd != null)
                                OnHighScoreRecordEnd();
                        }
                        userScoreData.OneWay = createHighscoreFromStats(currentClassicStat.TotalScore, userScoreData.OneWay.MaxComboOverTake);

                        newHighScore = userScoreData.OneWay.HighScore;


                    }

                    if (userScoreData.OneWay.MaxComboOverTake < currentClassicStat.OverTakeComboAmount)
                    {
                        if (userScoreData.OneWay.MaxComboOverTake > 0)
                        {
                            if (OnComboRecordEnd != null)
                                OnComboRecordEnd();
                        }

                        userScoreData.OneWay.MaxComboOverTake = currentClassicStat.OverTakeComboAmount;
                    }
                }
                break;
            case ClassicGameMode.TimeTrial:
                if (userScoreData.TimeTrial.HighScore < currentClassicStat.TotalScore)
                {
                    if (userScoreData.TimeTrial.HighScore > 0)
                    {
                        if (OnHighScoreRecordEnd != null)
                            OnHighScoreRecordEnd();
                    }

                    userScoreData.TimeTrial = createHighscoreFromStats(currentClassicStat.TotalScore, userScoreData.TimeTrial.MaxComboOverTake);

                    newHighScore = userScoreData.TimeTrial.HighScore;
                }

                if (userScoreData.TimeTrial.MaxComboOverTake < currentClassicStat.OverTakeComboAmount)
                {
                    if (userScoreData.TimeTrial.MaxComboOverTake > 0)
                    {
                        if (OnComboRecordEnd != null)
                            OnComboRecordEnd();
                    }

                    userScoreData.TimeTrial.MaxComboOverTake = currentClassicStat.OverTakeComboAmount;
                }
                break;

            default: break;
        }

        // Saves whether or not anything changed.
        SaveToFile();

        // Achievements are told after the save, even when no record was set.
        NotifyAchievementOnHighScore(newHighScore);
    }

    #region Recovery

    /// <summary>
    /// Only currency packs whose currency id is classic_money credit anything. The amount goes
    /// through IncUserClassicCash, so it is saved and OnClassicCashChange fires. Reading Instance
    /// may load Score.data here if the singleton does not exist yet.
    /// </summary>
    public static void OnRecovery(VirtualItem item, string payLoad, Dictionary<string, string> extra)
    {

        VirtualCurrencyPack cpack = item as VirtualCurrencyPack;

        if (cpack != null)
        {
            if (cpack.CurrencyItemId == "classic_money")
            {
                Instance.IncUserClassicCash((float)cpack.CurrencyAmount);
            }
        }
    }

    #endregion

}

/// <summary>
/// Everything persisted in Score.data: the banked totals and one record per classic mode.
/// </summary>
[Serializable]
public class UserData
{
    public safeFloat ClassicTotalScore;
    public safeFloat ClassicMoney;
    public safeFloat KnockoutXp;

    public ClassicHighScore OneWay;
    public ClassicHighScore Twoway;
    public ClassicHighScore TimeTrial;

    public UserData()
    {
        // A freshly constructed UserData starts with 50000 classic money.
        ClassicMoney = 50000f;
    }
}
