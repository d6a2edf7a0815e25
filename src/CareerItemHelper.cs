/*
 * Switch helpers that map an item type to its int field in WantedItemsData. UpdateData overwrites
 * the field, AddToData adds to it and GetAmount reads it. Eight types are mapped; other types such
 * as nitroFillItem, BlockRoad or the Sos types are ignored by the writers and read as 0. All three
 * methods must list the same cases, or reads and writes disagree.
 */
using UnityEngine;

public static class CareerItemHelper
{
	/// <summary>
	/// Because data is passed by ref, the assignment reaches the caller's variable whether
	/// WantedItemsData is a class or a struct.
	/// </summary>
	public static void UpdateData(ref WantedItemsData data, ItemUI.Type type, int amount)
	{
		switch (type) {
		case ItemUI.Type.Damage:
			data.Damage = amount;
			break;
		case ItemUI.Type.electric:
			data.Electric = amount;
			break;
		case ItemUI.Type.healthDozd:
			data.ExtraHealth = amount;
			break;
		case ItemUI.Type.mikh:
			data.Mikh = amount;
			break;
		case ItemUI.Type.nitroCapacityX2:
			data.NitroCapacityX2 = amount;
			break;
		case ItemUI.Type.nitroPowerX2:
			data.NitroPowerX2 = amount;
			break;
		case ItemUI.Type.pauseTime:
			data.MoreTime = amount;
			break;
		case ItemUI.Type.smoke:
			data.Smoke = amount;
			break;
		}
	}

	/// <summary>
	/// Unmapped types return 0, so a caller cannot tell them apart from an empty count.
	/// </summary>
	public static int GetAmount(WantedItemsData data, ItemUI.Type type)
	{
		switch (type) {
		case ItemUI.Type.Damage:
			return data.Damage;
		case ItemUI.Type.electric:
			return data.Electric;
		case ItemUI.Type.healthDozd:
			return data.ExtraHealth;
		case ItemUI.Type.mikh:
			return data.Mikh;
		case ItemUI.Type.nitroCapacityX2:
			return data.NitroCapacityX2;
		case ItemUI.Type.nitroPowerX2:
			return data.NitroPowerX2;
		case ItemUI.Type.pauseTime:
			return data.MoreTime;
		case ItemUI.Type.smoke:
			return data.Smoke;
		default:
			return 0;
		}
	}

	/// <summary>
	/// The amount is added, not stored. For example, Mikh 2 plus an amount of 3 becomes 5, and a
	/// negative amount subtracts, with no clamping at zero.
	/// </summary>
	public static void AddToData(ref WantedItemsData data, ItemUI.Type type, int amount)
	{
		switch (type) {
		case ItemUI.Type.Damage:
			data.Damage += amount;
			break;
		case ItemUI.Type.electric:
			data.Electric += amount;
			break;
		case ItemUI.Type.healthDozd:
			data.ExtraHealth += amount;
			break;
		case ItemUI.Type.mikh:
			data.Mikh += amount;
			break;
		case ItemUI.Type.nitroCapacityX2:
			data.NitroCapacityX2 += amount;
			break;
		case ItemUI.Type.nitroPowerX2:
			data.NitroPowerX2 += amount;
			break;
		case ItemUI.Type.pauseTime:
			data.MoreTime += amount;
			break;
		case ItemUI.Type.smoke:
			data.Smoke += amount;
			break;
		}
	}
}
