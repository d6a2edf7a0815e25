/*
 * Sets up a friend challenge before it is created on the server. The participant list holds the
 * local player's id plus selected friends, up to four ids. Each ToggleableString control pushes
 * its setting in through OnDataChange. UpdateUI redraws participants, prize, cash and avatar slots
 * from that state, with avatarsMap giving each id its avatar key. StartChallenge checks cash and
 * posts the serialized ChallengeInfo; OnMatchCreate then copies the settings into GameManager,
 * takes the fee and loads the garage. Two small components follow: one shows the nickname, the
 * other relays notifications.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class NewChallengeMenu : MonoBehaviour
{
    public UIGrid FriendsGrid;
    public GameObject FriendUIPrefab;
    public UILabel ParticipantsLabel;
    public UILabel PrizeLabel;

    public AvatarDB avatarDB;
    public UITexture[] SelectedAvatarsTextures;
    public Texture Emptyavatar;

    public UIButton StartButton;
    public UILabel MoneyLabel;
    public GameObject ChooseFriendAlert;

    public InformivePopUp informivePopUp;

    public NotEnoughMoneyPopup notEnoughMoneyPopUp;

    /// <summary>
    /// This object is what gets serialized and sent as matchData when the challenge is created.
    /// </summary>
    private ChallengeInfo challengeState = new ChallengeInfo();

    /// <summary>
    /// Maps a user id to that user's avatar key; filled for the local player, and for friends as
    /// the friend list loads.
    /// </summary>
    Dictionary<long, string> avatarsMap = new Dictionary<long, string>();

    [Serializable]
    public class ChallengeInfo
    {
        public string DayTime;
        public string Location;
        public int matchDuration;
        public int recordDuration;
        public safeInt entranceFee;
        public int trafficDensity;
        public string istwoway;
        public string nickname;
        public List<long> UserIds = new List<long>();

        /// <summary>
        /// Option values arrive as strings from ToggleableString, so open and istwoway hold text
        /// such as "true" rather than booleans.
        /// </summary>
        public string open = "true";
    }

    private void Start()
    {
        // A value of -1 means there is no server id yet. The id is then fetched and added to the
        // participants in OnGotUserID, and the Start button stays disabled until then.
        if (UserManager.Instance.userProfile.UserID != -1)
        {
            challengeState.UserIds.Add(UserManager.Instance.userProfile.UserID);
        }
        else
        {
            HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/getUserId", "username=" + GameManager.Instance.UserName, OnGotUserID, false, false, 5000);
        }

        // The local player's avatar is keyed by the current UserID, which may still be -1 at this
        // point; OnGotUserID keys it again under the fetched id.
        avatarsMap.Add(UserManager.Instance.userProfile.UserID, UserManager.Instance.userProfile.Avatar);

        UpdateUI();
        RefreshFriends();

        UpdateStartButtonState();

        // UpdateUI reruns whenever classic cash changes, so the money label stays current.
        // OnDestroy removes the handler so the singleton never calls into a destroyed menu.
        ScoreManager.Instance.OnClassicCashChange += UpdateUI;
    }

    private void OnDestroy()
    {
        ScoreManager.Instance.OnClassicCashChange -= UpdateUI;
    }

    public static NewChallengeMenu GetNewChallengeMenu()
    {
        return FindObjectOfType<NewChallengeMenu>();
    }

    public void BackButton()
    {
        LevelChange.LoadLevelAsync("ChallengeLevel");
    }

    public void RefreshFriends()
    {
		HttpWebRequestSender.Instance.SendPostRequest("friends/getFriends", "userId=" + GameManager.Instance.UserName, OnGetFriends, false, false, 5000);
    }

    public void StartChallenge()
    {
        // The fee is only checked here; it is withdrawn in OnMatchCreate once the server has
        // created the match.
        if (ScoreManager.Instance.userTotalClassicCash >= challengeState.entranceFee)
        {
            challengeState.nickname = UserManager.Instance.userProfile.NickName;
            string matchData = Newtonsoft.Json.JsonConvert.SerializeObject(challengeState, FileSerializer.setting);
            HttpWebRequestSender.Instance.SendPostRequest("matches/create", "matchData=" + matchData, OnMatchCreate, false, true, 5000);
        }
        else
        {
            notEnoughMoneyPopUp.Show();
        }
    }

    public void OnUserStateChange(long ID, bool selected)
    {
        // Adding an id that is already present, or removing one that is absent, changes nothing.
        // The four-id cap is checked by CanChooseAnotherFriend, not here.
        if (selected)
        {
            if (!challengeState.UserIds.Contains(ID))
            {
                challengeState.UserIds.Add(ID);
            }
        }
        else
        {
            if (challengeState.UserIds.Contains(ID))
            {
                challengeState.UserIds.Remove(ID);
            }
        }

        UpdateUI();
        UpdateStartButtonState();
    }

    public void OnDataChange(ToggleableString.Type type, string value)
    {
        switch (type)
        {
            case ToggleableString.Type.DayNight:
                challengeState.DayTime = value;
                break;
            case ToggleableString.Type.Location:
                challengeState.Location = value;
                break;
            case ToggleableString.Type.MatchDuration:
                // Numeric options go through int.Parse, so their Value strings must be plain
                // integers or a FormatException is thrown.
                challengeState.matchDuration = int.Parse(value);
                break;
            case ToggleableString.Type.RecordDuration:
                challengeState.recordDuration = int.Parse(value);
                break;
            case ToggleableString.Type.EntranceFee:
                challengeState.entranceFee = int.Parse(value);
                break;
            case ToggleableString.Type.TrafficDensity:
                challengeState.trafficDensity = int.Parse(value);
                break;
            case ToggleableString.Type.TwoWay:
                challengeState.istwoway = value;
                break;
            case ToggleableString.Type.Open:
                challengeState.open = value;
                break;
            default:
                break;
        }

        UpdateUI();
    }

    public void ShopCoinButton()
    {
        if (!LevelChange.isLoadingLevel)
        {
            ClassicShopMenu.ExpectedMenu = ClassicShopMenu.Menus.Credits;
            // The shop loads additively, so this menu and its state stay underneath. ExpectedMenu
            // is set first to tell the shop which menu to open.
            Application.LoadLevelAdditiveAsync("ClassicShop");
        }
    }

    public void OnFriendSlotClick(int index)
    {
        // Slot 0 is skipped, and an index past the current participants does nothing. Other slots
        // scroll the friend list to that friend's unit.
        if (index == 0)
        {
            return;
        }

        if (index > 0 && index < challengeState.UserIds.Count)
        {
            var units = FindObjectsOfType<FriendChoiceUnit>();
            Debug.Log("Index: " + index);
            Debug.Log("UserID: " + challengeState.UserIds[index]);
            // If no friend unit in the scene has this id, unit is null and the next line throws.
            var unit = Array.Find<FriendChoiceUnit>(units, p => p.UserID == challengeState.UserIds[index]);

            unit.gameObject.AddComponent<CenterOnScrollView>().SetToCenter();
        }

    }

    public bool CanChooseAnotherFriend()
    {
        // The count includes the local player's id once it is known. With four ids this returns
        // false and shows the error popup.
        bool canChoose = challengeState.UserIds.Count < 4;

        if (!canChoose)
        {
            informivePopUp.Show("FRIENDS_ERROR");
        }

        return canChoose;
    }

    private void UpdateUI()
    {
        ParticipantsLabel.text = string.Format("{0}/4", challengeState.UserIds.Count);
        // The prize is 80% of all entrance fees: three participants at a fee of 1000 give 3 * 1000
        // * 0.8 = 2400, shown as 2,400.
        PrizeLabel.text = (challengeState.UserIds.Count * (int)challengeState.entranceFee * 0.8f).ToString("#,0");
        MoneyLabel.text = ScoreManager.Instance.userTotalClassicCash.ToString("#,0");

        // The alert shows while fewer than two ids are listed, the same threshold that keeps Start
        // disabled.
        ChooseFriendAlert.SetActive(challengeState.UserIds.Count < 2);
        

        // Slots beyond the participant count, and ids with no known avatar, show the Emptyavatar
        // texture.
        for (int i = 0; i < SelectedAvatarsTextures.Length; i++)
        {
            if (i < challengeState.UserIds.Count)
            {
                if (avatarsMap.ContainsKey(challengeState.UserIds[i]))
                {
                    SelectedAvatarsTextures[i].mainTexture = avatarDB.GetAvatar(avatarsMap[challengeState.UserIds[i]]);
                }
                else
                {
                    SelectedAvatarsTextures[i].mainTexture = Emptyavatar;
                }
            }
            else
            {
                SelectedAvatarsTextures[i].mainTexture = Emptyavatar;
            }
        }
    }

    private void UpdateStartButtonState()
    {
        // Start needs a server id for the local player and at least two participants.
        StartButton.isEnabled = !(UserManager.Instance.userProfile.UserID == -1 || challengeState.UserIds.Count < 2);
    }

    void OnGetFriends(HttpPostResponseData response)
    {
        // The menu may be torn down before the reply arrives; without a grid, the handler stops
        // here.
        if (FriendsGrid == null)
        {
            return;
        }

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // The grid is cleared only on an OK reply, so a failed refresh keeps the previous
            // list.
            FriendsGrid.transform.ClearChildren();
            var data = JsonConvert.DeserializeObject<FriendMenu.FriendResponse<FriendMenu.FriendGetUnit>>(response.Response);

            if (data.status == "success")
            {
                bool HasFriend = false;
                for (int i = 0; i < data.data.Length; i++)
                {
                    // Entries with state 0 get no unit. If every entry is skipped, the no-friend
                    // popup appears instead.
                    if (data.data[i].state == 0)
                    {
                        continue;
                    }

                    HasFriend = true;
                    
                    // The first avatar seen for an id is kept across refreshes.
                    if (!avatarsMap.ContainsKey(data.data[i].id))
                    {
                        avatarsMap.Add(data.data[i].id, data.data[i].avatar);
                    }
                    var unit = Instantiate(FriendUIPrefab);
                    unit.transform.SetParent(FriendsGrid.transform);
                    unit.transform.localScale = Vector3.one;
                    unit.GetComponent<FriendChoiceUnit>().Init(data.data[i], avatarDB);
                }

                if (!HasFriend)
                {
                    NotHavingFriend();
                }
                else
                    FriendsGrid.repositionNow = true;
            }
        }
    }

    void OnGotUserID(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var data = JsonConvert.DeserializeObject<UserIdHandler.Response>(response.Response);
            UserManager.Instance.userProfile.UserID = data.userId;
            UserManager.Instance.SaveToFile(false);
            challengeState.UserIds.Add(UserManager.Instance.userProfile.UserID);
            // The indexer adds or replaces the entry, so the fetched id gets its avatar even
            // though Start mapped it under -1.
            avatarsMap[UserManager.Instance.userProfile.UserID] = UserManager.Instance.userProfile.Avatar;

            UpdateUI();
            UpdateStartButtonState();
        }
    }

    public class ChallengeCreatedData
    {
        public string ok;
        public string status;
        public Data data;

        public class Data
        {
            public long matchId;
        }
    }

    void OnMatchCreate(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var data = JsonConvert.DeserializeObject<ChallengeCreatedData> (response.Response);
            // A refused creation comes without data: nothing is started or paid.
            if (data.data == null)
            {
                return;
            }

            GameManager.Instance.ChallengeId = data.data.matchId;
            GameManager.Instance.LocationName = challengeState.Location;
            GameManager.Instance.gameMode = GameMode.FriendPlay;
            GameManager.Instance.GameTime = challengeState.matchDuration;
            GameManager.Instance.DayState = challengeState.DayTime;
            GameManager.Instance.TrafficDensity = challengeState.trafficDensity;
            // The comparison ignores case, so "True" and "true" both give a two-way game.
            GameManager.Instance.IsTowWayGame = (challengeState.istwoway.ToLower() == "true") ? true : false;
            GameManager.Instance.currentMatch = null;

            // Money is taken only after the server has confirmed the match, so a request that
            // fails or is refused costs nothing.
            ScoreManager.Instance.ClassicCashWithdrawing(challengeState.entranceFee);

            // starting Record time
            ChallengeTimeAgent.CreateAgent();
            ChallengeTimeAgent.Instance.StartCounting(challengeState.recordDuration);

            LevelChange.LoadLevelAsync("ClassicGarage", true);

        }
    }

    private void NotHavingFriend()
    {
        // The popup's action sends the player to the friends scene.
        informivePopUp.Show("NO_FRIEND", "FIND_FRIEND", () =>
        {
            LevelChange.LoadLevelAsync("FriendLevel", true);
        });
    }

}

public class NickNameRenderer : MonoBehaviour
{
    public UILabel TargetLabel;

    void Start()
    {
        // Shows the nickname as it is when Start runs; the label is not updated afterwards.
        TargetLabel.text = UserManager.Instance.userProfile.NickName;
    }
}

public class NotificationListener : MonoBehaviour
{
    public EventDelegate OnNotification = new EventDelegate();

    /// <summary>
    /// The message text is ignored: any notification just fires the configured delegate.
    /// </summary>
    public void OnNotificationRecieved(string message)
    {
        OnNotification.Execute();
    }
}
