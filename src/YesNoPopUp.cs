/*
 * A yes/no popup that stores the text and two callbacks, then opens. Each button runs its callback
 * if one was given, which must close the popup itself, and otherwise just closes it.
 */
using UnityEngine;
using System;

public class YesNoPopUp : PopUp
{
	public UILabel InfoLabel;
	private Action OnOKButtonAction;
	private Action OnCancellButtonAction;
	
	public void Show(string InfoText, Action OnYesButtonEvent, Action OnNoButtonEvent)
	{
		OnCancellButtonAction = OnNoButtonEvent;
		OnOKButtonAction = OnYesButtonEvent;
		InfoLabel.text = InfoText;
		Show();
	}
	
	public void OnCancelButton()
	{
		if (OnCancellButtonAction != null)
		{
			OnCancellButtonAction();
		}
		else
		{
			Close();
		}
	}
	
	public void OnOKButton()
	{
		if (OnOKButtonAction != null)
		{
			OnOKButtonAction();
		}
		else
		{
			Close();
		}
	}
}
