/*
 * Tracks whether any mesh under this object is on screen. It attaches a RenderListener to each
 * child MeshRenderer and counts visible parts, raising OnVisibleChange when the count moves
 * between none and some.
 */
using UnityEngine;

public class MessageOnVisible : MonoBehaviour {
	public delegate void VisibleChangeEvent (bool visible);
	public VisibleChangeEvent OnVisibleChange;
	private int partCount;
	private int visibleParts;

	public bool IsVisible { get; private set; }

	/// <summary>
	/// Renderers that already have a RenderListener are skipped and not counted, so partCount
	/// covers only listeners added here.
	/// </summary>
	protected void Awake () {
		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>()) {
			if ((meshRenderer.gameObject.GetComponent<RenderListener> () == null)) {
				partCount++;
				RenderListener listener = meshRenderer.gameObject.AddComponent<RenderListener> ();
				listener.controller = this;
			}
		}
	}

	public void PartBecameInvisible () {
		// Clamping to 0 and to partCount keeps the count in range if visibility callbacks arrive
		// unpaired.
		visibleParts--;
		if (visibleParts < 0)
			visibleParts = 0;

		if (visibleParts == 0) {
			IsVisible = false;
			OnVisibleChange (false);
		}
	}

	public void PartBecameVisible () {
		visibleParts++;
		if (visibleParts > partCount)
			visibleParts = partCount;
		// The event fires only on the change from hidden to visible, not for each further part.
		if (visibleParts > 0 && !IsVisible) {
			IsVisible = true;
			OnVisibleChange (true);
		}
	}
}
