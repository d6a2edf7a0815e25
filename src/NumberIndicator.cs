/*
 * Shows the career wave index one-based: index 0 displays 1.
 */
using UnityEngine;
public class NumberIndicator : MonoBehaviour
{
    private void Start()
    {
        GetComponent<UILabel>().text = (GameManager.Instance.CareerModeWaveIndex + 1).ToString();
    }
}
