using UnityEngine;

/// <summary>
/// Escort driver: keeps a few units ahead of its Target in the target's lane, to block it.
/// </summary>
public class ScortAI : DozdMoveMentAI
{
    public float LeadDistance = 5;

    protected override void UpdateSpeed()
    {
        controller.CurrentMinSpeed = MinSpeed;
        if (TargetCarMove == null)
            return;
        // Each unit too far ahead takes 2 km/h off the target's speed, each unit behind adds 2.
        float gap = transform.position.z - (Target.position.z + LeadDistance);
        controller.maxSpeed = Mathf.Max(TargetCarMove.SpeedInKm - gap * 2, MinSpeed);
    }

    protected override void FindBestLine()
    {
        if (!enabled || Target == null)
            return;
        LineIndex = NearestLine(Target.position.x);
    }
}
