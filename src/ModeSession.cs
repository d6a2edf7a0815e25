/*
 * Measures how long the player stays in one game mode. The constructor stamps the local start
 * time. Submit sends a Unity Analytics custom event named after the mode plus " Session", carrying
 * the elapsed minutes. The string constants are scene names that UnityAnalyticsIntegration matches
 * to decide when a session starts and ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class ModeSession
{
	public const string MainMenu = "MainMenu";
	public const string GameMode = "GameMode";
	public const string CareerGameMode = "CareerGameMode";
	public const string TurnBasedMenu = "KnockoutModeSelect";
	public const string WantedMode = "CareerWantedLevelSelector";
	public const string CopMode = "CareerCopLevelSelector";
	public const string FriendPlayMode = "ChallengeLevel";
	public const string KnouckOutMode = "KnockoutLeagueCountdown";
	public const string ClassicMode = "ClassicGameMode";

	private string gameModeName;
	private DateTime StartTime;

	public ModeSession (string modeName)
	{
		gameModeName = modeName;
		StartTime = DateTime.Now;
	}

	public void Submit ()
	{
		DateTime endTime = DateTime.Now;
		float minutesPlayed;
		TimeSpan duration = endTime - StartTime;
		// Fractional minutes: 90 seconds gives 1.5.
		minutesPlayed = (float)duration.TotalMinutes;
		string eventName = gameModeName + " Session";
		Analytics.CustomEvent (eventName, new Dictionary<string, object>
		{
			{ "TimePlayed", minutesPlayed }
		});
		Debug.Log ("Unity Analtics Sybmitted");
	}
}
