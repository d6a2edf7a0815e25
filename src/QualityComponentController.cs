/*
 * Enables at most one of three component groups set in the Inspector so they match the current
 * quality setting. It re-checks on enable and whenever GameSettings raises its quality-changed
 * event. Every group is turned off first, so only the chosen tier's components stay enabled.
 */
using UnityEngine;

public class QualityComponentController : MonoBehaviour
{
    public UnityEngine.MonoBehaviour[] GoodComponents;
    public UnityEngine.MonoBehaviour[] BeautifulComponents;
    public UnityEngine.MonoBehaviour[] FantasticComponents;

    private void OnEnable()
    {
        GameSettings.Instance.OnQualitySettingsChanged += UpdateComponents;
        // Runs once right away so the components match the current setting without waiting for the
        // next change event.
        UpdateComponents();

    }

    private void OnDisable()
    {
        GameSettings.Instance.OnQualitySettingsChanged -= UpdateComponents;
    }

    private void UpdateComponents()
    {
        // Turning every group off first means a switch from, say, Fantastic to Good leaves no
        // Fantastic components running.
        for (int i = 0; i < GoodComponents.Length; i++)
        {
            GoodComponents[i].enabled = false;
        }

        for (int i = 0; i < BeautifulComponents.Length; i++)
        {
            BeautifulComponents[i].enabled = false;
        }

        for (int i = 0; i < FantasticComponents.Length; i++)
        {
            FantasticComponents[i].enabled = false;
        }

        // Perfect selects BeautifulComponents, and any value not listed here leaves all three
        // groups disabled.
        switch (GameSettings.Instance.data.qulityType)
        {
            case QualityType.Good:
                for (int i = 0; i < GoodComponents.Length; i++)
                {
                    GoodComponents[i].enabled = true;
                }
                break;

            case QualityType.Perfect:
                for (int i = 0; i < BeautifulComponents.Length; i++)
                {
                    BeautifulComponents[i].enabled = true;
                }
                break;

            case QualityType.Fantastic:
                for (int i = 0; i < FantasticComponents.Length; i++)
                {
                    FantasticComponents[i].enabled = true;
                }
                break;
        }

    }
}
