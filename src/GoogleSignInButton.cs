/*
 * Drives a Google Play sign-in toggle whose Connect and Disconnect children show which action a
 * tap will take. A tap initializes the wrapper if needed, then logs out or logs in. A successful
 * login records googleSignedIn in the saved profile.
 */
using UnityEngine;

public class GoogleSignInButton : MonoBehaviour
{
    public GameObject Button;
    GameObject loading = null;

    void Start()
    {
        GameObject ConnectText = Button.transform.Find("Connect").gameObject;
        GameObject DisconnectText = Button.transform.Find("Disconnect").gameObject;

        // When the profile has never recorded a sign-in, both children keep the state the prefab
        // gives them.
        if (UserManager.Instance.userProfile.googleSignedIn)
        {
            if (!GooglePlayWrapper.IsLoggedIn)
            {
                ConnectText.SetActive(true);
                DisconnectText.SetActive(false);
            }
            else
            {
                ConnectText.SetActive(false);
                DisconnectText.SetActive(true);
            }

        }
    }

    public void GoogleLogin()
    {
        if (!GooglePlayWrapper.IsInitialized)
        {
            GooglePlayWrapper.Init();
        }

        // If initialization did not succeed, the tap does nothing.
        if (!GooglePlayWrapper.IsInitialized)
        {
            return;
        }

        if (GooglePlayWrapper.IsLoggedIn)
        {
            GooglePlayWrapper.LogOut();
            Button.transform.Find("Connect").gameObject.SetActive(true);
            Button.transform.Find("Disconnect").gameObject.SetActive(false);
        }
        else
        {
            loading = (GameObject)Instantiate(Resources.Load("Prefabs/ConnectingUI"));
            GooglePlayWrapper.Login(delegate (bool success)
            {
                // The connecting overlay is removed whether or not login succeeded; only success
                // swaps the labels and saves the profile.
                Destroy(loading);
                if (success)
                {
                    Button.transform.Find("Connect").gameObject.SetActive(false);
                    Button.transform.Find("Disconnect").gameObject.SetActive(true);
                    UserManager.Instance.userProfile.googleSignedIn = true;
                    UserManager.Instance.SaveToFile(false);
                }
            }, false);
        }
    }
}
