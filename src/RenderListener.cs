/*
 * Forwards this object's visibility callbacks to the MessageOnVisible that added it; controller
 * must be set before they arrive.
 */
using UnityEngine;

public class RenderListener : MonoBehaviour {
	public MessageOnVisible controller;

	private void OnBecameInvisible () {
		controller.PartBecameInvisible ();
	}

	private void OnBecameVisible () {
		controller.PartBecameVisible ();
	}
	
}
