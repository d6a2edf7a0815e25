/*
 * Pins item. Start loads the PinsObj prefab, and each use with a charge left spends it and places
 * a new instance of that prefab at this object's position.
 */
using UnityEngine;

public class CareerPinsItem : CareerItemBase {

    private GameObject PinsObj;

    // Use this for initialization
    void Start () {
        PinsObj = Resources.Load<GameObject>("PinsObj");
	}

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.mikh;
    }

    public override bool DoTasks()
    {
        if (Amount > 0) { Amount--; }
        else { return false; }

        GameObject newPins = Instantiate<GameObject>(PinsObj);
        newPins.transform.position = transform.position;

        return true;
    }
}
