/*
 * Save data for cop mode. Item counts live in a dictionary keyed by item type behind the base
 * indexer. The static OnRecovery handler applies restored purchases directly to the cop data file:
 * each matching purchase reads the file, changes money or an unlock flag, then writes it back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;

[System.Serializable]
[Recovery]
public class CopItemsData : BaseCareerItemsData
{
    public Dictionary<ItemUI.Type, safeInt> rawData = new Dictionary<ItemUI.Type, safeInt>();

    public static void OnRecovery(VirtualItem item, string payLoad, Dictionary<string, string> extra)
	{
        VirtualCurrencyPack pack = item as VirtualCurrencyPack;
		// Only a currency pack whose currency ID is career_wanted_money adds money, by its
		// CurrencyAmount. For example, a pack of 500 raises Money by 500.
		if (pack != null && pack.CurrencyItemId == "career_wanted_money") {
			string	path = "CopCareerData.data";
			
			CopItemsData data = EzSaverExtension.ReadFromFile<CopItemsData> (null, path);
			
			data.Money +=(float)(pack.CurrencyAmount);
			EzSaverExtension.WriteToFile<CopItemsData> (null, data, path, false);
		}
		// The checks are separate, and each one reloads the file before writing, so a change saved
		// by an earlier check is kept.
		if (item.ID == "career_wanted_char_slot") {
			string path = "CopCareerData.data";
			CopItemsData data = EzSaverExtension.ReadFromFile<CopItemsData> (null, path);

			data.ExtraPeople = true;
			EzSaverExtension.WriteToFile<CopItemsData> (null, data, path, false);

		}
		if(item.ID == "career_cop_item_slot")
		{
			string path = "CopCareerData.data";
			CopItemsData data = EzSaverExtension.ReadFromFile<CopItemsData>(null, path);
			data.ExtraSlot = true;
			EzSaverExtension.WriteToFile<CopItemsData>(null, data, path, false);
		}
	}

    public override safeInt this[ItemUI.Type type]
    {
        get
        {
            // Reading an absent type inserts 0 and returns it. Lookups therefore never throw, but
            // each new type grows the dictionary.
            if (rawData.ContainsKey(type))
            {
                return rawData[type];
            }
            else
            {
                rawData.Add(type, 0);
                return rawData[type];
            }
        }

        set
        {
            // A new type is inserted as 0 and then overwritten by the assigned value.
            if (!rawData.ContainsKey(type)) { rawData.Add(type, 0); }
            rawData[type] = value;
        }
    }
}
