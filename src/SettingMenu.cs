/*
 * A settings panel bound to GameSettings.Instance.data. Each time it is enabled, it hides
 * classic-only options outside classic mode, copies stored values into the sliders and localized
 * labels, and gathers the scene's volume controllers. Slider callbacks store levels and push them
 * to those controllers, and each button cycles or toggles one value and saves at once. Slider
 * changes reach the file only when the panel is disabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class SettingMenu : MonoBehaviour 
{
	// UI element: sound and music slider. 
	public UISlider soundSlider;
	public UISlider musicSlider;
	//list of labels to change when config change
	public UILabel acceleratorLabel;
	public UILabel qualityLabe;
	public UILabel steeringLabel;
	public UILabel VibratorLabel;
	public UILabel DayLabel;
	
	/// <summary>
	/// Objects deactivated in TestLevel when the mode isn't Classic; nothing here reactivates them.
	/// </summary>
	public GameObject[] ShownInClassic;
	
	private InGameUIController inGameUI;
	/// <summary>
	/// Snapshot taken on each enable; entries destroyed since then are pruned while volumes are
	/// updated.
	/// </summary>
	private List<AudioVolumeControllerBase> soundSources = new List<AudioVolumeControllerBase>();
	
    #region UnityMethods

	void OnEnable()
	{
		HideUnnecessary();
		UpdateUIFromUserSettings();
		soundSources.Clear();
		soundSources.AddRange(FindObjectsOfType<AudioVolumeControllerBase>());
		if (inGameUI == null && LevelChange.loadedLevelName == "TestLevel")
		{
			// Needed only in TestLevel to rebuild input controls. The key is a root object name
			// registered by MenuManager, and a missing InGameUI menu throws here.
			inGameUI = MenuManager.Instance.Menus["InGameUI"].GetComponent<InGameUIController>();
		}
	}
	
	private void OnDisable()
	{
		SaveSettings();
	}
    #endregion   
	
	public void SoundValueChange()
	{
		GameSettings.Instance.data.SoundLevel = soundSlider.value;
		UpdateAudioSourcesVolume();
	}
	
	public void MusicValueChange()
	{
		GameSettings.Instance.data.MusicLevel = musicSlider.value;
		UpdateAudioSourcesVolume();
	}
	
	/// <summary>
	/// hide some options in race.
	/// </summary>
	private void HideUnnecessary()
	{
		if (LevelChange.loadedLevelName == "TestLevel" && GameManager.Instance.gameMode != GameMode.Classic)
		{
			// The null check sits in the loop condition, so an unassigned array just skips the
			// loop.
			for (int i = 0; ShownInClassic != null && i < ShownInClassic.Length; i++)
			{
				ShownInClassic[i].SetActive(false);
			}
		}
	}
	
	//updatesettings
	private void UpdateUIFromUserSettings()
	{
		//sounds
		soundSlider.value = GameSettings.Instance.data.SoundLevel;
		musicSlider.value = GameSettings.Instance.data.MusicLevel;
		// labels
		acceleratorLabel.GetComponent<UILocalize>().key = GameSettings.Instance.data.accerationType.ToString().ToUpper();
		acceleratorLabel.GetComponent<UILocalize>().OnLocalize();
		
		qualityLabe.GetComponent<UILocalize>().key = GameSettings.Instance.data.qulityType.ToString().ToUpper();
		qualityLabe.GetComponent<UILocalize>().OnLocalize();
		
		steeringLabel.GetComponent<UILocalize>().key = GameSettings.Instance.data.steeringType.ToString().ToUpper();
		steeringLabel.GetComponent<UILocalize>().OnLocalize();
		
		DayLabel.GetComponent<UILocalize>().key = "DAY_" + GameSettings.Instance.data.dayType.ToString().ToUpper();
		DayLabel.GetComponent<UILocalize>().OnLocalize();
		
		if (GameSettings.Instance.data.VibrationEnabled)
		{
			VibratorLabel.GetComponent<UILocalize>().key = "ENABLED";
		}
		else
		{
			VibratorLabel.GetComponent<UILocalize>().key = "DISABLED";
		}
		VibratorLabel.GetComponent<UILocalize>().OnLocalize();
	}
	
	private void UpdateAudioSourcesVolume()
	{
		
		for (int i = 0; i < soundSources.Count; i++)
		{
			// A destroyed controller tests false here.
			if (soundSources[i])
			{
				if (soundSources[i].type == AudioSourceType.Sound)
				{
					// Sound sources take SoundLevel, and every other type takes MusicLevel.
					soundSources[i].SetVolume(GameSettings.Instance.data.SoundLevel);
				}
				else
				{
					soundSources[i].SetVolume(GameSettings.Instance.data.MusicLevel);
				}
			}
			else
			{
				// Stepping i back means the element that shifted into this slot is checked next;
				// removing index 2 of 4 sets i to 1, and the loop then checks the former index 3.
				soundSources.RemoveAt(i);
				i--;
			}	
		}
	}
	
	//button functions
	public void AccelerationButton()
	{
		// Advances to the next member and wraps, e.g. with 3 members, 2 goes to 0. This needs
		// members numbered 0 to count-1.
		GameSettings.Instance.data.accerationType = (AccelerationType)(((int)GameSettings.Instance.data.accerationType + 1) % Enum.GetValues(typeof(AccelerationType)).Length);
		acceleratorLabel.GetComponent<UILocalize>().key = GameSettings.Instance.data.accerationType.ToString().ToUpper();
		acceleratorLabel.GetComponent<UILocalize>().OnLocalize();
		SaveSettings();
		// inGameUI is null outside TestLevel, so input controls are rebuilt only there.
		if (inGameUI) {inGameUI.SetUpInputElements();}
	}
	
	public void QualityButton()
	{
		GameSettings.Instance.data.qulityType = (QualityType)(((int)GameSettings.Instance.data.qulityType + 1) % Enum.GetValues(typeof(QualityType)).Length);
		qualityLabe.GetComponent<UILocalize>().key = GameSettings.Instance.data.qulityType.ToString().ToUpper();
		qualityLabe.GetComponent<UILocalize>().OnLocalize();
		// The new quality is applied through GameSettings before it is written out.
		GameSettings.Instance.SetSettingsToGame();
		SaveSettings();
		
	}
	
	public void SteeringButton()
	{
		GameSettings.Instance.data.steeringType = (SteeringType)(((int)GameSettings.Instance.data.steeringType + 1) % Enum.GetValues(typeof(SteeringType)).Length);
		steeringLabel.GetComponent<UILocalize>().key = GameSettings.Instance.data.steeringType.ToString().ToUpper();
		steeringLabel.GetComponent<UILocalize>().OnLocalize();
		SaveSettings();
		if (inGameUI) {inGameUI.SetUpInputElements();}
	}
	
	public void ViberateButton()
	{
		GameSettings.Instance.data.VibrationEnabled = !GameSettings.Instance.data.VibrationEnabled;
		if (GameSettings.Instance.data.VibrationEnabled)
		{
			VibratorLabel.GetComponent<UILocalize>().key = "ENABLED";
		}
		else
		{
			VibratorLabel.GetComponent<UILocalize>().key = "DISABLED";
		}
		VibratorLabel.GetComponent<UILocalize>().OnLocalize();
		SaveSettings();
	}
	
	public void DayCycleButton()
	{
		GameSettings.Instance.data.dayType = (DayTimeType)(((int)GameSettings.Instance.data.dayType + 1) % Enum.GetValues(typeof(DayTimeType)).Length);
		DayLabel.GetComponent<UILocalize>().key = "DAY_" + GameSettings.Instance.data.dayType.ToString().ToUpper();
		DayLabel.GetComponent<UILocalize>().OnLocalize();
		SaveSettings();
		// Listeners are told of the new day type after the save.
		GameSettings.Instance.DayChanged();
	}
	
	
	//savesettings
	private void SaveSettings()
	{
		// Button handlers call this right away, and OnDisable calls it for slider changes.
		GameSettings.Instance.WriteToFile();
	}
}
