/*
 * On click, reactivates the cached player and enemies through RestartButton, then loads the cop or
 * wanted level selector scene for the current career mode.
 */
using UnityEngine;
public class NextRound : MonoBehaviour
{

    private void OnClick()
    {
        RestartButton.SetObjectsActivation(true);
        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {
            LevelChange.LoadLevelAsync("CareerCopLevelSelector", true);
        }
        else
        {
            LevelChange.LoadLevelAsync("CareerWantedLevelSelector", true);
        }
    }

}
