/*
 * One leaderboard row. setData fills the avatar, rank, name, car, record, seven item icons and up
 * to five achievement icons. The add button sends a friend request for the stored user id.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardCardLogic : MonoBehaviour
{
    public UITexture Avatar;
    public UILabel Rank;
    public UILabel Name;
    public UILabel Car;

    public UISprite Item_1;
    public UISprite Item_2;
    public UISprite Item_3;
    public UISprite Item_4;
    public UISprite Item_5;
    public UISprite Item_6;
    public UISprite Item_7;

    public UILabel Record;

    public UISprite[] Achive;

    public GameObject AddRootButton;
    public GameObject BanButton;

    private long userId;

    public void setData(Texture2D avatar, string Rank, string Name, string Car, bool Item_1, bool Item_2, bool Item_3, bool Item_4, bool Item_5, bool Item_6, bool Item_7, string Record,string [] ach, long userId)
    {
        // The ban button is hidden on every fill.
        BanButton.SetActive(false);
        this.Avatar.mainTexture = avatar;
        this.Rank.text = Rank;
        this.Name.text = Name;
        this.Car.text = Car;
        this.userId = userId;
        // An item the player lacks is dimmed to 0.15 alpha. An owned item keeps whatever alpha its
        // sprite already has, since nothing here raises it.
        if (!Item_1)
        {
            this.Item_1.alpha = 0.15f;
        }

        if (!Item_2)
        {
            this.Item_2.alpha = 0.15f;
        }

        if (!Item_3)
        {
            this.Item_3.alpha = 0.15f;
        }

        if (!Item_4)
        {
            this.Item_4.alpha = 0.15f;
        }

        if (!Item_5)
        {
            this.Item_5.alpha = 0.15f;
        }

        if (!Item_6)
        {
            this.Item_6.alpha = 0.15f;
        }

        if (!Item_7)
        {
            this.Item_7.alpha = 0.15f;
        }
        
        this.Record.text = Record;
        // Exactly five slots are filled, so Achive must hold at least five sprites. Extra names
        // are ignored. Slots with no name get alpha 0, and so do all slots when ach is null.
        for (int i = 0; i < 5; i++)
        {
            if (ach!=null && i < ach.Length)
            {
                this.Achive[i].spriteName = ach[i];
            }
            else
            {
                this.Achive[i].alpha = 0;
            }
        }
    }

    public void OnAddButton()
    {
        // The button hides before the request is sent. OnAddFriendResponse brings it back only on
        // a non-OK status, so a successful request leaves it hidden.
        this.AddRootButton.SetActive(false);
        HttpWebRequestSender.Instance.SendPostRequest("friends/sendRequest", "friendUserId=" + this.userId +
                 "&nickname=" + UserManager.Instance.userProfile.NickName, OnAddFriendResponse, true, true, 5000);

    }
    public void OnBanButton()
    {

    }
    private void OnAddFriendResponse(HttpPostResponseData response)
    {
        if (response.StatusCode != System.Net.HttpStatusCode.OK)
        {
            this.AddRootButton.SetActive(true);
        }
    }
}
