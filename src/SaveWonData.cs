/*
 * Records which of a career wave's three goals were met, pays credit for them and counts the award
 * up on screen. Start loads the per-mode wave file, marks each met goal, saves the file and passes
 * the entries to Achievements. HandleCredit then prices new and repeated goals, adds them to the
 * saved money and sets the count-up speed that Update animates.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CareerSaveDataElement{
    public bool TaskDone;
    public bool Health;
    public bool Time;
}

[System.Serializable]
public class CareerSaveData{
	public CareerSaveDataElement[] Elements;
}

public class SaveWonData : MonoBehaviour, IEzSaver {
    public UILabel CreditGotLabel;
    public UILabel CreditTotalLabel;
    public UISprite IconSpr;

    private int index;
    private string PathPrefix;
    private CareerSaveData data;
    private int TotalCredit;
    private float counter;

    private float Speed = 40;
    private string CopIcon = "cop-money";
    private string WantedIcon = "diamond";

    void Start () {
        // Time scale 1 keeps Update's deltaTime-driven count-up running.
        Time.timeScale = 1;

        index = GameManager.Instance.CareerModeWaveIndex;

        string fileName = "CopData";
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted) {
            fileName = "WantedData";
        }

        data = EzSaverExtension.ReadFromFile <CareerSaveData> (this, fileName + ".data");
        // Read data without Elements is replaced by twenty empty entries, so the wave index must
        // be under 20.
        if (data.Elements == null) {
            data = GetDefaultData();
        }

        CareerSaveDataElement currentData = data.Elements[index];
        // A met goal counts as new the first time its flag is set and as a repeat afterwards;
        // repeats pay half.
        int newStarsCount = 0, repeatCount = 0;

        // If task is done, ok
        if (CareerModeStats.Instance.GetStat(0)) {
            // This sound plays only when the task goal is met; Update stops it when the count-up
            // reaches the total.
            GetComponent<AudioSource>().Play();
            if (!currentData.TaskDone) {
                currentData.TaskDone = true;
                newStarsCount++;
            } else {
                repeatCount++;
            }

            OnWon();
        }

        // if time dont over
        if (CareerModeStats.Instance.GetStat(1)) {
            if (!currentData.Time) {
                currentData.Time =true;
                newStarsCount++;
            } else {
                repeatCount++;
            }
        }

        // if wanted list is empty
        if (CareerModeStats.Instance.GetStat(2)) {
            if (!currentData.Health) {
                currentData.Health=true;
                newStarsCount++;
            } else {
                repeatCount++;
            }
        }

        // save it
        data.Elements[index] = currentData;
        EzSaverExtension.WriteToFile(this, data, fileName + ".data", false);

        // Check for achievements
        if (Achievements.Instance != null) {
            Achievements.Instance.OnCareerLevelComplete(data.Elements);
        }

        HandleCredit(newStarsCount, repeatCount);
        HandleIcon();
    }

    CareerSaveData GetDefaultData () {
        CareerSaveData defaults = new CareerSaveData();

        defaults.Elements = new CareerSaveDataElement[20];
        for (int i = 0; i < defaults.Elements.Length; i++) {
            defaults.Elements[i] = new CareerSaveDataElement();
        }

        return defaults;
    }

	/// <summary>
	/// Credit per goal by wave: indexes 0-4 pay 150, 5-9 pay 300, 10-14 pay 500, and 15 or more pay
	/// 1000.
	/// </summary>
	float GetWaveCredit (int index) {
		if (index < 5) {
			return 150;
		} else if (index < 10) {
			return 300;
		} else if (index < 15) {
			return 500;
		} else {
			return 1000;
		}
	}

    private void HandleCredit (int newStars, int repeatStars) {
        int perStar = (int)GetWaveCredit(GameManager.Instance.CareerModeWaveIndex);
        // Repeats are halved and truncated: on wave 7, two new goals and one repeat give 2*300 +
        // 150 = 750.
        TotalCredit = newStars * perStar + (int)(.5f * repeatStars * perStar);

        CreditGotLabel.text = TotalCredit.ToString();

		// load data
        BaseCareerItemsData itemsData;
        // Money is kept in a separate file per mode, and the same branch below writes it back with
        // the matching type.
        if (GameManager.Instance.careerGameMode == CareerGameMode.police) {
            string dataFile = PathPrefix + "CopCareerData.data";
            itemsData = EzSaverExtension.ReadFromFile<CopItemsData>(this, dataFile);
        } else {
            string dataFile = PathPrefix + "WantedCareerData.data";
            itemsData = EzSaverExtension.ReadFromFile<WantedItemsData>(this, dataFile);
        }

        // increase credit
        itemsData.Money = itemsData.Money + TotalCredit;
        
		CreditTotalLabel.text = itemsData.Money.ToString();

		// save
		if (GameManager.Instance.careerGameMode == CareerGameMode.police) {
			string dataFile = PathPrefix + "CopCareerData.data";
			EzSaverExtension.WriteToFile(this, itemsData as CopItemsData, dataFile, false);
		} else {
			string dataFile = PathPrefix + "WantedCareerData.data";
			EzSaverExtension.WriteToFile(this, itemsData as WantedItemsData, dataFile, false);
		}

        // The count-up then takes about three seconds whatever the total; a total of 0 gives speed
        // 0, and the label stays at 0.
        Speed = TotalCredit / 3.0f;
    }

    void HandleIcon () {
        if (GameManager.Instance.careerGameMode == CareerGameMode.police) {
            IconSpr.spriteName = CopIcon;
        } else {
            IconSpr.spriteName = WantedIcon;
        }
    }

	void OnWon() {
		if (UnityAnalyticsIntegration.UnityInstance != null) {
			UnityAnalyticsIntegration.UnityInstance.ReportCareerProgress ();
		}
	}

	void Update () {
        counter = Mathf.MoveTowards(counter, TotalCredit, Speed * Time.deltaTime);
        // Compares the truncated counter, so the sound stops as soon as the counter's whole part
        // reaches the total.
        if ((int)counter == TotalCredit) {
            GetComponent<AudioSource>().Stop();
        }
        CreditGotLabel.text = ((int)counter).ToString();
    }
}
