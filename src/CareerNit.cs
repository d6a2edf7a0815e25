/*
 * Nitro refill item. Init finds the CarMove on the Player-tagged object, and each use spends a
 * charge and sets its nitroVolume to 1. Init must run before DoTasks.
 */
using UnityEngine;

public class CareerNit : CareerItemBase,Iinitializable
{

    private CarMove PlayerCarMove;

    //Initiaze
    #region IInitializable implementation

    public void Init()
    {
        GameObject player = GameObject.FindWithTag("Player");
        PlayerCarMove = player.GetComponent<CarMove>();
    }
    #endregion

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.nitroFillItem;
    }

    public override bool DoTasks()
    {
        if (Amount <= 0) { return false; }
        // A tank already at 1 or above refuses the use without spending a charge.
        if (PlayerCarMove.nitroVolume >= 1) { return false; }

        Amount--;

        PlayerCarMove.nitroVolume = 1;

        return true;
    }
}
