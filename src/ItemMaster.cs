/*
 * Grants a reward of a given type and count wherever the game stores it, and maps each type to an
 * icon name. Money goes through ScoreManager or is added to a career save file by reading,
 * changing and writing the whole file. Extra lives and timed boosts change ClassicItemManager's
 * items and are then saved through it. Timed boosts use Extend, which counts hours from the later
 * of now and the current expiry.
 */
using System;

/// <summary>
/// Rewards (achievements): grants an item where the game keeps it and names its icon.
/// </summary>
public static class ItemMaster
{
    public enum ItemType
    {
        /// <summary>
        /// GetIcon returns the enum name for every type except the three money types, so renaming a
        /// member also changes its icon name.
        /// </summary>
        ClassicMoney,
        CopMoney,
        WantedMoney,
        ExtraLife,
        MoreSpeedOnStart,
        FullNitroVolume,
        x2NitroPower,
        x2NitroVolume,
        x2Brake,
        x2Coin
    }

    [Serializable]
    public class ItemComplex
    {
        public ItemType itemType;
        /// <summary>
        /// Coins for the money types, lives for ExtraLife, hours for the boosts.
        /// </summary>
        public int Count;
    }

    /// <summary>
    /// Money is added to the classic cash or the side's career file; an extra life adds Count
    /// lives; a timed boost runs Count hours longer (from now if it had run out).
    /// </summary>
    public static void GiveItem(ItemType type, int count)
    {
        ClassicItemManager manager = ClassicItemManager.Instance;
        switch (type)
        {
            case ItemType.ClassicMoney:
                ScoreManager.Instance.IncUserClassicCash(count);
                // The money cases return early, so ClassicItemManager is not saved for them.
                return;
            case ItemType.CopMoney:
                // ReadFromFile is called as a static method with a null receiver; the career file
                // is read, changed and written back whole.
                CopItemsData cop = EzSaverExtension.ReadFromFile<CopItemsData>(null, "CopCareerData.data");
                cop.Money += count;
                EzSaverExtension.WriteToFile(null, cop, "CopCareerData.data", false);
                return;
            case ItemType.WantedMoney:
                WantedItemsData wanted = EzSaverExtension.ReadFromFile<WantedItemsData>(null, "WantedCareerData.data");
                wanted.Money += count;
                EzSaverExtension.WriteToFile(null, wanted, "WantedCareerData.data", false);
                return;
            case ItemType.ExtraLife:
                manager.Items.ExtraLifes += count;
                // Break rather than return, so the change reaches SaveToFile below; a type with no
                // case also falls through to the save.
                break;
            case ItemType.MoreSpeedOnStart:
                manager.Items.MoreSpeedOnStartExpireTime = Extend(manager.Items.MoreSpeedOnStartExpireTime, count);
                break;
            case ItemType.FullNitroVolume:
                manager.Items.FullNitroVolumeExpireTime = Extend(manager.Items.FullNitroVolumeExpireTime, count);
                break;
            case ItemType.x2NitroPower:
                manager.Items.x2NitroPowerExpireTime = Extend(manager.Items.x2NitroPowerExpireTime, count);
                break;
            case ItemType.x2NitroVolume:
                manager.Items.x2NitroVolumeExpireTime = Extend(manager.Items.x2NitroVolumeExpireTime, count);
                break;
            case ItemType.x2Brake:
                manager.Items.x2BrakeExpireTime = Extend(manager.Items.x2BrakeExpireTime, count);
                break;
            case ItemType.x2Coin:
                manager.Items.x2CoinExpireTime = Extend(manager.Items.x2CoinExpireTime, count);
                break;
        }
        manager.SaveToFile();
    }

    static DateTime Extend(DateTime expire, int hours)
    {
        // Example: an expiry 3 hours ahead with hours 24 becomes 27 hours ahead; a past expiry
        // becomes now plus 24 hours, so unused time is kept but lapsed time is not.
        return (expire > DateTime.UtcNow ? expire : DateTime.UtcNow).AddHours(hours);
    }

    public static string GetIcon(ItemType type)
    {
        switch (type)
        {
            case ItemType.CopMoney:
                return "cop-money";
            case ItemType.WantedMoney:
                return "diamond";
            case ItemType.ClassicMoney:
                return "coin";
            default:
                // For example, x2Coin gives "x2Coin".
                return type.ToString();
        }
    }
}
