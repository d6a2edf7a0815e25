/*
 * Shows the user's classic cash, the XP within the current knockout level and that level, all read
 * from ScoreManager. UpdateLabels runs on Start and again after knockout rewards, so the labels
 * follow the new totals.
 */
using UnityEngine;

public class KnockoutXpAndLevel : MonoBehaviour
{
    public UILabel CashLabel;
    public UILabel xpLable;
    public UILabel levelLabel;
    public UIProgressBar XPProgressBar;

    private float CurrentLevel;
    private float CurrentXP;

    void Start()
    {
        UpdateLabels();
    }

    public void UpdateLabels()
    {
        CashLabel.text = ScoreManager.Instance.userTotalClassicCash.ToString("#,0");
        CurrentXP = KnockoutLevelCalculator.GetCurrentXp(ScoreManager.Instance.userTotalKnockoutXp);
        xpLable.text = CurrentXP.ToString("#,0");
        CurrentLevel = KnockoutLevelCalculator.GetCurrentLevel(ScoreManager.Instance.userTotalKnockoutXp);
        levelLabel.text = CurrentLevel.ToString("#,0");
    }
}
