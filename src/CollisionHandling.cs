using UnityEngine;

/// <summary>
/// When this car hits an object tagged OtherTag, the other car is knocked away through its
/// ImpactMomentum: XIntensity sideways, ZIntensity along the road.
/// </summary>
public class CollisionHandling : MonoBehaviour
{
    public string OtherTag = "Player";
    public float ZIntensity = 20;
    public float XIntensity = 50;

    void OnCollisionEnter(Collision collision)
    {
        Transform other = collision.transform.root;
        if (!other.CompareTag(OtherTag))
            return;
        ImpactMomentum impact = other.GetComponent<ImpactMomentum>();
        if (impact == null)
            return;
        Vector3 away = other.position - transform.position;
        away.y = 0;
        away.Normalize();
        impact.Momentum = new Vector3(away.x * XIntensity, 0, away.z * ZIntensity);
    }
}
