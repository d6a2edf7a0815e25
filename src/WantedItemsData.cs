/*
 * Serializable wanted-mode save holding per-item counts on top of the base career data. The
 * indexer getter defers to CareerItemHelper, and the setter writes the field for each listed item
 * type. OnRecovery applies restored store purchases straight to the save file, without a garage
 * screen.
 */
using Soomla.Store;
using System;
using System.Collections.Generic;

[Serializable]
[Recovery]
public class WantedItemsData : BaseCareerItemsData {
  public safeInt Smoke = 0;
  public safeInt Electric = 0;
  public safeInt NitroPowerX2 = 0;
  public safeInt NitroCapacityX2 = 0;
  public safeInt MoreTime = 0;
  public safeInt ExtraHealth = 0;
  public safeInt Damage = 0;
  public safeInt Mikh = 0;

  /// <summary>
  /// Each matching check reads the file, changes one value and writes it back. A currency pack adds
  /// its amount to money, so 1000 plus a 5000 pack leaves 6000.
  /// </summary>
  public static void OnRecovery(VirtualItem item, string payLoad, Dictionary < string, string > extra) {
    var currency = item as VirtualCurrencyPack;
    if (currency != null && currency.CurrencyItemId == "career_wanted_money") {
      const string filename = "WantedCareerData.data";
      var data = EzSaverExtension.ReadFromFile <WantedItemsData>(null, filename);
      data.Money = (safeFloat)((float) data.Money + currency.CurrencyAmount);
      EzSaverExtension.WriteToFile <WantedItemsData>(null, data, filename, false);
    }
    if (item.ID == "career_char_slot") {
      const string filename = "WantedCareerData.data";
      var data = EzSaverExtension.ReadFromFile <WantedItemsData>(null, filename);
      data.ExtraPeople = true;
      EzSaverExtension.WriteToFile <WantedItemsData>(null, data, filename, false);
    }
    if (item.ID == "career_item_slot") {
      const string filename = "WantedCareerData.data";
      var data = EzSaverExtension.ReadFromFile <WantedItemsData>(null, filename);
      data.ExtraSlot = true;
      EzSaverExtension.WriteToFile <WantedItemsData>(null, data, filename, false);
    }
  }

  public override safeInt this[ItemUI.Type type] {
    get {
      return CareerItemHelper.GetAmount(this, type);
    }
    // Item types not listed in the switch are ignored on set.
    set {
      switch (type) {
      case ItemUI.Type.Damage:
        Damage = value;
        break;
      case ItemUI.Type.electric:
        Electric = value;
        break;
      case ItemUI.Type.healthDozd:
        ExtraHealth = value;
        break;
      case ItemUI.Type.mikh:
        Mikh = value;
        break;
      case ItemUI.Type.nitroCapacityX2:
        NitroCapacityX2 = value;
        break;
      case ItemUI.Type.nitroPowerX2:
        NitroPowerX2 = value;
        break;
      case ItemUI.Type.pauseTime:
        MoreTime = value;
        break;
      case ItemUI.Type.smoke:
        Smoke = value;
        break;
      }
    }
  }
}
