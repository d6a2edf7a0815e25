/*
 * Lets the player pick a game mode: each button stores the mode in GameManager and loads that
 * mode's scene. Knockout needs a server user id first. Start asks the server for the id, and a
 * successful reply sets ConnectedToInternet and saves the id. Until that happens, the Knockout
 * button sends the same request itself and enters only when it succeeds. GoingKnockOut is a busy
 * flag that blocks repeated Knockout taps while a request or the GoKnockOut retry loop is running.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;

public class GameModeMenu : MonoBehaviour
{
    private bool GoingKnockOut = false;
    private bool ConnectedToInternet = false;

    private void Start()
    {
        HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/getUserId", "username=" + GameManager.Instance.UserName, OnInternetResponse, true, false, 5000);
    }

    public void ClassicModeButton()
    {
        GameManager.Instance.gameMode = GameMode.Classic;
		LevelChange.LoadLevelAsync("ClassicGarage",true);
    }

    public void CareerModeButton()
    {
        GameManager.Instance.gameMode = GameMode.Career;
		LevelChange.LoadLevelAsync("CareerGameMode",true);
    }

    public void KnockOutModeButton()
    {
        GameManager.Instance.gameMode = GameMode.KnockOut;
        if (!GoingKnockOut)
        {
            if (ConnectedToInternet)
            {
                LevelChange.LoadLevelAsync("KnockoutModeSelect", true);
                
            }
            else
            {
               // Until this request answers, GoingKnockOut stays true and further Knockout taps
               // are ignored; OnKnockOutResponse clears it.
               HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/getUserId", "username=" + GameManager.Instance.UserName, OnKnockOutResponse, false, false,5000);
                GoingKnockOut = true;
            }
        }
    }

    void OnKnockOutResponse(HttpPostResponseData response)
    {
        // A destroyed Unity component compares equal to null, so a reply that arrives after this
        // menu's scene has been unloaded is dropped here.
        if (this == null)
        { return; }

        GoingKnockOut = false;

        // On a non-OK status the busy flag has already been cleared, so the player can tap again,
        // and no scene is loaded.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            ConnectedToInternet = true;
            var data = JsonConvert.DeserializeObject<UserIdHandler.Response>(response.Response);
            UserManager.Instance.userProfile.UserID = data.userId;
            UserManager.Instance.SaveToFile(false);
            LevelChange.LoadLevelAsync("KnockoutModeSelect", true);
        }
    }

    void OnInternetResponse(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            ConnectedToInternet = true;
            var data = JsonConvert.DeserializeObject<UserIdHandler.Response>(response.Response);
            UserManager.Instance.userProfile.UserID = data.userId;
            UserManager.Instance.SaveToFile(false);
        }
    }

    IEnumerator GoKnockOut()
    {
        GoingKnockOut = true;

        // Starting at 4, the counter allows up to five ping attempts, each given 2.5 seconds of
        // unscaled time, before the no-connection prompt appears.
        int retry = 4;

        GameObject connectingUI = (GameObject)Instantiate(Resources.Load("Prefabs/ConnectingUI"));

        yield return new WaitForSeconds(0.2f);

        float startTime = Time.unscaledTime;

        Ping ping = new Ping("4.2.2.4");

        while (true)
        {
            if (ping.isDone && ping.time > 0)
            {
                Instantiate(Resources.Load("Prefabs/LoadingUI"));
                yield return null;
                LevelChange.LoadLevelAsync("KnockoutModeSelect", true);
                break;
            }
            // A finished ping with a negative time counts as a failed attempt, the same as a
            // timeout, and a fresh ping is started.
            if ((Time.unscaledTime - startTime) > 2.5f || (ping.time < 0 && ping.isDone))
            {
                if (retry == 0)
                {
                    ping.DestroyPing();

                    Destroy(connectingUI);

                    Instantiate(Resources.Load("Prefabs/NoInternetConnectionUI"));

                    break;
                }

                retry--;
                startTime = Time.unscaledTime;
                ping = new Ping("4.2.2.4");
            }
            yield return null;
        }

        GoingKnockOut = false;
    }

    public void BackButton()
    {
        LevelChange.LoadLevelAsync("MainMenu", true);
    }
}
