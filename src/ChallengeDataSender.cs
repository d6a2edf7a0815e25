/*
 * Ends a challenge run. It pauses the game, shows the end screen with the score, stores the score
 * locally as unsubmitted, and then posts it to the server. Only an OK status whose JSON has "ok"
 * equal to "1" removes the local copy. OnSubmittingEnd reports true or false, and RetrySending
 * posts the same Score again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ChallengeDataSender : MonoBehaviour
{

    public ChallengeEndUI EndUI;
    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public Action<bool> OnSubmittingEnd = delegate { };

    private safeFloat Score;
    public void SendData()
    {
        GameManager.Instance.Pause();
        MenuManager.Instance.Show("ChallengeEndUI");

        // Read before SaveAndResetClassicParams runs, and kept in a field so retries send the same
        // value.
        Score = ScoreManager.Instance.currentClassicStat.TotalScore;
        EndUI.SetRecord(Score);

        ScoreManager.Instance.SaveAndResetClassicParams();
        // Stored for recovery before the request, so a failed or lost submission leaves the record
        // in place.
        ChallengeRecordsRecovery.Instance.AddRecord(GameManager.Instance.ChallengeId, Score);
        SendRequest();
    }

    public void RetrySending()
    {
        SendRequest();
    }

    private void SendRequest()
    {
        // The nickname is URL-encoded, so a '&' or '=' in it stays within its field.
        HttpWebRequestSender.Instance.SendPostRequest("Matchrecords/submitrecord",
            "match_id=" + GameManager.Instance.ChallengeId + "&record=" + Score + "&nickName=" + Uri.EscapeDataString(UserManager.Instance.userProfile.NickName),
            OnRequestResponse, true, true, 5000);
    }

    private void OnRequestResponse(HttpPostResponseData response)
    {
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Dictionary<string, string> retValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Response);

            // "ok" is compared case-insensitively with "1". Any other reply counts as failure and
            // keeps the record.
            if (retValues.ContainsKey("ok") && retValues["ok"].ToLower() == "1")
            {
                ChallengeRecordsRecovery.Instance.DeleteRecord(GameManager.Instance.ChallengeId);
                OnSubmittingEnd(true);
            }
            else
            {
                OnSubmittingEnd(false);
            }

        }
        else
        {
            OnSubmittingEnd(false);
        }
    }
}
