/*
 * Shows a live leaderboard during a friend-challenge race, built from GameManager.currentMatch,
 * and cheers when the player passes someone. Start turns the component off outside friend play or
 * when no rival has a record, but the notification listener it registers first can bring it back.
 * Update compares the race score with the next rival record above the player's. On passing it,
 * UpdateViews raises the player's record, re-sorts the rows and picks the next rival. A
 * notification fetches the match again, and OnDataUpdated merges it, adds rows for new records and
 * reorders them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeInGame : MonoBehaviour
{

    private GameObject FriendPrefab;

    private UILabel MyScoreLabel;
    private UIExtensions.Grid grid;
    List<FriendViewScripts> views =
        new List<FriendViewScripts>();

    private ChallengeMenu.MatchData Data;

    private AvatarDB avatarDB;

    /// <summary>
    /// Lowest rival record above the player's, the next one to pass, or null when no rival is
    /// ahead. Example: player 500 and rivals 300, 700 and 900 give 700.
    /// </summary>
    private float? higherScoreThanUs;

    /// <summary>
    /// The player's entry in Data.Participants; UpdateViews writes race progress into it.
    /// </summary>
    private ChallengeMenu.PartcipandtData Me;

    private FriendViewScripts MyView;

    private AudioSource CheerSource;

    /// <summary>
    /// Keeps Start, which OnDataUpdated may call again, from adding a second listener.
    /// </summary>
    private bool registeredForNotif;

    private InGameUIController controller;

    private void Start()
    {
        if (GameManager.Instance.currentMatch == null || GameManager.Instance.gameMode != GameMode.FriendPlay)
        {
            enabled = false;
            return;
        }

        Data = GameManager.Instance.currentMatch;

        if (!registeredForNotif)
        {
            // Registered before the ShouldBeEnabled check, so a disabled component still gets
            // updates and can re-enable itself in OnDataUpdated.
            RegisterForNotification();
        }

        if (controller == null)
        {
            controller = FindObjectOfType<InGameUIController>();
        }

        if (!ShouldBeEnabled())
        {
            enabled = false;
            return;
        }

        FriendPrefab = controller.FriendViewPrefab;
        grid = controller.ChallengeGrid;
        CheerSource = controller.CheerSource;
        avatarDB = controller.avatarDB;

        FillInFromData();
    }

    private void Update()
    {
        if (MyScoreLabel != null)
        {
            var score = 0f;
            if (Me.highestrecord != null)
            {
                score = (float)Me.highestrecord;
            }
            // The player's row shows the better of this race's score and the stored best.
            var shownScore = (int)Mathf.Max(ScoreManager.Instance.currentClassicStat.TotalScore, score);
            MyScoreLabel.text
                = shownScore.ToString();
        }

        if (higherScoreThanUs != null)
        {
            // Passing the target, such as 701 over 700, reorders the rows and picks the next
            // target.
            if(higherScoreThanUs!= null &&  ScoreManager.Instance.currentClassicStat.TotalScore
                > higherScoreThanUs)
            {
                UpdateViews(true);
            }
        }
    }

    /// <summary>
    /// Ascending, with a missing record counted as -1, so the best record ends last; UpdateViews
    /// uses this order for sibling indices.
    /// </summary>
    void SortData()
    {
        System.Array.Sort(Data.Participants, (a, b) =>
        {
            var aRecord = -1;
            if (a.highestrecord != null) aRecord = (int)a.highestrecord;
            var bRecord = -1;
            if (b.highestrecord != null) bRecord = (int)b.highestrecord;
            return aRecord - bRecord;
        });
    }

    void RegisterForNotification()
    {
        var listenerObject = new GameObject("NotificationListenerObject");
        var listener = listenerObject.AddComponent<NotificationListener>();
        listener.OnNotification.Set(this, "OnNotif");
        registeredForNotif = true;
    }

    void FindMe()
    {
        Me = System.Array.Find(Data.Participants,
            p => p.user_id == UserManager.Instance.userProfile.UserID);
    }

    /// <summary>
    /// The board is only worth showing when someone other than the player already has a record.
    /// </summary>
    bool ShouldBeEnabled()
    {
        for (var i = 0; i < Data.Participants.Length; ++i)
        {
            if (Data.Participants[i].user_id !=
                UserManager.Instance.userProfile.UserID
                && Data.Participants[i].highestrecord != null)
            {
                return true;
            }
        }
        return false;
    }

    void FillInFromData()
    {
        grid.transform.ClearChildren();
        SortData();
        FindMe();

        // Expects the player to be among the participants. With no record the player's baseline is
        // -10, so any rival record counts as ahead.
        var score = -10f;
        higherScoreThanUs = null;
        {
            if (Me.highestrecord != null)
            {
                score = (float)Me.highestrecord;
            }
        }
        CenterOnScrollView center = null;

        for (var i = 0; i < Data.Participants.Length; ++i)
        {
            // Only players with a record get a row, plus the player's own row.
            if (Data.Participants[i].highestrecord == null
                && Data.Participants[i] != Me)
            {
                continue;
            }

            if (Data.Participants[i] != Me
                && Data.Participants[i].highestrecord > score)
            {

                if (higherScoreThanUs == null
                ||higherScoreThanUs > Data.Participants[i].highestrecord)
                {
                    higherScoreThanUs
                    = Data.Participants[i].highestrecord;
                }
            }

            var row = Instantiate(FriendPrefab);
            row.transform.SetParent(grid.transform);

            row.transform.localScale = Vector3.one;
            row.transform.localPosition = Vector3.zero;
            var viewData = row.GetComponent<FriendViewScripts>();
            viewData.Init(Data.Participants[i], avatarDB, false);
            views.Add(viewData);

            // The player's row is centered and highlighted, and its score label is kept for Update
            // to write into.
            if (Me == Data.Participants[i])
            {
                center = row.AddComponent<CenterOnScrollView>();
                MyScoreLabel = viewData.ScoreLabel;
                MyView = viewData;
                MyView.ScoreRootObject.SetActive(true);
                MyView.ShowBorder();
            }
        }

        if (center != null)
           center.SetToCenter();
        grid.Reposition();
    }

    void UpdateViews(bool HittedScore = false)
    {
        // The player's record becomes the race score plus 1, so the passed rival stops matching
        // Update's check. A score of 701.3 gives 702, and cheering only happens above 10.
        if (HittedScore)
        {
            Me.highestrecord = (int)(ScoreManager.Instance.currentClassicStat.TotalScore + 1);
            if (Me.highestrecord > 10)
            {
                OnHittedSomeOneScore();
            }
        }
        var score = Me.highestrecord ?? -10f;

        MyView.Init(Me, avatarDB, false);
        higherScoreThanUs = null;
        SortData();

        for (var i = 0; i < Data.Participants.Length; ++i)
        {
            if (Data.Participants[i].highestrecord == null
              && Data.Participants[i] != Me)
            {
                continue;
            }

            var view =
                views.Find(p => p.UserId == Data.Participants[i].user_id);

            // Sibling order follows the sorted array, so the grid shows rows in record order.
            view.transform.SetSiblingIndex(i);

            if (Data.Participants[i] != Me)
            {
                if (Data.Participants[i].highestrecord != null
                    && Data.Participants[i].highestrecord > score)
                {
                    if (higherScoreThanUs == null
                        || higherScoreThanUs > Data.Participants[i].highestrecord)
                    {
                        higherScoreThanUs
                        = Data.Participants[i].highestrecord;
                    }
                }
            }
        }
        // The smooth reposition takes 2 s, and focus returns to the player's row after the same
        // delay.
        grid.RepositionSmooth(2f);
        Invoke(ReflectionHelper.GetFunctionName(SetMeToFocus), 2f);
    }

    void SetMeToFocus()
    {
        var center = MyView.GetComponent<CenterOnScrollView>();
        if (center == null)
        {
            center = MyView.gameObject.AddComponent<CenterOnScrollView>();
        }
        center.SetToCenter();
    }

    void UpdateData()
    {
        // ChallengeId was set when the race was started from the challenge card.
        HttpWebRequestSender.Instance.SendPostRequest(
            "matches/getMatchById", 
            "matchId=" + GameManager.Instance.ChallengeId,
            OnDataUpdated, true, false);
    }

    void OnNotif()
    {
        Debug.Log("Notif Update");
        UpdateData();
    }

    void OnDataUpdated(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Deserializing creates new participant objects, so the old record is read before Data
            // is replaced.
            var myRecord = Me == null ? null : Me.highestrecord;
            Data = JsonConvert
                .DeserializeObject<ChallengeMenu.MatchData>(response.Response, FileSerializer.setting);
            GameManager.Instance.currentMatch = Data;
            // The player is found again in the fresh data and keeps the best reached in this race,
            // so their own entry is not ranked as a rival.
            FindMe();
            if (Me != null && myRecord > (Me.highestrecord ?? -1))
            {
                Me.highestrecord = myRecord;
            }
            higherScoreThanUs = null;

            // Targets here are measured against the live race score rather than the stored record.
            var score = (float)ScoreManager.Instance.currentClassicStat.TotalScore;

            for (var i = 0; i < Data.Participants.Length; ++i)
            {
                if (Data.Participants[i].highestrecord == null)
                {
                    continue;
                }

                if (Data.Participants[i] != Me
                    && Data.Participants[i].highestrecord > score)
                {

                    if (higherScoreThanUs == null
                        || higherScoreThanUs > Data.Participants[i].highestrecord)
                    {
                        higherScoreThanUs
                        = Data.Participants[i].highestrecord;
                    }
                }

                var view =
                        views.Find(p => p.UserId == Data.Participants[i].user_id);

                // A rival has a new record but no row. If Start never built the grid, re-enabling
                // and calling Start again builds every row from the new Data, so the loop stops;
                // otherwise a single row is added.
                if (view == null)
                {
                    if (!enabled)
                    {
                        enabled = true;
                        Start();
                        return;
                    }
                    var row = Instantiate(FriendPrefab);
                    row.transform.SetParent(grid.transform);

                    row.transform.localScale = Vector3.one;
                    row.transform.localPosition = Vector3.zero;
                    var viewData = row.GetComponent<FriendViewScripts>();
                    viewData.Init(Data.Participants[i], avatarDB, false);
                    views.Add(viewData);
                }
                else
                {
                    view.Init(Data.Participants[i], avatarDB, false);
                }
            }
            UpdateViews();
        }
    }

    private void OnHittedSomeOneScore()
    {
        if (CheerSource != null)
        {
            CheerSource.Play();
        }
    }
}
