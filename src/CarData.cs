/*
 * Describes a classic car: its looks, price, part lists, stat ranges and upgrade prices, plus a
 * UserCarData holding what the player has done with it. CarsDataCollection saves each UserCarData
 * under the car's StoreID, or under its prefab name when StoreID is empty, and swaps in the saved
 * record on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A classic car as the garage scene sets it up; userCarData is what the player has done with it.
/// </summary>
[Serializable]
public class CarData
{
    public enum PriceType
    {
        GameMoney,
        RealMoney
    }

    public string CarBrandName;
    public string CarModelName;
    public string CarLogoName;
    public bool HideUILogoInInternational;
    public Color[] Colors;

    public float Price;
    /// <summary>
    /// When the collection loads, a RealMoney car has its price looked up through ShopPrices using
    /// StoreID.
    /// </summary>
    public PriceType PayType;
    /// <summary>
    /// Store purchases find the car by this ID, and a non-empty ID is also the car's save key.
    /// </summary>
    public string StoreID;
    public int numberOfNeededPreviousCars;
    public float ScoreMultiplier = 1;

    public DynamicGameObject MainObjectPrefab;
    public GameObject BrakeDiskPrefab;
    public List<CarVinyData> SupportedVinlys = new List<CarVinyData>();
    public List<CarPartData> SupportedBodyKit = new List<CarPartData>();
    public List<CarPartData> SupportedSpoilers = new List<CarPartData>();
    public List<CarPartData> SupportedRims = new List<CarPartData>();

    public float BaseTopSpeed, MaxTopSpeed;
    public float BaseAcceleration, MaxAcceleration;
    public float BaseBraking, MaxBraking;
    public float BaseHandling, MaxHandling;
    public float BaseNitroPower, MaxNitroPower;

    public int MaxTopSpeedLevel, MaxAccelerationLevel, MaxBrakingLevel, maxHandlingLevel, MaxNitroLevel;

    public float TopSpeedBasePrice, TopSpeedUpgradeMultiplierPrice;
    public float AccelerationBasePrice, AccelerationUpgradeMultiplierPrice;
    public float BrakeBasePrice, BrakeUpgradeMultiplierPrice;
    public float HandlingBasePrice, HandlingUpgradeMultiplierPrice;
    public float NitroBasePrice, NitroUpgradeMultiplierPrice;

    /// <summary>
    /// Loading replaces this object with the saved one, so a reference taken before the load is no
    /// longer the one that gets saved.
    /// </summary>
    public UserCarData userCarData = new UserCarData();
}

/// <summary>
/// The player's state of one car. The bought-part lists are comma separated part indexes, read
/// and written by field name (BuyCarPartsPopup), so they stay fields.
/// </summary>
[Serializable]
public class UserCarData
{
    public bool IsUserBought;
    public int Color = -1;
    public int VinlyIndex = -1;
    public int BodyKitIndex;
    public int SpoilerIndex = -1;
    public int RimIndex;
    /// <summary>
    /// Body kit and rims start with part 0 bought and fitted, while vinyl, spoiler and colour start
    /// at -1 with nothing bought.
    /// </summary>
    public string BoughtVinlys = "";
    public string BoughtBodyKit = "0";
    public string BoughtSpoilers = "";
    public string BoughtRims = "0";
    public int CurrentTopSpeedLevel;
    public int CurrentAccelerationLevel;
    public int CurrentBrakingLevel;
    public int CurrentHandlingLevel;
    public int CurrntNitroLevel;
    public float SuspensionDistancePercent = 0.5f;
}

[Serializable]
public class CarPartData
{
    public DynamicGameObject Prefab;
    public int Order;
    public Texture2D ThumbTexture;
    public float Price;
}
