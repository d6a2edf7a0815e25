/*
 * Ends a challenge race, records its score and shows how it ranks against the other participants.
 * OnGameEnd runs once, either when ChallengeTimeAgent raises OnTimeOver or when called directly.
 * It pauses the game, keeps the score in ChallengeRecordsRecovery and requests the match from the
 * server. OnGotMatchInfo fills the participant grid, starts the countdown and submits the score
 * only if it beats the player's stored best. A successful submission animates the score, re-sorts
 * the participants and plays effects when the player holds the best record. The State field
 * decides which UI roots UpdateUI shows, and RetryButton resumes at whichever step failed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

using UIExtensions;


public class ChallengeEndUI : MonoBehaviour
{
	public GameObject 			PaperFall;
	public GameObject 			ToServerStateRoot;
	public GameObject 			FailedStateRoot;
	public GameObject 			ButtonsRoot;
	public GameObject 			MatchRootObj;
	public GameObject 			EndedObj;
	public UILabel				RecordLabel;
	public UILabel 				timeLabel;

	public AudioSource			LerpAudio;

	public Grid					FriendsGrid;
	public GameObject			FriendPrefab;
	public AvatarDB				avatarDb;

	public UIButton RematchButton;
	public UIButton GarageUIButton;

	public InformivePopUp informivePopUp;

	public AudioSource FireWorkAudio;

	private State state = State.GettingMatchInfo;

	private bool GotMatchData = false;

	/// <summary>
	/// DoneJob makes OnGameEnd run only once, even if the time-over event and a direct call both
	/// arrive.
	/// </summary>
	private bool DoneJob = false;
	/// <summary>
	/// After a successful submission, HasSubmittedRecord stops later match refreshes from sending
	/// the record again; those refreshes only update the best-score effects.
	/// </summary>
	private bool HasSubmittedRecord = false;

	private ChallengeMenu.MatchData data;

	GameObject PaperFallInstance;
	safeFloat Score;

	void OnEnable()
	{
		UpdateUI();
	}

	void Awake()
	{
		// The race ends here when the challenge's time, counted by ChallengeTimeAgent, runs out.
		if(ChallengeTimeAgent.Instance != null)
		{
			ChallengeTimeAgent.Instance.OnTimeOver += OnGameEnd;
		}
	}

	void OnDestroy()
	{
		if(ChallengeTimeAgent.Instance != null)
		{
			ChallengeTimeAgent.Instance.OnTimeOver -= OnGameEnd;
		}
	}
	public void OnGameEnd()
	{
		if(DoneJob)
		{
			return;
		}
		DoneJob = true;

		GameManager.Instance.Pause();
		MenuManager.Instance.Show("ChallengeEndUI");


        // The score is read before SaveAndResetClassicParams clears the race stats.
        Score = ScoreManager.Instance.currentClassicStat.TotalScore;
		SetRecord(Score);

		ScoreManager.Instance.SaveAndResetClassicParams();
		// The score is kept locally before any network call; it is deleted only after a successful
		// submission or when it is not a new record.
		ChallengeRecordsRecovery.Instance.AddRecord(GameManager.Instance.ChallengeId, Score);

		state = State.GettingMatchInfo;

		NotificationListener listener = FindObjectOfType<NotificationListener>();
		if(listener != null)
		{
			// A notification reuses this screen to fetch the match info again.
			if(listener.OnNotification == null)
			{
				listener.OnNotification = new EventDelegate(GetMatchInfo);
			}else
			{
				listener.OnNotification.Set(this, "GetMatchInfo");
			}
		}

		GetMatchInfo();
	}

    public void OnSubmittingEnd(bool success)
	{
		if(success)
		{
			state = State.JobEndedSuccessfully;
		}else
		{
			state = State.FailedSubmitting;
		}
		UpdateUI();

        // Only in case of success the match can be ended.
        if (success)
        {
            Effects();
        }
    }

	public void SetRecord(float RecordValue)
	{
        RecordLabel.text = RecordValue.ToString("#,0");

	}

	public void RetryButton()
	{
		if(!GotMatchData)
		{
			state = State.GettingMatchInfo;
			GetMatchInfo();

		}else
		{
			state = State.submittingToServer;
			SubmitRecord();
		}

		UpdateUI();
	}
	public void MenuButton()
	{
		if(!LevelChange.isLoadingLevel)
		{
			GameManager.Instance.Resume();
			LevelChange.LoadLevelAsync("MainMenu");
		}
	}

	public void GarageButton()
	{
		if(!LevelChange.isLoadingLevel)
		{
			GameManager.Instance.Resume();
			LevelChange.LoadLevelAsync("ClassicGarage", true);
		}
	}
	public void RetryLevelButton()
	{
		if(!LevelChange.isLoadingLevel)
		{
			GameManager.Instance.Resume();
            LevelChange.LoadLevelAsync("TestLevel", true);
		}
	}
    public void ListLevelButton()
    {
        if (!LevelChange.isLoadingLevel)
        {
			GameManager.Instance.Resume();
            LevelChange.LoadLevelAsync("ChallengeLevel", true);
        }
    }

	void GetMatchInfo()
	{
		state = State.GettingMatchInfo;

		
		HttpWebRequestSender.Instance.SendPostRequest("matches/getMatchById", "matchId=" + GameManager.Instance.ChallengeId, OnGotMatchInfo);
		
		UpdateUI();	
	
	}
	void SubmitRecord()
	{
		if(data == null)
		{
			Debug.LogError("This Can't happen cause we just got MatchData");
		}

		// Finds the current user's entry in the match by user ID.
		ChallengeMenu.PartcipandtData me = Array.Find(data.Participants, p => p.user_id == UserManager.Instance.userProfile.UserID);

		bool NewRecord = false;
		if(me == null)
		{
			// Can't Happen.
			Debug.LogError("This is an impossible case!");
			NewRecord = true;
		}else
		{
			// A record is sent only if it beats the stored best: with a best of 1200, a score of
			// 1500 is sent and 1000 is not.
			NewRecord = !me.highestrecord.HasValue || me.highestrecord.Value < Score;
		}

		// With a 10 second margin, a recordduration of 8 gives -2, so nothing is sent and the
		// score falls back to the stored best.
		if(data.recordduration - 10.0f < 0.0f)
		{
			NewRecord = false;
			OnSubmitRecordTimeFailed();
		}

        if (NewRecord)
        {
            // The nickname is escaped with Uri.EscapeDataString because it goes into the
            // form-encoded body.
            HttpWebRequestSender.Instance.SendPostRequest("Matchrecords/submitrecord", "match_id=" + GameManager.Instance.ChallengeId + "&record=" + Score + "&nickName=" + Uri.EscapeDataString(UserManager.Instance.userProfile.NickName), OnSubmitRecord, true, true, 5000);
        }else
		{
			// When there is nothing to send, the local copy is dropped and the job counts as
			// finished.
			ChallengeRecordsRecovery.Instance.DeleteRecord(GameManager.Instance.ChallengeId);
			state = State.JobEndedSuccessfully;

			GameManager.Instance.currentMatch = data;
			UpdateUI();
		}

	}


	/// <summary>
	/// Every root is hidden first, then only those for the current state are shown; both network
	/// states share the waiting root.
	/// </summary>
	void UpdateUI()
	{
		MatchRootObj.SetActive(false);
		ToServerStateRoot.SetActive(false);
		ButtonsRoot.SetActive(false);
		MatchRootObj.SetActive(false);
		FailedStateRoot.SetActive(false);

		switch(state)
		{
		case State.submittingToServer:
			ToServerStateRoot.SetActive(true);
			break;
		case State.GettingMatchInfo:
			ToServerStateRoot.SetActive(true);
			break;
		case State.FailedSubmitting:
			ButtonsRoot.SetActive(true);
			FailedStateRoot.SetActive(true);
			break;
		case State.JobEndedSuccessfully:
			ButtonsRoot.SetActive(true);
			MatchRootObj.SetActive(true);
			break;
		default:
			break;
		}
	}

	void OnGotMatchInfo(HttpPostResponseData response)
	{
		if(response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			float award = 0f;
			data = JsonConvert.DeserializeObject<ChallengeMenu.MatchData>(response.Response, FileSerializer.setting);
			GotMatchData = true;
			
			GameManager.Instance.currentMatch = data;
			
			TransformHelper.ClearChildren(FriendsGrid.transform);

            ChallengeCard.GenerateFriends(data.Participants, avatarDb, FriendsGrid.transform, FriendPrefab, data, out award);
            FriendsGrid.Reposition();

        
		 
			// Stopping the running coroutines first prevents two countdowns when match info
			// arrives again.
			StopAllCoroutines();
			StartCoroutine(ShowingTime());

			if(!HasSubmittedRecord)
			{
				state = State.submittingToServer;
				SubmitRecord();	
			}else
			{
				state = State.JobEndedSuccessfully;
				UpdateBestScoredEffects();
			}
		 
		}else
		{
			// A failed fetch also lands in FailedSubmitting; GotMatchData stays false, so
			// RetryButton fetches again instead of submitting.
			state = State.FailedSubmitting;
		}
		UpdateUI();
	}

    void OnSubmitRecord(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Dictionary<string, string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);
            // The submission counts only if the reply has an "ok" key equal to "1".
            if (reply.ContainsKey("ok") && reply["ok"].ToLower() == "1")
            {
                HasSubmittedRecord = true;
            	ChallengeRecordsRecovery.Instance.DeleteRecord(GameManager.Instance.ChallengeId);

            	// A "timepass" of "1" means the server found the time over; the score is reset to
            	// the stored best, but the job still ends as a success.
            	if(reply.ContainsKey("timepass") && reply["timepass"] == "1")
            	{
            		OnSubmitRecordTimeFailed();
            	}

                OnSubmittingEnd(true);
            }
            else
            {
                OnSubmittingEnd(false);
            }
        }
        else
        {
            OnSubmittingEnd(false);
        }
    }

	/// <summary>
	/// Score is replaced by the user's stored best, or 0 if there is none, and the TIME_OVER_RECORD
	/// message is shown.
	/// </summary>
	void OnSubmitRecordTimeFailed()
	{
		ChallengeMenu.PartcipandtData me = Array.Find(data.Participants, p => p.user_id == UserManager.Instance.userProfile.UserID);

		if(me.highestrecord.HasValue)
		{
			Score = me.highestrecord.Value;
		}else
		{
			Score = 0;
		}


		informivePopUp.Show("TIME_OVER_RECORD");
	}

    void Effects()
    {
		ChallengeMenu.PartcipandtData me = Array.Find(data.Participants, p => p.user_id == UserManager.Instance.userProfile.UserID);
		FriendViewScripts[] views = FindObjectsOfType<FriendViewScripts>();
		FriendViewScripts myView = Array.Find(views, p => p.UserId == me.user_id);

		// With a stored best of 1200, a score of 1500 animates and stores 1500, while a score of
		// 1000 leaves 1200 and plays no animation; the int cast drops any fraction.
		if(me.highestrecord.HasValue)
		{
			if(Score > me.highestrecord.Value)
			{
				myView.AnimateScoreTo(Score, 0.6f, LerpAudio);
			}
			me.highestrecord = (int)Mathf.Max(me.highestrecord.Value, Score);
		}else
		{
            myView.AnimateScoreTo(Score, 0.6f, LerpAudio);
			me.highestrecord = (int)Score;
		}

		// Participants are sorted by record in ascending order, and those with no record count as
		// -1, so they come first.
		Array.Sort(data.Participants, delegate(ChallengeMenu.PartcipandtData a, ChallengeMenu.PartcipandtData b) {
			int aRecord = -1;
			if(a.highestrecord.HasValue) 
			{
				aRecord = a.highestrecord.Value;
			}
			
			
			int bRecord = -1;
			if(b.highestrecord.HasValue) 
			{
				bRecord = b.highestrecord.Value; 
			}
			return (aRecord - bRecord); 
		});

		GameManager.Instance.currentMatch = data;



		// Only records above 0 count as best, and on a tie the first in the array wins; if no one
		// qualifies, the ID stays -2 and no one is marked.
		float max = 0;
		long bestRecordUserId = -2;

		for(int i = 0 ; i < data.Participants.Length ; i ++)
		{
			if(data.Participants[i].highestrecord.HasValue && data.Participants[i].highestrecord.Value > max)
			{
				max = data.Participants[i].highestrecord.Value;
				bestRecordUserId = data.Participants[i].user_id; 
			}
		}

		for(int i = 0 ; i < views.Length ; i ++)
		{
			ChallengeMenu.PartcipandtData participant = Array.Find(data.Participants, p => p.user_id == views[i].UserId);

			views[i].Init(participant, avatarDb, (participant.user_id == bestRecordUserId));

			// Each view's sibling index follows the sorted array, so the smooth reposition shows
			// the new order.
			int index = Array.IndexOf(data.Participants, participant);
			views[i].transform.SetSiblingIndex(index);
		}

		FriendsGrid.RepositionSmooth(1.5f);


		if(bestRecordUserId == UserManager.Instance.userProfile.UserID)
		{
			OnBestRecord();
		}


    }
    void OnBestRecord()
    {
        PaperFallInstance = Instantiate(PaperFall);
        FireWorkAudio.Play();
    }

    /// <summary>
    /// Finds the best record again; if another user now holds it, the confetti instance is
    /// destroyed and the firework sound stops.
    /// </summary>
    void UpdateBestScoredEffects()
    {
		float max = 0;
		long bestRecordUserId = -2;
		
		for(int i = 0 ; i < data.Participants.Length ; i ++)
		{
			if(data.Participants[i].highestrecord.HasValue && data.Participants[i].highestrecord.Value > max)
			{
				max = data.Participants[i].highestrecord.Value;
				bestRecordUserId = data.Participants[i].user_id; 
			}
		}
		
		// If someone else holds the best score, turn off effects.
		if(bestRecordUserId != UserManager.Instance.userProfile.UserID)
		{
			if(PaperFallInstance != null)
			{
				Destroy(PaperFallInstance);
			}
			FireWorkAudio.Stop();
		}
		
    }
    IEnumerator ShowingTime()
	{
		timeLabel.color = Color.white;
		// The countdown shows recordduration minus 10 seconds and uses unscaled time so it ignores
		// the time scale; it also lowers data.recordduration, which the time check in SubmitRecord
		// reads.
		while(data != null && data.recordduration - 10.0f > 0 )
		{
			timeLabel.enabled = true;
			timeLabel.text = ChallengeCard.FormatTime(data.recordduration - 10.0f);
			data.recordduration -= Time.unscaledDeltaTime;
			yield return null;
		}
		yield return null;
		timeLabel.enabled = false;
		
		// When time runs out, the ended marker and the localized message are shown, and the
		// rematch and garage buttons are hidden.
		EndedObj.SetActive(true);
		timeLabel.text = Localization.dictionary["CHALLENGE_OVER"][Localization.languageIndex];
		
		RematchButton.gameObject.SetActive(false);
		GarageUIButton.gameObject.SetActive(false);
		
		
	}

	enum State
	{
		submittingToServer,
		GettingMatchInfo,
		FailedSubmitting,
		JobEndedSuccessfully
	}

	struct Key
	{
		public long UserId;
		public long Index;
	}
}
