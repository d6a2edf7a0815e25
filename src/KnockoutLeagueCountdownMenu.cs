/*
 * Registers the player for a knockout league on the server when the menu wakes. On a successful
 * reply it starts a countdown from the number the server returns, charges the league's entry fee
 * and refreshes the level labels. When the countdown ends, the knockout tree scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class KnockoutLeagueCountdownMenu : MonoBehaviour
{
    void Awake()
    {
        HttpWebRequestSender.Instance.SendPostRequest(
              "Highwayracerusers/makereadyuserknockout"
            , "username=" + GameManager.Instance.UserName + "&leaguetype=" + GameManager.Instance.KnockoutLeagueType
            + "&carmodel=" + GameManager.Instance.UserFullCarName
            + "&nickname=" + UserManager.Instance.userProfile.NickName
            + "&avatar=" + UserManager.Instance.userProfile.Avatar
            , ShowTimer, false, true);
    }
    void ShowTimer(HttpPostResponseData Data)
    {
        // The reply arrives later, so this returns early if the component was destroyed in the
        // meantime, for example after leaving the scene.
        if (!this) return;

        if (Data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            print(Data.Response);
            Dictionary<string, string> jsonResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(Data.Response);
            CountdownAnimation.Instance.startNumber = int.Parse(jsonResponse["response"]);
            // Assigning rather than adding replaces any handler already on EndEvent, so only
            // GotoNextScene runs when the countdown ends.
            CountdownAnimation.Instance.EndEvent = GotoNextScene;
            CountdownAnimation.Instance.Show();

            if (GameManager.Instance.KnockoutLeagueType == "1")//1000
                ScoreManager.Instance.ClassicCashWithdrawing(1000);
            else if (GameManager.Instance.KnockoutLeagueType == "2")//2000
                ScoreManager.Instance.ClassicCashWithdrawing(2000);
            else if (GameManager.Instance.KnockoutLeagueType == "3")//5000
                ScoreManager.Instance.ClassicCashWithdrawing(5000);
            GetComponent<KnockoutXpAndLevel>().UpdateLabels();
        }
    }

    void GotoNextScene()
    {
        LevelChange.LoadLevelAsync("KnockoutTree");
    }

    public void BackButton()
    {
        Instantiate(Resources.Load("Prefabs/ExitGameRoundUI"));
    }
}
