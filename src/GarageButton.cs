/*
 * On click, reactivates the cached player and enemies through RestartButton and then loads the
 * CareerGarage scene asynchronously.
 */
using UnityEngine;
public class GarageButton : MonoBehaviour
{
    private void OnClick()
    {
        RestartButton.SetObjectsActivation(true);
        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {
            LevelChange.LoadLevelAsync("CareerGarage", true);
        }
        else
        {
            LevelChange.LoadLevelAsync("CareerGarage", true);
        }
    }
}
