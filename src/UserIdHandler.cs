/*
 * Shows the player's numeric user ID in a label. If the saved profile has no ID (-1), the label is
 * hidden and the ID is requested from the server by user name. On an OK reply the ID is stored in
 * the profile, saved to file and shown. With a LocalizationKey set, the text is that key's format
 * string for the current language, with the ID as its argument.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class UserIdHandler : MonoBehaviour
{
    public UILabel UserIDLabel;
    public GameObject PelakObj;
    public string LocalizationKey;
    public bool silent = true;

    void Start()
    {
        if (PelakObj != null)
            PelakObj.SetActive(false);

        if (UserManager.Instance.userProfile.UserID == -1)
        {
            UserIDLabel.enabled = false;
            // The user name is appended to the form body as is, without encoding.
            HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/getUserId", "username=" + GameManager.Instance.UserName,
                new OnHttpWebRequestComplete(OnComplete), silent, false, 5000);
        }
        else
        {
            SetLabelText(UserManager.Instance.userProfile.UserID);
        }
    }

    void OnComplete(HttpPostResponseData data)
    {
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Unity's overloaded == makes a destroyed component equal null, so a reply arriving
            // after this object is gone touches nothing.
            if (this == null)
                return;

            Response response = JsonConvert.DeserializeObject<Response>(data.Response);
            // The ID is saved before the label is updated, so it persists even if the label step
            // fails.
            UserManager.Instance.userProfile.UserID = response.userId;
            UserManager.Instance.SaveToFile();

            UserIDLabel.enabled = true;
            if (string.IsNullOrEmpty(LocalizationKey))
                UserIDLabel.text = "User ID: " + response.userId;
            else
                UserIDLabel.text = string.Format(Localization.dictionary[LocalizationKey][Localization.languageIndex], response.userId);

            Debug.Log(data.Response);
        }
    }

    void SetLabelText(long id)
    {
        if (PelakObj != null)
            PelakObj.SetActive(true);

        if (string.IsNullOrEmpty(LocalizationKey))
            UserIDLabel.text = id.ToString();
        else
            UserIDLabel.text = string.Format(Localization.dictionary[LocalizationKey][Localization.languageIndex], id);
    }

    [Serializable]
    public class Response
    {
        public int userId;
    }
}
