/*
 * Fetches the knockout league table from the server, fills each match card from it, highlights and
 * centers the player's own card, and restarts the countdown toward the race scene. ParsTree drives
 * each refresh: it stores the table on KnockoutLeague.Instance, and then ShowTable and
 * SelectMyCard read it. While any match has only one player, ShowTable schedules a silent refetch
 * after 0.7 seconds, which runs the same path again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class KnockoutTreeMenu : MonoBehaviour
{
    KnockoutCardLogic[] KnockoutCards;
    AvatarDB avatarDB;
    /// <summary>
    /// Card index currently highlighted; -1 until the first selection.
    /// </summary>
    int lastIndex = -1;

    void Awake()
    {
        GetLeageData();
        avatarDB = FindObjectOfType<AvatarDB>();
        KnockoutCards = FindObjectsOfType<KnockoutCardLogic>();
    }

    void GetLeageData(bool silent = false)
    {
        // The first request from Awake is not silent; refetches pass true.
        HttpWebRequestSender.Instance.SendPostRequest("Leagues/getknockoutleague", "username=" + GameManager.Instance.UserName
            , ParsTree, silent, false);
    }

    IEnumerator GetLeageDataAgain()
    {
        yield return new WaitForSeconds(0.7f);
        GetLeageData(true);
    }

    public void BackButton()
    {
        Instantiate(Resources.Load("Prefabs/ExitGameRoundUI"));
    }

    void ParsTree(HttpPostResponseData data)
    {
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Empty JSON arrays for a missing player are turned into null so they deserialize as
            // an absent user object.
            data.Response = data.Response.Replace("AwayUser\":[]", "AwayUser\":null");
            data.Response = data.Response.Replace("HomeUser\":[]", "HomeUser\":null");
            KnockoutLeague.Instance.leagueTable = JsonConvert.DeserializeObject<LeagueTable>(data.Response);
            ShowTable();
            SelectMyCard();
            // Assigned on each refresh, replacing earlier handlers, so repeated refetches still
            // leave a single scene-load handler.
            CountdownAnimation.Instance.EndEvent = GotoGameScene;
            // The countdown starts at the server's remaining value minus an offset per league
            // type: with remaining 300 and league "2", the start is 300 - 145 = 155.
            CountdownAnimation.Instance.startNumber = KnockoutLeague.Instance.leagueTable.remaining
                - (GameManager.Instance.KnockoutLeagueType == "1" ? 115 : GameManager.Instance.KnockoutLeagueType == "2" ? 145 : 175);
            CountdownAnimation.Instance.Show();
        }
    }

    void GotoGameScene()
    {
        GameManager.Instance.locationIndex = int.Parse(KnockoutLeague.Instance.leagueTable.League.id);
        GameManager.Instance.IsTowWayGame = false;
        LevelChange.LoadLevelAsync("TestLevel");
    }

    void ShowTable()
    {
        bool GetLeageDataAgainNeeded = false;
        // Cards are filled only when their count matches the table. Each card's CardIndex selects
        // its match, so every index must lie within the table.
        if (KnockoutCards.Length == KnockoutLeague.Instance.leagueTable.Knockout.Length)
            foreach (var item in KnockoutCards)
            {
                Knockout knockout = KnockoutLeague.Instance.leagueTable.Knockout[item.CardIndex];
                if (knockout.AwayUser != null && knockout.HomeUser != null)
                {
                    // A record that fails to parse counts as 0. The higher record wins, and equal
                    // records mark no winner.
                    float homeRecord;
                    float.TryParse(knockout.home_record, out homeRecord);
                    float awayRecord;
                    float.TryParse(knockout.away_record, out awayRecord);

                    // Users with state "3" are shown as "BOT", and a user type of "0" is passed as
                    // the bot flag that blocks friend requests.
                    item.SetData(avatarDB.GetAvatar(knockout.HomeUser.avatar), avatarDB.GetAvatar(knockout.AwayUser.avatar)
                        , (knockout.HomeUser.state == "3") ? "BOT" : knockout.HomeUser.nickname, (knockout.AwayUser.state == "3") ? "BOT" : knockout.AwayUser.nickname,
                             null, null,
                             knockout.home_record, knockout.away_record,
                             knockout.HomeUser.carmodel, knockout.AwayUser.carmodel,
                             homeRecord > awayRecord, homeRecord < awayRecord);
                    item.SetFriendData(knockout.home_team_id, knockout.away_team_id, knockout.HomeUser.type == "0", knockout.AwayUser.type == "0");
                }
                else if (knockout.AwayUser == null && knockout.HomeUser != null || knockout.AwayUser != null && knockout.HomeUser == null)
                {
                    // A match with exactly one player shows as blank and triggers the refetch; a
                    // match with no players is simply blank.
                    GetLeageDataAgainNeeded = true;
                    item.SetData(null, null
                        , string.Empty, string.Empty,
                             string.Empty, string.Empty,
                             string.Empty, string.Empty,
                             string.Empty, string.Empty,
                             false, false);
                    item.SetFriendData(null, null, true, true);
                }
                else
                {
                    item.SetData(null, null
                        , string.Empty, string.Empty,
                             string.Empty, string.Empty,
                             string.Empty, string.Empty,
                             string.Empty, string.Empty,
                             false, false);
                    item.SetFriendData(null, null, true, true);
                }
            }
        else
            Debug.LogError(string.Format("KnockoutCards.Length {0} != leagueTable.Knockout.Length {1}", KnockoutCards.Length, KnockoutLeague.Instance.leagueTable.Knockout.Length));

        if (GetLeageDataAgainNeeded)
            StartCoroutine(GetLeageDataAgain());
    }

    int GetMyCardIndex()
    {
        // int.MaxValue means the player is in no match. The first home match and the first away
        // match are each found, and the lower index wins: home at 3 and away at 1 gives 1.
        int index = int.MaxValue;
        for (int i = 0; i < KnockoutLeague.Instance.leagueTable.Knockout.Length; i++)
        {
            Knockout knockout = KnockoutLeague.Instance.leagueTable.Knockout[i];
            if (knockout.HomeUser != null && knockout.HomeUser.username == GameManager.Instance.UserName)
            {
                index = Mathf.Min(i, index);
                break;
            }
        }

        for (int i = 0; i < KnockoutLeague.Instance.leagueTable.Knockout.Length; i++)
        {
            Knockout knockout = KnockoutLeague.Instance.leagueTable.Knockout[i];
            if (knockout.AwayUser != null && knockout.AwayUser.username == GameManager.Instance.UserName)
            {
                index = Mathf.Min(i, index);
                break;
            }
        }

        return index;
    }

    void SelectMyCard()
    {
        int index = GetMyCardIndex();
        // Only a changed index moves the highlight, so repeated refetches don't recenter the
        // scroll view each time.
        if (lastIndex != index)
        {
            // The previous highlight is cleared; -1 (none yet) and int.MaxValue (the user in no
            // match) have no card.
            if (lastIndex != -1 && lastIndex != int.MaxValue)
                KnockoutCards.First(card => card.CardIndex == lastIndex).SelectSprite.color = Color.black;

            lastIndex = index;

            // When the index is int.MaxValue, no card matches and nothing is highlighted.
            foreach (var item in KnockoutCards)
            {
                if (item.CardIndex == index)
                {
                    item.SetToCenter();
                    item.SelectSprite.color = Color.green;
                    break;
                }
            }
        }
    }
}
