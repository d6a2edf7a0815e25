/*
 * Holds one race's raw counters and turns them into score and money. Callers fill the Amount
 * fields through ScoreManager, call UpdatedScoreAndMoneyData, then read the totals. Each category
 * has its own weight for score and for money, and the weighted values are summed and scaled by
 * ScoreManager's multipliers. The totals are only as current as the last UpdatedScoreAndMoneyData
 * call.
 */
using UnityEngine;

public class CurrentClassicStat
{
    public safeFloat DistanceAmount;                // برای هر متر
    public safeInt OverTakeAmount;                  // برای هر اوت تیک
    public safeInt OverTakeComboAmount;             // امتیاز کامبو (پاور)
    public safeInt ZicZacAmount;                    // برای هر زیگزاگ
    public safeInt ZicZacComboAmount;               // امتیاز کامبو (تعداد)

    public safeFloat KeepAbove100KmhAmount;         // deltaTime
    public safeFloat OppositLineAmount;             // فقط میزان پوینت برای سرعت بالا

    public safeFloat DistanceScore;
    public safeFloat OverTakeScore;
    public safeFloat OverTakeComboScore;
    public safeFloat ZicZacScore;
    public safeFloat ZicZacComboScore;
    public safeFloat KeepAbove100KmhScore;
    public safeFloat OppositLineScore;
    public safeFloat TotalScore;

    public safeFloat DistanceMoney;
    public safeFloat OverTakeMoney;
    public safeFloat OverTakeComboMoney;
    public safeFloat ZicZacMoney;
    public safeFloat ZicZacComboMoney;
    public safeFloat KeepAbove100KmhMoney;
    public safeFloat OppositLineMoney;
    public safeFloat TotalMoney;


    public CurrentClassicStat()
    {
    }

    public void UpdatedScoreAndMoneyData()
    {
        UpdateScore();
        UpdateMoney();
    }

    private void UpdateScore()
    {
        // Distance is worth 3125 score per unit. ScoreManager stores a thousandth of the distance
        // it is given, so a DistanceAmount of 2.5 gives 7812.5 score here and 300 money in
        // UpdateMoney.
        DistanceScore = DistanceAmount * 125 * 25;
        OverTakeScore = OverTakeAmount * 10 * 25;
        // The combo term uses the race's best combo raised to the power 1.2, so it grows faster
        // than linearly. A best combo of 32 gives 32^1.2 = 64, which is 9600 score and 960 money.
        OverTakeComboScore = Mathf.Pow(OverTakeComboAmount, 1.2f) * 150;
        ZicZacScore = ZicZacAmount * 100;
        ZicZacComboScore = ZicZacComboAmount * 300;
        KeepAbove100KmhScore = KeepAbove100KmhAmount * 5 * 25;
        OppositLineScore = OppositLineAmount * 8.26f * 25;

        // Example: a category sum of 1000 with ScoreMultiplier 2 gives 2000. Reading
        // ScoreManager.Instance here creates and loads the singleton if it does not exist yet.
        TotalScore = (DistanceScore + OverTakeScore + OverTakeComboScore +
                      ZicZacScore + ZicZacComboScore + KeepAbove100KmhScore + OppositLineScore) * ScoreManager.Instance.ScoreMultiplier;
    }
    private void UpdateMoney()
    {
        DistanceMoney = DistanceAmount * 120;
        OverTakeMoney = OverTakeAmount * 10;
        OverTakeComboMoney = Mathf.Pow(OverTakeComboAmount, 1.2f) * 15;
        ZicZacMoney = ZicZacAmount * 10;
        ZicZacComboMoney = ZicZacComboAmount * 15;
        KeepAbove100KmhMoney = KeepAbove100KmhAmount * 5;
        OppositLineMoney = OppositLineAmount * 8.5f;

        // Money is scaled by both multipliers: a sum of 1000 with ClassicMoneyMultiplier 1.5 and
        // ScoreMultiplier 2 gives 3000.
        TotalMoney = ((DistanceMoney + OverTakeMoney + OverTakeComboMoney +
                       ZicZacMoney + ZicZacComboMoney + KeepAbove100KmhMoney + OppositLineMoney) * ScoreManager.Instance.ClassicMoneyMultiplier) * ScoreManager.Instance.ScoreMultiplier;
    }
}
