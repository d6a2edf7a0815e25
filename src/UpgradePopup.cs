/*
 * Confirmation dialog for buying one stat upgrade on the selected car. Show fills in the title,
 * icon and price, copies the current bar from the garage menu, computes a preview bar for the next
 * level, and opens with its tweens replayed. YesButton reads the price back from the label and
 * checks it against the player's cash. When the cash is short it hands off to the not-enough-money
 * popup; otherwise it charges the price, raises the chosen level and asks the garage menu to
 * refresh. A static Instance holds the first popup that wakes.
 */
using UnityEngine;

public class UpgradePopup : MonoBehaviour
{
    public UILabel titleLabel;
    public UISprite iconSprite;
    public UILabel priceLabel;

    public UIProgressBar currentProgress;
    public UIProgressBar upgradeProgress;

    public AudioClip SuccessfulSound;
    UpgardeType currentType;

    public static UpgradePopup Instance { get; private set; }


    private void Awake()
    {

        if (Instance == null)
            Instance = this;
        else
        {
            // Destroy(this) removes only this component, not its GameObject, which Close then
            // hides.
            Destroy(this);
            Debug.LogWarning("There are tow or more UpgradePopup");
        }

        // The popup starts hidden, and only Show activates it.
        Close();


    }

    public void YesButton()
    {
        // The price is kept only as the label text written by Show, so it is parsed back from the
        // label here and again for the withdrawal.
        if (ScoreManager.Instance.userTotalClassicCash < float.Parse(priceLabel.text))
        {
            Close();
            // Searches for the popup anywhere under this object's root.
            transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
            return;
        }


        // The car is looked up by userSelectedIndex at purchase time, not remembered from Show.
        UserCarData userCarData = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData;

        // The money is withdrawn before the level is raised.
        ScoreManager.Instance.ClassicCashWithdrawing(float.Parse(priceLabel.text));


        switch (currentType)
        {
            case UpgardeType.topSpeed:
                userCarData.CurrentTopSpeedLevel++;
                break;
            case UpgardeType.Acceleration:
                userCarData.CurrentAccelerationLevel++;
                break;
            case UpgardeType.brake:
                userCarData.CurrentBrakingLevel++;
                break;
            case UpgardeType.handling:
                userCarData.CurrentHandlingLevel++;
                break;
            case UpgardeType.nitro:
                userCarData.CurrntNitroLevel++;
                break;
        }
        if (SuccessfulSound != null)
        {
            // Plays at the world origin.
            AudioSource.PlayClipAtPoint(SuccessfulSound, Vector3.zero);
        }

        // Refreshes the garage bars so they show the new level.
        FindObjectOfType<ClassicGarageMenu>().UpdateUI();

        Close();

    }

    public void NoButton()
    {
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }




    public void Show(UpgardeType type, float price)
    {
        priceLabel.text = price.ToString();
        currentType = type;
        ClassicGarageMenu garageMenu = FindObjectOfType<ClassicGarageMenu>();
        CarData carData = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        switch (type)
        {
            case UpgardeType.topSpeed:
                iconSprite.spriteName = "icon-turbo";
                SetLocalizationKey("TOPSPEED");
                currentProgress.value = garageMenu.CurrentTopSpeedProgress.value;
                // Stat value for the next level: the base plus (level + 1) / maxLevel of the
                // base-to-max span. Example: base 200, max 300, max level 5 and current level 1
                // give 200 + 0.4 × 100 = 240.
                float upgradedTopSpeed = ((carData.userCarData.CurrentTopSpeedLevel + 1f) / carData.MaxTopSpeedLevel) * ((carData.MaxTopSpeed - carData.BaseTopSpeed)) + carData.BaseTopSpeed;
                // ToNewRange receives the stat with its base..max range, plus 1/maxLevel and the
                // garage's max bar value, and returns the preview bar's value.
                upgradeProgress.value = MathHelper.ToNewRange(upgradedTopSpeed, carData.BaseTopSpeed, carData.MaxTopSpeed, 1f / carData.MaxTopSpeedLevel, garageMenu.MaxTopSpeedProgress.value);
                break;

            // Uses the same formula as top speed, with the acceleration fields. The braking,
            // handling and nitro cases repeat it with their own fields.
            case UpgardeType.Acceleration:
                iconSprite.spriteName = "icon-gearbox";
                SetLocalizationKey("ACCELERATOR");
                currentProgress.value = garageMenu.CurrentAccelerationProgress.value;
                float upgradedAcceleration = ((carData.userCarData.CurrentAccelerationLevel + 1f) / carData.MaxAccelerationLevel) * ((carData.MaxAcceleration - carData.BaseAcceleration)) + carData.BaseAcceleration;
                upgradeProgress.value = MathHelper.ToNewRange(upgradedAcceleration, carData.BaseAcceleration, carData.MaxAcceleration, 1f / carData.MaxAccelerationLevel, garageMenu.MaxAccelerationProgress.value);
                break;
            case UpgardeType.brake:
                iconSprite.spriteName = "icon-brake";
                SetLocalizationKey("BRAKE");
                currentProgress.value = garageMenu.CurrentBrakeProgress.value;
                float upgradedBraking = ((carData.userCarData.CurrentBrakingLevel + 1f) / carData.MaxBrakingLevel) * ((carData.MaxBraking - carData.BaseBraking)) + carData.BaseBraking;
                upgradeProgress.value = MathHelper.ToNewRange(upgradedBraking, carData.BaseBraking, carData.MaxBraking, 1f / carData.MaxBrakingLevel, garageMenu.MaxBrakeProgress.value);
                break;

            case UpgardeType.handling:
                iconSprite.spriteName = "icon-handling";
                SetLocalizationKey("HANDLING");
                currentProgress.value = garageMenu.CurrentHandlingProgress.value;
                float upgradedHandling = ((carData.userCarData.CurrentHandlingLevel + 1f) / carData.maxHandlingLevel) * ((carData.MaxHandling - carData.BaseHandling)) + carData.BaseHandling;
                upgradeProgress.value = MathHelper.ToNewRange(upgradedHandling, carData.BaseHandling, carData.MaxHandling, 1f / carData.maxHandlingLevel, garageMenu.MaxHandlingProgress.value);
                break;

            case UpgardeType.nitro:
                iconSprite.spriteName = "icon-n2o";
                SetLocalizationKey("NITROPOWER");
                currentProgress.value = garageMenu.CurrentNitroProgress.value;
                float upgradedNitro = ((carData.userCarData.CurrntNitroLevel + 1f) / carData.MaxNitroLevel) * ((carData.MaxNitroPower - carData.BaseNitroPower)) + carData.BaseNitroPower;
                upgradeProgress.value = MathHelper.ToNewRange(upgradedNitro, carData.BaseNitroPower, carData.MaxNitroPower, 1f / carData.MaxNitroLevel, garageMenu.MaxNitroProgress.value);
                break;
        }
        gameObject.SetActive(true);
        // Every tweener under the popup is rewound to its start and played forward, so the opening
        // animation runs on each Show.
        UITweener[] childTweeners = gameObject.GetComponentsInChildren<UITweener>();
        foreach (var tweener in childTweeners)
        {
            tweener.tweenFactor = 0;
            tweener.PlayForward();
        }

    }


    private void SetLocalizationKey(string key)
    {
        // The title label must carry a UILocalize. Setting its key and calling OnLocalize updates
        // the title right away.
        UILocalize localize = titleLabel.GetComponent<UILocalize>();
        localize.key = key;
        localize.OnLocalize();
    }
}
