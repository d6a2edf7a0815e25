/*
 * Shows the hint label only while the current input field is empty.
 */
using UnityEngine;

public class InputHint : MonoBehaviour 
{
	public UILabel HintLabel;

	public void OnInputChangeValue()
	{
		if (string.IsNullOrEmpty(UIInput.current.value))
			HintLabel.enabled = true;
		else
			HintLabel.enabled = false;
	}
}
