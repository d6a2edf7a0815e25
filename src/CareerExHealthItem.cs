/*
 * Health item. While the player's Health is below 100 and a charge remains, a use spends the
 * charge, calls ModifyHealth(-20) on that Health and plays a sound loaded from Resources. At 100
 * or more it only shows a localized warning and spends nothing. Init must run first to find the UI
 * controller used for that warning.
 */
using UnityEngine;
using System;

public class CareerExHealthItem : CareerItemBase,Iinitializable
{

    private InGameUIController controller;

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.healthDozd;
    }

    public override bool DoTasks()
    {
        print("Extra Health Called!");
        Health health = FindObjectOfType<Health>();
        if (health.health >= 100)
        {
            controller.LastWarningTime = Time.time;
            controller.WarningLabel.text = Localization.dictionary["HEALTH_WARNING"][Localization.languageIndex];
            return false;
        }

        if (Amount > 0) { Amount--; }
        else { return false; }

        health.ModifyHealth(-20);
        GameObject soundPrefab = Resources.Load<GameObject>("ExHealthSound");
        Instantiate(soundPrefab, transform.position, Quaternion.identity);

        return true;
    }


    
    //Initialize
    #region IInitializable implementation

    public void Init()
    {
        controller = GameObject.FindObjectOfType<InGameUIController>();
    }

    #endregion
}
