/*
 * Motorbike support item. It spawns the motor prefab through CareerFlowManager, tags it SOS, adds
 * a SosController and sets its TargetFinder to Enemy and Scort tags with updates on SOS spawns. It
 * also sets CurrentPercentOfSpeed to 0.6. No limit is checked, so several can be active at once.
 */
using UnityEngine;

public class CopItemSosMotor : CareerItemBase
{
    private GameObject MotorPrefab;
    // Use this for initialization
    void Start()
    {
        MotorPrefab = CarFactory.GetCarFactory().SosMotorPrefab;
    }

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.SosMotor;
    }
    public override bool DoTasks()
    {
        if (Amount <= 0) { return false; }

        var motor = CareerFlowManager.GetFlowManager().SpawnMotorSos(MotorPrefab);
        motor.tag = "SOS";
        motor.AddComponent<SosController>();
        TargetFinder finder = motor.GetComponentInChildren<TargetFinder>();
        finder.TargetTag = "Enemy,Scort";
        finder.UpdateOnSosSpawn = true;
        finder.Unique = false;
        CarMove motorMove = motor.GetComponent<CarMove>();
        motorMove.CurrentPercentOfSpeed = 0.6f;
        Amount--;
        return true;
    }
}
