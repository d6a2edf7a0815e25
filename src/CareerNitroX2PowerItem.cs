/*
 * Power item. It doubles the car's nitroPower until the next nitro-end event. Start captures the
 * base power and hooks OnNitroEnd, which restores that power and hides the UI marker found in
 * Init. A use is refused while the boost is active or while nitro is in use.
 */
using UnityEngine;

public class CareerNitroX2PowerItem : CareerItemBase,Iinitializable
{
    private CarMove carMove;
    private float NitroPwer;
    private GameObject UIObj;
    private bool IsEnabled = false;
    // Use this for initialization
    void Start()
    {
        carMove = GetComponent<CarMove>();
        if (carMove.OnNitroEnd == null) { carMove.OnNitroEnd = OnNitroEnd; }
        else
        {
            carMove.OnNitroEnd += OnNitroEnd;
        }
        // The base power is captured once, so restoring always returns to the value seen at Start.
        NitroPwer = carMove.nitroPower;
    }

    /// <summary>
    /// A boost still active when a level loads is ended, so the car's power is reset.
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
        return ItemUI.Type.nitroPowerX2;
    }

    public override bool DoTasks()
    {
        if (Amount > 0 && !IsEnabled && !carMove.nitroInUse) { Amount--; }
        else { return false; }

        DoJob();
        return true;
    }

    public void Init()
    {
        UIObj = FindObjectOfType<InGameUIController>().NitroPowerX2Object;
    }

    void OnNitroEnd()
    {
        IsEnabled = false;
        carMove.nitroPower = NitroPwer;
        UIObj.SetActive(false);
    }

    void DoJob()
    {
        IsEnabled = true;
        // For example, a base power of 10 becomes 20. Doubling the stored base rather than the
        // current value keeps repeated uses from stacking.
        carMove.nitroPower = NitroPwer * 2;
        UIObj.SetActive(true);
    }
}
