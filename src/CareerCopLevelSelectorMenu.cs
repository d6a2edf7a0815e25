/*
 * Back button that loads the career mode scene asynchronously.
 */
using UnityEngine;

public class CareerCopLevelSelectorMenu : MonoBehaviour
{

	public void BackButton()
	{
		LevelChange.LoadLevelAsync("CareerGameMode", true);
	}

}
