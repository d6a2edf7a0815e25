using UnityEngine;

/// <summary>
/// Helicopter that flies after its Target, keeping Offset from it.
/// </summary>
public class CopterAI : MonoBehaviour
{
    public Transform Target;
    public Vector3 Offset = new Vector3(0, 0, -8);
    public float FollowSpeed = 1.5f;

    void Update()
    {
        if (Target == null)
            return;
        Vector3 goal = Target.position + Offset;
        goal.y = transform.position.y;
        transform.position = Vector3.Lerp(transform.position, goal, FollowSpeed * Time.deltaTime);
    }
}
