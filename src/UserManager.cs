/*
 * Lazily created holder of the saved user profile. The first Instance access reads Profile.data,
 * sets UniqueId from the game's user name and creates a play-through ID when allowed. It rewrites
 * the file when the stored version or market differs from the running build. Every save stamps the
 * current version and market first.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class UserManager : IEzSaver
{
    static UserManager m_instance;

    public UserProfile userProfile;

    private UserManager()
    {
        userProfile = this.ReadFromFile<UserProfile>("Profile.data");
        // UniqueId is set in memory on every load, not just when the profile is first made.
        userProfile.UniqueId = GameManager.Instance.UserName;
        // Runs against the freshly loaded profile, so an existing ID is kept.
        CreatePlayThroughID();

        if (userProfile.Version != VersionCheck.Version.ToString(4) ||
            userProfile.Market != VersionCheck.marketName)
            SaveToFile();

    }


    public static UserManager Instance
    {
        get
        {
            if (m_instance != null)
                return m_instance;

            m_instance = new UserManager();
            return m_instance;
        }

    }

    /// <summary>
    /// Creates ID If Not Already Exsits.
    /// </summary>
    public void CreatePlayThroughID(bool createIfNotLoggedIn = false)
    {
        // An existing ID is never replaced. Without a sign-in, an ID is created only when
        // createIfNotLoggedIn is true.
        if (string.IsNullOrEmpty(userProfile.playThroughId))
        {
            if (IsSignedin || createIfNotLoggedIn)
            {
                using (MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    System.Random rng = new System.Random();

                    // Hashes a random number below 9,000,000, taken as text.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rng.Next(9000000).ToString()));
                    // The MD5 bytes are written as hex, so the ID keeps each byte and is plain text.
                    userProfile.playThroughId = System.BitConverter.ToString(hash).Replace("-", "");
                }
                SaveToFile();
            }
        }
    }

    public void SaveToFile(bool isFast = false)
    {

        UpdateGameVersionInfo();
        this.WriteToFile<UserProfile>(userProfile, "Profile.data", isFast);
    }

    private void UpdateGameVersionInfo()
    {
        userProfile.Market = VersionCheck.marketName;
        userProfile.Version = VersionCheck.Version.ToString(4);
    }



    public bool IsSignedin
    {
        get
        {
            // Signed in means both Avatar and NickName are non-empty.
            return (!(string.IsNullOrEmpty(userProfile.Avatar) || string.IsNullOrEmpty(userProfile.NickName)));
        }
    }


}
