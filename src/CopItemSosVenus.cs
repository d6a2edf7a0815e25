/*
 * Support car item. It builds the car whose data ID is venus_police_sos through CarFactory, tags
 * it SOS, adds a SosController, sets CurrentPercentOfSpeed to 0.6 and hands it to
 * CareerFlowManager.SpawnSos.
 */
using UnityEngine;

public class CopItemSosVenus : CareerItemBase
{
    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.SosVenus;
    }
    public override bool DoTasks()
    {
        if(Amount <= 0) { return false; }

        CarFactory factory = CarFactory.GetCarFactory();
        CareerEnemyCarData data = System.Array.Find<CareerEnemyCarData>(factory.EnemyCarDatas, p => p.ID == "venus_police_sos");
        GameObject enemyObj = factory.CreateEnemyCar(data,false,false);

        enemyObj.tag = "SOS";

        enemyObj.AddComponent<SosController>();

        // DestroyImmediate removes the DontDestroyMe component at once, so it is already gone when
        // SpawnSos runs.
        DestroyImmediate(enemyObj.GetComponent<DontDestroyMe>());
        enemyObj.GetComponent<CarMove>().CurrentPercentOfSpeed = 0.6f;
        CareerFlowManager.GetFlowManager().SpawnSos(enemyObj);

        Amount--;
        return true;
    }
}
