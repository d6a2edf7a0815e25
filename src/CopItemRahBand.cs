/*
 * Road block item. It finds all Enemy-tagged objects, takes the largest z among them and places
 * the road block prefab from CarFactory 100 units further along z, at x 0 and y 0.
 */
using UnityEngine;

public class CopItemRahBand : CareerItemBase {

    private GameObject RahbandPrefab;

    // Use this for initialization
    void Start()
    {
        RahbandPrefab = CarFactory.GetCarFactory().RahBandPrefab;
    }

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.BlockRoad;
    }

    public override bool DoTasks()
    {
        if (Amount <= 0) { return false; }

        // Starting at negative infinity lets any enemy's z win. For example, enemies at z 40 and
        // 120 give 120, and the block lands at z 220.
        Vector3 maxPos = new Vector3(0, 0, float.NegativeInfinity);
        GameObject[] Enemies = GameObject.FindGameObjectsWithTag("Enemy");
        // With no enemies, the item is refused before a charge is spent.
        if (Enemies == null || Enemies.Length <= 0) { return false; }
        for (int k = 0; k < Enemies.Length; k++)
        {
            if (Enemies[k].transform.position.z > maxPos.z)
            {
                maxPos.z = Enemies[k].transform.position.z;
            }
        }

        maxPos.z += 100;

        Amount--;


        Instantiate(RahbandPrefab, maxPos, Quaternion.identity);
        return true;
    }
}
