/*
 * After the slider is released, waits one frame and then sets the UISlider back to value.
 */
using UnityEngine;
using System.Collections;

public class SetSliderValueOnRelease : MonoBehaviour 
{
	public float value = 0.5f;
	
	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			StartCoroutine(SetValue());
		}
	}
	
	private IEnumerator SetValue()
	{
		yield return null;
		GetComponent<UISlider>().value = value;
	}
}
