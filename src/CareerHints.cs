/*
 * Fills this object's UILabel at Start with a random localized hint. Wanted mode uses WantedKeys;
 * otherwise hostage levels use CopHostageKeys and other levels use CopNormalKeys.
 */
using UnityEngine;

public class CareerHints : MonoBehaviour
{

    public string[] WantedKeys;
    public string[] CopNormalKeys;
    public string[] CopHostageKeys;
    // Use this for initialization
    void Start()
    {
        UILabel label = GetComponent<UILabel>();
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            // The int overload of Random.Range excludes its upper bound, so each array needs at
            // least one key.
            label.text = Localization.dictionary[WantedKeys[Random.Range(0, WantedKeys.Length)]][Localization.languageIndex];
        }
        else if (GameManager.Instance.careerState.HostageLevel)
        {
            label.text = Localization.dictionary[CopHostageKeys[Random.Range(0, CopHostageKeys.Length)]][Localization.languageIndex];
        }
        else
        {
            label.text = Localization.dictionary[CopNormalKeys[Random.Range(0, CopNormalKeys.Length)]][Localization.languageIndex];
        }
    }

}
