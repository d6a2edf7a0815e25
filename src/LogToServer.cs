/*
 * Sends a tagged log line as a form POST that also carries the store name and app version. In the
 * Windows or macOS editor it only writes a local error log and sends nothing.
 */
using UnityEngine;

public static class LogToServer
{
    public static void Log(string TAG,string Content)
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.LogError("LogToServer: " + TAG + " " + Content);
            return;
        }
        HttpWebRequestSender.Instance.SendPostRequest("logs/submitLog", "tag=" + TAG + "&content=" + Content + "&storeName=" + VersionCheck.marketName + "&version=" + VersionCheck.Version, OnComplete, true, false, 10000);
    }

    private static void OnComplete(HttpPostResponseData data)
    {
        if (data.StatusCode == System.Net.HttpStatusCode.OK)
        {

        }
    }
}
