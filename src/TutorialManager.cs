/*
 * Runs the in-game tutorial as a fixed sequence: gas, brake, nitro, double nitro, duties and
 * health, after which the manager destroys itself. Once StartDelay has passed and DelayBetween has
 * elapsed since the last completed step, Update calls the current step's job every frame. Until
 * the player does what the step asks, the job pauses the game, highlights the control and shows
 * localized hint text. When the player does it, the job resumes the game, hides the hint and
 * advances the state. The last two steps wait for the OK button instead of a driving action.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {

	private enum State{Gas, Brake, Nitro, NitroX2, Duties, Health};

	public float StartDelay = 2;
	public float DelayBetween = 2;

	CarMove carMove;
	State state;
	InGameUIController UIController;

	float StartTime;
	float LastMeasuredTime;

	/// <summary>
	/// The OK button sets this; Update clears it during the waits, so only a click made while a
	/// step is showing counts.
	/// </summary>
	bool freezed = false;
	bool clicked = false;
	/// <summary>
	/// Pauses or resumes only when the value changes, so jobs can set it every frame without
	/// repeating the calls.
	/// </summary>
	bool Freezed {
		get {
			return freezed;
		}
		set {
			if (freezed != value) {
				freezed = value;
				if (freezed) {
					GameManager.Instance.Pause();
				} else {
					GameManager.Instance.Resume();
				}
			}
		}
	}

	void Start () {
		carMove = GameObject.FindWithTag("Player").GetComponent<CarMove>();
		state = State.Gas;
		UIController = FindObjectOfType <InGameUIController>();
		StartTime = Time.time;

		UIController.TutOkBut.gameObject.SetActive(false);
		UIController.TutOkBut.onClick.Add(new EventDelegate(delegate() {
			clicked = true;
		}));
    }

	void Update () {
		if (Time.time < StartTime + StartDelay) {
			clicked = false;
			return;
		}

		// LastMeasuredTime starts at 0, so the first step also waits until Time.time passes
		// DelayBetween.
		if (Time.time > LastMeasuredTime + DelayBetween) {			
			switch (state){
				case State.Gas:
					GasJob();
				break;

				case State.Brake:				
					BrakeJob();
				break;

				case State.Nitro:
					NitroJob();
				break;

				case State.NitroX2:
					NitroX2Job();
				break;

				case State.Duties:
					DutiesJob();
				break;

				case State.Health:
					HealthJob();
				break;
			}
		} else {
			clicked = false;
		}
	}

    /// <summary>
    /// Reparents the highlighter under the widget and copies its pivot and size, so it covers that
    /// widget while shown.
    /// </summary>
    void ShowHighlighter(UIWidget RefSprite) {
        UIController.Highlighter.transform.SetParent(RefSprite.transform);
        UIController.Highlighter.pivot = RefSprite.pivot;
        UIController.Highlighter.transform.localPosition = Vector3.zero;
        UIController.Highlighter.width = RefSprite.width;
        UIController.Highlighter.height = RefSprite.height;
        UIController.Highlighter.gameObject.SetActive(true);
    }

    void ShowHighlighter2(UIWidget RefSprite) {
        UIController.Highlighter2.transform.SetParent(RefSprite.transform);
        UIController.Highlighter2.pivot = RefSprite.pivot;
        UIController.Highlighter2.transform.localPosition = Vector3.zero;
        UIController.Highlighter2.width = RefSprite.width;
        UIController.Highlighter2.height = RefSprite.height;
        UIController.Highlighter2.gameObject.SetActive(true);
    }

	/// <summary>
	/// Until the car accelerates, this keeps the game paused with the gas control highlighted; once
	/// the car accelerates, it resumes the game and moves on to braking.
	/// </summary>
	void GasJob () {
		if (carMove.accelerating) {
			state = State.Brake;
			LastMeasuredTime = Time.time;
			Freezed = false;
			UIController.TutorialPopUp.Close();
            UIController.Highlighter.gameObject.SetActive(false);
		} else {
			Freezed = true;
            ShowHighlighter(UIController.GasSprite);
			UIController.TutorialPopUp.Show();
			UIController.TutorialText.text = Localization.dictionary["GASTUT"][Localization.languageIndex];
		}
	}

	void BrakeJob () {
		if (carMove.braking) {
			state = State.Nitro;
			LastMeasuredTime = Time.time;
			Freezed = false;
			UIController.TutorialPopUp.Close();
            UIController.Highlighter.gameObject.SetActive(false);
		} else {
			Freezed = true;
            ShowHighlighter(UIController.BrakeSprite);
			UIController.TutorialPopUp.Show();
			UIController.TutorialText.text = Localization.dictionary["BRAKETUT"][Localization.languageIndex];
		}
	}

	void NitroJob () {
		bool usingNitro = carMove.nitroInUse;

		// if device has gas auto accell type, nitro also needs more then 1 fingur
		if (Application.platform == RuntimePlatform.Android)
        {
            // if it is on gas auto accllration mode,
            if (GameSettings.Instance.data.accerationType == AccelerationType.Auto)
            {
                // check with two fingurs
                if (usingNitro && Input.touchCount >= 2)
                {
                    usingNitro = true;
                }
                else
                {
                    usingNitro = false;
                }
            }
        }

		// LastMeasuredTime keeps its braking value here, so NitroX2 can start on the next frame
		// once DelayBetween has passed since braking.
		if (usingNitro) {
			state = State.NitroX2;
			Freezed = false;
			UIController.TutorialPopUp.Close();
            UIController.Highlighter.gameObject.SetActive(false);
            UIController.Highlighter2.gameObject.SetActive(false);
		} else {
			Freezed = true;
            ShowHighlighter(UIController.NitroSprite);
            ShowHighlighter2(UIController.GasSprite);
			UIController.TutorialPopUp.Show();			
			UIController.TutorialText.text = Localization.dictionary["NITROTUT"][Localization.languageIndex];
		}        
	}

	void NitroX2Job () {
		// Nothing happens until nitroVolume drops below 0.7.
		if (carMove.nitroVolume < .7f) {
			if (carMove.IsUsingDoubleNitroPower) {
				state = State.Duties;
				// Adding 1 makes the duties step wait DelayBetween plus one second, which is 3
				// seconds with the defaults.
				LastMeasuredTime = Time.time + 1;
				Freezed = false;
				UIController.TutorialPopUp.Close();
				UIController.Highlighter.gameObject.SetActive(false);
                UIController.Highlighter2.gameObject.SetActive(false);
			} else {
				Freezed = true;
                ShowHighlighter(UIController.NitroSprite);
				UIController.TutorialPopUp.Show();				
				ShowHighlighter2(UIController.GasSprite);
				UIController.TutorialText.text = Localization.dictionary["NITROX2TUT"][Localization.languageIndex];
			}
		}
	}

	void DutiesJob () {
		if (clicked) {
			state = State.Health;
			LastMeasuredTime = Time.time;
			Freezed = false;
			UIController.TutorialPopUp.Close();
            UIController.Highlighter.gameObject.SetActive(false);
            UIController.TutOkBut.gameObject.SetActive(false);
		} else {
			Freezed = true;
            ShowHighlighter(UIController.DutiesContainer);
			UIController.TutorialPopUp.Show();
			UIController.TutorialText.text = Localization.dictionary["DUTYTUT"][Localization.languageIndex];
			UIController.TutOkBut.gameObject.SetActive(true);
		}
	}

	void HealthJob () {
		if (clicked) {
			LastMeasuredTime = Time.time;
			Freezed = false;
			UIController.TutorialPopUp.Close();
			UIController.Highlighter.gameObject.SetActive(false);
			UIController.TutOkBut.gameObject.SetActive(false);
			// Destroying the manager ends the tutorial.
			Destroy(gameObject);
		} else {
			Freezed = true;
            ShowHighlighter(UIController.HealthContainer);
			UIController.TutorialPopUp.Show();
			UIController.TutorialText.text = Localization.dictionary["HEALTHTUT"][Localization.languageIndex];
			UIController.TutOkBut.gameObject.SetActive(true);
		}
	}
}
