/*
 * Mirrors a Unity UI InputField into an NGUI UIInput, copying the text across on every edit.
 */
using UnityEngine;

public class UnityInputToNguiInput : MonoBehaviour {

	public UnityEngine.UI.InputField UnityInput;
	public UIInput NguiInput;

	void Start () {
		UnityInput.onValueChange.AddListener(OnInputChange);
		UnityInput.onEndEdit.AddListener(OnInputSubmit);
	}

	void OnInputChange(string changedValue){
		NguiInput.value = changedValue;
	}

	void OnInputSubmit(string changedValue){
		NguiInput.value = changedValue;
		// Only the end of editing submits, after the final text is copied.
		NguiInput.Submit();
	}

}
