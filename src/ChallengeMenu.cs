using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The challenge list: asks the server for the user's matches (matches/getMatches, a JSON array
/// of MatchData) and shows a ChallengeCard for each. A settled match's prize is claimed through
/// matches/claimAward.
/// </summary>
public class ChallengeMenu : MonoBehaviour
{
    public UIGrid CardsGrid;
    public GameObject CardPrefab;
    public GameObject FriendPrefab;
    public AvatarDB avatarDB;
    public NotEnoughMoneyPopup notEnoughMoneyPopUp;
    public InformivePopUp informivePopUp;

    MatchData[] matches = new MatchData[0];

    /// <summary>
    /// A match as the server sends it; durations are in seconds.
    /// </summary>
    public class MatchData
    {
        public long id;
        public string location;
        public int matchduration;
        public string daytime;
        public int trafficdensity;
        public bool istwoway;
        public float recordduration;
        public int entrancefee;
        public bool open;
        public int state;
        public int rematch;
        public long useridcreator;
        public PartcipandtData[] Participants;
    }

    /// <summary>
    /// accepted: 0 not answered, 1 accepted, 2 rejected. highestrecord is null until a record.
    /// </summary>
    public class PartcipandtData
    {
        public int? highestrecord;
        public int accepted;
        public int avatar;
        public string nickname;
        public long user_id;
    }

    void Start()
    {
        RefreshChallenges();
    }

    public void RefreshChallenges()
    {
        HttpWebRequestSender.Instance.SendPostRequest("matches/getMatches", "username=" + GameManager.Instance.UserName, OnGotMatches);
    }

    void OnGotMatches(HttpPostResponseData response)
    {
        if (response.StatusCode != System.Net.HttpStatusCode.OK || CardsGrid == null)
            return;
        matches = JsonConvert.DeserializeObject<MatchData[]>(response.Response, FileSerializer.setting);
        CardsGrid.transform.ClearChildren();
        for (int i = 0; i < matches.Length; i++)
        {
            GameObject cardObject = Instantiate(CardPrefab);
            cardObject.transform.SetParent(CardsGrid.transform);
            cardObject.transform.localScale = Vector3.one;
            ChallengeCard card = cardObject.GetComponent<ChallengeCard>();
            card.FrinedPrefab = FriendPrefab;
            card.Init(matches[i], avatarDB);
        }
        CardsGrid.repositionNow = true;
    }

    /// <summary>
    /// On the server's OK (a reply whose "status", if any, is "success", as acceptMatch answers)
    /// the prize is credited, 80% of the fee for each accepted participant as the card shows it,
    /// and onOk runs.
    /// </summary>
    public void ClaimAward(long id, int fee, Action onOk)
    {
        HttpWebRequestSender.Instance.SendPostRequest("matches/claimAward", "matchId=" + id, (HttpPostResponseData response) =>
        {
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                return;
            var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);
            if (result.ContainsKey("status") && result["status"].ToLower() != "success")
                return;
            MatchData match = Array.Find(matches, p => p.id == id);
            int accepted = match == null ? 0 : Array.FindAll(match.Participants, p => p.accepted == 1).Length;
            ScoreManager.Instance.IncUserClassicCash(accepted * fee * 0.8f);
            onOk();
        });
    }

    public void OnAlreadyJoined()
    {
        informivePopUp.Show("ALREADY_JOINED");
        RefreshChallenges();
    }

    public void OnCapacityFull()
    {
        informivePopUp.Show("CAPACITY_FULL");
        RefreshChallenges();
    }
}
