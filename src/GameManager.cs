using System;
using UnityEngine;

/// <summary>
/// The state of one game session: the chosen mode, location and rules of the next race.
/// Created on first use and kept across levels.
/// </summary>
public class GameManager
{
    public class CareerState
    {
        public bool HostageLevel;
        public int TrafficDensity;
    }

    static GameManager m_Instance;

    public static GameManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new GameManager();
            return m_Instance;
        }
    }

    // The device id: requests are sent under it and the save files are keyed with it.
    public string UserName = SystemInfo.deviceUniqueIdentifier;

    public GameMode gameMode;
    public ClassicGameMode classicGameMode;
    public CareerGameMode careerGameMode;
    public CareerState careerState = new CareerState();
    public int CareerModeWaveIndex;

    public long ChallengeId;
    public ChallengeMenu.MatchData currentMatch;
    public string LocationName;
    public int locationIndex;
    public float GameTime;
    public string DayState;
    public int TrafficDensity;
    public bool IsTowWayGame;
    public string KnockoutLeagueType;
    public string UserFullCarName;
    public bool ZoomOutStart;

    public bool GameStarted;

    public event Action OnPause;
    public event Action OnResume;
    public event Action OnGameEnded;

    public void StartGame()
    {
        GameStarted = true;
    }

    /// <summary>
    /// A classic run ends on the video ad menu (double the money), which goes on to the final
    /// score menu; a knockout run on the level that waits for the match's result; a challenge run
    /// on the challenge's end screen.
    /// </summary>
    public void EndGame()
    {
        GameStarted = false;
        if (gameMode == GameMode.Classic)
            MenuManager.Instance.Show("VideoAdUI");
        else if (gameMode == GameMode.KnockOut)
        {
            // A knockout run sends its record and waits for the match's result on its own level.
            Time.timeScale = 1;
            ScoreManager.Instance.SaveAndResetClassicParams();
            LevelChange.LoadLevelAsync("KnockoutWaitForNextRun", true);
        }
        else if (gameMode == GameMode.FriendPlay)
            MenuManager.Instance.Menus["ChallengeEndUI"].GetComponentInChildren<ChallengeEndUI>(true).OnGameEnd();
        if (OnGameEnded != null)
            OnGameEnded();
    }

    public void Pause()
    {
        Time.timeScale = 0;
        if (OnPause != null)
            OnPause();
    }

    public void Resume()
    {
        Time.timeScale = 1;
        if (OnResume != null)
            OnResume();
    }
}
