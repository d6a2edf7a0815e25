/*
 * A consumable career item that, once used, sets MultiPlier to DamageIntensity on every
 * EnemyHealth in the scene for duration seconds, shows a HUD object and keeps an effect on the
 * item, spinning. Restore undoes all of this. It runs on a timer, or at once when a level loads.
 * Init must run before the first use, because DoJob turns on UIObj without a null check.
 */
using UnityEngine;

public class CareerDamageItem : CareerItemBase, Iinitializable
{

    bool IsInUse;

    EnemyHealth[] EnemyHealths;

    GameObject UIObj;

    GameObject EffectResource;
    GameObject EffectInstance;

    float duration = 15f;
    float DamageIntensity = 2f;

    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.Damage;
    }

    void Start()
    {
        EffectResource = Resources.Load<GameObject>("EffectDamage");

    }

    void LateUpdate()
    {
        if (EffectInstance != null)
        {
            EffectInstance.transform.position = transform.position;
            // Spins the effect 360 degrees per second around world up while it follows the item.
            EffectInstance.transform.Rotate(Vector3.up * 360 * Time.deltaTime, Space.World);
        }
    }

    void OnLevelWasLoaded(int levelIndex)
    {
        // The pending timed Restore is cancelled so it cannot run a second time after this
        // immediate one.
        CancelInvoke("Restore");
        Restore();
    }

    public override bool DoTasks()
    {
        print("Damage Called!");
        // Using the item while it is active returns false and costs nothing, so the boost never
        // stacks or extends.
        if (Amount > 0 && !IsInUse)
        {
            Amount--;
        }
        else return false;
        DoJob();
        return true;
    }

    public void Init()
    {

        UIObj = GameObject.FindObjectOfType<InGameUIController>().DamageX2Obj;

    }

    void Restore()
    {
        if (UIObj != null)
        {
            UIObj.SetActive(false);

        }

        // EnemyHealths stays null until the first DoJob, hence the null guard inside the loop
        // condition.
        for (int i = 0; EnemyHealths != null && i < EnemyHealths.Length; i++)
        {
            EnemyHealths[i].MultiPlier = 1;
        }

        IsInUse = false;

        GameObject.Destroy(EffectInstance);
        EffectInstance = null;
    }

    void DoJob()
    {
        IsInUse = true;


        UIObj.SetActive(true);
        // Only enemies present at this moment are boosted; enemies spawned later are neither
        // boosted nor reset.
        EnemyHealths = GameObject.FindObjectsOfType<EnemyHealth>();
        for (int i = 0; i < EnemyHealths.Length; i++)
        {
            EnemyHealths[i].MultiPlier = DamageIntensity;
        }

        Invoke("Restore", duration);

        EffectInstance = GameObject.Instantiate(EffectResource);
        EffectInstance.transform.position = transform.position;

    }

}
