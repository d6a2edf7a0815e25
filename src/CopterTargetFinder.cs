/*
 * Picks the helicopter's target. In police career mode it runs the base finder on Enemy-tagged
 * objects and sends each result to CopterAI, falling back to the player when nothing is found. In
 * every other mode it targets the player once and never starts the base finder.
 */
using UnityEngine;

public class CopterTargetFinder : BaseTargetFinder {

    private Transform PlayerTransform;
    private CopterAI AI;

    private bool _IsEnabled = true;
    // Use this for initialization
    protected override void Start()
    {
        PlayerTransform = GameObject.FindWithTag("Player").transform;
        AI = GetComponent<CopterAI>();
        _IsEnabled = GameManager.Instance.careerGameMode == CareerGameMode.police;
        if (_IsEnabled)
        {
            // Because the handler is subscribed before base.Start, any update raised during
            // base.Start reaches it.
            OnTargetUpdate += OnTargetUpdateFunction;
            base.Start();
        }
        else
        {
            AI.Target = PlayerTransform;
        }
    }

    protected override bool  IsEnabled()
    {
        return _IsEnabled;
    }

    protected override string GetTargetTag()
    {
        return "Enemy";
    }

    void OnTargetUpdateFunction()
    {
        if (FindedTarget != null)
        {
            AI.Target = FindedTarget;
        }
        else
        {
            AI.Target = PlayerTransform;
        }
    }
}
