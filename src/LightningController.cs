using UnityEngine;

/// <summary>
/// The electric item's bolt: points at Target and stretches along z to reach it.
/// </summary>
public class LightningController : MonoBehaviour
{
    public Transform Target;

    void Update()
    {
        if (Target == null)
            return;
        Vector3 dir = Target.position - transform.position;
        if (dir.sqrMagnitude < 0.0001f)
            return;
        transform.rotation = Quaternion.LookRotation(dir);
        Vector3 scale = transform.localScale;
        scale.z = dir.magnitude;
        transform.localScale = scale;
    }
}
