/*
 * Shows leaderboard rows for one game mode and one time span, caching each span's server data.
 * Awake picks the mode from the current game and starts on DAILY. A span toggle fetches that span
 * once through getDataFromServer and fillData, and a mode toggle redraws from the cache. showCards
 * rebuilds the rows under this object, marks the player's row and centers the scroll view on it a
 * frame later. Mode and span strings are looked up by reflection as field names of ScoreList and
 * ScoreData.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardListLogic : MonoBehaviour
{
    [Serializable]
    public class AchievementItem
    {
        public string achievement_id;
        /// <summary>
        /// Returns the icon name for this achievement. An id that makes the lookup throw falls back
        /// to the "Ziczac_3" entry.
        /// </summary>
        public override string ToString()
        {
            Achievements.NotificationType type;

            try
            {
                type = Achievements.Instance.getNotificationByKey(this.achievement_id);
            }
            catch
            {
                type = Achievements.Instance.getNotificationByKey("Ziczac_3");
            }

            return Achievements.Instance.Icons[type];
        }
    }

    [Serializable]
    public class ScoreItem
    {
        public long user_id;
        public string car;
        public int score;
        public int find;
        public bool morespeed;
        public bool fullnitrovolum;
        public bool x2nitropower;
        public bool x2nitrovolume;
        public bool x2brakeexpire;
        public bool x2coinexpire;
        public bool oneextralife;
        public string nickname;
        public int avatar;
        public string rank;
        public int bottom;
        public AchievementItem[] Userachievement;

        /// <summary>
        /// Icon names in the server's order, or null when the user has none; setData turns null
        /// into five hidden slots.
        /// </summary>
        public string[] getAchievements()
        {
            if (Userachievement != null)
            {
                string[] result = new string[Userachievement.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Userachievement[i].ToString();
                }
                return result;
            }
            return null;
        }
    }

    [Serializable]
    public class ScoreList
    {
        public ScoreItem[] OneWay;
        public ScoreItem[] Twoway;
        public ScoreItem[] TimeTrial;
    }

    /// <summary>
    /// Field names are the span strings passed to GetField. A name with no matching field makes
    /// GetField return null, and the call after it throws.
    /// </summary>
    public class ScoreData
    {
        public ScoreList DAILY;
        public ScoreList WEEKLY;
        public ScoreList MONTHLY;
        public ScoreList ALLTIMES;
    }

    public GameObject card;
    public GameObject Contcard;
    public UIToggle OneWayToggle;
    public UIToggle TwoWayToggle;
    public UIToggle TimeToggle;
    /// <summary>
    /// Holds one ScoreList per span; a null field means that span has not been fetched yet.
    /// </summary>
    private ScoreData scoresBySpan;

    private string selectedMode;
    private string selectedSpan;

    private bool sending;

    private void Awake()
    {
        InitGameMode();
        this.selectedSpan = "DAILY";
        scoresBySpan = new ScoreData();
    }

    public void fillData(HttpPostResponseData response, string span, GameObject loading)
    {
        // The request's own loading is removed even when the request failed.
        Destroy(loading);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Stores the response under the span requested; the span selected now is redrawn.
            scoresBySpan.GetType().GetField(span).SetValue(scoresBySpan, JsonConvert.DeserializeObject<ScoreList>(response.Response));
            showCards(this.selectedMode, this.selectedSpan);
        }
    }

    public void getDataFromServer(string span)
    {
        // Only a span without cached data goes to the server. Later selections of that span redraw
        // from the cache with no request.
        if (this.scoresBySpan == null || this.scoresBySpan.GetType().GetField(span).GetValue(this.scoresBySpan) == null)
        {
            GameObject loading = (GameObject)Instantiate(Resources.Load("Prefabs/ConnectingUI"));
            // The lambda carries this request's span and its loading overlay to fillData.
            HttpWebRequestSender.Instance.SendPostRequest("Highscores/get", "type=" + span + "&id=" + GameManager.Instance.UserName, data => fillData(data, span, loading));
        }
        else
        {
            showCards(this.selectedMode, this.selectedSpan);
        }

    }

    public void selectGameMode(string mode)
    {
        // Only a toggle whose value is now true acts. Any name other than "TWOWAY" or "ONEWAY"
        // selects TimeTrial.
        if (UIToggle.current.value)
        {
            if (mode == "TWOWAY")
            {
                this.selectedMode = "Twoway";
            }
            else if (mode == "ONEWAY")
            {
                this.selectedMode = "OneWay";
            }
            else
            {
                this.selectedMode = "TimeTrial";
            }

            showCards(this.selectedMode, this.selectedSpan);
        }
    }

    public void selectSpan(string span)
    {
        if (UIToggle.current.value)
        {
            this.selectedSpan = span;
            getDataFromServer(span);
        }
    }

    public void showCards(string mode, string span)
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays stable during this
            // loop.
            Destroy(this.transform.GetChild(i).gameObject);
        }
        if (this.scoresBySpan != null && this.scoresBySpan.GetType().GetField(span).GetValue(this.scoresBySpan) != null)
        {
            ScoreList list = (ScoreList)this.scoresBySpan.GetType().GetField(span).GetValue(this.scoresBySpan);
            if (list != null && list.GetType().GetField(mode).GetValue(list) != null)
            {
                AvatarDB avatarDB = GameObject.FindObjectOfType<AvatarDB>();
                int i = 1;
                ScoreItem[] items = (ScoreItem[])list.GetType().GetField(mode).GetValue(list);
                CenterOnScrollView center = null;
                bool separated = false;
                foreach (ScoreItem item in items)
                {
                    GameObject row = Instantiate(this.card);
                    LeaderBoardCardLogic card = row.GetComponent<LeaderBoardCardLogic>();
                    // Rows are numbered from 1 in list order unless the server sends its own rank.
                    String rank = i.ToString();
                    if (!String.IsNullOrEmpty(item.rank))
                    {
                        rank = item.rank;
                    }
                    card.setData(
                        avatarDB.GetAvatar(item.avatar),
                        rank,
                        item.nickname,
                        item.car,
                        item.morespeed,
                        item.fullnitrovolum,
                        item.x2nitropower,
                        item.x2nitrovolume,
                        item.x2coinexpire,
                        item.x2brakeexpire,
                        item.oneextralife,
                        item.score.ToString(),
                        item.getAchievements(),
                        item.user_id
                    );
                    // The separator is parented just before the first row with bottom -1, so it
                    // sits above that row. Later rows with bottom -1 add no separator.
                    if (!separated && item.bottom == -1)
                    {
                        separated = true;
                        GameObject separator = Instantiate(this.Contcard);
                        separator.transform.parent = gameObject.transform;
                        separator.transform.localScale = Vector3.one;
                    }
                    // The first row and every row with find 1 get a CenterOnScrollView, and center
                    // keeps the last of them. Only find rows get the border. For example, a player
                    // at row 12 with find 1 gives row 1 the component alone, and gives row 12 the
                    // component, the border and the centering.
                    if (item.find == 1 || i == 1)
                    {
                        center = row.AddComponent<CenterOnScrollView>();
                        if (i != 1 || item.find == 1)
                        {
                            GameObject border = row.transform.Find("border").gameObject;
                            border.SetActive(true);
                        }
                    }
                    row.transform.parent = gameObject.transform;
                    row.transform.localScale = Vector3.one;
                    i++;
                }
                UIGrid grid = gameObject.GetComponent<UIGrid>();
                grid.repositionNow = true;
                this.StartCoroutine(CenterAfterReposition(center));
            }
        }
    }

    private IEnumerator CenterAfterReposition(CenterOnScrollView center)
    {
        // Waits one frame after repositionNow is set, so the grid has laid out the rows before
        // centering. center is null when the list is empty.
        yield return null;
        if (center != null)
        {
            center.SetToCenter();
        }
    }

    private void InitGameMode()
    {
        // Endless mode picks Twoway or OneWay by IsTowWayGame, and TimeTrial picks TimeTrial.
        // Every other mode stays OneWay. The matching toggle is then switched on.
        this.selectedMode = "OneWay";
        if (GameManager.Instance.classicGameMode== ClassicGameMode.Endless)
        {
            if (GameManager.Instance.IsTowWayGame)
            {
                this.selectedMode = "Twoway";
            }
            else
            {
                this.selectedMode = "OneWay";
            }
        }
        else if (GameManager.Instance.classicGameMode == ClassicGameMode.TimeTrial)
        {
            this.selectedMode = "TimeTrial";
        }

        switch (selectedMode)
        {
            case "OneWay":
                this.OneWayToggle.value = true;
                break;
            case "Twoway":
                this.TwoWayToggle.value = true;
                break;
            case "TimeTrial":
                this.TimeToggle.value = true;
                break;
            default:
                this.OneWayToggle.value = true;
                break;
        }
    }
}
