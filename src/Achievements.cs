/*
 * Keeps the player's achievement progress as one AchivementUnit per NotificationType, stored in
 * AchivementsNEW.data and, when that file yields no state, converted from the older
 * one-bool-per-achievement file Achivements.data. Gameplay code reports progress through the
 * public counters and methods. Each check sets Got on an unearned tier, saves at once and calls
 * ShowNotify. ShowNotify fills the icon and label and re-enables the component, whose Update fades
 * the widget in, holds it for ShownDelay and fades it out before disabling itself. One
 * Achievements instance survives scene loads, and its Init must run before any check reads data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Soomla.Store;
using ZenvoTor;

/// <summary>
/// Saved form of all achievement progress. AchivementState must be non-null before the indexer is
/// used; Init makes sure of this by taking the migration path when the loaded object has none.
/// </summary>
[System.Serializable]
public class AchivementData
{
    /// <summary>
    /// Keyed by achievement type. Entries appear lazily through the indexer, so a type absent here
    /// counts as not earned.
    /// </summary>
    public Dictionary<Achievements.NotificationType, Achievements.AchivementUnit> AchivementState;

    /// <summary>
    /// Total traffic collisions in Classic mode across all sessions. Unlike the per-race counters
    /// on Achievements, it is saved and never reset in this file.
    /// </summary>
    public int AccidentsAmount;

    /// <summary>
    /// Returns the stored unit, or adds and returns a new one with every flag false. A lookup of a
    /// type never earned, such as CopPerfect after a migration, therefore grows the dictionary, and
    /// that entry is written on the next Save.
    /// </summary>
    public Achievements.AchivementUnit this[Achievements.NotificationType type] 
    {
        get
        {
            if (AchivementState.ContainsKey(type))
                return AchivementState[type];
            AchivementState.Add(type, new Achievements.AchivementUnit());
            return AchivementState[type];
        }
    }
}
/// <summary>
/// Old save format, read from Achivements.data only when the new file has no state. Every bool
/// field name must be a key of oldFieldTypes, and every other field must share its name with an
/// AchivementData field, or RecoverDataFromDeprecate throws.
/// </summary>
[System.Serializable]
public class AchivementDataDeprecate
{
    public bool Accidents_100;

    public bool CloseTakes_50;

    public bool CloseTakes_100;

    public bool CloseTakes_250;

    public bool CloseTakes_500;

    public bool Ziczac_3;

    public bool Ziczac_5;

    public bool Ziczac_7;

    public bool Ziczac_10;

    public bool Bought;

    public bool Gone30Km;

    public bool Gone50Km;

    public bool Gone85Km;

    public bool Gone100Km;

    public bool WantedAllLevelsPerfect;

    public bool CloseTakeCombo_30;

    public bool CloseTakeCombo_50;

    public bool CloseTakeCombo_100;

    public bool CloseTakeCombo_200;

    public bool TopSpeedHolded_20;

    public bool TopSpeedHolded_60;

    public bool TopSpeedHolded_100;

    public bool TopSpeedHolded_180;

    public bool NissanBought;

    public bool Speed250;

    public bool HighScore_100000;

    public bool HighScore_250000;

    public bool HighScore_500000;

    public bool HighScore_1000000;

    /// <summary>
    /// The one non-bool field; RecoverDataFromDeprecate copies it into the AchivementData field
    /// with the same name.
    /// </summary>
    public int AccidentsAmount;
}
public class Achievements:MonoBehaviour, IEzSaver
{
	/// <summary>
	/// Set by the first Achievements to run Start; TopSpeedMonitor checks it for null before
	/// calling in.
	/// </summary>
	public static Achievements Instance;
	/// <summary>
	/// Loaded in Init and written whole by each Save.
	/// </summary>
	public AchivementData data;

	/// <summary>
	/// ShownDelay is how many unscaled seconds a notification stays after ShowNotify before fading.
	/// FadeSpeed is the alpha change per second, so at 1 a full fade takes one second.
	/// </summary>
	public float ShownDelay = 6 , FadeSpeed = 1;
	/// <summary>
	/// Used by ShowNotify when a type has no entry in Icons or Keys, including when IconsKeyList
	/// was null and the dictionaries were never built.
	/// </summary>
	public string DefaultIcon, DefaultText;
	/// <summary>
	/// Inspector list that Init turns into the four lookup dictionaries; a type listed twice makes
	/// Dictionary.Add throw there.
	/// </summary>
	public KeyValue[] IconsKeyList;
	public GameObject UIObj;
	public UIWidget Container;
	public UILabel TextLabel;
	public UISprite IconSpr;

	[HideInInspector]
	public safeInt CloseTakeAmount = 0, ZicZacAmount = 0;
	[HideInInspector]
	public safeFloat TopSpeedHoldTime = 0f;
	[HideInInspector]
	public Dictionary<NotificationType, string> Icons, Keys, DescKeys;
	[HideInInspector]
	public Dictionary<NotificationType, ItemMaster.ItemComplex> RewardDic;

    /// <summary>
    /// CopPerfect has no entry in oldFieldTypes, so a migrated old save never carries it.
    /// </summary>
    public enum NotificationType
    {
        //triggered by buying stuff from market
        Buy, 
        //colliding with 100 traffic cars
        Accidents_100, 
        //closly takeovers
        CloseTakes_50, CloseTakes_100, CloseTakes_250, CloseTakes_500,
        //zic zac score
        ZicZac_3, ZicZac_5, ZicZac_7, ZicZac_10,
        //distance traveled
        Gone30Km, Gone50Km, Gone85Km, Gone100Km,
        //perfect career (wanted)
        WantedPerfect, 
        //close take combo 
        CloseTakeCombo_30, CloseTakeCombo_50, CloseTakeCombo_100, CloseTakeCombo_200,
        //holding top speed
        TopSpeedHolded_20, TopSpeedHolded_60, TopSpeedHolded_100, TopSpeedHolded_180, 
        //buying nissan
        NissanBought, 
        //speeding up to 250
        Speed250, 
        //high score achivements
        HighScore_100000, HighScore_250000, HighScore_500000, HighScore_1000000,
        //perfect career (cop)
        CopPerfect,
    };

    /// <summary>
    /// Progress for one achievement. The true, false and ! operators let a unit stand in a
    /// condition by its Got flag, and == or != against a bool also compares Got only.
    /// </summary>
    [System.Serializable]
    public class AchivementUnit
    {
        public bool Got;
        public bool Claimed;
        public bool SaveInGoogle;

        public AchivementUnit() { }

        /// <summary>
        /// Equality looks at Got and Claimed only; SaveInGoogle takes no part in it or in
        /// GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            AchivementUnit unit = obj as AchivementUnit;
            if (unit == null)
                return false;
            return this.Got == unit.Got && this.Claimed == unit.Claimed;
        }

        /// <summary>
        /// bool hashes are 1 for true and 0 for false. So Got true with Claimed false hashes to 1,
        /// and both true hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Got.GetHashCode() ^ this.Claimed.GetHashCode();
        }

        public static bool operator true(AchivementUnit unit)
        {
            return unit.Got;
        }

        public static bool operator false(AchivementUnit unit)
        {
            return !unit.Got;
        }

        /// <summary>
        /// Unlike operator true and false, this one accepts null and reports it as not earned.
        /// </summary>
        public static bool operator !(AchivementUnit unit)
        {
            if (unit == null)
                return true;
            return !unit.Got;
        }

        /// <summary>
        /// Compares Got only, so data[type] == false reads as not yet earned. The unit operand is
        /// dereferenced, so it must not be null.
        /// </summary>
        public static bool operator == (AchivementUnit unit1,bool value)
        {
            return unit1.Got == value;
        }

        public static bool operator !=(AchivementUnit unit1, bool value)
        {
            return !(unit1.Got == value);
        }
    };

    /// <summary>
    /// Maps each bool field name of AchivementDataDeprecate to its new type. Lookups are
    /// case-sensitive, so the old spelling Ziczac_3 must stay as written even though the enum uses
    /// ZicZac_3; Bought maps to Buy.
    /// </summary>
    Dictionary<string, NotificationType> oldFieldTypes = new Dictionary<string, NotificationType>()
    {
        {"Accidents_100", NotificationType.Accidents_100},
        {"CloseTakes_50",NotificationType.CloseTakes_50},
        {"CloseTakes_100",NotificationType.CloseTakes_100},
        {"CloseTakes_250",NotificationType.CloseTakes_250},
        {"CloseTakes_500",NotificationType.CloseTakes_500},
        {"Ziczac_3",NotificationType.ZicZac_3},
        {"Ziczac_5",NotificationType.ZicZac_5},
        {"Ziczac_7",NotificationType.ZicZac_7},
        {"Ziczac_10",NotificationType.ZicZac_10},
        {"Bought",NotificationType.Buy},
        {"Gone30Km",NotificationType.Gone30Km},
        {"Gone50Km",NotificationType.Gone50Km},
        {"Gone85Km",NotificationType.Gone85Km},
        {"Gone100Km",NotificationType.Gone100Km},
        {"WantedAllLevelsPerfect",NotificationType.WantedPerfect},
        {"CloseTakeCombo_30",NotificationType.CloseTakeCombo_30},
        {"CloseTakeCombo_50",NotificationType.CloseTakeCombo_50},
        {"CloseTakeCombo_100",NotificationType.CloseTakeCombo_100},
        {"CloseTakeCombo_200",NotificationType.CloseTakeCombo_200},
        {"TopSpeedHolded_20",NotificationType.TopSpeedHolded_20},
        {"TopSpeedHolded_60",NotificationType.TopSpeedHolded_60},
        {"TopSpeedHolded_100",NotificationType.TopSpeedHolded_100},
        {"TopSpeedHolded_180",NotificationType.TopSpeedHolded_180},
        {"NissanBought",NotificationType.NissanBought},
        {"Speed250",NotificationType.Speed250},
        {"HighScore_100000",NotificationType.HighScore_100000},
        {"HighScore_250000",NotificationType.HighScore_250000},
        {"HighScore_500000",NotificationType.HighScore_500000},
        {"HighScore_1000000",NotificationType.HighScore_1000000}
    };

    /// <summary>
    /// Unscaled time of the last ShowNotify; Update measures ShownDelay from it.
    /// </summary>
    private float LastShownTime =0;

	private safeFloat distance = 0;
	/// <summary>
	/// Setting a changed value calls Check, so both gameplay progress and the reset to 0 in
	/// OnGameLevelLoaded re-run every threshold test. Setting the same value does nothing.
	/// </summary>
	public float Distance
	{
		set 
		{
			if(distance != value)
			{
				distance = value;
                Check();
			}
		}
		get{
			return distance;
		}
	}
    /// <summary>
    /// Throws KeyNotFoundException for a name not in oldFieldTypes.
    /// </summary>
    public Achievements.NotificationType getNotificationByKey(string key)
    {
        return oldFieldTypes[key];
    }

	/// <summary>
	/// The first instance becomes Instance, loads data and survives scene loads. Any later copy
	/// destroys its own GameObject, so Init runs only for the kept instance.
	/// </summary>
	void Start()
	{
		if(Instance == null)
		{
			Instance = this;
			Init();
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// Uses unscaled time so the widget fades even while timeScale is 0. Before ShownDelay elapses,
	/// alpha climbs toward 1. After that it falls toward 0, and the component then disables itself,
	/// which stops Update until ShowNotify turns it back on. With ShownDelay 6 and FadeSpeed 1, the
	/// widget is fully shown after one second, starts fading at six seconds and is gone at seven.
	/// </summary>
	void Update () {
		if(Time.unscaledTime > (LastShownTime + ShownDelay))
		{
			Container.alpha = Mathf.MoveTowards(Container.alpha , 0 ,FadeSpeed * Time.unscaledDeltaTime);
			if(Container.alpha <= 0)
			{
				enabled = false;
			}
			return;
		}
		Container.alpha = Mathf.MoveTowards(Container.alpha , 1 ,FadeSpeed * Time.unscaledDeltaTime);
	}
	/// <summary>
	/// Tests every count-based tier against the current counters. Each unearned tier whose
	/// threshold is met is marked, saved and notified on its own. Tiers are checked independently,
	/// so one call can earn several, and each ShowNotify overwrites the label, leaving the last one
	/// on screen. Close-take, accident and ZicZac tiers need at least the threshold; distance tiers
	/// need strictly more.
	/// </summary>
	public void Check()
	{
		//For Close Take Over
		if(!data[NotificationType.CloseTakes_50].Got && CloseTakeAmount >= 50)
		{
			data[NotificationType.CloseTakes_50].Got = true;
			Save();
			ShowNotify(NotificationType.CloseTakes_50,50);
		}
		// Example: if CloseTakeAmount goes from 40 to 120 between calls, this call earns both the
		// 50 and 100 tiers with two saves, and the widget shows the 100 tier.
		if(!data[NotificationType.CloseTakes_100].Got && CloseTakeAmount >= 100)
		{
			data[NotificationType.CloseTakes_100].Got = true;
			Save();
			ShowNotify(NotificationType.CloseTakes_100,100);
		}
		if(!data[NotificationType.CloseTakes_250].Got && CloseTakeAmount >= 250)
		{
			data[NotificationType.CloseTakes_250].Got = true;
			Save();
			ShowNotify(NotificationType.CloseTakes_250,250);
		}
		if(!data[NotificationType.CloseTakes_500].Got && CloseTakeAmount >= 500)
		{
			data[NotificationType.CloseTakes_500].Got = true;
			Save();
			ShowNotify(NotificationType.CloseTakes_500,500);
		}
		//For Accidents
		if(!data[NotificationType.Accidents_100].Got && data.AccidentsAmount >= 100)
		{
			data[NotificationType.Accidents_100].Got = true;
			Save();
			ShowNotify(NotificationType.Accidents_100,100);
		}
		//For Zic Zac
		if(!data[NotificationType.ZicZac_3].Got && ZicZacAmount >= 3)
		{
			data[NotificationType.ZicZac_3].Got = true;
			Save();
			ShowNotify(NotificationType.ZicZac_3,3);
		}
		if(!data[NotificationType.ZicZac_5].Got && ZicZacAmount >= 5)
		{
			data[NotificationType.ZicZac_5].Got = true;
			Save();
			ShowNotify(NotificationType.ZicZac_5,5);
		}
		if(!data[NotificationType.ZicZac_7].Got && ZicZacAmount >= 7)
		{
			data[NotificationType.ZicZac_7].Got = true;
			Save();
			ShowNotify(NotificationType.ZicZac_7,7);
		}
        if (!data[NotificationType.ZicZac_10].Got && ZicZacAmount >= 10)
		{
			data[NotificationType.ZicZac_10].Got = true;
			Save();
			ShowNotify(NotificationType.ZicZac_10,10);
		}

        // Distance tiers count only in Classic Endless, whatever the other counters do.
        if (GameManager.Instance.gameMode == GameMode.Classic && GameManager.Instance.classicGameMode == ClassicGameMode.Endless)
        {
            //For Distance
            if (!data[NotificationType.Gone30Km].Got)
            {
                // Strictly greater, so a Distance of exactly 30 does not earn Gone30Km, while
                // 30.01 does.
                if (Distance > 30)
                {
                    data[NotificationType.Gone30Km].Got = true;
                    Save();
                    ShowNotify(NotificationType.Gone30Km);
                }
            }
            if (!data[NotificationType.Gone50Km].Got)
            {
                if (Distance > 50)
                {
                    data[NotificationType.Gone50Km].Got = true;
                    Save();
                    ShowNotify(NotificationType.Gone50Km);
                }
            }
            if (!data[NotificationType.Gone85Km].Got)
            {
                if (Distance > 85)
                {
                    data[NotificationType.Gone85Km].Got = true;
                    Save();
                    ShowNotify(NotificationType.Gone85Km);
                }
            }
            if (!data[NotificationType.Gone100Km].Got)
            {
                if (Distance > 100)
                {
                    data[NotificationType.Gone100Km].Got = true;
                    Save();
                    ShowNotify(NotificationType.Gone100Km);
                }
            }
        }
	}

    /// <summary>
    /// Same pattern as Check, for the combo the caller passes in. A combo of 60 earns the 30 and 50
    /// tiers in one call if neither was held.
    /// </summary>
    public void CheckCloseCombo(int combo)
    {
        if (!data[NotificationType.CloseTakeCombo_30].Got && combo >= 30)
        {
            data[NotificationType.CloseTakeCombo_30].Got = true;
            Save();
            ShowNotify(NotificationType.CloseTakeCombo_30);
        }
        if (!data[NotificationType.CloseTakeCombo_50].Got && combo >= 50)
        {
            data[NotificationType.CloseTakeCombo_50].Got = true;
            Save();
            ShowNotify(NotificationType.CloseTakeCombo_50);
        }
        if (!data[NotificationType.CloseTakeCombo_100].Got && combo >= 100)
        {
            data[NotificationType.CloseTakeCombo_100].Got = true;
            Save();
            ShowNotify(NotificationType.CloseTakeCombo_100);
        }
        if (!data[NotificationType.CloseTakeCombo_200].Got && combo >= 200)
        {
            data[NotificationType.CloseTakeCombo_200].Got = true;
            Save();
            ShowNotify(NotificationType.CloseTakeCombo_200);
        }
    }

    /// <summary>
    /// Fills the widget for type from Icons and Keys. It falls back to DefaultIcon or DefaultText
    /// when a dictionary is null or lacks the type.
    /// </summary>
    public void ShowNotify(NotificationType type ,float? value = null)
	{
        // Needed because Update disables the component once a fade-out finishes; re-enabling lets
        // Update run again.
        this.enabled = true;
        if (Icons != null && Icons.ContainsKey(type))
            IconSpr.spriteName = Icons[type];
        else
            IconSpr.spriteName = DefaultIcon;

        if (Keys != null && Keys.ContainsKey(type))
            TextLabel.text = Localization.dictionary[(Keys[type])][(Localization.languageIndex)];
        else
            TextLabel.text = DefaultText;

        // Resetting the time restarts the hold. A second notify during a show replaces the content
        // and extends the show by a full ShownDelay.
        LastShownTime = Time.unscaledTime;
	}

    /// <summary>
    /// Loads saved state, migrating from the old file when no state was loaded. It then subscribes
    /// to market purchases, hides the widget and builds the lookup dictionaries. It runs from
    /// Start, before any check reads data.
    /// </summary>
    void Init()
    {
        data = this.ReadFromFile<AchivementData>("AchivementsNEW.data");
        if (data.AchivementState == null)
        {
            AchivementDataDeprecate OldData = this.ReadFromFile<AchivementDataDeprecate>("Achivements.data");
            RecoverDataFromDeprecate(OldData);
        }

        // Subscribed only here, and Init runs only on the kept instance; every purchase then
        // reaches OnMarketBuy.
        PaymentHelper.OnMarketPurchase += OnMarketBuy;

        Container.alpha = 0;
        // Puts the last show 10 seconds back. With ShownDelay below 10 and game time matching
        // unscaled time, Update then begins in its fade-out branch and disables itself at once,
        // since alpha is already 0.
        LastShownTime = Time.time - 10;

        // When IconsKeyList is null, the dictionaries stay null and ShowNotify uses the defaults
        // for every type.
        if (IconsKeyList != null)
        {
            Icons = new Dictionary<NotificationType, string>();
            Keys = new Dictionary<NotificationType, string>();
            DescKeys = new Dictionary<NotificationType, string>();
            RewardDic = new Dictionary<NotificationType, ItemMaster.ItemComplex>();

            for (int i = 0; i < IconsKeyList.Length; i++)
            {
                Icons.Add(IconsKeyList[i].type, IconsKeyList[i].IconName);
                Keys.Add(IconsKeyList[i].type, IconsKeyList[i].LocalizationKey);
                DescKeys.Add(IconsKeyList[i].type, IconsKeyList[i].LocalizationKey + "_DESC");
                RewardDic.Add(IconsKeyList[i].type, IconsKeyList[i].rewardObject);
            }
        }
    }

    /// <summary>
    /// Builds a fresh AchivementData from the old object by reflection over its public fields, then
    /// saves it to AchivementsNEW.data. Each bool field becomes an AchivementUnit whose Got is the
    /// old value and whose Claimed is false. For example, a true Ziczac_3 becomes ZicZac_3 with Got
    /// true.
    /// </summary>
    void RecoverDataFromDeprecate(AchivementDataDeprecate OldData)
    {
        data = new AchivementData();

        FieldInfo[] fields = OldData.GetType().GetFields();
        foreach (FieldInfo info in fields)
        {
            // The dictionary is read and stored back through reflection for each bool field. The
            // first pass finds it null and creates it; later passes reuse it.
            FieldInfo dataField = data.GetType().GetField("AchivementState");
            if (info.FieldType == typeof(bool))
            {
                Dictionary<NotificationType, AchivementUnit> AchivementState = dataField.GetValue(data) as Dictionary<NotificationType, AchivementUnit>;
                if (AchivementState == null)
                    AchivementState = new Dictionary<NotificationType, AchivementUnit>();

                // Throws for a bool field name that is missing from oldFieldTypes.
                NotificationType type = oldFieldTypes[info.Name];
                if (AchivementState.ContainsKey(type))
                    AchivementState[type].Got = (bool)info.GetValue(OldData);
                else
                    AchivementState.Add(type, new AchivementUnit() { Got = (bool)info.GetValue(OldData) });

                dataField.SetValue(data, AchivementState);
                continue;
            }


            // Any non-bool field, here AccidentsAmount, is copied into the AchivementData field
            // with the same name.
            dataField = data.GetType().GetField(info.Name);
            dataField.SetValue(data, info.GetValue(OldData));
        }
        Save();
    }

    /// <summary>
    /// Writes the whole state. Callers save right after each change, so an earned tier is written
    /// before its notification shows.
    /// </summary>
    public void Save()
    {
        this.WriteToFile<AchivementData>(data, "AchivementsNEW.data");
    }
    #region Adad(NissanBought)
    /// <summary>
    /// Earns NissanBought the first time it is called; later calls do nothing.
    /// </summary>
    public void OnNissanBuy()
    {
        if (data[NotificationType.NissanBought] == false)
        {
            data[NotificationType.NissanBought].Got = true;
            Save();
            ShowNotify(NotificationType.NissanBought);
        }
    }
    #endregion

    #region CareerPerfect
    /// <summary>
    /// Earns the perfect achievement of the current career mode when every element has TaskDone,
    /// Health and Time all true. Wanted mode maps to WantedPerfect, and any other mode to
    /// CopPerfect. The early returns skip the scan once that mode's achievement is held.
    /// </summary>
    public void OnCareerLevelComplete(CareerSaveDataElement[] careerData)
    {
        if (data[NotificationType.WantedPerfect] == true && GameManager.Instance.careerGameMode == CareerGameMode.wanted)
            return;

        if (data[NotificationType.CopPerfect] == true && GameManager.Instance.careerGameMode == CareerGameMode.police)
            return;

        // Starts true, so an empty careerData array counts as perfect and earns the achievement.
        // The loop stops at the first element that fails any of the three flags.
        bool result = true;
        for (int i = 0; i < careerData.Length; i++)
        {
            result &= careerData[i].TaskDone;
            result &= careerData[i].Health;
            result &= careerData[i].Time;
            if (!result)
                break;
        }
        if (result)
        {
            if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
            {
                data[NotificationType.WantedPerfect].Got = true;
                Save();
                ShowNotify(NotificationType.WantedPerfect);
            }
            else
            {
                data[NotificationType.CopPerfect].Got = true;
                Save();
                ShowNotify(NotificationType.CopPerfect);
            }
        }
    }
    #endregion

    #region Buy
    /// <summary>
    /// Handler for PaymentHelper.OnMarketPurchase. The item, payload and extra arguments are not
    /// looked at, so any purchase earns Buy once.
    /// </summary>
    void OnMarketBuy(PurchasableVirtualItem item , string payload,Dictionary<string, string> extra)
    {
        if (data[NotificationType.Buy] == false)
        {
            data[NotificationType.Buy].Got = true;
            Save();
            ShowNotify(NotificationType.Buy);
        }
    }
    #endregion

	#region TopSpeed
	/// <summary>
	/// Called every frame by TopSpeedMonitor and skipped in Career mode. Time adds up only while
	/// InTopSpeed stays true, and one frame without it resets the run. So a hold broken at 15
	/// seconds earns nothing until a new unbroken run passes 20. Thresholds are strictly greater
	/// than.
	/// </summary>
	public void UpdateTopSpeed(bool InTopSpeed)
	{
		if(GameManager.Instance.gameMode == GameMode.Career)
			return;
		
		// Scaled frame time, so nothing builds up while timeScale is 0.
		if(InTopSpeed)
			TopSpeedHoldTime += Time.deltaTime;
		else
			TopSpeedHoldTime = 0;

        if (data[NotificationType.TopSpeedHolded_20].Got == false && TopSpeedHoldTime > 20)
        {
            data[NotificationType.TopSpeedHolded_20].Got = true;
            Save();
            ShowNotify(NotificationType.TopSpeedHolded_20, 10);
        }
        if (data[NotificationType.TopSpeedHolded_60].Got == false && TopSpeedHoldTime > 60)
        {
            data[NotificationType.TopSpeedHolded_60].Got = true;
            Save();
            ShowNotify(NotificationType.TopSpeedHolded_60, 60);
        }
        if (data[NotificationType.TopSpeedHolded_100].Got == false && TopSpeedHoldTime > 100)
        {
            data[NotificationType.TopSpeedHolded_100].Got = true;
            Save();
            ShowNotify(NotificationType.TopSpeedHolded_100, 100);
        }
        if (data[NotificationType.TopSpeedHolded_180].Got == false && TopSpeedHoldTime > 180)
        {
            data[NotificationType.TopSpeedHolded_180].Got = true;
            Save();
            ShowNotify(NotificationType.TopSpeedHolded_180, 180);
        }
	}

    /// <summary>
    /// Called every frame with the car's current speed; only a value strictly above 250 earns
    /// Speed250.
    /// </summary>
    public void SetCurrentSpeed(float speed)
    {
        if (data[NotificationType.Speed250].Got == false && speed > 250)
        {
            data[NotificationType.Speed250].Got = true;
            Save();
            ShowNotify(NotificationType.Speed250);
        }
    }
	#endregion

    #region HighScore
    /// <summary>
    /// Each tier is tested on its own against at least its threshold. A first score of 600000
    /// therefore earns the 100000, 250000 and 500000 tiers in one call.
    /// </summary>
    public void OnHighScore(float highScore)
    {
        if (data[NotificationType.HighScore_100000] == false && highScore >= 100000)
        {
            data[NotificationType.HighScore_100000].Got = true;
            Save();
            ShowNotify(NotificationType.HighScore_100000);
        }
        if (data[NotificationType.HighScore_250000] == false && highScore >= 250000)
        {
            data[NotificationType.HighScore_250000].Got = true;
            Save();
            ShowNotify(NotificationType.HighScore_250000);
        }
        if (data[NotificationType.HighScore_500000] == false && highScore >= 500000)
        {
            data[NotificationType.HighScore_500000].Got = true;
            Save();
            ShowNotify(NotificationType.HighScore_500000);
        }
        if (data[NotificationType.HighScore_1000000] == false && highScore >= 1000000)
        {
            data[NotificationType.HighScore_1000000].Got = true;
            Save();
            ShowNotify(NotificationType.HighScore_1000000);
        }
    }
    #endregion

    #region CloseTakeAmount
	/// <summary>
	/// Each load of the race level, TestLevel, starts the race's counts on the player's car.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (Application.loadedLevelName == "TestLevel")
			OnGameLevelLoaded();
	}

    /// <summary>
    /// Resets the per-race counters and hooks up collision counting and top-speed tracking for a
    /// new race. The scene must contain a CollisionListener and an object tagged Player, because
    /// FindObjectOfType and FindWithTag return null otherwise and the next line throws.
    /// </summary>
    public void OnGameLevelLoaded()
	{
		CollisionListener collisionListener = FindObjectOfType<CollisionListener>();
		collisionListener.UnRegister(OnCollision);
		collisionListener.Register(OnCollision);

		CloseTakeAmount = 0;
		ZicZacAmount = 0;
		// Goes through the Distance setter. If the last race left a nonzero distance, this runs
		// Check once with the zeroed counters.
		Distance = 0;
		TopSpeedHoldTime = 0;

		GameObject player = GameObject.FindWithTag("Player");
		// Adds the monitor only when the player car lacks one, so repeated loads never stack
		// monitors calling UpdateTopSpeed twice per frame.
		if(player.GetComponent<TopSpeedMonitor>() == null)player.AddComponent<TopSpeedMonitor>();
	}

    /// <summary>
    /// Counts only hits on Traffic-tagged colliders in Classic mode. The count lives in data, so it
    /// is saved on every hit and carries over races and sessions; Check then tests it against 100
    /// along with the other tiers.
    /// </summary>
    private void OnCollision(Collision collision)
    {
        if(!collision.collider.CompareTag("Traffic") || GameManager.Instance.gameMode != GameMode.Classic)
            return;

        data.AccidentsAmount++;
        Save();
        Check();
        return;
    }
    #endregion
}

/// <summary>
/// One inspector row per achievement type, holding the icon sprite name, the label's localization
/// key (with _DESC added for the description key) and the reward item. Init copies each into its
/// own dictionary.
/// </summary>
[System.Serializable]
public class KeyValue
{
    public Achievements.NotificationType type;
    public string IconName;
    public string LocalizationKey;
    public ItemMaster.ItemComplex rewardObject;
}
