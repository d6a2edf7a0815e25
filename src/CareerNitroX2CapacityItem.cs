/*
 * Capacity item. It halves the car's nitro use per second until the next nitro-end event, so the
 * same tank burns for twice as long. Start captures the base rate and hooks OnNitroEnd; OnNitroEnd
 * restores that rate and hides the UI marker that Init finds.
 */
using UnityEngine;

public class CareerNitroX2CapacityItem : CareerItemBase,Iinitializable
{
    private CarMove carMove;
    private float NitroUsePerSec;
    private GameObject UIObj;
    private bool IsEnabled = false;
	// Use this for initialization
	void Start () {
        carMove = GetComponent<CarMove>();
        // The handler is hooked whether or not the delegate was null.
        if(carMove.OnNitroEnd == null) { carMove.OnNitroEnd = OnNitroEnd; }
        else{
            carMove.OnNitroEnd += OnNitroEnd;
        }
        NitroUsePerSec = carMove.nitroUnitUsePerSec;
	}
	
    /// <summary>
    /// A boost still active when a level loads is ended, so the base rate is restored.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (IsEnabled)
        {
            OnNitroEnd();
        }
    }

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.nitroCapacityX2;
    }

    public override bool DoTasks()
    {
        // The use is refused while the boost is active or while nitro is burning, and a refused
        // use spends nothing.
        if (Amount > 0 && !IsEnabled && !carMove.nitroInUse) { Amount--; }
        else { return false; }
     
        DoJob();
        return true;
    }

    public void Init()
    {
        UIObj = FindObjectOfType<InGameUIController>().NitroCapacityX2Object;
    }

    void OnNitroEnd()
    {
        IsEnabled = false;
        carMove.nitroUnitUsePerSec = NitroUsePerSec;
        UIObj.SetActive(false);
    }

    void DoJob()
    {
        IsEnabled = true;
        // For example, a base rate of 0.2 per second becomes 0.1. The stored base is halved rather
        // than the current value, so repeated uses cannot compound.
        carMove.nitroUnitUsePerSec = NitroUsePerSec /2;
        UIObj.SetActive(true);
    }


    
}
