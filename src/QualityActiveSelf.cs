/*
 * Shows or hides this object's Renderer to suit the quality level, while the GameObject itself
 * stays active.
 */
using UnityEngine;

public class QualityActiveSelf : QualityBase 
{
    /// <summary>
    /// By default the renderer is hidden at Good and shown at Perfect and Fantastic.
    /// </summary>
    public bool InGood = false;
    public bool InBeautiful = true;
    public bool InFantastic = true;

    protected override void OnQualityChange()
    {
        {
            switch (GameSettings.Instance.data.qulityType)
            {
                case (QualityType.Good):
                     GetComponent<Renderer>().enabled = InGood;
                    break;

                // Perfect uses InBeautiful.
                case (QualityType.Perfect):
                    GetComponent<Renderer>().enabled = InBeautiful;
                    break;

                case (QualityType.Fantastic):
                    GetComponent<Renderer>().enabled = InFantastic;
                    break;
            }
        }
	}
}
