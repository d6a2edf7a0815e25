using UnityEngine;

/// <summary>
/// A career lose rule with a meter: it fills while the rule's condition holds and drains
/// otherwise; a full meter loses the mission. With no enemy in play the distance is infinite.
/// </summary>
public abstract class DistanceLoseBase
{
    public float Value;
    public CareerModeStats.LoseReason ReasonForLost;
    protected float FillPerSecond = 0.25f;
    protected float DrainPerSecond = 0.2f;
    /// <summary>
    /// Localization key shown over the meter; null keeps the text the flow manager set.
    /// </summary>
    protected string Key;

    public bool IsGameOver { get { return Value >= 1; } }

    protected abstract bool IsLosing(float minDistToEnemy, float maxDistAhead, float speedPercent);

    /// <summary>
    /// Moves the meter by step seconds and returns whether the rule is active (its meter shows
    /// while it fills and drains unseen, as CareerWinManager.UpdateBusting does).
    /// </summary>
    public bool Update(float minDistToEnemy, float maxDistAhead, float speedPercent, float step)
    {
        bool losing = IsLosing(minDistToEnemy, maxDistAhead, speedPercent);
        Value = Mathf.MoveTowards(Value, losing ? 1 : 0, (losing ? FillPerSecond : DrainPerSecond) * step);
        return losing;
    }

    public void UpdateUI(UIProgressBar progress, UILocalize localize)
    {
        progress.value = Value;
        if (Key != null && localize != null && localize.key != Key)
        {
            localize.key = Key;
            localize.OnLocalize();
        }
    }
}

/// <summary>
/// Lost when the nearest enemy stays farther than maxDist.
/// </summary>
public class LosingSuspectLogic : DistanceLoseBase
{
    float MaxDist;

    public LosingSuspectLogic(float maxDist)
    {
        MaxDist = maxDist;
        ReasonForLost = CareerModeStats.LoseReason.LostTarget;
        Key = "LOSING_SUSPECT";
    }

    protected override bool IsLosing(float minDistToEnemy, float maxDistAhead, float speedPercent)
    {
        return minDistToEnemy > MaxDist && !float.IsPositiveInfinity(minDistToEnemy);
    }
}

/// <summary>
/// Hostage levels: lost when the player stays so close that the suspect notices.
/// </summary>
public class HostageLogic : DistanceLoseBase
{
    public float DetectDist = 20;

    public HostageLogic()
    {
        ReasonForLost = CareerModeStats.LoseReason.SuspectDetectedYou;
        Key = "SUSPECT_DETECTING";
    }

    protected override bool IsLosing(float minDistToEnemy, float maxDistAhead, float speedPercent)
    {
        return minDistToEnemy < DetectDist;
    }
}

/// <summary>
/// Busted when the player is under 10% speed with an enemy within 10 units: 4 s from empty to
/// full, draining at 0.2 a second otherwise.
/// </summary>
public class BustingLogic : DistanceLoseBase
{
    public BustingLogic()
    {
        ReasonForLost = CareerModeStats.LoseReason.Busted;
    }

    protected override bool IsLosing(float minDistToEnemy, float maxDistAhead, float speedPercent)
    {
        return speedPercent < 0.1f && minDistToEnemy < 10;
    }
}
