/*
 * Main menu controller. Start hides the exit panel and, if the user has not rated, asks the server
 * whether to show a rating promotion. It also syncs the save file for signed-in users, shows the
 * version and stores the current language in the profile. The server replies drive the promotion
 * card, the Give flag used by RateApp and the banned popup. The buttons load other scenes, cycle
 * the language, open the store page or share a link.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class MainMenu : MonoBehaviour
{
    public UILabel versionLabel;

    public UISprite StarCar;
    /// <summary>
    /// Set by Show5Star when the server says "give". RateApp then grants the car instead of only
    /// marking the app as rated.
    /// </summary>
    public bool Give;

    public Texture2D Peikan;
    public Texture2D Norouz;
    public GameObject ExitMenuRootObj;
    public GameObject BannedPop;

    void Start()
    {
        this.ExitMenuRootObj.SetActive(false);
        if (!MenusData.Instance.HasRated)
        {
            HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/showstar", " ", Show5Star, true);
        }
        
        if (UserManager.Instance.IsSignedin)
        {
            FileHelper.SynkFileWithServer(afterSync);
        }

        versionLabel.text = VersionCheck.Version.ToString();
        
        GameManager.Instance.ToString();
        this.Give = false;
        UserManager.Instance.userProfile.language = Localization.language;
        UserManager.Instance.SaveToFile(false);
    }

    private void Show5Star(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK )
        {
            // A callback can arrive after the menu is destroyed; Unity's null check on the
            // destroyed object then returns early.
            if (this == null)
            {
                return;
            }
            Dictionary<string, string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);
            // When "Show" is true, the reply must also carry "photo", "text" and "give", which are
            // read without checks. "peikan" selects the Peikan texture and any other value selects
            // Norouz. Only the exact string "true" sets Give.
            if (reply.ContainsKey("Show") && Boolean.Parse(reply["Show"]) )
            {
                
                GameObject label = StarCar.transform.Find("Car pack/Label").gameObject;
                GameObject photo = StarCar.transform.Find("Car pack").gameObject;
                string photoName = reply["photo"];
                if (photoName == "peikan")
                {
                    photo.GetComponent<UITexture>().mainTexture = this.Peikan;
                }
                else
                {
                    photo.GetComponent<UITexture>().mainTexture = this.Norouz;
                }
                label.GetComponent<UILabel>().text = reply["text"];
                StarCar.gameObject.SetActive(true);
                if (reply["give"] == "true")
                {
                    this.Give = true;
                }
                
            }
        }
    }
    
    public void afterSync(HttpPostResponseData response)
    {
        // Uses the same destroyed-object guard as Show5Star.
        if (!this)
        {
            return;
        }

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Dictionary<string, string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);
            
            // A "banned" key shows its value as the popup message. Token validation is refreshed
            // on any OK reply.
            if (reply.ContainsKey("banned"))
            {
                ShowBannedPop(reply["banned"]);
            }

            GCMAgent.RefreshTokenValidation();
        }
    }

    public void ShowBannedPop(string message)
    {
        if (this == null)
        {
            return;
        }
        UILabel label = this.BannedPop.transform.Find("MenuBGSprite/Label").GetComponent<UILabel>();
        label.text = message;
        this.BannedPop.SetActive(true);
    }

    public void HideBannedPop()
    {
        this.BannedPop.SetActive(false);
    }

    public void PlayButton()
    {
        LevelChange.LoadLevelAsync("GameMode", true);
    }

    public void FriendsButton()
    {
        GameManager.Instance.gameMode = GameMode.FriendPlay;
        FriendMenu.UserIdToSearch = -1;
        FriendMenu.PreviousLevel = LevelChange.loadedLevelName;
        LevelChange.LoadLevelAsync("FriendLevel", true);
    }

    public void EditProfile()
    {
        LevelChange.LoadLevelAsync("GuestSignin", true);
    }
    public void ExitButton()
    {
        // Until the user has rated, leaving opens ExitMenuRootObj instead of quitting.
        if (!MenusData.Instance.HasRated)
        {
            this.ExitMenuRootObj.SetActive(true);
        }
        else
        {
            Application.Quit();
        } 
    }
    public void LanguageButton()
    {
        // Steps to the next known language and wraps; with three languages, index 2 goes back to
        // 0. The choice is saved in the profile.
        Localization.language = Localization.knownLanguages[(Localization.languageIndex + 1) % Localization.knownLanguages.Length];
        UserManager.Instance.userProfile.language = Localization.language;
        UserManager.Instance.SaveToFile(false);
    }
    public void AchivementButton()
    {
        LevelChange.LoadLevelAsync("Achievement", true);
    }

    public void RateApp()
    {

        // Both branches mark the app as rated and save. With Give, givePeikan also sets the
        // garage's giveCar and loads that scene.
        if (this.Give)
        {
            this.givePeikan();
        }
        else
        {
            MenusData.Instance.HasRated = true;
            MenusData.Instance.SaveDataToFile();
        }

        var packageName = "com.ZenvoTor.HighwayRacer";
        
        // Opens the store's details page through an Android intent. Any exception, for example
        // when not running on Android, falls back to opening the web page.
        try{
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "bazaar://details?id=" + packageName);
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.intent.action.EDIT", uriObject);
            currentActivity.Call("startActivity", intentObject);
        }catch{
            Application.OpenURL("http://cafebazaar.ir/app/?id=" + packageName);
        }
    }

    private void givePeikan()
    {
        MenusData.Instance.HasRated = true;
        MenusData.Instance.SaveDataToFile();
        ClassicGarageMenu.giveCar = "Peykan";
        GameManager.Instance.gameMode = GameMode.Classic;
        LevelChange.LoadLevelAsync("ClassicGarage", true);
    }
    
    
    private void AndroidShare(string Subject, string Text, string ChooserTitle)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Calls a "shareText" method on the current activity with the subject, the text and the
        // chooser title.
        currentActivity.Call("shareText", Subject, Text, ChooserTitle);
    }

    public void ShareApp()
    {
        string packageName = "com.ZenvoTor.HighwayRacer";
        // The leading spaces separate the shared text from the link.
        string portalLink = "  http://cafebazaar.ir/app/?id=" + packageName;
        // The subject is also used as the chooser title.
        AndroidShare(Localization.dictionary["SHARE_SUBJECT"][Localization.languageIndex],
                        Localization.dictionary["SHARE_CONTENT"][Localization.languageIndex] + portalLink,
                        Localization.dictionary["SHARE_SUBJECT"][Localization.languageIndex]
                    );
    }
}
