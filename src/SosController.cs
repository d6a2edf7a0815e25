/*
 * Sets up a spawned SOS vehicle. Start adds an EnemyHealth with DecreaseRate 15 and Destroy as its
 * final job, creates a health bar and a position indicator, then starts the base finder for
 * Enemy-tagged targets; each result is passed to DozdMoveMentAI. Searching is enabled only while
 * that AI is enabled, and the object destroys itself on any level load.
 */
using UnityEngine;

public class SosController : BaseTargetFinder {

    DozdMoveMentAI AI;
	// Use this for initialization
    protected override void Start()
    {
	    
        //Add Health
        EnemyHealth health = gameObject.AddComponent<EnemyHealth>();
        health.DecreaseRate = 15;

        GameManagerAgent.CreateHealthBarForObject(health);

        PosIndicator pos = GameManagerAgent.CreatePositionIndicatorForObject(transform);
        pos.SetTweenColors(Color.white, Color.yellow);
        pos.SetBaseColor(Color.gray);

        health.finalJob = EnemyHealth.FinalJob.Destroy;

        // IsEnabled and the target handler both read AI, so it is assigned before base.Start runs.
        AI = GetComponent<DozdMoveMentAI>();

        OnTargetUpdate += OnTargetUpdateFunction;


        base.Start();
	}

    void OnLevelWasLoaded(int level)
    {
        Destroy(gameObject);
    }


    protected override string GetTargetTag()
    {
        return "Enemy";
    }

    protected override bool IsEnabled()
    {
        return AI.enabled;
    }



    void OnTargetUpdateFunction()
    {
        // A null result is passed straight through, leaving the AI with no target.
        AI.Target = FindedTarget;
    }
}
