/*
 * Time item. Each use with a charge left spends it and adds 15 seconds to the timer TimeSpan of
 * the scene's CareerFlowManager. With no charges it returns false and changes nothing.
 */
using UnityEngine;
using System;

public class CareerExTimeItem : CareerItemBase {

    private float TimeAmountInSec = 15f;

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.pauseTime;
    }

    public override bool DoTasks()
    {
        print("Extra Time Called!");

        if (Amount > 0) { Amount--; }
        else { return false; }

        DoJob();
        return true;
    }

    void DoJob()
    {
        FindObjectOfType<CareerFlowManager>().timer += TimeSpan.FromSeconds ( TimeAmountInSec);
    }
}
