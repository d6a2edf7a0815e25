/*
 * Shows the end-of-run results. Each time it is enabled it copies the current classic stats from
 * ScoreManager into its labels. Awake hooks ScoreManager's record and server callbacks, which
 * reveal record badges, a one-time PaperFall effect and rank labels read from the server's JSON
 * reply. Each button sets time scale back to 1, saves and resets the classic stats, and loads the
 * next scene.
 */
using Newtonsoft.Json;
using UnityEngine;

public class FinalScoreMenu : MonoBehaviour
{

	public UILabel totalDistanceAmount;
	public UILabel totalDistanceMoney;
	public UILabel closeOverTakeAmount;
	public UILabel closeOverTakeMoney;
	public UILabel maxCloseOverTakeAmount;
	public UILabel maxCloseOverTakeMoney;
	public UILabel zicZacAmount;
	public UILabel zicZacMoney;
	public UILabel maxZicZacAmount;
	public UILabel maxZicZacMoney;
	public UILabel highSpeedAmount;
	public UILabel highSpeedMoney;
    public UILabel oppositLineAmount;
    public UILabel oppositLineMoney;
	public UILabel totalMoney;
	public UILabel totalScore;
    public UILabel improvment;
	/// <summary>
	/// Static, so it outlives the menu; RestartButton invokes it after starting the reload.
	/// </summary>
	public static RestartJob OnRestart;
    public GameObject RecordHighScore;
    public GameObject RecordCombo;
    public GameObject PaperFall;

    /// <summary>
    /// Keeps PaperFall from being spawned twice when both records fire.
    /// </summary>
    bool ShownPaper;


	void OnEnable ()
    {
		UpdateTextFilds ();
	}

    void Awake ()
    {
        // Plain assignment replaces whatever handlers these callbacks held.
        ScoreManager.Instance.OnHighScoreRecordEnd = OnHighScoreRecord;
        ScoreManager.Instance.OnComboRecordEnd = OnComboRecord;
        ScoreManager.Instance.OnServerResponse = ShowServerResponse;
    }

    /// <summary>
    /// HighscoreNew holds a second JSON document, which is parsed again as ServerHighScore.
    /// </summary>
    public class ServerImprovmentResponse
    {
        public int ok;
        public string data;

        public string HighscoreNew;
    }
    public class ServerHighScore
    {
        public int daily;
        public int monthly;
        public int weekly;
        public int total;
    }


    void ShowServerResponse(HttpPostResponseData Data)
    {
        // Unity's overloaded equality makes a destroyed component equal null, so a reply that
        // arrives after the menu is gone is dropped.
        if(this == null)
        {
            return;
        }
        // A non-OK status shows nothing.
        if(Data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            ServerImprovmentResponse serResponse;
            // Malformed JSON is logged and ends the handler without showing anything.
            try
            {
                serResponse = JsonConvert.DeserializeObject<ServerImprovmentResponse>(Data.Response);
            }
            catch
            {
                Debug.LogWarning("JSON desrialization error: in final score menu : " + Data.Response);
                return;
            }

            if (serResponse.HighscoreNew != null)
            {
                var NewHighScore = JsonConvert.DeserializeObject<ServerHighScore>(serResponse.HighscoreNew);

                // Each positive rank shows the improvment panel and its named child label; zero or
                // below leaves that label as it was.
                if(NewHighScore.daily > 0)
                {
                    // The child must exist under improvment with exactly this name, since Find
                    // returns null when it is missing.
                    var lab = improvment.transform.Find("daily").GetComponent<UILabel>();

                    lab.text = NewHighScore.daily.ToString();

                    improvment.gameObject.SetActive(true);
                    lab.gameObject.SetActive(true);
                }

                if(NewHighScore.weekly > 0)
                {
                    var lab = improvment.transform.Find("weekly").GetComponent<UILabel>();

                    lab.text = NewHighScore.weekly.ToString();

                    improvment.gameObject.SetActive(true);
                    lab.gameObject.SetActive(true);

                }

                if(NewHighScore.total > 0)
                {
                    var lab = improvment.transform.Find("total").GetComponent<UILabel>();

                    lab.text = NewHighScore.total.ToString();

                    improvment.gameObject.SetActive(true);
                    lab.gameObject.SetActive(true);

                }
            }
        }
    }

