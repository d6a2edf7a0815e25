/*
 * Drives one match card in the challenge list. Init takes a match, builds a sorted row per
 * participant, works out which of six states the card is in for the current player, fills in the
 * match settings, and then shows only the UI for that state. Each frame, Update counts the match's
 * remaining time down. Once that time runs out while the card is shown, Update switches to
 * TimeOver and asks ChallengeMenu to refresh the list. Most button callbacks only refresh the list
 * through ChallengeMenu. Accepting an open match instead adds the player locally and goes straight
 * to the race through OnRacebutton, which hands the match to GameManager before loading the garage
 * scene.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChallengeCard : MonoBehaviour
{
    /// <summary>
    /// Chosen by ProcessData and read by UpdateUI, where each value turns on its own objects;
    /// TimeOver picks between the claim root and the time-over objects.
    /// </summary>
    public enum State
    {
        NotAccepted,
        TimeOver,
        Ready,
        Rejected,
        NotSubmitted,
        Rematch
    }

    public GameObject AcceptedRoot;
    public GameObject WaitRoot;
    public GameObject TimeOverObject;
    public GameObject ClaimRoot;
    public GameObject RejectedRoot;
    public GameObject NotSubmittedUI;
    public GameObject RematchObject;
    public GameObject MinesObj;
    public GameObject RejectButton;
    public UIGrid FriendsGrid;
    public UILabel TimeLabel;
    public UILabel AwardLabel;
    public UILabel StartMatchLabel;

    /// <summary>
    /// Set by Init and shared with the caller. Update lowers recordduration on this same object
    /// each frame, and JoinOpenGame swaps in a larger Participants array on it.
    /// </summary>
    private ChallengeMenu.MatchData data = null;

    private State state;

    /// <summary>
    /// User id of the participant with the highest record, or -2 when no one has a record yet; set
    /// by ProcessData.
    /// </summary>
    private long HighRecordId;

    private bool Claimable;

    /// <summary>
    /// Prize pool shown on the card, summed by GenerateFriends as 80% of the entrance fee for each
    /// accepted participant.
    /// </summary>
    private float award;
    /// <summary>
    /// Set once the countdown has been seen above zero. The switch to TimeOver and the list refresh
    /// in Update therefore happen once, and not at all for a card that starts already expired.
    /// </summary>
    private bool HasBeenTime = false;

    /// <summary>
    /// IsEmpty, HasHighScore and OpenChallenge are worked out by ProcessData and pick the start
    /// label and the reject button in UpdateUI.
    /// </summary>
    private bool IsEmpty = true;
    private bool HasHighScore = false;
    private bool OpenChallenge = false;

    /// <summary>
    /// Local record that ChallengeRecordsRecovery still holds for this match; -1 means there is
    /// none.
    /// </summary>
    private safeFloat UnsubmittedRecord;


    /// <summary>
    /// Hidden from the inspector, so it has to be set in code before Init, because GenerateFriends
    /// instantiates it for every participant row.
    /// </summary>
    [HideInInspector]
    public GameObject FrinedPrefab;

    /// <summary>
    /// Seconds kept off the server's remaining time. The shown countdown ends this much early, and
    /// ProcessData treats anything under 1.2 times this (12 s) as already over.
    /// </summary>
    public const int HTTP_DELAY = 10;

    private void Update()
    {
        if (data != null)
        {
            // Unscaled time keeps the countdown running even if the game's time scale is changed.
            data.recordduration -= Time.unscaledDeltaTime;
            // Example: recordduration 15 shows 5 seconds; six seconds later it is 9, displayTime
            // is -1 and the card flips to TimeOver.
            var displayTime = data.recordduration - HTTP_DELAY;
            if (displayTime < 0)
            {
                if (HasBeenTime)
                {
                    state = State.TimeOver;
                    UpdateUI();
                    // The list is rebuilt so the expired match is shown from fresh server data.
                    FindObjectOfType<ChallengeMenu>().RefreshChallenges();
                    HasBeenTime = false;
                }
                TimeLabel.text = FormatPassedTime(displayTime);
            }
            else
            {
                HasBeenTime = true;
                TimeLabel.text = FormatTime(displayTime);
            }
        }
    }

    /// <summary>
    /// Picks the largest whole unit and truncates: 7300 s gives 2 hours, 90 s gives 1 minute and
    /// 59.9 s gives 59 seconds. A negative time is shown as time passed instead.
    /// </summary>
    public static string FormatTime(float time)
    {
        if (time < 0)
        {
            return FormatPassedTime(time);
        }
        var hour = (int)(time / 3600f);
        if (hour > 0)
        {
            return string.Format(Localization.dictionary["HOURS_CHALLENGE_END"][Localization.languageIndex], hour);
        }

        var minutes = (int)(time / 60);
        if (minutes > 0)
        {
            return string.Format(Localization.dictionary["MINUTE_CHALLENGE_END"][Localization.languageIndex], minutes);
        }

        var seconds = (int)time;
        return string.Format(Localization.dictionary["SECONDS_CHALLENGE_END"][Localization.languageIndex], seconds);
    }

    /// <summary>
    /// Makes the same largest-unit choice for time already gone, using the absolute value and
    /// adding weeks and days: -700000 s is 1 week (604800 s) and -90000 s is 1 day.
    /// </summary>
    public static string FormatPassedTime(float time)
    {
        time = Mathf.Abs(time);

        var week = (int)(time / 7 / 24 / 3600f);

        if (week > 0)
        {
            return string.Format(Localization.dictionary["WEEK_PASSED"][Localization.languageIndex], week);
        }

        var days = (int)(time / 24 / 3600);
        if (days > 0)
        {
            return string.Format(Localization.dictionary["DAY_PASSED"][Localization.languageIndex], days);
        }

        var hour = (int)(time / 3600f);
        if (hour > 0)
        {
            return string.Format(Localization.dictionary["HOURS_PASSED"][Localization.languageIndex], hour);
        }

        var minutes = (int)(time / 60);
        if (minutes > 0)
        {
            return string.Format(Localization.dictionary["MINUTES_PASSED"][Localization.languageIndex], minutes);
        }

        var seconds = (int)time;
        return string.Format(Localization.dictionary["SECONDS_PASSED"][Localization.languageIndex], seconds);
    }

    /// <summary>
    /// GenerateFriends runs first because it sorts data.Participants in place and sets award.
    /// UpdateUI runs last because it reads the state and flags that ProcessData sets.
    /// </summary>
    public void Init(ChallengeMenu.MatchData matchData, AvatarDB avatarDb)
    {
        data = matchData;

        GenerateFriends(matchData.Participants, avatarDb);
        ProcessData();
        FillInMatchInfo();
        UpdateUI();
    }

    /// <summary>
    /// Ignored while a level is loading. Copies the match settings into GameManager, where
    /// ChallengeInGame later reads currentMatch and ChallengeId, and starts ChallengeTimeAgent with
    /// the remaining time before loading the garage scene.
    /// </summary>
    public void OnRacebutton()
    {
        if (!LevelChange.isLoadingLevel)
        {
            GameManager.Instance.ChallengeId = data.id;
            GameManager.Instance.LocationName = data.location;
            GameManager.Instance.gameMode = GameMode.FriendPlay;
            GameManager.Instance.GameTime = data.matchduration;
            GameManager.Instance.DayState = data.daytime;
            GameManager.Instance.TrafficDensity = data.trafficdensity;
            GameManager.Instance.IsTowWayGame = data.istwoway;
            GameManager.Instance.currentMatch = data;
            ChallengeTimeAgent.CreateAgent();
            ChallengeTimeAgent.Instance.StartCounting(data.recordduration);
            LevelChange.LoadLevelAsync("ClassicGarage", true , false);
        }
    }

    /// <summary>
    /// accepted=1 is the value ProcessData later reads as Ready. open tells the server the player
    /// is joining a match they were not listed in. Cash is only checked here; the fee is withdrawn
    /// locally in OnAcceptResult.
    /// </summary>
    public void OnAcceptButton()
    {
        if (ScoreManager.Instance.userTotalClassicCash >= data.entrancefee)
        {
            HttpWebRequestSender.Instance.SendPostRequest("participants/acceptMatch",
                "matchId=" + data.id + "&accepted=" + 1 + "&open=" + OpenChallenge.ToString().ToLower(),
                OnAcceptResult);
        }
        else
        {
            FindObjectOfType<ChallengeMenu>().notEnoughMoneyPopUp.Show();
        }
    }

    public void OnRejectButton()
    {
        // accepted=2 is the value ProcessData later reads as Rejected.
        HttpWebRequestSender.Instance.SendPostRequest("participants/acceptMatch",
            "matchId=" + data.id + "&accepted=" + 2, OnRejectResult);
    }

    public void OnClaimButton()
    {
        if (Claimable)
        {
            // Claimable is set only in ProcessData, for the top record holder after time is over
            // on a match whose state is not 2. OnClaimSuccess clears it so a second tap does
            // nothing.
            FindObjectOfType<ChallengeMenu>().ClaimAward(data.id, data.entrancefee, OnClaimSuccess);
        }
    }

    public void OnSubmitButton()
    {
        // Sends the record kept by ChallengeRecordsRecovery. OnSubmitResult deletes it only on OK,
        // so a failed send leaves the button available.
        HttpWebRequestSender.Instance.SendPostRequest("Matchrecords/submitrecord",
            "match_id=" + data.id + "&record=" + UnsubmittedRecord + "&nickName=" +
            Uri.EscapeDataString(UserManager.Instance.userProfile.NickName), OnSubmitResult);
    }

    public void OnRematchButton()
    {
        // Same local cash check as accepting; the fee is withdrawn only when the server answers
        // OK.
        if (ScoreManager.Instance.userTotalClassicCash >= data.entrancefee)
        {
            HttpWebRequestSender.Instance.SendPostRequest("matches/rematch",
                "matchid=" + data.id + "&nickname=" + UserManager.Instance.userProfile.NickName, OnRematchResult,
                false, false);
        }
        else
        {
            FindObjectOfType<ChallengeMenu>().notEnoughMoneyPopUp.Show();
        }
    }

    public void OnMinesButton()
    {
        // Closes the match for this player. The reply only needs a list refresh, so OnRejectResult
        // is reused.
        HttpWebRequestSender.Instance.SendPostRequest("Participants/closeMatch",
            "matchId=" + data.id, OnRejectResult);
    }

    public static void GenerateFriends(ChallengeMenu.PartcipandtData[] participants, AvatarDB avatarDb,
        Transform Parent, GameObject FriendPrefab, ChallengeMenu.MatchData data, out float award)
    {
        // Sorts participants in place by record, ascending, with a missing record counted as -1,
        // so the top record ends last. Records are truncated to int for the comparison.
        Array.Sort(participants, (a, b) =>
        {
            var aRecord = -1;
            if (a.highestrecord != null) aRecord = (int)a.highestrecord;
            var bRecord = -1;
            if (b.highestrecord != null) bRecord = (int)b.highestrecord;
            return aRecord - bRecord;
        });

        award = 0;
        for (var i = 0; i < participants.Length; ++i)
        {
            if (participants[i].accepted == 1)
            {
                // Example: an entrance fee of 1000 with three accepted participants gives an award
                // of 2400.
                award += data.entrancefee * 0.8f;
            }

            var row = Instantiate(FriendPrefab);
            row.transform.SetParent(Parent);

            row.transform.localScale = Vector3.one;
            row.transform.localPosition = Vector3.zero;

            // Only the last row after sorting, the top record, is marked ready, and only if that
            // player has a record.
            var isReady = i == participants.Length - 1 && participants[i].highestrecord != null;
            var view = row.GetComponent<FriendViewScripts>();
            view.Init(participants[i], avatarDb,isReady);
        }
    }

    /// <summary>
    /// Clears the old rows first so a repeated Init does not stack them, then asks the grid to lay
    /// out the new ones.
    /// </summary>
    private void GenerateFriends(ChallengeMenu.PartcipandtData[] participants, AvatarDB avatarDb)
    {
        FriendsGrid.transform.ClearChildren();
        GenerateFriends(participants, avatarDb, FriendsGrid.transform, FrinedPrefab, data, out award);
        FriendsGrid.repositionNow = true;
    }

    private void FillInMatchInfo()
    {
        // Looks up one ToggleableString per setting, including inactive ones. Each of the six
        // types must exist under the card, since Array.Find gives null for a missing one.
        var toggleStrings = gameObject.GetComponentsInChildren<ToggleableString>(true);

        var dayTime =
            Array.Find(toggleStrings, p => p.type == ToggleableString.Type.DayNight);
        dayTime.SetValue(data.daytime);

        var location =
            Array.Find(toggleStrings, p => p.type == ToggleableString.Type.Location);
        location.SetValue(data.location);

        var duration =
            Array.Find(toggleStrings, p => p.type == ToggleableString.Type.MatchDuration);
        duration.SetValue(data.matchduration.ToString());

        var trafficDensity =
            Array.Find(toggleStrings, p => p.type == ToggleableString.Type.TrafficDensity);
        trafficDensity.SetValue(data.trafficdensity.ToString());

        var twoWay =
            Array.Find(toggleStrings, p => p.type == ToggleableString.Type.TwoWay);
        twoWay.SetValue(data.istwoway.ToString());

        var open =
            Array.Find(toggleStrings, p => p.type == ToggleableString.Type.Open);
        open.SetValue(data.open.ToString().ToLower());
    }

    private void OnAcceptResult(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Debug.Log(response.Response);
            var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);
            // A reply without a status key counts as success. On success the fee is taken locally;
            // an open match is joined on the spot, and any other match just refreshes the list.
            // The two failure statuses are compared case-sensitively, and any other status does
            // nothing.
            if (!result.ContainsKey("status") 
                || result["status"].ToLower() == "success")
            {
                ScoreManager.Instance.ClassicCashWithdrawing(data.entrancefee);
                if (OpenChallenge)
                {
                    JoinOpenGame();
                }
                else
                {
                    FindObjectOfType<ChallengeMenu>().RefreshChallenges();
                }
            }
            else if(result["status"] == "take aparted before")
            {
                FindObjectOfType<ChallengeMenu>().OnAlreadyJoined();
            }
            else if(result["status"] == "capacity full")
            {
                FindObjectOfType<ChallengeMenu>().OnCapacityFull();  
            }
        }
    }

    private void OnRejectResult(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            FindObjectOfType<ChallengeMenu>().RefreshChallenges();
        }
    }

    private void OnSubmitResult(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // The list refresh rebuilds the card from server data, which now includes the
            // submitted record.
            ChallengeRecordsRecovery.Instance.DeleteRecord(data.id);
            FindObjectOfType<ChallengeMenu>().RefreshChallenges();
        }
    }

    private void OnRematchResult(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            ScoreManager.Instance.ClassicCashWithdrawing(data.entrancefee);
            FindObjectOfType<ChallengeMenu>().RefreshChallenges();
        }
    }


    /// <summary>
    /// With Claimable cleared, UpdateUI shows the time-over and close objects in place of the claim
    /// root.
    /// </summary>
    private void OnClaimSuccess()
    {
        Claimable = false;
        UpdateUI();
    }

    private void JoinOpenGame()
    {                 
            // Adds the player to the local list as accepted with no record, so the race scene
            // finds them in currentMatch, then starts the race at once.
            Array.Resize(ref data.Participants, data.Participants.Length + 1);
            data.Participants[data.Participants.Length - 1] = new ChallengeMenu.PartcipandtData();
            var user = data.Participants[data.Participants.Length - 1];
            user.accepted = 1;
            user.avatar = int.Parse(UserManager.Instance.userProfile.Avatar);
            user.highestrecord = null;
            user.nickname = UserManager.Instance.userProfile.NickName;
            user.user_id = UserManager.Instance.userProfile.UserID;
            OnRacebutton();         
    }

    /// <summary>
    /// Finds the top record holder, then chooses the state. Past the deadline, the state is
    /// TimeOver, Claimable or Rematch. Before it, an unsent better local record wins over
    /// everything; otherwise the player's accepted value decides.
    /// </summary>
    private void ProcessData()
    {
        HighRecordId = -2;
        var high = -1;
        for (var i = 0; i < data.Participants.Length; i++)
        {
            if (data.Participants[i].highestrecord != null)
            {
                IsEmpty = false;
            }

            // A strict > keeps the first of several equal records, in the order GenerateFriends
            // sorted them.
            if (data.Participants[i].highestrecord != null
                && data.Participants[i].highestrecord > high)
            {
                high = (int)data.Participants[i].highestrecord;
                HighRecordId = data.Participants[i].user_id;
            }
        }
        HasHighScore = HighRecordId == UserManager.Instance.userProfile.UserID;

        var me = Array.Find(data.Participants,
                p => p.user_id == UserManager.Instance.userProfile.UserID);

        // Uses 12 s, two more than the countdown margin, so a card opened in the last moments is
        // already shown as over.
        if (data.recordduration < HTTP_DELAY * 1.2f)
        {
            state = State.TimeOver;

            if (me != null
                && me.user_id == HighRecordId
                && data.state != 2)
            {
                Claimable = true;
            }
            else
            {
                Claimable = false;
            }


            // The creator is offered a rematch only when they cannot claim and no rematch has been
            // made yet (rematch is 0).
            if (Claimable == false
                && data.rematch == 0
                && data.useridcreator == UserManager.Instance.userProfile.UserID)
            {
                state = State.Rematch;
            }
        }
        else
        {
            UnsubmittedRecord = ChallengeRecordsRecovery.Instance.GetUnsubmittedRecord(data.id);

            // A local record counts only if it beats the player's server record or they have none.
            // For example, local 850 against server 800 gives NotSubmitted, while local 700 is
            // deleted. The early return leaves OpenChallenge false.
            if ((float)UnsubmittedRecord != -1)
            {
                if (me != null
                    && (me.highestrecord == null
                    || me.highestrecord < (float)UnsubmittedRecord))
                {
                    state = State.NotSubmitted;
                    return;
                }
                else
                {
                    ChallengeRecordsRecovery.Instance.DeleteRecord(data.id);
                }
            }

            // A player missing from the list is looking at an open match. It is shown as not
            // accepted, and accepting sends open=true.
            if (me == null)
            {
                state = State.NotAccepted;
                OpenChallenge = true;
            }
            else if (me.accepted == 1)
            {
                state = State.Ready;
            }
            else if (me.accepted == 2)
            {
                state = State.Rejected;
            }
            else
            {
                state = State.NotAccepted;
            }
        }
    }

    private void UpdateUI()
    {
        // Everything is turned off first so only the objects for the current state end up visible.
        AcceptedRoot.SetActive(false);
        RejectedRoot.SetActive(false);
        WaitRoot.SetActive(false);
        TimeOverObject.SetActive(false);
        ClaimRoot.SetActive(false);
        NotSubmittedUI.SetActive(false);
        RematchObject.SetActive(false);
        MinesObj.SetActive(false);

        if (HasHighScore)
        {
            StartMatchLabel.text = Localization.dictionary["BETTER_RECORD"][Localization.languageIndex];
        }
        else if (IsEmpty)
        {
            StartMatchLabel.text = Localization.dictionary["HIT_FIRST_RECORD"][Localization.languageIndex];
        }
        else
        {
            StartMatchLabel.text = Localization.dictionary["BREAK_RECORD"][Localization.languageIndex];
        }

        // "#,0" groups thousands and rounds off decimals, so 2400.6 shows as 2,401 with the
        // current culture's separator.
        AwardLabel.text = string.Format(Localization.dictionary["CHALLENGE_AWARD"][Localization.languageIndex], award.ToString("#,0"));

        switch (state)
        {
            case State.NotAccepted:
                WaitRoot.SetActive(true);
                // An open match has no invite to turn down, so its reject button is hidden; the
                // label shows the fee to pay instead of the prize.
                RejectButton.SetActive(!OpenChallenge);
                AwardLabel.text = string.Format(Localization.dictionary["ENTRANCE_FEE"][Localization.languageIndex],data.entrancefee);
                break;
            case State.TimeOver:
                if (Claimable)
                {
                    ClaimRoot.SetActive(true);
                }
                else
                {
                    TimeOverObject.SetActive(true);
                    MinesObj.SetActive(true);
                }
                break;
            case State.Ready:
                AcceptedRoot.SetActive(true);
                break;
            case State.Rejected:
                RejectedRoot.SetActive(true);
                MinesObj.SetActive(true);
                break;
            case State.NotSubmitted:
                NotSubmittedUI.SetActive(true);
                break;
            case State.Rematch:
                RematchObject.SetActive(true);
                MinesObj.SetActive(true);
                break;
        }
    }
}
