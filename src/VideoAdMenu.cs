/*
 * Offers to double the round's money by watching a video ad. Start shows the current total. Yes
 * requests an ad with OnAddResult as the callback, and Cancel ends the game. A rewarded ad, no ad
 * available and no connection all end the game, the last two after a toast. An ad with an award
 * under 10 leaves the menu open.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAdMenu : MonoBehaviour
{
    public UILabel MoneyLabel;

    public GameObject OnGotOBj;
    void Start()
    {
        // "#,0" groups thousands and drops decimals, so 12345 becomes "12,345" where the culture
        // uses commas.
        MoneyLabel.text = ScoreManager.Instance.currentClassicStat.TotalMoney.ToString("#,0");
    }

    public void OnYesButton()
    {
        AdvertiseController.ShowVideoAdd(OnAddResult);
    }

    public void OnCancelButton()
    {
        EndGame();
    }

    /// <summary>
    /// Shows FinalUI, then saves and resets the classic stats.
    /// </summary>
    void EndGame()
    {
        print("EndGame");
        MenuManager.Instance.Show("FinalUI");
        ScoreManager.Instance.SaveAndResetClassicParams();
    }

    void OnAddResult(bool Connected, bool Available, int award)
    {
        Debug.Log("OnAddResult");
        if (Connected)
        {
            if (Available)
            {
                // Only an award of 10 or more counts; below that nothing happens and the menu
                // stays open.
                if (award >= 10)
                {
                    // The money is doubled before EndGame calls SaveAndResetClassicParams.
                    ScoreManager.Instance.currentClassicStat.TotalMoney *= 2;
                    if (OnGotOBj != null)
                    {
                        Instantiate(OnGotOBj);
                    }
                    PlaySound();
                    EndGame();
                }
            }
            else
            {
                AndroidHelper.Instance.Toast(Localization.Get("NO_ADD_AVAILABLE"));
                EndGame();
            }
        }
        else
        {
            AndroidHelper.Instance.Toast(Localization.Get("NOINTERNETACCESS"));
            EndGame();
        }
    }

    void PlaySound()
    {
        var audio = GetComponent<AudioSource>();
        if (audio != null)
        {
            // A new standalone object plays this object's clip in 2D at full volume, with an
            // AudioVolumeController added. It is not destroyed here.
            GameObject soundObject = new GameObject("Audio");
            AudioSource soundSource = soundObject.AddComponent<AudioSource>();
            soundSource.volume = 1f;
            soundSource.spatialBlend = 0f;
            soundSource.playOnAwake = false;
            soundSource.clip = audio.clip;
            soundObject.AddComponent<AudioVolumeController>();

            soundSource.Play();
        }

    }
}
