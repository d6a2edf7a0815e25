/*
 * Holds one callback set by Register and runs it when the object gets OnClick; a later Register
 * replaces the earlier callback.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour {
	
	System.Action ClickEvent;

	public void Register (System.Action clickEvent) {
		ClickEvent = clickEvent;
	}

	void OnClick () {
		if (ClickEvent != null) {
			ClickEvent();
		}
	}
}
