using System;
using UnityEngine;

/// <summary>
/// The classic mode's bought items: extra lives and boosts that last until their UTC expiry time.
/// Saved in "ClassicItems.data" and loaded on first use.
/// </summary>
public class ClassicItemManager : IEzSaver
{
    static ClassicItemManager m_Instance;

    public ClassicItems Items;

    public static ClassicItemManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ClassicItemManager();
                m_Instance.Items = m_Instance.ReadFromFile<ClassicItems>("ClassicItems.data");
                m_Instance.ClockManipulationCheck();
            }
            return m_Instance;
        }
    }

    public void SaveToFile()
    {
        this.WriteToFile<ClassicItems>(Items, "ClassicItems.data", false);
    }

    /// <summary>
    /// A device clock set back before the last time seen would stretch the boosts, so they all
    /// end at once. The latest time seen is kept.
    /// </summary>
    public void ClockManipulationCheck()
    {
        DateTime now = DateTime.UtcNow;
        if (now < Items.LastSeenTime)
        {
            Items.MoreSpeedOnStartExpireTime = DateTime.MinValue;
            Items.FullNitroVolumeExpireTime = DateTime.MinValue;
            Items.x2NitroPowerExpireTime = DateTime.MinValue;
            Items.x2NitroVolumeExpireTime = DateTime.MinValue;
            Items.x2BrakeExpireTime = DateTime.MinValue;
            Items.x2CoinExpireTime = DateTime.MinValue;
        }
        Items.LastSeenTime = now;
        SaveToFile();
    }

    /// <summary>
    /// Applies the boosts that have not expired to the car about to race. Full nitro is read by
    /// CarMove.Restart itself.
    /// </summary>
    public void ApplyAvailableItems(GameObject car)
    {
        ClockManipulationCheck();
        DateTime now = DateTime.UtcNow;
        CarMove move = car.GetComponent<CarMove>();

        GameManager.Instance.ZoomOutStart = Items.MoreSpeedOnStartExpireTime > now;
        ScoreManager.Instance.ClassicMoneyMultiplier = Items.x2CoinExpireTime > now ? 2 : 1;
        if (Items.x2NitroPowerExpireTime > now)
        {
            move.nitroPower *= 2;
        }
        if (Items.x2NitroVolumeExpireTime > now)
        {
            move.nitroUnitUsePerSec /= 2;
        }
        if (Items.x2BrakeExpireTime > now)
        {
            move.BrakeReduceSpeed *= 2;
        }
        // CarMove derives its speed curve and brake rate from these values in Awake.
        move.Awake();
    }
}

[Serializable]
public class ClassicItems
{
    public int ExtraLifes;
    public DateTime MoreSpeedOnStartExpireTime;
    public DateTime FullNitroVolumeExpireTime;
    public DateTime x2NitroPowerExpireTime;
    public DateTime x2NitroVolumeExpireTime;
    public DateTime x2BrakeExpireTime;
    public DateTime x2CoinExpireTime;
    public DateTime LastSeenTime;
}

public static class ClassicSpecialItems
{
    /// <summary>
    /// Comma separated names of the car prefabs that get an extra life in endless mode.
    /// </summary>
    public static string ExtraHelthInEndLess = "";
}
