using System;

/// <summary>
/// The player's profile as saved in Profile.data.
/// </summary>
[Serializable]
public class UserProfile
{
    public long UserID = -1;
    public string NickName;
    public string Avatar;
    public string language;
    public bool googleSignedIn;
    public bool PaymentHacked;
    public string UniqueId;
    public string Version;
    public string Market;
    public string playThroughId;

    public UserProfile()
    {
    }
}
