/*
 * Hides this object unless the career stats at indices 0, 1 and 2 are all true.
 */
using UnityEngine;
public class PerfectPart : MonoBehaviour
{
    private void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            if (!CareerModeStats.Instance.GetStat(i))
            {
                gameObject.SetActive(false);
                return;
            }
        }
    }
}
