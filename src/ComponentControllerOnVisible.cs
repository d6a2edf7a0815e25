/*
 * Keeps a chosen behaviour disabled until this object's meshes are seen, then toggles it with
 * visibility through the inherited OnVisibleChange event.
 */
using UnityEngine;

public class ComponentControllerOnVisible : MessageOnVisible {

	public MonoBehaviour component;

	private void Start () {
		OnVisibleChange += VisibleChange;
		
		if (component)
			component.enabled = false;
	}
	
	private void VisibleChange (bool state) {
		if (component)
			component.enabled = state;
	}
}
