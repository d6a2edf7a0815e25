/*
 * Drives the classic-mode garage screen. It builds the selected car in the scene from its CarData
 * (body, vinyl or paint, bodykit, spoiler, rims and brake disks), fills the labels, stat bars and
 * part cards, and writes the player's choices back into the shared userCarData. Almost every
 * method reads the car at CarsDataCollection.Instance.userSelectedIndex, so the usual path is to
 * change that index and then call CreateFullCar, which ends in UpdateUI and rebuilds every card
 * list. The spawned car and its parts live in private fields, and CreateBodykit must run before
 * CreateRims and CreateDisks because those find the wheel dummies under the bodykit's instance
 * name. Part cards call back into the Set...ToCurrentCar methods, which only change owned cars,
 * while ShowTempCarPart and RevertTemp preview a part without that check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClassicGarageMenu : MonoBehaviour
{
    #region Variables & constructors

    public UILabel CarBrandLabel, CarModelLabel, CarPriceLabel, UserTotalCashLabel;
    public GameObject GameMoneySign, TomanSign;

    public UISprite CarLogoSprite;

    // Performance Bars
    public UIProgressBar MaxTopSpeedProgress;
    /// <summary>
    /// Each stat has a Max bar, for the fully upgraded value, and a Current bar, for the player's
    /// upgrade level; UpdateCarSpec fills both.
    /// </summary>
    public UIProgressBar CurrentTopSpeedProgress;
    public UIProgressBar MaxAccelerationProgress;
    public UIProgressBar CurrentAccelerationProgress;
    public UIProgressBar MaxBrakeProgress;
    public UIProgressBar CurrentBrakeProgress;
    public UIProgressBar MaxHandlingProgress;
    public UIProgressBar CurrentHandlingProgress;
    public UIProgressBar MaxNitroProgress;
    public UIProgressBar CurrentNitroProgress;

    //Buttons
    public UIButton nextCarButton, previousCarButton;

    public GameObject GoButton;
    /// <summary>
    /// LockMessage tells the player how many earlier cars must still be bought; BuyButton shows
    /// only for cars that are not owned.
    /// </summary>
    public GameObject BuyButton, LockMessage;

    public GameObject bottomTabs;
    public TweenPosition SideMenu;
    public TweenPosition ButtomMenu;

    /// <summary>
    /// These are the instances spawned for the displayed car. CreateCarMainObject, CreateBodykit
    /// and CreateSpoiler destroy the previous instance before making a new one, so each field holds
    /// at most one live object.
    /// </summary>
    private GameObject CurrentCarObject, CurrentSpoilerObject, CurrentBodykitObject;
    /// <summary>
    /// Four wheels in the order front-left, front-right, rear-left, rear-right, matching the
    /// RimsDummyFL/FR/RL/RR lookups in CreateRims and CreateDisks.
    /// </summary>
    private GameObject[] CurrentRims = new GameObject[4];
    private GameObject[] CurrentDisks = new GameObject[4];
    /// <summary>
    /// Parents for the generated cards. Each needs a UIGrid component, because the builders set
    /// repositionNow on it after filling.
    /// </summary>
    public Transform ColorsParetObject, VinlysParentObject, BodyKitsParentObject, SpoilersParentObject, RimsParentObject;
    /// <summary>
    /// Thumbnails for the "no vinyl" and "no spoiler" cards, whose index is -1.
    /// </summary>
    public Texture2D emptyVinly, emptySpoiler;

    public GameObject TabBlockerObj;
    public GameObject ColorCardPrefab, LandscapeCardPrefab;
    public Material BodyMaterial;
    public AudioClip RaceButtonSound;
    public GameObject[] ExtraLifeObjects;
    public UISlider SuspensionSlider;//0.26f-1f
    /// <summary>
    /// Lower end of the slider's visible range. Slider values from this up to 1 map linearly onto a
    /// stored suspension value of 0 to 1.
    /// </summary>
    public float MinSuspensionShowValue = 0.26f;
    public PopUp LoadingPanel;

    /// <summary>
    /// Objects that SetStateInBuy hides while the buy view is active.
    /// </summary>
    public GameObject[] HideInBuyObjects;
    /// <summary>
    /// Set from outside before this menu starts. Start then selects the car with this name and
    /// clears the field, so later visits use the normal path.
    /// </summary>
    public static string giveCar;
    #endregion

    void OnDestroy()
    {
        // Frees assets that are no longer referenced once the garage and its spawned cars are
        // gone.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Part kinds used by the landscape cards and by ShowTempCarPart and RevertTemp to decide which
    /// userCarData index to swap.
    /// </summary>
    public enum Type
    {
        BodyKit,
        Vinyl,
        Rim,
        Spoiler
    }

    #region Data Bindding

    /// <summary>
    /// Update whole UI data for active/ready-to-use car
    /// </summary>
    public void UpdateUI()
    {
        // Refreshes every label and card list from the selected car and locks the customisation
        // tabs for cars the player does not own. CreateFullCar calls it after each rebuild.
        CarData currentCarObj = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        UserTotalCashLabel.text = ScoreManager.Instance.userTotalClassicCash.ToString("#,0");
        UpdateCarInfo();
        UpdateCarSpec();
        CreateVinlysButtons();
        CreateBodyKitButtons();
        CreateSpoilerButtons();
        CreateRimsButtons();
        CreateColorButtons();

        // ExtraHelthInEndLess is a comma-separated list of prefab names. The extra-life controls
        // show only when the current car's prefab name is on it exactly.
        bool showExtraHealthToggle = ClassicSpecialItems.ExtraHelthInEndLess.Split(",".ToCharArray()).Contains(currentCarObj.MainObjectPrefab.name);
        foreach (GameObject extraLifeObject in ExtraLifeObjects)
            extraLifeObject.SetActive(showExtraHealthToggle);

        var BuyState = currentCarObj.userCarData.IsUserBought;
        // For an unowned car the bottom menu is tweened closed, and TabBlockerObj covers it so it
        // cannot be reopened.
        if (!BuyState)
            ButtomMenu.PlayReverse(); //disable the menu 
        TabBlockerObj.SetActive(!BuyState); //Show the Blocker staus for the menu

        //set the menu items state
        var buttomItems = bottomTabs.GetComponentsInChildren<UIToggle>();
        foreach (var item in buttomItems)
        {
            // Only toggles in group 1 are locked. Their colliders are turned off so they take no
            // clicks, and their active sprite is made fully transparent. An owned car's toggle
            // that is currently on gets full opacity back.
            if (item.@group == 1)
            {
                item.GetComponent<Collider>().enabled = BuyState;

                if (!BuyState)
                    item.activeSprite.color = new Color(item.activeSprite.color.r, item.activeSprite.color.g, item.activeSprite.color.b, 0);
                else if (BuyState && item.value)
                    item.activeSprite.color = new Color(item.activeSprite.color.r, item.activeSprite.color.g, item.activeSprite.color.b, 1);
            }
        }
    }

    /// <summary>
    /// Event will invoke on sushpension slider on change value.
    /// </summary>
    public void OnSuspensionSliderChange()
    {
        // The slider is clamped so it can never show less than MinSuspensionShowValue. The clamped
        // value is converted and written both to the spawned car's visual effect and to the saved
        // userCarData, so the next rebuild keeps it.
        SuspensionSlider.value = Mathf.Clamp(SuspensionSlider.value, MinSuspensionShowValue, 1);
        float realValue = GetRealSusValue(SuspensionSlider.value);
        this.CurrentCarObject.GetComponent<CarMotionVisualEffect>().SuspensionDistancePersent = realValue;
        CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.SuspensionDistancePercent = realValue;
    }

    /// <summary>
    /// A New Math method will call to convert suspension slider value to actual suspension display
    /// </summary>
    /// <param name="showValue">value on UI/slider</param>
    /// <returns>actual value considering limitations</returns>
    private float GetRealSusValue(float showValue)
    {
        // Maps the slider's range from MinSuspensionShowValue to 1 onto 0 to 1. For example, with
        // the minimum at 0.26, a slider value of 0.63 gives (0.63 − 0.26) / 0.74 = 0.5.
        return (showValue - MinSuspensionShowValue) / (1 - MinSuspensionShowValue);
    }
    /// <summary>
    /// A New Math method will call to convert actual suspension value into slider value considering limitations
    /// /// </summary>
    /// <param name="realValue">actual value to display</param>
    /// <returns>slider value</returns>
    private float GetSusShowValue(float realValue)
    {
        // Inverse of GetRealSusValue: a stored 0.5 gives 0.5 × 0.74 + 0.26 = 0.63 on the slider,
        // and 0 gives the minimum 0.26.
        return realValue * (1 - MinSuspensionShowValue) + MinSuspensionShowValue;
    }

    /// <summary>
    /// Update car info labels and buttons for current car
    /// </summary>
    private void UpdateCarInfo()
    {
        // Fills the name, logo and price labels, then decides the state of the Go and Buy buttons
        // and of the lock message from how many earlier cars the player owns.
        CarData currentCarObj = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        CarBrandLabel.text = currentCarObj.CarBrandName;
        CarModelLabel.text = currentCarObj.CarModelName;
        // In the International region a car can opt out of showing its logo sprite.
        if (CarsDataCollection.Region == ZenvoTor.Region.International && currentCarObj.HideUILogoInInternational)
        {
            this.CarLogoSprite.enabled = false;
        }
        else
        {
            this.CarLogoSprite.enabled = true;
            CarLogoSprite.spriteName = currentCarObj.CarLogoName;
        }

        CarPriceLabel.text = currentCarObj.Price.ToString("#,0");
        GameMoneySign.SetActive((currentCarObj.PayType == CarData.PriceType.GameMoney));
        TomanSign.SetActive(currentCarObj.PayType == CarData.PriceType.RealMoney);
        // Real-money cars ignore CarData.Price and show the discounted price from ShopPrices,
        // looked up by the car prefab's name.
        if (currentCarObj.PayType == CarData.PriceType.RealMoney)
            CarPriceLabel.text = ShopPrices.PriceList["Classic"]["CarPack"][currentCarObj.MainObjectPrefab.name].PriceAfterDiscount.ToString("#,0");

        GoButton.SetActive(currentCarObj.userCarData.IsUserBought);
        // Counts owned cars with an index below the selected one. Example: selected index 3, cars
        // 0 to 2 with one of them owned, and numberOfNeededPreviousCars 2 gives boughtCounter 1.
        // The lock message then shows, the buy button is disabled and the message reports 1 more
        // car.
        int boughtCounter = 0;
        for (int i = 0; i < CarsDataCollection.Instance.userSelectedIndex; i++)
        {
            if (CarsDataCollection.Instance.CarsData[i].userCarData.IsUserBought) boughtCounter++;
        }
        LockMessage.SetActive(!currentCarObj.userCarData.IsUserBought && CarsDataCollection.Instance.userSelectedIndex > 0 && boughtCounter < currentCarObj.numberOfNeededPreviousCars);
        BuyButton.SetActive(!currentCarObj.userCarData.IsUserBought);
        // The buy button is enabled only for an unowned car past index 0 whose requirement is met,
        // so at index 0 it stays disabled.
        BuyButton.GetComponent<UIButton>().isEnabled = !currentCarObj.userCarData.IsUserBought && (CarsDataCollection.Instance.userSelectedIndex > 0 && boughtCounter >= currentCarObj.numberOfNeededPreviousCars);
        BuyButton.GetComponent<UIButton>().defaultColor = (currentCarObj.PayType == CarData.PriceType.GameMoney) ? Color.red : new Color(0.003f, 0.662f, 0.756f);
        LockMessage.GetComponent<UILabel>().text = string.Format(Localization.Get("NEEDPREVIOUSECAR"), " " + (currentCarObj.numberOfNeededPreviousCars - boughtCounter), Localization.Get("PLURAL"));
    }

    /// <summary>
    /// Create active car object with its vinyl, bodykit, spoiler, rims and colors
    /// Methods will call on each car switching and data changing such as color, or vinyl, or something.
    /// </summary>
    private void CreateFullCar()
    {
        // Rebuilds the selected car from scratch and then the whole UI. It also copies the car's
        // score multiplier into ScoreManager, so the multiplier follows whichever car is on
        // display.
        ScoreManager.Instance.ScoreMultiplier = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].ScoreMultiplier;
        var current = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        // Order matters: the main object must exist before the bodykit and spoiler are parented
        // under its Body child. CreateBodykit in turn spawns the rims and disks.
        this.CreateCarMainObject(current, BodyMaterial);
        this.CreateBodykit(current);
        this.CreateSpoiler(current);

        // This pass runs on the whole car after all parts are attached, so region-hidden objects
        // inside the parts are removed too.
        this.DestroyInternationalObjects(this.CurrentCarObject.transform);

        UpdateUI();
        DynamicResource<GameObject>.UnloadUnusedAssets();
    }


    /// <summary>
    /// Builds a car for a given CarData rather than the selected one, forcing a synchronous vinyl
    /// load or the first colour. It does not refresh the UI, and it replaces the menu's current
    /// car, so the displayed car is destroyed.
    /// </summary>
    public GameObject CreateFullCar(CarData data, bool MultiplayerCall = false)
    {

        var car = this.CreateCarMainObject(data, this.BodyMaterial, true);
        this.CreateBodykit(data);
        this.CreateSpoiler(data);
        this.DestroyInternationalObjects(car.transform);
        return car;
    }

    /// <summary>
    /// Builds an opponent car without touching the player's displayed car. The tracking fields are
    /// cleared first, so the create methods below find nothing to destroy, and the player's car and
    /// parts stay in the scene.
    /// </summary>
    public GameObject CreateOpponentFullCar(CarData data, bool MultiplayerCall = false)
    {
        this.CurrentCarObject = null;
        this.CurrentBodykitObject = null;
        this.CurrentSpoilerObject = null;
        this.CurrentDisks = new GameObject[4];
        this.CurrentRims = new GameObject[4];

        // The opponent is painted on a copy of the body material, so its colour or vinyl does not
        // change the player's car, which shares BodyMaterial.
        Material opponentMaterial = new Material(BodyMaterial);

        // Passing false for CleanUpVinylCache keeps the player's cached vinyl textures while the
        // opponent's vinyl is loaded.
        var car = this.CreateCarMainObject(data, opponentMaterial, false, false);
        this.CreateBodykit(data);
        this.CreateSpoiler(data);
        this.DestroyInternationalObjects(car.transform);

        // The prefab's renderers still use the shared BodyMaterial, so they are switched to the
        // opponent's copy after all parts exist, which covers the bodykit and spoiler renderers as
        // well.
        ChangeCarSharedMaterial(car, BodyMaterial, opponentMaterial);
        return car;
    }

    /// <summary>
    /// Spawns the car prefab and sets up the given body material with either a vinyl texture or a
    /// flat colour. The parameter shadows the BodyMaterial field, so opponents can pass a copy.
    /// </summary>
    private GameObject CreateCarMainObject(CarData data, Material BodyMaterial,bool ForceFirstColor=false, bool CleanUpVinylCache=true)
    {
        // Stops a running colour fade so it cannot overwrite the colour set below. The fade was
        // started by name, so it has to be stopped by name.
        StopCoroutine("LerpColor");

        // DestroyImmediate removes the old car at once rather than at the end of the frame, so
        // lookups later in the same rebuild no longer see it.
        if (CurrentCarObject != null)
            DestroyImmediate(CurrentCarObject.gameObject);

        CurrentCarObject = Instantiate(data.MainObjectPrefab.Load());

        // VinlyIndex −1 means painted with no vinyl, and any other value indexes SupportedVinlys.
        if (data.userCarData.VinlyIndex != -1)
        {
            if (!ForceFirstColor)
            {
                // The async path clears the texture and shows the loading panel. The callback
                // installs the texture and closes the panel once loading finishes.
                BodyMaterial.mainTexture = null;
                if (this.LoadingPanel != null)
                    this.LoadingPanel.Show();
                data.SupportedVinlys[data.userCarData.VinlyIndex].GetUseTextureAsync(delegate (Texture2D tex)
                {
                    BodyMaterial.mainTexture = tex;
                    if (this.LoadingPanel != null)
                        this.LoadingPanel.Close();
                },CleanUpVinylCache);
            }
            else
            {
                BodyMaterial.mainTexture = data.SupportedVinlys[data.userCarData.VinlyIndex].GetUseTexture(true);
            }
            // Set to white, so the previous paint colour does not tint the vinyl texture.
            BodyMaterial.color = Color.white;
        }
        else
        {
            // With no vinyl, any vinyl load still in progress is stopped, so a late callback
            // cannot put a texture back on a painted car.
            CarVinyData.StopLoadings();
            if (this.LoadingPanel != null)
                this.LoadingPanel.Close();
            BodyMaterial.mainTexture = null;
            if (ForceFirstColor)
            {
                BodyMaterial.color = data.Colors[0];
            }
            else
            {
                // The stored paint colour is kept as an int and converted back here.
                // ForceFirstColor uses the car's first palette colour instead.
                BodyMaterial.color = MathHelper.IntToColor(data.userCarData.Color);
            }
            if(CleanUpVinylCache)
            {
                CarVinyData.CleanUp();
            }
        }
        
        CurrentCarObject.transform.position = Vector3.zero;
        CurrentCarObject.transform.rotation = Quaternion.identity;
        CurrentCarObject.transform.localScale = Vector3.one;

        // The showroom car starts asleep, so physics does not move it until something wakes it.
        CurrentCarObject.GetComponent<Rigidbody>().Sleep();

        return this.CurrentCarObject;
    }

    /// <summary>
    /// Replaces the bodykit and then always rebuilds the rims and disks, because their dummy
    /// lookups go through the bodykit's instance name.
    /// </summary>
    private void CreateBodykit(CarData data)
    {
        if (CurrentBodykitObject != null)
            Destroy(CurrentBodykitObject.gameObject);

        // BodyKitIndex must be a valid index into SupportedBodyKit; there is no "none" value for
        // bodykits.
        CurrentBodykitObject = Instantiate((GameObject)data.SupportedBodyKit[data.userCarData.BodyKitIndex].Prefab);

        // The path relies on the car prefab having a child named Body; it is looked up under this
        // car itself, so another car of the same name is never picked instead.
        CurrentBodykitObject.transform.parent = CurrentCarObject.transform.Find("Body");
        CurrentBodykitObject.transform.localPosition = Vector3.zero;
        CurrentBodykitObject.transform.localRotation = Quaternion.identity;
        
        DestroyInternationalObjects(this.CurrentBodykitObject.transform);

        CreateRims(data);
    }

    /// <summary>
    /// Swaps the shared material only on renderers that currently use FromMat; renderers with other
    /// materials are left alone.
    /// </summary>
    private void ChangeCarSharedMaterial(GameObject Car,Material FromMat,Material TargetMat)
    {
        var renders = Car.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renders.Length; i++)
        {
            if (renders[i].sharedMaterial == FromMat)
                renders[i].sharedMaterial = TargetMat;
        }
    }

    /// <summary>
    /// Replaces the spoiler, or only removes it when SpoilerIndex is −1, which the "no spoiler"
    /// card sends.
    /// </summary>
    private void CreateSpoiler(CarData data)
    {
        if (CurrentSpoilerObject != null)
            Destroy(CurrentSpoilerObject.gameObject);

        // if user isnt using a spoiler returning
        if (data.userCarData.SpoilerIndex == -1)
            return;

        CurrentSpoilerObject = Instantiate((GameObject)data.SupportedSpoilers[data.userCarData.SpoilerIndex].Prefab);

        CurrentSpoilerObject.transform.parent = CurrentCarObject.transform.Find("Body");
        // The prefab must contain Body/SpoilerDummy. The spoiler takes that dummy's world position
        // but the Body's rotation.
        CurrentSpoilerObject.transform.position = CurrentCarObject.transform.Find("Body/SpoilerDummy").position;
        CurrentSpoilerObject.transform.localRotation = Quaternion.identity;

        CurrentSpoilerObject.name = "spoiler"; // to avoid (clone)
    }

    private void CreateRims(CarData data)
    {
        // Spawns one rim instance per corner from the selected rim prefab, registers them with the
        // WheelsRotator, and restores the saved suspension.
        CarMotionVisualEffect visualEffect = CurrentCarObject.GetComponent<CarMotionVisualEffect>();
        // Suspension is held at the mid value 0.5 while the wheels are placed from the dummies.
        // The saved value is applied only after all four rims and the disks exist.
        visualEffect.SuspensionDistancePersent = 0.5f;
        WheelsRotator carWheelControl = CurrentCarObject.GetComponent<WheelsRotator>();
        carWheelControl.wheels.Clear();

        // The four rims are always created together, so a non-null first entry means all four
        // exist.
        if (CurrentRims[0] != null)
        {
            Destroy(CurrentRims[0].gameObject);
            Destroy(CurrentRims[1].gameObject);
            Destroy(CurrentRims[2].gameObject);
            Destroy(CurrentRims[3].gameObject);
        }

        DynamicGameObject rimsobj = data.SupportedRims[data.userCarData.RimIndex].Prefab;

        CurrentRims[0] = Instantiate((GameObject)rimsobj);
        CurrentRims[0].transform.parent = CurrentCarObject.transform;
        CurrentRims[0].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyFL").position;
        // Left-side rims are turned 180° about Y so their face points outward. The right-side rims
        // keep the prefab's rotation.
        CurrentRims[0].transform.eulerAngles = new Vector3(0, 180, 0);

        CurrentRims[1] = Instantiate((GameObject)rimsobj);
        CurrentRims[1].transform.parent = CurrentCarObject.transform;
        CurrentRims[1].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyFR").position;

        CurrentRims[2] = Instantiate((GameObject)rimsobj);
        CurrentRims[2].transform.parent = CurrentCarObject.transform;
        CurrentRims[2].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyRL").position;
        CurrentRims[2].transform.eulerAngles = new Vector3(0, 180, 0);

        CurrentRims[3] = Instantiate((GameObject)rimsobj);
        CurrentRims[3].transform.parent = CurrentCarObject.transform;
        CurrentRims[3].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyRR").position;

        // WheelsRotator receives the rims in FL, FR, RL, RR order. The list was cleared above, so
        // it never holds the rims of a previous build.
        for (int i = 0; i < CurrentRims.Length; i++)
        {
            carWheelControl.wheels.Add(CurrentRims[i].transform);
            CurrentRims[i].name = "ring";
        }
        CreateDisks(data);
        visualEffect.SuspensionDistancePersent = data.userCarData.SuspensionDistancePercent;
        if (SuspensionSlider != null)
        {
            // The slider is moved to match the car, so the UI shows the saved suspension after
            // every rebuild.
            SuspensionSlider.value = GetSusShowValue(visualEffect.SuspensionDistancePersent);
        }
    }

    private void CreateDisks(CarData data)
    {
        // Removes the previous disks. New ones are spawned only if the car defines a
        // BrakeDiskPrefab.
        if (CurrentDisks[0] != null)
        {
            Destroy(CurrentDisks[0].gameObject);
            Destroy(CurrentDisks[1].gameObject);
            Destroy(CurrentDisks[2].gameObject);
            Destroy(CurrentDisks[3].gameObject);
        }

        if (data.BrakeDiskPrefab != null)
        {
            GameObject diskobj = data.BrakeDiskPrefab;

            CurrentDisks[0] = Instantiate(diskobj);
            CurrentDisks[0].transform.parent = CurrentCarObject.transform;
            CurrentDisks[0].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyFL").position;
            // Each corner gets its own fixed local rotation so the disk faces correctly on its
            // side of the car.
            CurrentDisks[0].transform.localEulerAngles = new Vector3(0f, 0f, 180f);

            CurrentDisks[1] = Instantiate(diskobj);
            CurrentDisks[1].transform.parent = CurrentCarObject.transform;
            CurrentDisks[1].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyFR").position;
            CurrentDisks[1].transform.localEulerAngles = new Vector3(180f, 180f, 180f);

            CurrentDisks[2] = Instantiate(diskobj);
            CurrentDisks[2].transform.parent = CurrentCarObject.transform;
            CurrentDisks[2].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyRL").position;
            CurrentDisks[2].transform.localEulerAngles = new Vector3(0f, 180f, 0f);

            CurrentDisks[3] = Instantiate(diskobj);
            CurrentDisks[3].transform.parent = CurrentCarObject.transform;
            CurrentDisks[3].transform.position = CurrentCarObject.transform.Find("Body/" + CurrentBodykitObject.name + "/RimsDummyRR").position;
            CurrentDisks[3].transform.localEulerAngles = new Vector3(180f, 0f, 0f);

            for (int i = 0; i < CurrentDisks.Length; i++)
            {
                CurrentDisks[i].name = "disk"; // to avoid (clone)
            }
        }
    }

    /// <summary>
    /// Destroy GOs which its name contains "HideInternational" if user region is internation
    /// </summary>
    /// <param name="parent"></param>
    void DestroyInternationalObjects(Transform parent)
    {
        // Outside the International region nothing is removed.
        if (CarsDataCollection.Region != ZenvoTor.Region.International)
            return;

        // Depth first: children are visited before the parent is checked, and any object whose
        // name contains "hideinternational" in any letter case is destroyed along with its
        // subtree.
        foreach (Transform child in parent)
            this.DestroyInternationalObjects(child);

        if (parent.name.ToLower().Contains("hideinternational"))
            Destroy(parent.gameObject);
    }

    /// <summary>
    /// Update car performance bars and values considering related car data object
    /// </summary>
    private void UpdateCarSpec()
    {
        // Draws the stat bars and also pushes the upgraded stats into the scene's CarMove, so the
        // garage car reflects the player's upgrades.
        CarData current = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        // FindObjectOfType returns the first CarMove in the scene.
        CarMove carMove = FindObjectOfType<CarMove>();
        // Fixed Numbers

        MaxTopSpeedProgress.value = current.MaxTopSpeed / 250; // Just to scale it from 0 to 1
        // Acceleration is inverted, so a smaller value fills more of the bar: 6.25 gives (31.25 −
        // 6.25) / 31.25 = 0.8, and 31.25 gives an empty bar.
        MaxAccelerationProgress.value = ((31.25f) - current.MaxAcceleration) / (31.25f); // Just to scale it from 0 to 1
        MaxBrakeProgress.value = current.MaxBraking / 225; // Just to scale it from 0 to 1
        MaxHandlingProgress.value = current.MaxHandling / 87.5f; // Just to scale it from 0 to 1
        MaxNitroProgress.value = current.MaxNitroPower / 1.625f; // Just to scale it from 0 to 1

        // Current Numbers

        float curtopspeed = ((current.MaxTopSpeed - current.BaseTopSpeed) * current.userCarData.CurrentTopSpeedLevel) / current.MaxTopSpeedLevel + current.BaseTopSpeed;
        // Each current stat is interpolated linearly by upgrade level. Example: base 100, max 200,
        // level 2 of 4 gives (100 × 2) / 4 + 100 = 150; level 0 gives the base, and the top level
        // gives the max.
        float curacceleration = ((current.MaxAcceleration - current.BaseAcceleration) * current.userCarData.CurrentAccelerationLevel) / current.MaxAccelerationLevel + current.BaseAcceleration;
        float curbrakingForce = ((current.MaxBraking - current.BaseBraking) * current.userCarData.CurrentBrakingLevel) / current.MaxBrakingLevel + current.BaseBraking;
        float curhandling = ((current.MaxHandling - current.BaseHandling) * current.userCarData.CurrentHandlingLevel) / current.maxHandlingLevel + current.BaseHandling;
        float curnitropower = ((current.MaxNitroPower - current.BaseNitroPower) * current.userCarData.CurrntNitroLevel) / current.MaxNitroLevel + current.BaseNitroPower;

        // Setting Values
        CurrentTopSpeedProgress.value = MathHelper.ToNewRange(curtopspeed, current.BaseTopSpeed, current.MaxTopSpeed, 1f / current.MaxTopSpeedLevel, MaxTopSpeedProgress.value);
        // The helper gets the stat's base-to-max span, one level's share (1 / level count) and the
        // Max bar's fill, so each Current bar is drawn against its Max bar.
        carMove.maxSpeed = curtopspeed;

        CurrentAccelerationProgress.value = MathHelper.ToNewRange(curacceleration, current.BaseAcceleration, current.MaxAcceleration, 1f / current.MaxAccelerationLevel, MaxAccelerationProgress.value);
        carMove.acceleration = curacceleration;

        CurrentBrakeProgress.value = MathHelper.ToNewRange(curbrakingForce, current.BaseBraking, current.MaxBraking, 1f / current.MaxBrakingLevel, MaxBrakeProgress.value);
        carMove.BrakeReduceSpeed = curbrakingForce;

        CurrentHandlingProgress.value = MathHelper.ToNewRange(curhandling, current.BaseHandling, current.MaxHandling, 1f / current.maxHandlingLevel, MaxHandlingProgress.value);
        carMove.steerSpeed = curhandling;

        CurrentNitroProgress.value = MathHelper.ToNewRange(curnitropower, current.BaseNitroPower, current.MaxNitroPower, 1f / current.MaxNitroLevel, MaxNitroProgress.value);
        carMove.nitroPower = curnitropower;

        // Upgrade cards are refreshed after the new stats are computed, so they read the current
        // levels.
        foreach (var item in FindObjectsOfType<UpgradeCardLogics>())
        {
            item.UpdateInfo();
        }

        // Awake is called again by hand after the fields change, so CarMove picks up the new
        // values.
        carMove.Awake();
    }

    #endregion

    #region Cars Manipulators
    /// <summary>
    /// A smooth color changer to be could be Lerped between two color values
    /// </summary>
    /// <param name="targetColor"></param>
    /// <returns>IEnumerator</returns>
    private IEnumerator LerpColor(Color targetColor)
    {
        // Clears any vinyl texture and rebuilds the vinyl cards, so the "no vinyl" card shows as
        // selected, because SetColorToCurrentCar has already set VinlyIndex to −1.
        BodyMaterial.mainTexture = null;
        CreateVinlysButtons();
        float inter = 0f;
        // Lerps from the current colour by a growing factor each frame. The factor rises by 4.5
        // per second, so the fade lasts about 0.22 s, and the exact target is set at the end.
        while (inter <1)
        {
            BodyMaterial.color = Color.Lerp(BodyMaterial.color, targetColor,inter);
            inter += Time.deltaTime*4.5f;
            yield return null;
        }
        BodyMaterial.color = targetColor;
    }

    /// <summary>
    /// If current using car data is brought already sets that its color values into current body color
    /// </summary>
    /// <param name="color">Desired color</param>
    public void SetColorToCurrentCar(Color color)
    {
        // Ignored for unowned cars. For owned ones it drops the vinyl, stores the colour as an
        // int, and fades the paint to it.
        CarData currentCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        if (currentCar.userCarData.IsUserBought)
        {
            currentCar.userCarData.VinlyIndex = -1;
            currentCar.userCarData.Color = MathHelper.ColorToInt(color);
            // A vinyl still loading is stopped so its late callback cannot put the texture back.
            CarVinyData.StopLoadings();
            if (this.LoadingPanel != null)
                this.LoadingPanel.Close();
            StopCoroutine("LerpColor");
            // Started by name, so the StopCoroutine("LerpColor") calls here and in
            // CreateCarMainObject can cancel an earlier fade.
            StartCoroutine("LerpColor", color);
        }
    }

    /// <summary>
    /// If current using car data is brought already sets this bodykit into current body car
    /// </summary>
    /// <param name="index">Bodykit secretive code in its base data</param>
    public void SetBodykitToCurrentCar(int index)
    {
        // Only owned cars change. CreateBodykit also rebuilds the rims and disks, because they
        // hang off the bodykit's dummies.
        CarData currentCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        if (currentCar.userCarData.IsUserBought)
        {
            currentCar.userCarData.BodyKitIndex = index;
            CreateBodykit(currentCar);
        }
    }

    /// <summary>
    /// If current using car data is brought already sets this spoiler into current body car
    /// </summary>
    /// <param name="index">Spoiler secretive code in its base data</param>
    public void SetSpoilerToCurrentCar(int index)
    {
        // Only owned cars change. An index of −1 removes the spoiler.
        CarData currentCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        if (currentCar.userCarData.IsUserBought)
        {
            currentCar.userCarData.SpoilerIndex = index;
            CreateSpoiler(currentCar);
        }
    }

    /// <summary>
    /// If current using car data is brought already sets a vinyl into current body car
    /// </summary>
    /// <param name="index">Vinyl secretive code in its base data</param>
    public void SetVinlyToCurrentCar(int index)
    {
        // BoughtVinlys is a comma-separated list of vinyl indices, and empty entries are dropped,
        // so an empty string means none are owned.
        CarData currentCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
        List<string> BoughtVinlyList = new List<string>(currentCar.userCarData.BoughtVinlys.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
        if (currentCar.userCarData.IsUserBought)
        {
            // A vinyl applies only if it was bought, or if it is −1, which means no vinyl. The car
            // is rebuilt in full because the vinyl lives on the body material set up in
            // CreateCarMainObject.
            if (BoughtVinlyList.Contains(index.ToString()) || index == -1)
            {
                currentCar.userCarData.VinlyIndex = index;
                CreateFullCar();
            }
        }
    }

    /// <summary>
    /// If current using car data is brought already sets these rims into current body car
    /// </summary>
    /// <param name="index">Rim secretive code in its base data</param>
    public void SetRimsToCurrentCar(int index)
    {
        // Only owned cars change. Unlike the bodykit, this rebuilds only the rims and disks and
        // keeps the existing bodykit instance.
        CarData currentCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        if (currentCar.userCarData.IsUserBought)
        {
            currentCar.userCarData.RimIndex = index;
            CreateRims(currentCar);
        }
    }
    #endregion

    #region Race Button Related Functions

    /// <summary>
    /// Loads appropriate level and creates car for it
    /// </summary>
    public void RaceButton()
    {
        // Stores the car's display name, applies the player's items to the spawned car and plays
        // the button sound on a separate new object, then opens the scene for the current game
        // mode.
        GameManager.Instance.UserFullCarName = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].CarBrandName + " " + CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].CarModelName;
        ClassicItemManager.Instance.ApplyAvailableItems(CurrentCarObject);


        if(RaceButtonSound != null)
        {
            var sndObject = new GameObject();
            sndObject.AddComponent<PlaySoundAndDestroy>().PlaySound(RaceButtonSound);
        }
        
        MeshCombiner.ResolveGameObject(CurrentCarObject);

        // Career loads nothing here. Drag does not load a scene either; LoadDragLevel only keeps
        // this menu and the car data alive across scene changes.
        switch (GameManager.Instance.gameMode)
        {
            case GameMode.Classic:
                LevelChange.LoadLevelAsync("ClassicGameMode", true, false);
                break;
            case GameMode.Career:
                break;
            case GameMode.KnockOut:
                LevelChange.LoadLevelAsync("KnockoutLeagueSelector", true, false);
                break;
            case GameMode.FriendPlay:
                LevelChange.LoadLevelAsync("TestLevel", true, false);
                break;
            case GameMode.Drag:
                LoadDragLevel();
                break;
        }
    }

    /// <summary>
    /// Does nothig more then Showing the buy new car popup!
    /// </summary>
    public void BuyCarButton()
    {
        // Only opens the popup; the purchase itself is not handled in this class.
        BuyNewCarPopup.Instance.Show();
    }

    /// <summary>
    /// Select the car named in giveCar
    /// </summary>
    public void selectCarByName()
    {        
        // Selects the car named by giveCar and rebuilds it. Start calls this before clearing
        // giveCar.
        CarsDataCollection.Instance.selectCarByName(giveCar);
        CreateFullCar();
        UpdateNextAndPreviousCarButtonStatus();    
    }

    /// <summary>
    /// If NextCar button clicked sets the next car data as current one
    /// </summary>
    public void NextCarButton()
    {
        // Nothing is rebuilt when SelectNextCar returns false.
        if (CarsDataCollection.Instance.SelectNextCar())
        {
            CreateFullCar();
            UpdateNextAndPreviousCarButtonStatus();
        }
    }

    /// <summary>
    ///  If Previous Car button clicked sets the previous car data as current one
    /// </summary>
    public void PreviousCarButton()
    {
        if (CarsDataCollection.Instance.SelectPreviousCar())
        {
            CreateFullCar();
            UpdateNextAndPreviousCarButtonStatus();
        }
    }

    /// <summary>
    /// Update NExt and Previous Buttons state
    /// </summary>
    public void UpdateNextAndPreviousCarButtonStatus()
    {
        // Colliders follow the enabled flag, so a disabled arrow also takes no clicks.
        previousCarButton.isEnabled = CarsDataCollection.Instance.IsPreviousCarAvailable();
        previousCarButton.GetComponent<Collider>().enabled = previousCarButton.isEnabled;
        nextCarButton.isEnabled = CarsDataCollection.Instance.IsNextCarAvailable();
        nextCarButton.GetComponent<Collider>().enabled = nextCarButton.isEnabled;
    }

    /// <summary>
    /// Loads the previous level for the current game mode
    /// </summary>
    public void BackButton()
    {
        // Each mode returns to its own scene; every mode other than KnockOut and FriendPlay
        // returns to GameMode.
        if (GameManager.Instance.gameMode == GameMode.KnockOut)
        {
            LevelChange.LoadLevelAsync("KnockoutModeSelect", true, false);
        }
        else if (GameManager.Instance.gameMode == GameMode.FriendPlay)
        {
            LevelChange.LoadLevelAsync("ChallengeLevel", true, false);
        }
        else
        {
            LevelChange.LoadLevelAsync("GameMode", true, false);
        }
    }

    /// <summary>
    /// The shop scene is loaded additively on top of the garage, and not while a level change is in
    /// progress.
    /// </summary>
    public void ShopButton()
    {
        if (LevelChange.isLoadingLevel == false)
        {
            Application.LoadLevelAdditiveAsync("ClassicShop");
        }
    }

    /// <summary>
    /// Same as ShopButton, but first tells the shop to open its Credits menu.
    /// </summary>
    public void ShopCoinButton()
    {
        if (!LevelChange.isLoadingLevel)
        {
            ClassicShopMenu.ExpectedMenu = ClassicShopMenu.Menus.Credits;
            Application.LoadLevelAdditiveAsync("ClassicShop");
        }
    }

    /// <summary>
    /// Hides HideInBuyObjects works with "Go & buy" switch/change
    /// </summary>
    /// <param name="value">True will hide unneeded object and False will show them</param>
    public void SetStateInBuy(bool value)
    {
        // True hides every listed object and false shows them again.
        foreach (var item in HideInBuyObjects)
            item.gameObject.SetActive(!value);
    }

    /// <summary>
    /// Index saved by ShowTempCarPart so RevertTemp can restore it. A single slot is shared by all
    /// part types.
    /// </summary>
    private int TempCarPartIndex = -1;

    /// <summary>
    /// Show Temp Car Part without setting them into inventory or db  and reset it on back
    /// </summary>
    /// <param name="type">Type of part to be shown</param>
    /// <param name="index">Index of part to be shown </param>
    public void ShowTempCarPart(Type type,int index)
    {
        // Saves the current index for this part type, writes the preview index into userCarData
        // and rebuilds the car. There is no ownership check. Call RevertTemp with the same type
        // before previewing another part, or the saved index is replaced.
        switch (type)
        {
            case Type.BodyKit:
                TempCarPartIndex=CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.BodyKitIndex;
                CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.BodyKitIndex = index;
                break;
            case Type.Rim:
                TempCarPartIndex = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.RimIndex;
                CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.RimIndex = index;
                break;
            case Type.Spoiler:
                TempCarPartIndex = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.SpoilerIndex;
                CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.SpoilerIndex = index;
                break;
            case Type.Vinyl:
                TempCarPartIndex = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.VinlyIndex;
                CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.VinlyIndex = index;
                break;
            default:
                throw new System.NotImplementedException();
        }
        CreateFullCar();
    }

    /// <summary>
    /// Revert Taw-changed part
    /// </summary>
    /// <param name="type">Part type to be reverted</param>
    public void RevertTemp(Type type)
    {
        // Reapplies the saved index through ShowTempCarPart, which in turn saves the index that
        // was being previewed.
        ShowTempCarPart(type, TempCarPartIndex);
    }

    /// <summary>
    /// Create Color preview buttons
    /// </summary>
    public void CreateColorButtons()
    {
        // Clears the old colour cards and makes one per palette colour. Each card gets this menu
        // so it can call SetColorToCurrentCar.
        CarData CurrentUsingCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop.
        for (int i = 0; i < ColorsParetObject.childCount; i++)
            Destroy(ColorsParetObject.GetChild(i).gameObject);

        for (int i = 0; i < CurrentUsingCar.Colors.Length; i++)
        {
            GameObject colorCard = Instantiate(ColorCardPrefab);
            colorCard.transform.parent = ColorsParetObject;
            colorCard.transform.localScale = Vector3.one;
            colorCard.GetComponent<UISprite>().color = CurrentUsingCar.Colors[i];
            colorCard.GetComponent<ColorButton>().menu = this;
        }
        this.ColorsParetObject.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Create Vinlys buttons for user to be apply
    /// </summary>
    public void CreateVinlysButtons()
    {
        //Button Group
        var buttonList = new List<UIToggle>();

        // Rebuilds the vinyl cards: a "no vinyl" card with index −1, then one per supported vinyl.
        // Cards for vinyls that are not bought show a price.
        CarData CurrentUsingCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        for (int k = 0; k < VinlysParentObject.childCount; k++)
            Destroy(VinlysParentObject.GetChild(k).gameObject);

        List<string> BoughtVinlyList = new List<string>(CurrentUsingCar.userCarData.BoughtVinlys.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

        // Create NuLL vinyl Button
        GameObject cardObject = Instantiate(LandscapeCardPrefab);
        // The "no vinyl" card is free and has no price label. Clicking it sends −1 to
        // SetVinlyToCurrentCar.
        cardObject.transform.parent = VinlysParentObject;
        cardObject.transform.localScale = Vector3.one;
        buttonList.Add(cardObject.GetComponent<UIToggle>());
        LandScapeCardLogic cardLogic = cardObject.GetComponent<LandScapeCardLogic>();
        cardLogic.ClickLisener += SetVinlyToCurrentCar;
        cardLogic.Menu = this;
        cardLogic.type = Type.Vinyl;
        cardLogic.myIndex = -1;
        cardLogic.mainTexture.mainTexture = emptyVinly;
        cardLogic.PriceLabel.gameObject.SetActive(false);

        // Vinyl cards keep the SupportedVinlys order. Unlike bodykits, spoilers and rims, they are
        // not sorted by Order.
        foreach (CarVinyData vinly in CurrentUsingCar.SupportedVinlys)
        {
            cardObject = Instantiate(LandscapeCardPrefab);
            cardObject.transform.parent = VinlysParentObject;
            cardObject.transform.localScale = Vector3.one;
            cardLogic = cardObject.GetComponent<LandScapeCardLogic>();
            cardLogic.ClickLisener += SetVinlyToCurrentCar;
            cardLogic.Menu = this;
            cardLogic.type = Type.Vinyl;
            // The card stores its position in SupportedVinlys, which is the same index kept in
            // VinlyIndex and in the bought list.
            cardLogic.myIndex = CurrentUsingCar.SupportedVinlys.IndexOf(vinly);
            cardLogic.mainTexture.mainTexture = vinly.ThumbTexture;
            buttonList.Add(cardObject.GetComponent<UIToggle>());

            if (BoughtVinlyList.Contains(cardLogic.myIndex.ToString()))
            {
                cardLogic.PriceLabel.gameObject.SetActive(false);
            }
            else
            {
                cardLogic.PriceLabel.gameObject.SetActive(true);
                cardLogic.PriceLabel.text = (vinly.Price).ToString();
                // An unbought card also receives, through ReflectionHelper, the name of the
                // user-data field that holds the bought list, along with a title.
                cardLogic.ItemCollectionName = ReflectionHelper.GetVariableName(() => CurrentUsingCar.userCarData.BoughtVinlys);
                cardLogic.Titel = "Vinly";
            }
        }

        // Turns on the card whose index matches the car's current vinyl; −1 selects the "no vinyl"
        // card.
        foreach (var item in buttonList)
        {
            var card = item.GetComponent<LandScapeCardLogic>();
            if (card.myIndex == CurrentUsingCar.userCarData.VinlyIndex)
                item.value = true;
        }

        VinlysParentObject.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Create Body kits buttons for user to be apply
    /// </summary>
    public void CreateBodyKitButtons()
    {
        //Button Group
        var buttonList = new List<UIToggle>();

        // Rebuilds the bodykit cards in sorted order. Each card still carries its index into the
        // unsorted SupportedBodyKit list.
        CarData CurrentUsingCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        for (int k = 0; k < BodyKitsParentObject.childCount; k++)
            Destroy(BodyKitsParentObject.GetChild(k).gameObject);

        List<string> BoughtBodyKitList = new List<string>(CurrentUsingCar.userCarData.BoughtBodyKit.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));


        var bodyKitsList = new List<CarPartData>(CurrentUsingCar.SupportedBodyKit);
        // Sorts by Order first and then by original position. Example: Order 1 at index 3 scores
        // 103 and Order 0 at index 5 scores 5, so the second comes first. This tie-break holds
        // while a list has fewer than 100 entries.
        bodyKitsList.Sort((CarPartData a, CarPartData b)=> { 
            
            return (a.Order*100 + CurrentUsingCar.SupportedBodyKit.IndexOf(a)) - (b.Order*100 + CurrentUsingCar.SupportedBodyKit.IndexOf(b)); 
        
        });

        foreach (CarPartData bodyKit in bodyKitsList)
        {
            GameObject cardObject = Instantiate(LandscapeCardPrefab);
            cardObject.transform.parent = BodyKitsParentObject;
            cardObject.transform.localScale = Vector3.one;
            LandScapeCardLogic cardLogic = cardObject.GetComponent<LandScapeCardLogic>();
            cardLogic.ClickLisener += SetBodykitToCurrentCar;
            cardLogic.Menu = this;
            cardLogic.type = Type.BodyKit;
            // The index comes from the unsorted list, because BodyKitIndex and the bought list use
            // positions in SupportedBodyKit.
            cardLogic.myIndex = CurrentUsingCar.SupportedBodyKit.IndexOf(bodyKit);
            cardLogic.mainTexture.mainTexture = bodyKit.ThumbTexture;
            buttonList.Add(cardObject.GetComponent<UIToggle>());

            if (BoughtBodyKitList.Contains(cardLogic.myIndex.ToString()))
            {
                cardLogic.PriceLabel.gameObject.SetActive(false);
            }
            else
            {
                cardLogic.PriceLabel.gameObject.SetActive(true);
                cardLogic.PriceLabel.text = (bodyKit.Price).ToString();
                cardLogic.ItemCollectionName = ReflectionHelper.GetVariableName(() => CurrentUsingCar.userCarData.BoughtBodyKit);
                cardLogic.Titel = "Bodykit";
            }
        }

        foreach (var item in buttonList)
        {
            var card = item.GetComponent<LandScapeCardLogic>();
            if (card.myIndex == CurrentUsingCar.userCarData.BodyKitIndex)
                item.value = true;
        }

        BodyKitsParentObject.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Create Spoilers buttons for user to be apply
    /// </summary>
    public void CreateSpoilerButtons()
    {
        //Button Group
        var buttonList = new List<UIToggle>();

        // Same pattern as the vinyl cards: a "no spoiler" card with index −1 comes first, then the
        // spoilers sorted like the bodykits.
        CarData CurrentUsingCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        for (int k = 0; k < SpoilersParentObject.childCount; k++)
            Destroy(SpoilersParentObject.GetChild(k).gameObject);

        List<string> BoughtSpoilerList = new List<string>(CurrentUsingCar.userCarData.BoughtSpoilers.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

        // Create NuLL spoiler Button
        GameObject cardObject = Instantiate(LandscapeCardPrefab);
        // The empty spoiler card is free. It sends −1, which CreateSpoiler treats as removing the
        // spoiler.
        cardObject.transform.parent = SpoilersParentObject;
        cardObject.transform.localScale = Vector3.one;
        buttonList.Add(cardObject.GetComponent<UIToggle>());
        LandScapeCardLogic cardLogic = cardObject.GetComponent<LandScapeCardLogic>();
        cardLogic.ClickLisener += SetSpoilerToCurrentCar;
        cardLogic.Menu = this;
        cardLogic.type = Type.Spoiler;
        cardLogic.myIndex = -1;
        cardLogic.mainTexture.mainTexture = emptySpoiler;
        cardLogic.PriceLabel.gameObject.SetActive(false);

        // The copy is sorted, so SupportedSpoilers keeps its order and IndexOf still returns the
        // stored index.
        var spoilerList = new List<CarPartData>(CurrentUsingCar.SupportedSpoilers);
        spoilerList.Sort((CarPartData a, CarPartData b) =>
        {

            return (a.Order * 100 + CurrentUsingCar.SupportedSpoilers.IndexOf(a)) - (b.Order * 100 + CurrentUsingCar.SupportedSpoilers.IndexOf(b));

        });

        foreach (CarPartData spoiler in spoilerList)
        {
            cardObject = Instantiate(LandscapeCardPrefab);
            cardObject.transform.parent = SpoilersParentObject;
            cardObject.transform.localScale = Vector3.one;
            cardLogic = cardObject.GetComponent<LandScapeCardLogic>();
            cardLogic.ClickLisener += SetSpoilerToCurrentCar;
            cardLogic.Menu = this;
            cardLogic.type = Type.Spoiler;
            cardLogic.myIndex = CurrentUsingCar.SupportedSpoilers.IndexOf(spoiler);
            cardLogic.mainTexture.mainTexture = spoiler.ThumbTexture;
            buttonList.Add(cardObject.GetComponent<UIToggle>());

            if (BoughtSpoilerList.Contains(cardLogic.myIndex.ToString()))
            {
                cardLogic.PriceLabel.gameObject.SetActive(false);
            }
            else
            {
                cardLogic.PriceLabel.gameObject.SetActive(true);
                cardLogic.PriceLabel.text = (spoiler.Price).ToString();
                cardLogic.ItemCollectionName = ReflectionHelper.GetVariableName(() => CurrentUsingCar.userCarData.BoughtSpoilers);
                cardLogic.Titel = "SPOILER";
            }
        }

        foreach (var item in buttonList)
        {
            var card = item.GetComponent<LandScapeCardLogic>();
            if (card.myIndex == CurrentUsingCar.userCarData.SpoilerIndex)
                item.value = true;
        }

        SpoilersParentObject.GetComponent<UIGrid>().repositionNow = true;
    }


    /// <summary>
    /// Create Rims buttons for user to be apply
    /// </summary>
    public void CreateRimsButtons()
    {
        //Button Group
        var buttonList = new List<UIToggle>();

        // Rims have no "none" card; every card is a real rim from SupportedRims, sorted by Order
        // and then by original position.
        CarData CurrentUsingCar = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];

        for (int k = 0; k < RimsParentObject.childCount; k++)
            Destroy(RimsParentObject.GetChild(k).gameObject);

        List<string> BoughtRimList = new List<string>(CurrentUsingCar.userCarData.BoughtRims.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

        var rimList = new List<CarPartData>(CurrentUsingCar.SupportedRims);
        rimList.Sort((CarPartData a, CarPartData b) =>
        {

            return (a.Order * 100 + CurrentUsingCar.SupportedRims.IndexOf(a)) - (b.Order * 100 + CurrentUsingCar.SupportedRims.IndexOf(b));

        });

        foreach (CarPartData rims in rimList)
        {
            var cardObject = Instantiate(LandscapeCardPrefab);
            cardObject.transform.parent = RimsParentObject;
            cardObject.transform.localScale = Vector3.one;
            var cardLogic = cardObject.GetComponent<LandScapeCardLogic>();
            cardLogic.ClickLisener += SetRimsToCurrentCar;
            cardLogic.Menu = this;
            cardLogic.type = Type.Rim;
            // Cards call SetRimsToCurrentCar with this index into SupportedRims.
            cardLogic.myIndex = CurrentUsingCar.SupportedRims.IndexOf(rims);
            cardLogic.mainTexture.mainTexture = rims.ThumbTexture;
            buttonList.Add(cardObject.GetComponent<UIToggle>());

            if (BoughtRimList.Contains(cardLogic.myIndex.ToString()))
            {
                cardLogic.PriceLabel.gameObject.SetActive(false);
            }
            else
            {
                cardLogic.PriceLabel.gameObject.SetActive(true);
                cardLogic.PriceLabel.text = (rims.Price).ToString();
                cardLogic.ItemCollectionName = ReflectionHelper.GetVariableName(() => CurrentUsingCar.userCarData.BoughtRims);
                cardLogic.Titel = "RING";
            }
        }

        foreach (var item in buttonList)
        {
            var card = item.GetComponent<LandScapeCardLogic>();
            if (card.myIndex == CurrentUsingCar.userCarData.RimIndex)
                item.value = true;
        }

        RimsParentObject.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Just to reset scroll panels in car shop
    /// after waiting two frames so the layout is updated
    /// </summary>
    /// <returns></returns>
    private IEnumerator ResetScrolls()
    {
        // Two end-of-frame waits let the grids apply their pending reposition before the scroll
        // views are reset to their start position.
        yield return new WaitForEndOfFrame();//for update the rest of layout
        yield return new WaitForEndOfFrame();//for update the rest of layout
        foreach (var item in this.GetComponentsInChildren<UIScrollView>())
        {
            item.ResetPosition();
        }
    }

    /// <summary>
    /// Public caller of previous one
    /// </summary>
    public void ResetScrollViews()
    {
        // A coroutine must be started from a component, so buttons call this wrapper.
        this.StartCoroutine(ResetScrolls());
    }

    /// <summary>
    /// Keeps this menu and the cars data alive across scenes for the drag race
    /// </summary>
    private void LoadDragLevel()
    {
        // Marks this menu and CarsDataCollection to survive scene loads until one of the listed
        // scenes loads. The spawned car is not a child of this object, so clearing the children
        // leaves it in place.
        DontDestroyMe dontDestroy = gameObject.AddComponent<DontDestroyMe>();
        dontDestroy.DestroyInScenes = new List<string>() { "GameMode", "MainMenu", "ClassicGarage" };

        TransformHelper.ClearChildren(gameObject.transform);
        dontDestroy = CarsDataCollection.Instance.gameObject.AddComponent<DontDestroyMe>();
        dontDestroy.DestroyInScenes = new List<string>() { "GameMode", "MainMenu", "ClassicGarage" };

        
    }

    #endregion

    #region Unity Calls

    /// <summary>
    /// Unity Awake
    /// </summary>
    void Awake()
    {
        // Colour cards are built in Awake, before Start builds the car and calls UpdateUI, which
        // rebuilds them again.
        this.CreateColorButtons();
        UserTotalCashLabel.text = ScoreManager.Instance.userTotalClassicCash.ToString("0,0");
    }

    /// <summary>
    /// Unity start
    /// </summary>
    void Start()
    {
        // A pending giveCar takes priority over the stored selection, and it is cleared afterwards
        // so it applies only once.
        if (giveCar != null)
        {        
            selectCarByName();                      
            giveCar = null;
        }
        else
        {
            CreateFullCar();
            UpdateNextAndPreviousCarButtonStatus();
        }
        
    }

    /// <summary>
    /// Unity fixed update
    /// </summary>
    void FixedUpdate()
    {
        // Any touch or mouse press that is not over the UI closes the side and bottom menus. It is
        // checked every physics step while the input is held.
        if (!UICamera.Raycast(Input.mousePosition)) // Check if touch/click was not in GUI
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                if (this.SideMenu != null)
                {
                    this.SideMenu.PlayReverse(); //disable the menu 
                    // The side menu's toggle is turned off too, so its button does not stay in the
                    // open state.
                    this.SideMenu.GetComponentInChildren<UIToggle>().value = false;//reset the state of menu's button
                }
                this.ButtomMenu.PlayReverse(); //disable the menu 
            }
        }
    }

    #endregion
}
