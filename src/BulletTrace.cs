using UnityEngine;

/// <summary>
/// A bullet's trace: flies to Target at Speed and is destroyed there.
/// </summary>
public class BulletTrace : MonoBehaviour
{
    public Vector3 Target;
    public float Speed = 300;

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, Target, Speed * Time.deltaTime);
        if ((transform.position - Target).sqrMagnitude < 0.01f)
        {
            Destroy(gameObject);
        }
    }
}
