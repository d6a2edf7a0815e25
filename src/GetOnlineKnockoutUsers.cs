/*
 * Each time the object is enabled, fetches the number of online knockout players and writes it
 * with thousands separators into this object's own UILabel, for example "12345" as 12,345. Title
 * is shown only after a successful reply.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class GetOnlineKnockoutUsers : MonoBehaviour
{
    public UILabel Title;

    void OnEnable()
    {
        Title.enabled = false;
        HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/onlineUserKnockout", "TEMP=1000", showUsers, true, false, 5000);
    }

    void showUsers(HttpPostResponseData Data)
    {
        if (Data.StatusCode == System.Net.HttpStatusCode.OK && Title != null)
        {
            Title.enabled = true;
            var answer = JsonConvert.DeserializeObject<Dictionary<string, string>>(Data.Response);
            GetComponent<UILabel>().text = int.Parse(answer["data"]).ToString("#,0");
        }
    }
}
