/*
 * Shows classic-mode cash and, for each mode, the high score and best overtake combo. Each mode
 * button sets classicGameMode and IsTowWayGame on GameManager, then loads the location scene. The
 * back button returns to the garage.
 */
using UnityEngine;

public class ClassicGameModeMenu : MonoBehaviour 
{

	public UILabel cashLabel;
	
	
	public UILabel OnewayHighScore;
	public UILabel TwoWayHighScore;
	public UILabel TimeTrialHighScore;

	public UILabel OnewayMaxOverTake;
	public UILabel TwoWayMaxOverTake;
	public UILabel TimeTrialMaxOverTake;
	
	
	public ClassicGameModeMenu()
	{
	}

	void Awake()
	{
		// The labels are filled only in Awake, so they show the values from when the scene loaded.
		UpdateUI();
	}

	void UpdateUI()
	{
		// The "#,0" format rounds to a whole number, so 1234.6 shows as "1,235" under a culture
		// that uses commas.
		cashLabel.text = ScoreManager.Instance.userTotalClassicCash.ToString("#,0");

		OnewayHighScore.text = ScoreManager.Instance.OnewayHighScore.HighScore.ToString("#,0");
		TwoWayHighScore.text = ScoreManager.Instance.TwowayHighScore.HighScore.ToString("#,0");
		TimeTrialHighScore.text = ScoreManager.Instance.TimetrialHighScore.HighScore.ToString("#,0");

		OnewayMaxOverTake.text = ScoreManager.Instance.OnewayHighScore.MaxComboOverTake.ToString("#,0");
		TwoWayMaxOverTake.text = ScoreManager.Instance.TwowayHighScore.MaxComboOverTake.ToString("#,0");
		TimeTrialMaxOverTake.text = ScoreManager.Instance.TimetrialHighScore.MaxComboOverTake.ToString("#,0");
	}
	
	public void OneWayEndLessButton()
	{
		GameManager.Instance.classicGameMode = ClassicGameMode.Endless;
		// Each button sets both fields, so a two-way choice made earlier does not carry over into
		// this mode.
		GameManager.Instance.IsTowWayGame = false;
		
		GoToChooseLocationScene();
	}
	
	public void TowWayEndLeddButton()
	{
		GameManager.Instance.classicGameMode = ClassicGameMode.Endless;
		GameManager.Instance.IsTowWayGame = true;
		
		GoToChooseLocationScene();
	}
	public void TimeTrialButton()
	{
		GameManager.Instance.classicGameMode = ClassicGameMode.TimeTrial;
		GameManager.Instance.IsTowWayGame = false;
		
		GoToChooseLocationScene();
	}
	
	public void FreeRideButton()
	{
		GameManager.Instance.classicGameMode = ClassicGameMode.FreeRide;
		GameManager.Instance.IsTowWayGame = false;
		
		GoToChooseLocationScene();
	}
	
	public void BackButton()
	{
		LevelChange.LoadLevelAsync("ClassicGarage", true);
	}
	
	void GoToChooseLocationScene()
	{
		LevelChange.LoadLevelAsync("ClassicLocation", true);
	}
}
