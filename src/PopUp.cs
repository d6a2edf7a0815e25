using UnityEngine;

/// <summary>
/// Popup shown and hidden by toggling its GameObject.
/// </summary>
public class PopUp : MonoBehaviour {

	public bool ResumeGameOnClose;
	public bool CloseOnStart = true;

	/// <summary>
	/// Close at baginning
	/// </summary>
	void Start () {
		// Closing on Start also resumes the game when ResumeGameOnClose is set.
		if (CloseOnStart) {
			Close();
		}
	}

	/// <summary>
	/// Show the popup
	/// </summary>
	public void Show() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Close The pop up and resume the game if enabled
	/// </summary>
	public void Close() {
		// Deactivated before resuming, so the game never resumes with the popup still up.
		gameObject.SetActive(false);
		if (ResumeGameOnClose) {
			GameManager.Instance.Resume();
		}
	}
}
