/*
 * Sets up the result screen in Awake, where a false stat at index 0 counts as a loss. On a loss it
 * toggles the configured objects, shows the localized text for the recorded lose reason and
 * enables the objects for the current mode. Otherwise it only hides the lose label.
 */
using UnityEngine;
using System;
public class Lose : MonoBehaviour
{
    public UILabel LoseLabel;
    public GameObject[] DisableObjsOnLost;
    public GameObject[] EnableObjsOnLost;
    public GameObject[] CopEnabledObjs;
    public GameObject[] WantedEnabledObjs;

    public KeyValue[] ReasonTexts;

    private bool Lost;

    private void Awake()
    {
        Lost = !CareerModeStats.Instance.GetStat(0);

        if (Lost)
        {
            DoLostJobs();
        }
        else
        {
            LoseLabel.enabled = false;
        }

    }

    private void DoLostJobs()
    {
        for (int i = 0; i < DisableObjsOnLost.Length; i++)
        {
            DisableObjsOnLost[i].SetActive(false);
        }
        for (int i = 0; i < EnableObjsOnLost.Length; i++)
        {
            EnableObjsOnLost[i].SetActive(true);
        }
        // No reason, or a reason with no entry in ReasonTexts, leaves the label hidden.
        if (CareerModeStats.Instance.Reason == CareerModeStats.LoseReason.None)
        {
            LoseLabel.enabled = false;
        }
        else
        {
            // Array.Find returns the first entry with a matching reason, so a duplicated reason
            // uses its first key.
            KeyValue reasonText = Array.Find(ReasonTexts, delegate (KeyValue p)
            {
                return p.Reason == CareerModeStats.Instance.Reason;
            });
            if (reasonText == null)
            {
                LoseLabel.enabled = false;
            }
            else
            {
                LoseLabel.enabled = true;
                LoseLabel.text = Localization.dictionary[reasonText.LocalizationKey][Localization.languageIndex];
            }
        }
        for (int i = 0; i < CopEnabledObjs.Length; i++)
        {
            // Each mode's objects are set active in their own mode and inactive in the other.
            CopEnabledObjs[i].SetActive(GameManager.Instance.careerGameMode == CareerGameMode.police);
        }
        for (int i = 0; i < WantedEnabledObjs.Length; i++)
        {
            WantedEnabledObjs[i].SetActive(GameManager.Instance.careerGameMode == CareerGameMode.wanted);
        }
    }
    [Serializable]
    public class KeyValue
    {
        public CareerModeStats.LoseReason Reason;
        public string LocalizationKey;
    }
}
