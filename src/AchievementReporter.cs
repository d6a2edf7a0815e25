/*
 * Shows a badge counting achievements that are earned but not yet claimed, and hides the label
 * when that count is zero.
 */
using UnityEngine;

public class AchievementReporter : MonoBehaviour
{
    public UILabel label;

    int count;

    // Use this for initialization
    void Start()
    {
        Calculate();

        label.enabled = count > 0;
        label.text = count.ToString();
    }

    /// <summary>
    /// Adds to count without resetting it; the count starts at zero because the only caller here is
    /// Start.
    /// </summary>
    private void Calculate()
    {
        if (Achievements.Instance == null)
        {
            count = 0;
            return;
        }

        // A null state map leaves count at 0.
        if (Achievements.Instance.data.AchivementState != null)
        {
            foreach (var item in Achievements.Instance.data.AchivementState)
            {
                if (item.Value.Got && !item.Value.Claimed)
                {
                    count++;
                }
            }
        }
    }
}
