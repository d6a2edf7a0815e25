/*
 * Returns from the achievements screen by loading the main menu scene asynchronously.
 */
using UnityEngine;

public class AchievementMenu : MonoBehaviour
{

    public void BackButton()
    {
        LevelChange.LoadLevelAsync("MainMenu", true);
    }
}
