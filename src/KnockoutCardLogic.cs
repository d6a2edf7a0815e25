/*
 * Fills one knockout match card with the home player on the left and the away player on the right,
 * marks the winner, and shows an add-friend button for each side. SetData writes the texts and win
 * markers, but it first clears the friend state, so SetFriendData must be called after it for any
 * button to appear. Pressing an add button hides it at once and, for a non-bot, sends a friend
 * request to the server.
 */
using UnityEngine;
public class KnockoutCardLogic : MonoBehaviour {
    public int CardIndex;
    public UITexture LeftUserIcon;
    public UILabel LeftUserName;
    public UILabel LeftUserLevel;
    public UILabel LeftUserRecord;
    public UILabel LeftUserCar;
    public GameObject LeftUserWin;

    public UITexture RightUserIcon;
    public UILabel RightUserName;
    public UILabel RightUserLevel;
    public UILabel RightUserRecord;
    public UILabel RightUserCar;
    public GameObject RightUserWin;

    public UISprite SelectSprite;

    public GameObject LeftButton;
    public GameObject RightButton;
    /// <summary>
    /// Parsed from the ids in SetFriendData and read only when the matching button is pressed.
    /// </summary>
    long HomeUserId;
    long AwayUserId;
    bool LeftIsBot;
    bool RightIsBot;

    public void SetData(Texture2D LeftUserIcon, Texture2D RightUserIcon
                      , string LeftUserName, string RightUserName
                      , string LeftUserLevel, string RightUserLevel
                      , string LeftUserRecord, string RightUserRecord
                      , string LeftUserCar, string RightUserCar
                      , bool LeftUserWin, bool RightUserWin)
    {
        // Hides both buttons and marks both sides as bots, so a card reused for an empty match
        // keeps no old friend target.
        SetFriendData(null, null, true, true);
        // Each field is skipped when its widget is unassigned. Icons are also skipped for a null
        // texture, which leaves the previous image in place.
        if (this.LeftUserIcon && LeftUserIcon)
            this.LeftUserIcon.mainTexture = LeftUserIcon;

        if (this.RightUserIcon && RightUserIcon)
            this.RightUserIcon.mainTexture = RightUserIcon;

        if (this.LeftUserName)
            this.LeftUserName.text = LeftUserName;

        if (this.RightUserName)
            this.RightUserName.text = RightUserName;

        if (this.LeftUserLevel)
            this.LeftUserLevel.text = LeftUserLevel;

        if (this.RightUserLevel)
            this.RightUserLevel.text = RightUserLevel;

        if (this.LeftUserRecord)
            this.LeftUserRecord.text = LeftUserRecord;

        if (this.RightUserRecord)
            this.RightUserRecord.text = RightUserRecord;

        if (this.LeftUserCar)
            this.LeftUserCar.text = LeftUserCar;

        if (this.RightUserCar)
            this.RightUserCar.text = RightUserCar;

        if(this.LeftUserWin)
        {
            // The flag shows or hides the marker, and its PassAnim is enabled either way.
            this.LeftUserWin.SetActive(LeftUserWin);
            PassAnim animator = this.LeftUserWin.GetComponent<PassAnim>();
            if (animator != null) animator.enabled = true;
        }

        if (this.RightUserWin)
        {
            this.RightUserWin.SetActive(RightUserWin);
            PassAnim animator = this.RightUserWin.GetComponent<PassAnim>();
            if (animator != null) animator.enabled = true;
        }
    }

    public void SetFriendData(string HomeId, string AwayId, bool LeftIsBot = true, bool RightIsBot = true)
    {
        string myId = UserManager.Instance.userProfile.UserID.ToString();
        this.LeftIsBot = LeftIsBot;
        this.RightIsBot = RightIsBot;

        // A side gets a button only for a non-empty id other than the player's own, and long.Parse
        // throws on a non-numeric id. The bot flags are kept separately, so a bot with an id still
        // shows a button, but pressing it only hides the button.
        if (!string.IsNullOrEmpty(HomeId) && HomeId != myId)
        {
            HomeUserId = long.Parse(HomeId);
            LeftButton.SetActive(true);
        }
        else
            LeftButton.SetActive(false);

        if (!string.IsNullOrEmpty(AwayId) && AwayId != myId)
        {
            AwayUserId = long.Parse(AwayId);
            RightButton.SetActive(true);
        }
        else
            RightButton.SetActive(false);

    }

    public void SetToCenter()
    {
        UICenterOnChild centerOnChild = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);

        // An enabled UICenterOnChild in the parents takes precedence; if one exists but is
        // disabled, nothing moves.
        if (centerOnChild != null)
        {
            if (centerOnChild.enabled) centerOnChild.CenterOn(transform);
        }
        else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            UIScrollView scrollView = panel.GetComponent<UIScrollView>();
            // Negating the card's position in panel space gives the panel offset that brings the
            // card to the panel origin. Any axis the scroll view can't move keeps its current
            // value, and SpringPanel eases to the target with strength 6.
            Vector3 pos = -panel.cachedTransform.InverseTransformPoint(transform.position);
            if (!scrollView.canMoveHorizontally) pos.x = panel.cachedTransform.localPosition.x;
            if (!scrollView.canMoveVertically) pos.y = panel.cachedTransform.localPosition.y;
            SpringPanel.Begin(panel.cachedGameObject, pos, 6f);
        }
    }

    public void OnLeftAddButton()
    {
        LeftButton.SetActive(false);
        if (!LeftIsBot) AddFriend(HomeUserId, true);
    }

    public void OnRightAddButton()
    {
        RightButton.SetActive(false);
        if (!RightIsBot) AddFriend(AwayUserId, false);
    }

    void AddFriend(long friendID, bool LeftUser)
    {
        string myName = UserManager.Instance.userProfile.NickName;
        HttpWebRequestSender.Instance.SendPostRequest("friends/sendRequest"
             , "friendUserId=" + friendID + "&nickname=" + myName
             , (HttpPostResponseData response) =>
             {
                 // On success the side's button is hidden again; the null checks skip a button
                 // that was destroyed before the reply arrived.
                 if (response.StatusCode == System.Net.HttpStatusCode.OK)
                 {
                     if (LeftUser && LeftButton != null)
                         LeftButton.SetActive(false);

                     if (!LeftUser && RightButton != null)
                         RightButton.SetActive(false);
                 }
             }, true, true);
    }
}
