/*
 * At start, sends PostData to URL through the shared request sender, encrypted when Encrypted is
 * set, and logs the response body only for HTTP 200.
 */
using UnityEngine;

public class PostRequestSender : MonoBehaviour
{
    public string URL;
    public string PostData;
    public bool Encrypted = true;

    // Use this for initialization
    void Start()
    {
        HttpWebRequestSender.Instance.SendPostRequest(URL, PostData, OnResponse,false,Encrypted);
    }
    
    void OnResponse(HttpPostResponseData response)
    {
        if(response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Debug.Log(response.Response);
        }
    }

}
