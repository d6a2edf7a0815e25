/*
 * A label that cycles through a fixed list of options for one challenge setting. Start finds the
 * NewChallengeMenu and pushes the current option to it. Each tap moves to the next option and
 * pushes again, while SetValue only changes the displayed option.
 */
using UnityEngine;
using System;

public class ToggleableString : MonoBehaviour
{
    public UILabel Label;
    public KeyValueString[] Options;

	public Type type;
	NewChallengeMenu Manager;
	public int             currentIndex;

	void Start(){
		Manager = NewChallengeMenu.GetNewChallengeMenu ();
        ChangeState();
	}

	public void OnButton()
    {
        // Wraps around: with three options, index 2 goes back to 0.
        currentIndex = (currentIndex + 1) % Options.Length;
        ChangeState();
    }

    public void SetValue(string value)
    {
        // Matching ignores case; an unknown value falls back to the first option.
        currentIndex = Array.FindIndex<KeyValueString>(Options, p => p.Value.ToLower() == value.ToLower());

        if (currentIndex == -1)
        {
            Debug.Log("Could not found " + value);
            currentIndex = 0;
        }

        UpdateUI();
    }

    public void UpdateUI()
    {
        Label.text = Localization.Get(Options[currentIndex].LocalizationKey);
    }

    private void ChangeState()
    {
        // change it globaly
        if (Manager != null)
        {
            Manager.OnDataChange(type, Options[currentIndex].Value);
        }

        UpdateUI();
    }


    [Serializable]
    public class KeyValueString
    {
        public string LocalizationKey;
        public string Value;
    }

    public enum Type
    {
        DayNight,
        Location,
        MatchDuration,
        RecordDuration,
        EntranceFee,
        TrafficDensity,
        TwoWay,
        Open
    }
}
