/*
 * Each time the object is enabled, sets the UILocalize key for the current mode, using the cop key
 * for any mode other than wanted, and relocalizes.
 */
using UnityEngine;
public class TextModeScripts : MonoBehaviour
{
    public string WantedKey;
    public string CopKey;
    public UILocalize LocalizeComponent;
    private void OnEnable()
    {
        // Falls back to a UILocalize on the same object.
        if (LocalizeComponent == null)
        {
            LocalizeComponent = GetComponent<UILocalize>();
        }
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            LocalizeComponent.key = WantedKey;
        }
        else
        {
            LocalizeComponent.key = CopKey;
        }
        LocalizeComponent.OnLocalize();
    }
}
