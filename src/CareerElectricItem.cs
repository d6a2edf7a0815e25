/*
 * Electric item. On use it picks the nearest enemy within 25 units that carries no ElectricJob
 * yet. It then attaches an ElectricJob that pushes that enemy sideways, away from this object, and
 * spawns a sound and a lightning effect parented here; the job and the effect are both destroyed
 * after 5 seconds. Enemies are collected only once, by tag, in Start, so cars tagged later are
 * never considered. Init must run before DoTasks because the warning path uses the controller that
 * Init finds.
 */
using UnityEngine;

public class CareerElectricItem : CareerItemBase,Iinitializable
{

    private GameObject[] Enemies;
    private float Range = 25f;
    private GameObject SoundObj;
    private float duration = 5f;

    private GameObject HitParticle;

    private InGameUIController controller;


	// Use this for initialization
	void Start () {
        Enemies = GameObject.FindGameObjectsWithTag("Enemy");
        SoundObj = Resources.Load<GameObject>("ElectricSound");
        HitParticle = Resources.Load<GameObject>("lightning");
	}
   
    public override ItemUI.Type GetItemType()
    {
        return ItemUI.Type.electric;
    }

    public override bool DoTasks()
    {
        GameObject enemy;
        // The target check runs before the charge check. With no target, the warning is shown and
        // no charge is spent, even when charges are already zero.
        if ((enemy = FindTargetEnemy()) == null)
        {
            controller.WarningLabel.text = Localization.dictionary["ELECTRIC_WARNING"][Localization.languageIndex];
            controller.LastWarningTime = Time.time;
            return false;
        }

        if (Amount > 0) { Amount--; }
        else { return false; }

        DoJob(enemy);
        return true;
    }

    public void Init()
    {
        controller = FindObjectOfType<InGameUIController>();
    }

    void DoJob(GameObject targetEnemy)
    {
        var job = targetEnemy.AddComponent<ElectricJob>();
        // Steer is +1 when the enemy lies to the right of this object and -1 otherwise, equal x
        // included. For example, enemy x 3 and own x 1 give +1, which pushes it further right.
        job.SteerValue = targetEnemy.transform.position.x - transform.position.x > 0 ? 1 : -1;
        Instantiate(SoundObj, transform.position, Quaternion.identity);
        var lightning = Instantiate(HitParticle, transform.position + new Vector3(0, 0.5f, 0), Quaternion.LookRotation(targetEnemy.transform.position - transform.position, Vector3.up)) as GameObject;
        lightning.GetComponent<LightningController>().Target = targetEnemy.transform;
        // Parenting keeps the lightning attached to this object as it moves.
        lightning.transform.SetParent(this.transform);

        // When the job is destroyed, ElectricJob.OnDestroy turns the enemy's AI back on.
        Destroy(job, duration);
        Destroy(lightning, duration);
    }

    GameObject FindTargetEnemy()
    {
        GameObject nearest = null;
        // minDist starts at Range, so only an enemy strictly closer than 25 units can win. If none
        // qualifies, null is returned.
        float minDist = Range;
        for (int i = 0; i < Enemies.Length; i++)
        {
            // An enemy destroyed since Start compares equal to null and is passed over.
            if (Enemies[i] == null) continue;
            float currentDist = Vector3.Distance(transform.position, Enemies[i].transform.position);
            // An enemy that already carries an ElectricJob is skipped, so one car is never shocked
            // twice at once.
            if (Enemies[i].GetComponent<ElectricJob>() == null && currentDist < minDist)
            {
                nearest = Enemies[i];
                minDist = currentDist;
            }
        }
        return nearest;
    }
}
