/*
 * Hooks into QualityBase's quality-change callback but does nothing when quality changes.
 */
using UnityEngine;

public class QualityMaterials : QualityBase 
{
    #region Class Members

    #endregion

    #region Methods:Public

    protected override void OnQualityChange()
    {
    }
    #endregion

    #region Methods:Private

    #endregion

    #region Coroutines

    #endregion

    #region Events

    #endregion
}
