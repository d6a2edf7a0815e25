/*
 * Smoke item. On use it spawns the SmokeWhite prefab as a child at a fixed local offset and
 * removes it after 10 seconds. The static IsInUse flag blocks a second smoke until EndJob runs,
 * and it is also reset in Start, in OnDestroy and by the in-game manager, so it cannot stay set
 * across scenes.
 */
using UnityEngine;

public class CareerSmokeItem : CareerItemBase {
    public static bool IsInUse = false;
    private GameObject SmokeAsset;
    private GameObject InGameSmoke;
    private float duration = 10;


	// Use this for initialization
	void Start () {
        SmokeAsset = Resources.Load<GameObject>("SmokeWhite");
        IsInUse = false;
	}

    void OnDestroy()
    {
        IsInUse = false;
    }
	
    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.smoke;
    }

    public override bool DoTasks()
    {
        // While a smoke is active, the use is refused without spending a charge.
        if (Amount > 0 && !IsInUse) { Amount--; }
        else { return false; }

        DoJob();
        return true;
    }

    void DoJob()
    {
        IsInUse = true;
        InGameSmoke = Instantiate(SmokeAsset, transform.position, Quaternion.identity) as GameObject;
        InGameSmoke.transform.parent = transform;
        InGameSmoke.transform.localPosition = new Vector3(0, 1.145f, -2.679f);
        // Invoke finds the method by name, so renaming EndJob stops the timer from ever ending the
        // smoke.
        Invoke("EndJob", duration);
    }

    void EndJob()
    {
        IsInUse = false;
        Destroy(InGameSmoke);
    }
}
