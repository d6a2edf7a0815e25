using UnityEngine;

/// <summary>
/// A search result row: rank, avatar, name and an add button that sends a friend request; the
/// button comes back when the request fails.
/// </summary>
public class FriendAddUnit : MonoBehaviour
{
    public UILabel RankLabel;
    public UILabel NameLabel;
    public UITexture Avatar;
    public GameObject AddButton;

    long userId;

    public void Init(FriendMenu.FriendUnit data, AvatarDB avatarDB, int rank)
    {
        userId = data.id;
        RankLabel.text = rank.ToString();
        NameLabel.text = data.nickname;
        Avatar.mainTexture = avatarDB.GetAvatar(data.avatar);
    }

    public void OnAddButton()
    {
        AddButton.SetActive(false);
        HttpWebRequestSender.Instance.SendPostRequest("friends/sendRequest", "friendUserId=" + userId +
                 "&nickname=" + UserManager.Instance.userProfile.NickName, OnAddFriendResponse, true, true, 5000);
    }

    void OnAddFriendResponse(HttpPostResponseData response)
    {
        if (response.StatusCode != System.Net.HttpStatusCode.OK && AddButton != null)
        {
            AddButton.SetActive(true);
        }
    }
}