    /// <summary>
    /// Removes the record handlers hooked in Awake.
    /// </summary>
    void OnDestroy()
    {
        ScoreManager.Instance.OnHighScoreRecordEnd -= OnHighScoreRecord;
        ScoreManager.Instance.OnComboRecordEnd -= OnComboRecord;
    }
	
    void OnHighScoreRecord()
    {
        if(RecordHighScore != null)
        {
            RecordHighScore.SetActive(true);
        }

        if(PaperFall != null && !ShownPaper)
        {
            Instantiate(PaperFall);

            ShownPaper = true;
        }
    }


    void OnComboRecord()
    {
        if(RecordCombo != null)
        {
            RecordCombo.SetActive(true);
        }

        if(PaperFall != null && !ShownPaper)
        {
            Instantiate(PaperFall);

            ShownPaper = true;
        }
    }

	/// <summary>
	/// Distances use two decimals, speed and lane amounts use one, and money and totals round to
	/// whole numbers. For example, 3.456 with "0.00" shows 3.46, and 149.6 with "0" shows 150.
	/// </summary>
	void UpdateTextFilds ()
    {
		CurrentClassicStat score = ScoreManager.Instance.currentClassicStat;
		totalDistanceAmount.text = score.DistanceAmount.ToString ("0.00");
		totalDistanceMoney.text = score.DistanceMoney.ToString ("0");
		closeOverTakeAmount.text = score.OverTakeAmount.ToString ();
		closeOverTakeMoney.text = score.OverTakeMoney.ToString ();
		maxCloseOverTakeAmount.text = score.OverTakeComboAmount.ToString ();
		maxCloseOverTakeMoney.text = score.OverTakeComboMoney.ToString ();
		zicZacAmount.text = score.ZicZacAmount.ToString ();
		zicZacMoney.text = score.ZicZacMoney.ToString ();
		maxZicZacAmount.text = score.ZicZacComboAmount.ToString ();
		maxZicZacMoney.text = score.ZicZacComboMoney.ToString ();
		highSpeedAmount.text = score.KeepAbove100KmhAmount.ToString ("0.0");
		highSpeedMoney.text = score.KeepAbove100KmhMoney.ToString ("0");
		oppositLineAmount.text = score.OppositLineAmount.ToString ("0.0");
		oppositLineMoney.text = score.OppositLineMoney.ToString ("0");
		totalMoney.text = score.TotalMoney.ToString ("0");
		totalScore.text = score.TotalScore.ToString ("0");
	}
	
	public void RestartButton ()
    {
        // Restores normal time before leaving, so the next scene does not run with a changed time
        // scale.
        Time.timeScale = 1;

		// Reloads the current scene. Here the save and reset follow the load request, while the
		// other buttons save first.
		LevelChange.LoadLevelAsync (Application.loadedLevelName);
		ScoreManager.Instance.SaveAndResetClassicParams ();
		if (OnRestart != null)
        {
			OnRestart();
		}
	}
	
	public void GarageButton ()
    {
		ScoreManager.Instance.SaveAndResetClassicParams ();
        Time.timeScale = 1;

        // Career runs go back to the career garage; any other mode goes to the classic garage.
        if(GameManager.Instance.gameMode == GameMode.Career)
        {
            LevelChange.LoadLevelAsync("CareerGarage");
        }
        else
        {
            LevelChange.LoadLevelAsync("ClassicGarage");
        }
	}
	
	public void MainMenuButton ()
    {
        Time.timeScale = 1;
		ScoreManager.Instance.SaveAndResetClassicParams ();

        if(GameManager.Instance.gameMode == GameMode.Career)
        {
            // Police career runs return to the cop level selector, and any other career mode
            // returns to the wanted selector.
            if(GameManager.Instance.careerGameMode == CareerGameMode.police)
            {
                LevelChange.LoadLevelAsync("CareerCopLevelSelector");
            }
            else
            {
                LevelChange.LoadLevelAsync("CareerWantedLevelSelector");
            }
        }
        else
        {
		    LevelChange.LoadLevelAsync ("MainMenu");
        }
	}

    public void RankingButton ()
    {
        Time.timeScale = 1;
        LevelChange.LoadLevelAsync ("Leaderboard");
        ScoreManager.Instance.SaveAndResetClassicParams ();
    }
	
}
