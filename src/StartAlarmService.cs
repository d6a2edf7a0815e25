/*
 * On Android at startup, schedules the daily alarm through AndroidHelper. It uses localized title
 * and text when the localization dictionary is loaded, and built-in English text otherwise.
 */
using UnityEngine;

public class StartAlarmService : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (Application.platform == RuntimePlatform.Android)
		{
			string content = "You will gain prizes by playing The Nitro daily";
			string title = "Daily Prize";
			if (Localization.dictionary !=null)
			{
				content = Localization.dictionary["DAILY_AWARD_CONTENT"][Localization.languageIndex];
				title = Localization.dictionary["DAILYAWARD"][Localization.languageIndex];
			}

			AndroidHelper.Instance.StartAlarm(title, content);
		}
		
	}

}
