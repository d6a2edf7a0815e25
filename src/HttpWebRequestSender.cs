/*
 * Sends POST requests from one persistent component, running each one as a coroutine that can show
 * a connecting overlay, encrypt the body with a key and counter taken from HashData, and try up to
 * RetryCount times. A successful reply is decrypted when it carries "iv" and "enc" fields, then
 * wrapped in HttpPostResponseData, whose constructor updates the error count and key state before
 * the callback runs. A last failed attempt or a timeout hands the callback a BadRequest or
 * RequestTimeout status instead. Textures can also be fetched, and the callback is only invoked
 * when the download succeeds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Net;
using Newtonsoft.Json;

public class HttpWebRequestSender : MonoBehaviour
{
    public const int DefaultTimeOut = 5000;

    private static HttpWebRequestSender m_Instance;
    /// <summary>
    /// Created lazily on first access as a new GameObject; Awake then keeps it alive across scene
    /// loads, so every request shares the same coroutine host.
    /// </summary>
    public static HttpWebRequestSender Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject httpWebRequestSenderObject = new GameObject("HttpWebRequestSender");
                m_Instance = httpWebRequestSenderObject.AddComponent<HttpWebRequestSender>();
            }
            return m_Instance;
        }
        private set
        {
            m_Instance = value;
        }
    }

    public static bool IsInternetAvailable = true;

    /// <summary>
    /// Counts attempts, not extra retries: with 3, the attempts run with i = 0, 1 and 2.
    /// </summary>
    public static int RetryCount = 3;
    string BaseUrl = "http://www.game-server.example/";

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    
    private static byte[] EncryptPostData(byte[] postData)
    {
        if (!string.IsNullOrEmpty(HashData.Instance.Key))
        {
            // Each call uses the current counter and then advances it, so every attempt, retries
            // included, is encrypted with a fresh counter value.
            byte[] data = Encoding.UTF8.GetBytes(SecurityHelper.EncryptRequestData(GameManager.Instance.UserName, HashData.Instance.Key, HashData.Instance.GetCounter(), postData));
            HashData.Instance.IncCounter();
            return data;
        }
        else
            return new byte[2];
    }

    // args are: URL, data to be sent, callback method to be called on web request completed
    public void SendPostRequest(string URL, string PostData, OnHttpWebRequestComplete OnComplete, bool silent = false, bool shallEncrypt = true, int timeOut = DefaultTimeOut)
    {
        // Starts fetching a key; SendRequest waits while UserRegister.IsGettingKey is true before
        // it encrypts.
        UserRegister.getKey();
        // A request without a callback still runs to its end, so its connecting UI goes.
        HttpPostRequestData data = new HttpPostRequestData(BaseUrl + URL, Encoding.UTF8.GetBytes(PostData), OnComplete ?? delegate { }, silent, shallEncrypt, timeOut);
        StartCoroutine(SendRequest(data));
    }


    /// <summary>
    /// Exiting the inner loop with break moves on to the next attempt through i++, while yield
    /// break ends the request for good. Every path that calls the callback first removes the
    /// connecting overlay.
    /// </summary>
    IEnumerator SendRequest(HttpPostRequestData data)
    {
        GameObject connectingUI = null;
        if (!data.Silent)
        {
            connectingUI = Instantiate(Resources.Load("Prefabs/ConnectingUI")) as GameObject;
        }

        int i = 0;
        while (i < RetryCount)
        {
            WWW www = null;
            if (data.Encrypted)
            {
                while (UserRegister.IsGettingKey)
                    yield return null;
                // Encryption is redone on every attempt from the plain PostData, so EncryptedData
                // always holds only the body of the latest attempt.
                data.EncryptedData = EncryptPostData(data.PostData);
                www = new WWW(data.URL, data.EncryptedData,null);
            }
            else
            {
                www = new WWW(data.URL, data.PostData,null);
            }

            float startTime = UnityEngine.Time.unscaledTime;
            while (true)
            {
                yield return null;

                if (www.isDone)
                {
                    if (data.OnComplete != null)
                    {
                        if (www.error != null)
                        {
                            if (i == RetryCount - 1)
                            {
                                Debug.LogError(www.error + " URL: " + data.URL + " error: " + www.text);
                                if (connectingUI != null)
                                {
                                    Destroy(connectingUI);
                                }
                                if (!data.Silent)
                                {
                                    Instantiate(Resources.Load("Prefabs/NoInternetConnectionUI"));
                                }

                                // The callback is skipped when its target exists but its string
                                // form is "null".
                                if (data.OnComplete.Target == null || data.OnComplete.Target.ToString() != "null")
                                    data.OnComplete(new HttpPostResponseData(HttpStatusCode.BadRequest, www.error, data.OnComplete, data.Encrypted));
                                else
                                    Debug.Log("Delegation Object null exception handled");
                                yield break;
                            }
                            else
                            {
                                Debug.LogError(www.error + " URL: " + data.URL + " error: " + www.text);

                                // Setting i to the last attempt and continuing the inner loop
                                // means the next frame sees the same finished error with i ==
                                // RetryCount - 1, so the failure is reported at once without
                                // further attempts.
                                if (www.error.Contains("500"))
                                {
                                    i = RetryCount - 1;
                                    continue;
                                }
                                if(www.error.Contains("java.io.EOFException") || www.error.Contains("java.net"))
                                {
                                    // The code falls through without a break, so as with the 500
                                    // case the next frame takes the final-failure branch and
                                    // reports BadRequest.
                                    i = RetryCount - 1;
                                    IsInternetAvailable = false;
                                }
                                else
                                {
                                    yield return new WaitForSeconds(1);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            IsInternetAvailable = true;
                            // A body of exactly {"error":1} is treated as a key problem and
                            // handled by the retry below, not passed to the callback.
                            if (www.text != "{\"error\":1}")
                            {
                                if (connectingUI != null)
                                {
                                    Destroy(connectingUI);

                                }
                                string resp = www.text;
                                if (resp.IndexOf("\"iv\":") != -1 && resp.IndexOf("\"enc\":") != -1)
                                {
                                    var encryptedReply = JsonConvert.DeserializeObject<Dictionary<string, string>>(resp);
                                    byte[] encrypted = System.Convert.FromBase64String(encryptedReply["enc"]);
                                    // The key and the iv are used as the UTF-8 bytes of their
                                    // strings, while the ciphertext comes from base64.
                                    byte[] decrypted = SecurityHelper.Decrypt(encrypted, Encoding.UTF8.GetBytes(HashData.Instance.Key), Encoding.UTF8.GetBytes(encryptedReply["iv"]));
                                    resp = Encoding.UTF8.GetString(decrypted);
                                }
                                HttpPostResponseData responseData = new HttpPostResponseData(HttpStatusCode.OK, resp, data.OnComplete, data.Encrypted);

                                if (data.OnComplete.Target == null || data.OnComplete.Target.ToString() != "null")
                                    data.OnComplete(responseData);
                                else
                                    Debug.Log("Delegation Object null exception handled");

                                yield break;
                            }
                            else
                            {
                                Debug.LogError("{\"error\":1} URL: " + data.URL);
                                // The key is dropped and a new one requested; i-- cancels the i++
                                // that follows, so this retry does not use up an attempt.
                                HashData.Instance.removeKey();
                                UserRegister.getKey();
                                yield return new WaitForSeconds(1);
                                i--;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // TimeOut is in milliseconds and unscaled time is in seconds, so 5000 becomes
                    // a 5-second limit that is not affected by the game's time scale.
                    if (UnityEngine.Time.unscaledTime - startTime > data.TimeOut / 1000.0f)
                    {
                        if (i == RetryCount - 1)
                        {
                            if (connectingUI != null)
                            {
                                Destroy(connectingUI);
                            }
                            if (!data.Silent)
                            {
                                Instantiate(Resources.Load("Prefabs/NoInternetConnectionUI"));
                            }
                            Debug.LogError("TimeOut URL: " + data.URL);
                            // The counter is moved back by one on the final timeout.
                            HashData.Instance.DecCounter();
                            if (data.OnComplete != null)
                            {
                                if (data.OnComplete.Target == null || data.OnComplete.Target.ToString() != "null")
                                    data.OnComplete(new HttpPostResponseData(HttpStatusCode.RequestTimeout, www.error, data.OnComplete, data.Encrypted));
                                else
                                    Debug.Log("Delegation Object null exception handled");
                            }
                            yield break;
                        }
                        else
                        {
                            Debug.LogError("TimeOut URL: " + data.URL);
                            // A timeout on an earlier attempt leaves the pending request behind
                            // and starts a new one, encrypted again.
                            break;
                        }
                    }
                }
            }
            i++;
        }


    }

    public void DownloadTexture(string URL, System.Action<Texture2D> OnSuccess)
    {
        StartCoroutine(DownloadingTexture(URL, OnSuccess));
    }

    IEnumerator DownloadingTexture(string URL, System.Action<Texture2D> OnSuccess)
    {
        WWW www = new WWW(URL);
        // If the download reports an error, OnSuccess is never called, so the caller gets no
        // signal of the failure.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
            OnSuccess(www.texture);
    }
}

/// <summary>
/// PostData keeps the plain body for the whole request, and EncryptedData is overwritten on each
/// attempt.
/// </summary>
public class HttpPostRequestData
{
    public string URL;
    public byte[] PostData;
    public byte[] EncryptedData;
    public OnHttpWebRequestComplete OnComplete;
    public bool Silent;
    public bool Encrypted;
    public int TimeOut;
    public HttpPostRequestData(string url, byte[] postData, OnHttpWebRequestComplete OnCompleteMethod, bool silent, bool encrypt, int timeOut)
    {
        URL = url;
        PostData = postData;
        OnComplete = OnCompleteMethod;
        Silent = silent;
        Encrypted = encrypt;
        TimeOut = timeOut;
    }
}

public class HttpPostResponseData
{
    public HttpStatusCode StatusCode;
    public string Response;
    public OnHttpWebRequestComplete OnComplete;
    /// <summary>
    /// For OK replies to encrypted requests, the presence of "ok" anywhere in the text counts as
    /// success. Example: with errorCount at 2, a reply without "ok" raises it to 3, which is more
    /// than 2, so the key is removed. A later reply with "ok" resets the count to 0 only when it is
    /// above 2. Any exception in this bookkeeping drops the key and saves the menu data.
    /// </summary>
    public HttpPostResponseData(HttpStatusCode statusCode, string response, OnHttpWebRequestComplete OnCompleteMethod, bool encrypted = false)
    {
        StatusCode = statusCode;
        Response = response;
        OnComplete = OnCompleteMethod;
        try
        {
            if (statusCode == HttpStatusCode.OK)
            {
                if (encrypted && response.IndexOf("ok") != -1)
                {
                    if (MenusData.Instance.errorCount > 2)
                        MenusData.Instance.errorCount = 0;
                    HashData.Instance.MessageRecived();

                }
                else if (encrypted && response.IndexOf("ok") == -1)
                {
                    MenusData.Instance.errorCount ++;
                    HashData.Instance.MessageRecived();
                    if(MenusData.Instance.errorCount>2)
                        HashData.Instance.removeKey();
                }
            }
        }
        catch 
        {
            HashData.Instance.removeKey();
            MenusData.Instance.SaveDataToFile();
        }
    }
}
