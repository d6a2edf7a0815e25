using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The session key from the server and the count of encrypted requests sent under it, saved in
/// serverKey.data.
/// </summary>
public class HashData : IEzSaver
{
    static HashData m_Instance;

    public string Key;
    public int Counter;

    public static HashData Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = EzSaverExtension.ReadFromFile<HashData>(null, "serverKey.data");
            return m_Instance;
        }
    }

    public int GetCounter()
    {
        return Counter;
    }

    public void IncCounter()
    {
        Counter++;
    }

    public void DecCounter()
    {
        Counter--;
    }

    public void SetKey(string key)
    {
        Key = key;
        Counter = 0;
        Save();
    }

    public void removeKey()
    {
        SetKey(null);
    }

    // The server answered an encrypted request, so the counter is kept.
    public void MessageRecived()
    {
        Save();
    }

    void Save()
    {
        this.WriteToFile(this, "serverKey.data");
    }
}

/// <summary>
/// Fetches a session key: POST Highwayracerusers/getKey "username=..." (unencrypted), reply
/// {"key":"..."} with a key of 16, 24 or 32 characters.
/// </summary>
public class UserRegister
{
    public static bool IsGettingKey;

    public static void getKey()
    {
        if (IsGettingKey || !string.IsNullOrEmpty(HashData.Instance.Key))
            return;
        // Set before sending: SendPostRequest calls getKey again.
        IsGettingKey = true;
        HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/getKey", "username=" + GameManager.Instance.UserName, OnKey, true, false);
    }

    static void OnKey(HttpPostResponseData data)
    {
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {
            try
            {
                HashData.Instance.SetKey(JsonConvert.DeserializeObject<Dictionary<string, string>>(data.Response)["key"]);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Can not parse key: " + ex.Message);
            }
        }
        IsGettingKey = false;
    }
}
