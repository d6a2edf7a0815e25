/*
 * Lets the player pick a classic-mode location. Each location button stores the chosen name in the
 * game manager, sets the location index to -1, shows one random loading tip, and then waits
 * TipTime seconds before loading the game scene asynchronously. The back button returns to the
 * classic mode scene. Two flags stop repeated taps from stacking tips or load coroutines.
 */
using System.Collections;
using UnityEngine;

public class ClassicLocationMenu : MonoBehaviour
{
    public UILabel cashLabel;
    public GameObject[] Tips;
    public float TipTime = 4f;
    private bool IsShowingTip, IsLoadingLevel;

    private void Awake()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        // The format adds thousands separators, so 1234567 becomes 1,234,567 under a culture that
        // uses commas.
        cashLabel.text = ScoreManager.Instance.userTotalClassicCash.ToString("#,0");
    }

    public void ForestButton()
    {
        GameManager.Instance.LocationName = "Forest";
        GameManager.Instance.locationIndex = -1;
        LoadLevel();
    }

    public void CityButton()
    {
        GameManager.Instance.LocationName = "City";
        GameManager.Instance.locationIndex = -1;
        LoadLevel();
    }

    public void DirtButton()
    {
        GameManager.Instance.LocationName = "Dirt";
        GameManager.Instance.locationIndex = -1;
        LoadLevel();
    }

    public void DesertButton()
    {
        GameManager.Instance.LocationName = "Desert";
        GameManager.Instance.locationIndex = -1;
        LoadLevel();
    }

    public void BeachButton()
    {
        GameManager.Instance.LocationName = "Beach";
        GameManager.Instance.locationIndex = -1;
        LoadLevel();
    }

    public void LoadLevel()
    {
        ShowRandomTip();
        StartCoroutine(LoadGamelevel());
    }

    public void BackButton()
    {
        LevelChange.LoadLevelAsync("ClassicGameMode", true, false);
    }

    IEnumerator LoadGamelevel()
    {
        if (!IsLoadingLevel)
        {
            IsLoadingLevel = true;
            // IsLoadingLevel is already set at this point, so if another load is in progress this
            // coroutine ends and any later taps also do nothing.
            if (LevelChange.isLoadingLevel) yield break;

            yield return new WaitForSeconds(TipTime);

            LevelChange.LoadLevelAsync("TestLevel", false, false);
        }        
    }

    void ShowRandomTip()
    {
        if (!IsShowingTip)
        {
            // Random.Range with integer bounds excludes the upper bound, so any index from 0 to
            // Tips.Length - 1 can be chosen.
            Tips[Random.Range(0, Tips.Length)].SetActive(true);
            IsShowingTip = true;
        }
    }
}
