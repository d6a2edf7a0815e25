using UnityEngine;

/// <summary>
/// One star row of the career result: its text (localization KEY) and the star, shown when check
/// Index (0 task, 1 time or hostage lives, 2 health) was earned.
/// </summary>
public class CheckStar : MonoBehaviour
{
    public int Index;
    public string KEY;
    public UILabel Label;
    public GameObject Star;

    void Start()
    {
        Label.text = Localization.Get(KEY);
        Star.SetActive(CareerModeStats.Instance.GetStat(Index));
    }
}
