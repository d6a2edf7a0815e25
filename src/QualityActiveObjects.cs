/*
 * Turns each listed GameObject on or off to match the current quality level, using that object's
 * flag for Good, Perfect or Fantastic.
 */
using UnityEngine;

public class QualityActiveObjects : QualityBase 
{
    /// <summary>
    /// Serializable so that the states array can be filled in from the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class ObjStateInQualityModes
    {
        public GameObject theGameObject;
        public bool InGood;
        public bool InBeautiful;
        public bool InFantastic;
    }

    public ObjStateInQualityModes[] states;

    protected override void OnQualityChange()
    {
        {
            for (int i = 0; i < states.Length; i++)
            { 
                // A quality value outside these three cases matches nothing and leaves every
                // object as it was.
                switch (GameSettings.Instance.data.qulityType)
                {
                    case (QualityType.Good):
                        states[i].theGameObject.SetActive(states[i].InGood);
                        break;

                    // The Perfect level reads the InBeautiful flag.
                    case (QualityType.Perfect):
                        states[i].theGameObject.SetActive(states[i].InBeautiful);
                        break;

                    case (QualityType.Fantastic):
                        states[i].theGameObject.SetActive(states[i].InFantastic);
                        break;
                }

            }
        }

    }
}
