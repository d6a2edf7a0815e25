/*
 * Shows one career wave card. SetData stores the star counts and unlock state, then the card is
 * locked if needed, its stars are lit and its wave number is written. Clicking an enabled card
 * copies that wave's settings from the scene's CareerJobs into GameManager, sets up enemies and
 * loads the career garage.
 */
using UnityEngine;

public class CopLevelCard : MonoBehaviour {

    public int WaveIndex;

    public GameObject LockObj;
    public UILabel LockLabel;

    public UILabel WaveNumLabel;

    int Stars;
    int WholeStars;
    public int MinStarsToUnlock;
    public GameObject[] StarObjects;

    bool PreviousLevelPassed;


    public void SetData (int ThisStars, int WholeStars, bool PreviousLevelPassed)
    {
        Stars = ThisStars;
        this.WholeStars = WholeStars;
        this.PreviousLevelPassed = PreviousLevelPassed;

        HandleShowing();
    }

	/// <summary>
	/// A missing previous pass is checked first, so its message wins over the star minimum. Nothing
	/// here hides LockObj or re-enables the button.
	/// </summary>
	void HandleShowing ()
    {
        if(!PreviousLevelPassed)
        {
             LockLabel.text = Localization.dictionary["DONEPREVIOUS"][Localization.languageIndex];

            LockObj.SetActive(true);
            
            GetComponent<UIButton>().isEnabled = false;
        }
        else if(WholeStars < MinStarsToUnlock)
        {
            string format = Localization.dictionary["MIN_STAR"][Localization.languageIndex];
            // For example, with MinStarsToUnlock 8 and 5 stars in total, the MIN_STAR format
            // receives 8.
            LockLabel.text = string.Format(format, MinStarsToUnlock);

            LockObj.SetActive(true);
            
            GetComponent<UIButton>().isEnabled = false;
        }

        // Stars must not exceed StarObjects.Length, and stars are only switched on, never off.
        for (int i = 0; i < Stars; i++)
        {
            StarObjects[i].SetActive(true);
        }

        string formatNum = Localization.dictionary["WAVE_NUMBER"][Localization.languageIndex];
        // Waves are shown one-based: WaveIndex 0 prints 1.
        WaveNumLabel.text = string.Format(formatNum, WaveIndex + 1);
    }

    void OnClick ()
    {
        if(!GetComponent<UIButton>().isEnabled)
        return;

        GameManager.Instance.gameMode = GameMode.Career;
        CareerJobs jobs = FindObjectOfType<CareerJobs>();
        GameManager.Instance.IsTowWayGame = jobs.datas[WaveIndex].IsToWay;
        GameManager.Instance.careerState.TrafficDensity = jobs.datas[WaveIndex].TrafficPerTrack;
        GameManager.Instance.careerState.HostageLevel = jobs.datas[WaveIndex].HostageLevel;
        GameManager.Instance.LocationName = jobs.datas[WaveIndex].LocationName;
        GameManager.Instance.locationIndex = -1;
        GameManager.Instance.CareerModeWaveIndex = WaveIndex;
        jobs.SetUpEnemies();

        LevelChange.LoadLevelAsync("CareerGarage", true);
    }

}
