/*
 * Runs the guest sign-in screen, where the player picks a nickname and an avatar. Awake builds one
 * avatar button per AvatarDB entry and names each one by its index. A saved avatar is therefore
 * stored and restored as that index string, which maps straight to a grid child. Name edits and
 * avatar clicks write into the profile and re-check the Go button. GoButton saves the profile and
 * moves to the main menu.
 */
using UnityEngine;

public class GuestSigninMenu : MonoBehaviour
{
    public UITexture SelectedAvatar;
    public UILabel UserName;
    public UIButton goButton;
    public GameObject AvatarButtonPrefab;
    public GameObject AvatarsGrid;
    public TweenColor Blinking;

    AvatarDB avatarDB;

    GameObject SelectedAvatarButton;

    void Awake()
    {
        avatarDB = FindObjectOfType<AvatarDB>();
        CreateAvatarButtons();
        ValidateGoButton();

        if (!string.IsNullOrEmpty(UserManager.Instance.userProfile.NickName))
        {
            UserName.text = UserManager.Instance.userProfile.NickName;
        }

        if (!string.IsNullOrEmpty(UserManager.Instance.userProfile.Avatar))
        {
            SelectedAvatar.mainTexture = avatarDB.GetAvatar(UserManager.Instance.userProfile.Avatar);
            // The child index equals the avatar index because CreateAvatarButtons adds the buttons
            // in AvatarDB order.
            SelectedAvatarButton = AvatarsGrid.transform.GetChild(int.Parse(UserManager.Instance.userProfile.Avatar)).gameObject;
        }
        else
        {
            SelectRandomAvatar();
        }
    }

    public void onAnimationFinish()
    {
        SelectedAvatarButton.SendMessage("OnClick");
    }

    void ValidateGoButton()
    {
        goButton.isEnabled = false;
        // Go is allowed for names of 3 to 29 characters with an avatar chosen: "ab" keeps it
        // disabled, "abc" enables it.
        if (!string.IsNullOrEmpty(UserManager.Instance.userProfile.NickName) &&
            UserManager.Instance.userProfile.NickName.Length < 30 &&
            UserManager.Instance.userProfile.NickName.Length > 2 &&
            !string.IsNullOrEmpty(UserManager.Instance.userProfile.Avatar))
        {
            goButton.isEnabled = true;
        }
    }

    void UpdateBlinkingState()
    {
        // The blink tween runs while the name is shorter than three characters. Once it stops, the
        // label is reset to white so it does not keep a partly tweened color.
        if (Blinking.enabled = UserManager.Instance.userProfile.NickName.Length < 3)
        { }
        else Blinking.GetComponent<UILabel>().color = Color.white;
    }

    void SelectRandomAvatar()
    {
        int index = UnityEngine.Random.Range(0, avatarDB.Avatars.Length);

        SelectedAvatarButton = AvatarsGrid.transform.GetChild(index).gameObject;
        // Simulating a click runs the button's onClick handlers, so OnAvatarClick stores the
        // random pick as if the player had chosen it.
        SelectedAvatarButton.SendMessage("OnClick");
    }


    void CreateAvatarButtons()
    {
        for (int i = 0; i < avatarDB.Avatars.Length; i++)
        {
            GameObject unit = Instantiate(AvatarButtonPrefab);
            unit.transform.parent = AvatarsGrid.transform;
            unit.GetComponent<UIButton>().onClick.Add(new EventDelegate(new EventDelegate.Callback(OnAvatarClick)));
            unit.GetComponent<UITexture>().mainTexture = avatarDB.GetAvatar(i);
            unit.name = i.ToString();
            unit.transform.localScale = Vector3.one;
        }

        AvatarsGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    public void OnNameChange()
    {
        string newName = UIInput.current.value;
        newName = newName.Replace("\n", string.Empty);
        bool allSpaces = true;
        // Only the space character counts as blank here. An empty string also leaves allSpaces
        // true and stays empty.
        for (int i = 0; i < newName.Length; i++)
        {
            if (newName[i] != ' ')
            {
                allSpaces = false;
            }
        }

        if (allSpaces)
        {
            newName = string.Empty;
        }

        UIInput.current.value = newName;

        UserManager.Instance.userProfile.NickName = newName;
        ValidateGoButton();
        UpdateBlinkingState();
    }

    public void GoButton()
    {
        UserManager.Instance.SaveToFile(false);
		LevelChange.LoadLevelAsync ("MainMenu",true);
    }

    public void OnAvatarClick()
    {
        UserManager.Instance.userProfile.Avatar = UIButton.current.name;
        SelectedAvatar.mainTexture = UIButton.current.GetComponent<UITexture>().mainTexture;
        ValidateGoButton();
    }
}
