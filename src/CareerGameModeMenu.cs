/*
 * Each button stores the chosen career mode on GameManager, then loads that mode's level selector
 * scene.
 */
using UnityEngine;

public class CareerGameModeMenu : MonoBehaviour
{

    public void CopButton()
	{
        // The mode is set before the load so the next scene can read it.
        GameManager.Instance.careerGameMode = CareerGameMode.police;
		LevelChange.LoadLevelAsync("CareerCopLevelSelector", true);

	}
    public void WantedButton()
    {
		GameManager.Instance.careerGameMode = CareerGameMode.wanted;
        LevelChange.LoadLevelAsync("CareerWantedLevelSelector", true);
    }

	public void BackButton()
	{
		LevelChange.LoadLevelAsync("GameMode", true);
	}
}
