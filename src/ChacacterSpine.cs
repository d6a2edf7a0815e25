using UnityEngine;

/// <summary>
/// A gunner's spine: turns with the gun (the EnemyShot under Refrence, the character's root).
/// </summary>
public class ChacacterSpine : MonoBehaviour
{
    public Transform Refrence;
    EnemyShot gun;

    void LateUpdate()
    {
        if (Refrence == null)
            return;
        if (gun == null)
        {
            gun = Refrence.GetComponentInChildren<EnemyShot>();
            if (gun == null)
                return;
        }
        Vector3 rot = transform.eulerAngles;
        rot.y = gun.transform.eulerAngles.y;
        transform.eulerAngles = rot;
    }
}
