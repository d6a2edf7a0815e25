/*
 * Picks which of a car's two named child shadows is active, depending on the scene. In "TestLevel"
 * both are deactivated; elsewhere the garage shadow is shown and the in-game shadow is hidden.
 * UpdateShadow runs on Awake, on each level load and on every quality settings change. OnEnable
 * subscribes it and OnDisable unsubscribes it.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour
{
    void Awake()
    {
        UpdateShadow();
    }
    void OnLevelWasLoaded(int lvl)
    {
        UpdateShadow();
    }
    void OnEnable()
    {
        GameSettings.Instance.OnQualitySettingsChanged += UpdateShadow;
    }
    void OnDisable()
    {
        GameSettings.Instance.OnQualitySettingsChanged -= UpdateShadow;
    }

    void UpdateShadow()
    {
        if (LevelChange.loadedLevelName == "TestLevel")
        {
            // Children are looked up by name, and a missing child is simply skipped.
            Transform tr = transform.Find("shadow-garage");

            if (tr != null)
            {
                tr.gameObject.SetActive(false);
            }
            tr = transform.Find("shadow-ingame");
            if (tr != null)
            {
                // This changes the shared material, so every renderer using it moves to queue
                // 3001, just after Unity's default transparent queue of 3000.
                tr.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
                tr.gameObject.SetActive(false);
            }
        }
        else
        {
            Transform tr = transform.Find("shadow-garage");
            if (tr != null)
            {
                tr.gameObject.SetActive(true);
            }
            tr = transform.Find("shadow-ingame");
            if (tr != null)
            {
                tr.gameObject.SetActive(false);
            }
        }
    }
}
