/*
 * Lets the player pick one of three knockout leagues, each with an entry price. The countdown
 * scene loads once the total classic cash covers the price; otherwise a not-enough-money popup
 * under the same root is shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class KnockoutLeagueSelectorMenu : MonoBehaviour
{
    public const float LeagueType1Price = 1000f;
    public const float LeagueType2Price = 2000f;
    public const float LeagueType3Price = 5000f;

    public void LeagueType1Button()
    {
        // The check is strict, so cash equal to the price is enough: with 2000 cash, leagues 1 and
        // 2 pass, but league 3 shows the popup.
        if (ScoreManager.Instance.userTotalClassicCash < LeagueType1Price)
        {
            transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
        }
        else
        {
            // The league is stored as a string that is later compared against "1", "2" and "3".
            GameManager.Instance.KnockoutLeagueType = "1";
            LevelChange.LoadLevelAsync("KnockoutLeagueCountdown");
        }
    }
    public void LeagueType2Button()
    {
        if (ScoreManager.Instance.userTotalClassicCash < LeagueType2Price)
        {
            transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
        }
        else
        {
            GameManager.Instance.KnockoutLeagueType = "2";
            LevelChange.LoadLevelAsync("KnockoutLeagueCountdown");
        }
    }
    public void LeagueType3Button()
    {
        if (ScoreManager.Instance.userTotalClassicCash < LeagueType3Price)
        {
            transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
        }
        else
        {
            GameManager.Instance.KnockoutLeagueType = "3";
            LevelChange.LoadLevelAsync("KnockoutLeagueCountdown");
        }
    }

    public void BackButton()
    {
        LevelChange.LoadLevelAsync("ClassicGarage");
    }
}
