using UnityEngine;

/// <summary>
/// Destroys its object MaximumTime seconds after start, or sooner, with CheckOutOfView, once it is
/// behind the main camera.
/// </summary>
public class AutoDestruct : MonoBehaviour
{
    public float MaximumTime = 5;
    public bool CheckOutOfView = true;

    void Start()
    {
        Destroy(gameObject, MaximumTime);
    }

    void Update()
    {
        if (CheckOutOfView && Camera.main != null && transform.position.z < Camera.main.transform.position.z)
        {
            Destroy(gameObject);
        }
    }
}
