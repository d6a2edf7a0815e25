/*
 * Shows the user's current knockout match while it waits for both players' records, then settles
 * the result. Awake clears the result panels and the card and requests the league table.
 * ParsReaminigTime finds the user's match and keeps its index and side in CurrentKnockoutData. It
 * then either settles at once or starts a countdown whose end polls the server again.
 * ParsOtherUserData repeats the poll every half second until both records are present, then fills
 * the card, applies the outcome and checks the user's own record for "0". Every response replaces
 * KnockoutLeague.Instance.leagueTable, which the other methods read at the stored index.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnockoutWaitForNextRunMenu : MonoBehaviour
{
	public KnockoutCardLogic knockoutCard;
	public GameObject AvatarsObject;
	public GameObject winUI;
	public GameObject loseUI;
    public GameObject winLeageUI;
	/// <summary>
	/// Index and side of the user's match. It is set once from the first response and reused by
	/// every later poll, so it must be set before ParsOtherUserData runs.
	/// </summary>
	private LastUserKnockout CurrentKnockoutData;

    private AvatarDB avatarDB;

	void Awake ()
	{
		this.winUI.SetActive (false);
		this.loseUI.SetActive (false);
        this.winLeageUI.SetActive(false);
		this.knockoutCard.SetData (null, null, "", "", "", "", "", "", "", "", false, false);
        HttpWebRequestSender.Instance.SendPostRequest ("Leagues/getknockoutleague", "username=" + GameManager.Instance.UserName, new OnHttpWebRequestComplete (ParsReaminigTime), false, false, 5000);
        avatarDB = FindObjectOfType<AvatarDB>();
	}

	public void BackButton ()
	{
		Instantiate (Resources.Load ("Prefabs/ExitGameRoundUI"));
	}

	private void ParsReaminigTime (HttpPostResponseData data)
	{
		if (data.StatusCode == System.Net.HttpStatusCode.OK) {
		    // An empty JSON array for a missing player is turned into null, because the user field
		    // is an object and an array would not deserialize into it.
		    data.Response = data.Response.Replace("AwayUser\":[]","AwayUser\":null");
		    data.Response = data.Response.Replace("HomeUser\":[]","HomeUser\":null");
			KnockoutLeague.Instance.leagueTable = JsonConvert.DeserializeObject<LeagueTable> (data.Response);
			this.CurrentKnockoutData = FindCurrntCardInfo ();

			// A table without the user (index int.MaxValue) has no match to wait for.
			if (this.CurrentKnockoutData.index == int.MaxValue) {
				Debug.LogError ("The user is not in the knockout table.");
				return;
			}
			Knockout thisKnockout = KnockoutLeague.Instance.leagueTable.Knockout [this.CurrentKnockoutData.index];
			if (string.IsNullOrEmpty (thisKnockout.home_record) || string.IsNullOrEmpty (thisKnockout.away_record)) {
				// One record is still missing, so the countdown runs; at its end it polls the
				// server through GetOtherUserData.
				CountdownAnimation.Instance.shiftTime = 3;
				CountdownAnimation.Instance.startNumber = KnockoutLeague.Instance.leagueTable.remaining - 20;
				CountdownAnimation.Instance.EndEvent = GetOtherUserData;
				CountdownAnimation.Instance.Show ();
			} else {
				// Both records are already in, so this same response is settled without another
				// request.
				ParsOtherUserData (data);
			}
		}
	}

	private void GetOtherUserData ()
	{
		// This parameterless form matches the countdown's EndEvent. This first poll is not silent,
		// while the retries from GetOtherUserDataAgain are.
		GetOtherUserData (false);
	}

	private void GetOtherUserData (bool silent)
	{
		HttpWebRequestSender.Instance.SendPostRequest ("Leagues/getknockoutleague", "username=" + GameManager.Instance.UserName, new OnHttpWebRequestComplete (ParsOtherUserData), silent, false, 5000);
	}

	private IEnumerator GetOtherUserDataAgain ()
	{
		yield return new WaitForSeconds (0.5f); // To not overload the server if this is faster than server 
		GetOtherUserData (true);
	}

	private void ParsOtherUserData (HttpPostResponseData data)
	{
		if (data.StatusCode == System.Net.HttpStatusCode.OK) {
		    data.Response = data.Response.Replace("AwayUser\":[]","AwayUser\":null");
		    data.Response = data.Response.Replace("HomeUser\":[]","HomeUser\":null");
			KnockoutLeague.Instance.leagueTable = JsonConvert.DeserializeObject<LeagueTable> (data.Response);

			Knockout thisKnockout = KnockoutLeague.Instance.leagueTable.Knockout [this.CurrentKnockoutData.index];
			if (string.IsNullOrEmpty (thisKnockout.home_record) || string.IsNullOrEmpty (thisKnockout.away_record)) {
				// A record is still empty, so another silent poll follows half a second later;
				// polling continues until both records exist.
				StartCoroutine (GetOtherUserDataAgain ());
			} else {
				SetCardInfo (CurrentKnockoutData.index);
				FindWinnerAndLoser (this.CurrentKnockoutData);

				CheckForLateScoreSent();
			}
		} else {
			// A failed poll is followed by another, as an unfinished match is.
			StartCoroutine (GetOtherUserDataAgain ());
		}
	}

	/// <summary>
	/// Position of the user's match in leagueTable.Knockout and whether the user is its home
	/// player. An index of int.MaxValue means the user was not found.
	/// </summary>
	private struct LastUserKnockout
	{
		public int index;
		public bool isHome;
	}

	/// <summary>
	/// Returns the lowest row holding the user on either side. The home pass stops at its first
	/// hit, and the away pass only takes an earlier row. For example, the user at home in row 5 and
	/// away in row 3 gives index 3 with isHome false.
	/// </summary>
	private LastUserKnockout FindCurrntCardInfo ()
	{
		int currentKnockoutIndex = int.MaxValue;
		LastUserKnockout info = new LastUserKnockout ();
		for (int i = 0; i < KnockoutLeague.Instance.leagueTable.Knockout.Length; i++) {
			Knockout CurrentKnockout = KnockoutLeague.Instance.leagueTable.Knockout [i];
			if (CurrentKnockout.HomeUser != null && CurrentKnockout.HomeUser.username == GameManager.Instance.UserName && i < currentKnockoutIndex) {
				currentKnockoutIndex = i;
				info.isHome = true;
				break;
			}
		}

		for (int i = 0; i < KnockoutLeague.Instance.leagueTable.Knockout.Length; i++) {
			Knockout CurrentKnockout = KnockoutLeague.Instance.leagueTable.Knockout [i];
			if (CurrentKnockout.AwayUser != null && CurrentKnockout.AwayUser.username == GameManager.Instance.UserName && i < currentKnockoutIndex) {
				currentKnockoutIndex = i;
				info.isHome = false;
				break;
			}
		}

		if (currentKnockoutIndex != int.MaxValue) {
            if (KnockoutLeague.Instance.leagueTable.Knockout[currentKnockoutIndex].HomeUser != null && KnockoutLeague.Instance.leagueTable.Knockout[currentKnockoutIndex].AwayUser != null)
            {
                SetCardInfo(currentKnockoutIndex);
            }
            else
            {
                Debug.LogError("Home or Away user is null in wait for next run menu.");
                // A row with a missing player restarts the whole flow: the panels are cleared and
                // the table is requested again, while this call still returns the found index.
                Awake();
            }
		}

		info.index = currentKnockoutIndex;
		return info;
	}	

	/// <summary>
	/// Compares the two records from the user's side, and a tie counts as a loss. Row 0 is the
	/// final, so winning it goes to WinLeage instead of Win. The countdown is stopped whatever the
	/// outcome.
	/// </summary>
	private void FindWinnerAndLoser (LastUserKnockout info)
	{
		safeFloat HomeScore;
		safeFloat AwayScore;
		Knockout CurrentKnockout = KnockoutLeague.Instance.leagueTable.Knockout [info.index];
		if (info.isHome) {
			safeFloat.TryParse (CurrentKnockout.home_record, out HomeScore);
			safeFloat.TryParse (CurrentKnockout.away_record, out AwayScore);
			if (HomeScore > AwayScore) {
				if (info.index == 0) {//Final
					WinLeage ();
				} else {
					Win ();
				}
			} else {
				Lose ();
			}
		} else {
			safeFloat.TryParse (CurrentKnockout.home_record, out HomeScore);
			safeFloat.TryParse (CurrentKnockout.away_record, out AwayScore);
			if (HomeScore < AwayScore) {
				if (info.index == 0) {//Final
					WinLeage ();
				} else {
					Win ();
				}
			} else {
				Lose ();
			}
		}
		CountdownAnimation.Instance.Stop ();
	}

    private void WinLeage()
    {
        // Winning the final grants 200 XP plus cash by league type: "1" gives 16000, "2" gives
        // 32000 and "3" gives 80000. An unknown type only logs, so the XP is still granted and
        // saved.
        ScoreManager.Instance.IncKnockoutXp(200);
        switch (GameManager.Instance.KnockoutLeagueType)
        {
            case "1": ScoreManager.Instance.IncUserClassicCash(16000);
                break;
            case "2": ScoreManager.Instance.IncUserClassicCash(32000);
                break;
            case "3": ScoreManager.Instance.IncUserClassicCash(80000);
                break;
            default: Debug.LogError("LeagueType is: " + GameManager.Instance.KnockoutLeagueType + ". Unknown LeagueType :((");
                break;
        }
        FindObjectOfType<KnockoutXpAndLevel>().UpdateLabels();
        ScoreManager.Instance.SaveToFile(false);
        this.winLeageUI.SetActive(true);
    }

	private void Win ()
	{
		AvatarsObject.SetActive (false);
		winUI.SetActive (true);
        // The XP depends on the row: rows 7–14 give 50, rows 3–6 give 100 and rows 1–2 give 150.
        // Row 0 never arrives here. Any other index gives no XP, though the save and the label
        // refresh still run.
        switch (CurrentKnockoutData.index) {
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14: ScoreManager.Instance.IncKnockoutXp(50); 
                break;
            case 3:
            case 4:
            case 5:
            case 6: ScoreManager.Instance.IncKnockoutXp(100); 
                break;
            case 1:
            case 2: ScoreManager.Instance.IncKnockoutXp(150); 
                break;
            default:
                break;
        }
        ScoreManager.Instance.SaveToFile(false);
        FindObjectOfType<KnockoutXpAndLevel>().UpdateLabels();

        // Refreshes each progress bar's targets and starts its animated fill toward the new XP.
        foreach (var item in FindObjectsOfType<KnockoutXpProgress>())
        {
            item.UpdateUI();
            item.ShouldUpdate = true;
        }
        
	}

	private void Lose ()
	{
		loseUI.SetActive (true);
	}

	private void SetCardInfo (int index)
	{
		Knockout CurrentKnockout = KnockoutLeague.Instance.leagueTable.Knockout [index];

        // Both flags stay false on a tie, or when either record does not parse as a float, so
        // neither side is marked as the winner.
        bool isHomeWin = false;
        bool isAwayWin = false;
        float homeRecord;
        float awayRecord;
        if (float.TryParse(CurrentKnockout.home_record, out homeRecord) && float.TryParse(CurrentKnockout.away_record, out awayRecord))
        {
            isHomeWin = homeRecord > awayRecord;
            isAwayWin = awayRecord > homeRecord;
        }

		// A player whose state is "3" is labelled "BOT" instead of by nickname. The two empty
		// strings leave those card fields blank.
		knockoutCard.SetData (
            avatarDB.GetAvatar(CurrentKnockout.HomeUser.avatar), 
            avatarDB.GetAvatar(CurrentKnockout.AwayUser.avatar), 
            CurrentKnockout.HomeUser.state == "3" ? "BOT" : CurrentKnockout.HomeUser.nickname, 
            CurrentKnockout.AwayUser.state == "3" ? "BOT" : CurrentKnockout.AwayUser.nickname, 
            "", 
            "", 
            CurrentKnockout.home_record, 
            CurrentKnockout.away_record, 
            CurrentKnockout.HomeUser.carmodel,
            CurrentKnockout.AwayUser.carmodel, 
            isHomeWin, 
            isAwayWin
        );

        knockoutCard.SetFriendData(CurrentKnockout.home_team_id, CurrentKnockout.away_team_id, CurrentKnockout.HomeUser.type == "0", CurrentKnockout.AwayUser.type == "0");
	}	

	public void GotoKnockoutTree ()
	{
		LevelChange.LoadLevelAsync ("KnockoutTree", true, false);
	}

	void CheckForLateScoreSent ()
	{
		Knockout CurrentKnockout = KnockoutLeague.Instance.leagueTable.Knockout [CurrentKnockoutData.index];

		// Only the exact string "0" on the user's own side shows the time-passed popup and
		// disables the countdown component; the other side's record is not checked.
		if ((this.CurrentKnockoutData.isHome && CurrentKnockout.home_record == "0") || (!this.CurrentKnockoutData.isHome && CurrentKnockout.away_record == "0")) {
			Instantiate (Resources.Load ("Prefabs/TimePassedUI"));
			CountdownAnimation.Instance.enabled = false;
		}
	}
}
