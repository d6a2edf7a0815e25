/*
 * Asks the server for the current player's friends when the screen starts and passes a successful
 * reply to the SearchFriendManager in the scene; the back button loads the level held in the
 * static PreviousLevel.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The friends screen: shows the player's friends (friends/getFriends) through
/// SearchFriendManager; back returns to PreviousLevel.
/// </summary>
public class FriendMenu : MonoBehaviour
{
    public static long UserIdToSearch = -1;
    public static string PreviousLevel = "MainMenu";

    public class FriendResponse<T>
    {
        public string status;
        public T[] data;
    }

    public class FriendUnit
    {
        public long id;
        public string nickname;
        public string avatar;
    }

    /// <summary>
    /// state 0 is a request not yet accepted.
    /// </summary>
    public class FriendGetUnit
    {
        public long id;
        public int state;
        public string avatar;
        public string nickname;
    }

    void Start()
    {
        // The user id sent is GameManager.Instance.UserName; the reply arrives later in
        // OnResponse.
        HttpWebRequestSender.Instance.SendPostRequest("friends/getFriends", "userId=" + GameManager.Instance.UserName, OnResponse, false, false, 5000);
    }

    void OnResponse(HttpPostResponseData response)
    {
        // The manager is looked up when the reply arrives, so a reply that comes after it is gone,
        // or one with a non-OK status, is dropped.
        SearchFriendManager manager = FindObjectOfType<SearchFriendManager>();
        if (response.StatusCode != System.Net.HttpStatusCode.OK || manager == null)
            return;
        var data = JsonConvert.DeserializeObject<FriendResponse<FriendUnit>>(response.Response);
        // Only a status of exactly "success" updates the list.
        if (data.status == "success")
        {
            manager.UpdateData(data);
        }
    }

    public void BackButton()
    {
        LevelChange.LoadLevelAsync(PreviousLevel, true);
    }
}
