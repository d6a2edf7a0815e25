using UnityEngine;

public class CareerCopLevelSelectorMenu : MonoBehaviour
{

	public CareerCopLevelSelectorMenu()
	{
	}

	public void BackButton()
	{
		LevelChange.LoadLevelAsync("CareerGameMode", true);
	}

}
