using UnityEngine;

/// <summary>
/// A friend row in NewChallengeMenu: clicking it chooses the friend for the challenge, while the
/// menu allows another, or leaves them out again.
/// </summary>
public class FriendChoiceUnit : MonoBehaviour
{
    public UITexture Avatar;
    public UILabel NameLabel;
    public GameObject SelectedMark;
    [HideInInspector]
    public long UserID;

    bool selected;

    public void Init(FriendMenu.FriendGetUnit data, AvatarDB avatarDB)
    {
        UserID = data.id;
        NameLabel.text = data.nickname;
        Avatar.mainTexture = avatarDB.GetAvatar(data.avatar);
        SelectedMark.SetActive(false);
    }

    public void OnClick()
    {
        NewChallengeMenu menu = NewChallengeMenu.GetNewChallengeMenu();
        if (!selected && !menu.CanChooseAnotherFriend())
            return;
        selected = !selected;
        SelectedMark.SetActive(selected);
        menu.OnUserStateChange(UserID, selected);
    }
}
