/*
 * Takes a screenshot when the button is pressed. It disables the button, swaps its sprite for a
 * loading indicator, hides the listed objects, starts the save and, 0.1 s later, a white flash.
 * When ScreenshotManager raises its saved event, OnFinish undoes those changes, shares the file on
 * Android and shows a pop-up. The handler is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class TakePicture : MonoBehaviour
{
    public PopUp ShotPop;
    public UISprite LoadingSprite;
    public GameObject WhiteFlash;
    public GameObject[] HideInShot;
    private UISprite sprite;
    private string NormalSprite;
    UIButton button;

    // Use this for initialization
    void Start()
    {
        button = GetComponent<UIButton>();
        sprite = GetComponent<UISprite>();
        ScreenshotManager.ScreenshotFinishedSaving += OnFinish;
        WhiteFlash.SetActive(false);
        LoadingSprite.enabled = false;
    }

    void OnDestroy()
    {
        ScreenshotManager.ScreenshotFinishedSaving -= OnFinish;
    }

    public void OnButton()
    {
        button.isEnabled = false;
        LoadingSprite.enabled = true;
        sprite.enabled = false;
        // With no HideInShot array, nothing is hidden, and OnFinish checks the same way.
        for (int i = 0; HideInShot != null && i < HideInShot.Length; i++)
        {
            HideInShot[i].SetActive(false);
        }
        StartCoroutine(ScreenshotManager.Save("Shot", "Viraj", true));
        StartCoroutine(Flash());

    }

    /// <summary>
    /// Hides the flash overlay after it has played.
    /// </summary>
    public void Flashfinish()
    {
        WhiteFlash.SetActive(false);
    }

    private IEnumerator Flash()
    {
        yield return new WaitForSeconds(.1f);
        WhiteFlash.SetActive(true);
        // Resets the alpha tween to its start, so every shot replays the full flash.
        WhiteFlash.GetComponent<TweenAlpha>().tweenFactor = 0;
        WhiteFlash.GetComponent<TweenAlpha>().enabled = true;
    }

    /// <summary>
    /// ScreenshotFinishedSaving is a static event, so this runs for every finished save while the
    /// component exists.
    /// </summary>
    void OnFinish(string path)
    {
        button.isEnabled = true;
        LoadingSprite.enabled = false;
        sprite.enabled = true;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidHelper.Instance.ShareImage(path);
        }
        for (int i = 0; HideInShot != null && i < HideInShot.Length; i++)
        {
            HideInShot[i].SetActive(true);
        }
        ShotPop.Show();
    }
}
