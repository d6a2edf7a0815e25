/*
 * Subclasses override OnQualityChange, which runs once on enable and again on each GameSettings
 * quality event until disabled. RecoveryAttribute is an empty marker for classes and structs.
 */
using UnityEngine;


public class QualityBase : MonoBehaviour
{
    private void OnEnable()
    {
        GameSettings.Instance.OnQualitySettingsChanged += OnQualityChange;
        OnQualityChange();
    }

    private void OnDisable()
    {
        GameSettings.Instance.OnQualitySettingsChanged -= OnQualityChange;
    }

    protected virtual void OnQualityChange() { }
}


[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct)]
public class RecoveryAttribute : System.Attribute
{
    
}
