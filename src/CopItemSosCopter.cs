/*
 * Helicopter support item. It spawns the copter prefab through CareerFlowManager, tags it SOS and
 * points its TargetFinder at Enemy-tagged objects without requiring a unique target. Only one
 * copter may exist at a time. Init must run first to find the UI controller used for the warning.
 */
using UnityEngine;

public class CopItemSosCopter : CareerItemBase, Iinitializable
{
    private GameObject copter;
    private GameObject CopterPrefab;

    private InGameUIController controller;


    void Start ()
    {
        CopterPrefab = CarFactory.GetCarFactory().SosCopPrefab;
	}

    public void Init()
    {
        controller = FindObjectOfType<InGameUIController>();
    }

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.SosCopter;
    }

    public override bool DoTasks()
    {
        if (Amount <= 0) { return false; }
        // After the previous copter is destroyed, this check sees null and frees the slot. Until
        // then, a warning is shown and no charge is spent.
        if(copter != null)
        {
            controller.LastWarningTime = Time.time;
            controller.WarningLabel.text = Localization.dictionary["HELICOPTER_WARNING"][Localization.languageIndex];
            return false;
        }

        copter = CareerFlowManager.GetFlowManager().SpawnCopter(CopterPrefab);

        Amount--;
        copter.tag = "SOS";
        // Make Heli Point to Enemies
        TargetFinder finder = copter.GetComponentInChildren<TargetFinder>();
        finder.TargetTag = "Enemy";
        finder.Unique = false;
        return true;
    }
}
