/*
 * Shows the user's knockout level, the next level and the XP within the level, and animates a
 * progress bar. UpdateUI stores the current XP and the level's maximum XP as targets. Once
 * ShouldUpdate is set, Update moves the bar toward their ratio.
 */
using UnityEngine;

public class KnockoutXpProgress : MonoBehaviour
{
    public UILabel minXpLabel;
    public UILabel maxXpLabel;

    public UILabel currentLevelLabel;
    public UILabel nextLevelLabel;

    public UIProgressBar xpProgress;

    [HideInInspector]
    public bool ShouldUpdate = false;
    
    private float counter;
    private float CurXP;
    private float MaxXP;
    
    void Start()
    {
        UpdateUI();
        UpdateProgress();
    }

    public void UpdateUI()
    {
        float level = KnockoutLevelCalculator.GetCurrentLevel(ScoreManager.Instance.userTotalKnockoutXp);
        float currentXp = KnockoutLevelCalculator.GetCurrentXp(ScoreManager.Instance.userTotalKnockoutXp);
        float maxLevelXp = KnockoutLevelCalculator.GetMaxXpOfLevel(level);

        CurXP = currentXp;
        MaxXP = maxLevelXp;

        // Each label is optional, and a missing one is skipped.
        if (currentLevelLabel)
        {
            currentLevelLabel.text = level.ToString("#,0");
        }

        if (nextLevelLabel)
        {
            nextLevelLabel.text = (level + 1).ToString("#,0");
        }

        if (minXpLabel)
        {
            minXpLabel.text = currentXp.ToString("#,0");
        }

        if (maxXpLabel)
        {
            maxXpLabel.text = maxLevelXp.ToString("#,0");
        }
    }

    private void UpdateProgress()
    {
        float level = KnockoutLevelCalculator.GetCurrentLevel(ScoreManager.Instance.userTotalKnockoutXp);
        float currentXp = KnockoutLevelCalculator.GetCurrentXp(ScoreManager.Instance.userTotalKnockoutXp);
        float maxLevelXp = KnockoutLevelCalculator.GetMaxXpOfLevel(level);

        if (xpProgress)
        {
            // Start sets the bar straight to the ratio; for example, 300 of 1000 XP gives 0.3.
            xpProgress.value = (currentXp / maxLevelXp);
        } 
    }

    void Update()
    {
        if (!ShouldUpdate)
        {
            return;
        }

        if (xpProgress)
        {
            // counter starts at 0, so an animated fill begins from an empty bar and rises by 0.5
            // per second. A target of 0.3 is reached after 0.6 s.
            this.counter = Mathf.MoveTowards(this.counter, this.CurXP / this.MaxXP, 0.5f * Time.deltaTime);
            xpProgress.value = this.counter;
            // The sound loops while the bar is still below the target and stops once it arrives.
            // This needs an AudioSource on the same object.
            if (counter < this.CurXP / this.MaxXP)
            {
                if (!this.GetComponent<AudioSource>().isPlaying)
                {
                    this.GetComponent<AudioSource>().Play();
                    
                }
            }
            else
            {
                this.GetComponent<AudioSource>().Stop();
            }
        }
    }
}
