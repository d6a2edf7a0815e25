using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Player health with collision damage; reaching below zero runs the game-over handlers once per
/// level load.
/// </summary>
public class Health : MonoBehaviour, IHealth {
    public float health = 100;

    // Shield that will be brought to the players health in the form of a divisor. Use qute high numbers (like 5).
    [System.NonSerialized]
    [HideInInspector]
	public float Shield = 1;

    private bool IsRunned;
    private float LastHitTime = float.NegativeInfinity;
    
    private UIProgressBar ProgressBar;
    private Action OnGameOver;

	// Collision
	public float HealthDecreaseIntensity = 6;
	public float MaxVelDif = 20;
	const float CollisionDelay = .7f;

    /// <summary>
    /// Uses strictly below zero, so health of exactly 0 does not lose; IsRunned keeps Lose from
    /// starting twice.
    /// </summary>
    private void CheckLostPossiblity() {
        if (health < 0&& !IsRunned) {
            // Lose
            StartCoroutine(Lose());
            IsRunned = true;
        }
    }

    #region IHealth implementation
    /// <summary>
    /// Handlers pile up until Lose fires them once and clears the list, or a level load clears it.
    /// </summary>
    public void RegisterOnGameOver(Action ev) {
        if (OnGameOver == null) {
            OnGameOver = new Action(ev);
        } else {
            OnGameOver += ev;
        }
    }

    public float GetHealth() {
        return this.health;
    }

    public GameObject Owner { get { return this.gameObject; } }
    #endregion

    /// <summary>
    /// Actions to do after the game is lost
    /// </summary>
    /// <returns></returns>
    IEnumerator Lose() {
        // wait for a frame
        yield return null;

        // Cleared after the call so a second Lose in the same level cannot fire the handlers
        // again.
        if (OnGameOver != null) {
            OnGameOver();
            OnGameOver = null;
        }

        // Reset ClassicScore
        ScoreManager.Instance.SaveAndResetClassicParams();
    }

    /// <summary>
    /// Reset Game Over delegate on new scene(level) load
    /// </summary>
    /// <param name="level"></param>
    void OnLevelWasLoaded(int level) {
        // The component may outlive a scene, so all per-level state goes back to its start values
        // here.
        OnGameOver       = null;
        health       = 100;
        IsRunned = false;
    }

    private void UpdateUI() {
		if (ProgressBar == null) {
			InGameUIController GameUi = FindObjectOfType <InGameUIController>();

			if (GameUi != null) {
				ProgressBar = GameUi.PlayerHealthProgress;
			} else {
				ProgressBar = null;
			}
		}
        
		if (ProgressBar != null) {
            // The bar takes 0..1, so 100 health shows full and 50 shows half.
            ProgressBar.value = health / 100;
        }
    }

    /// <summary>
    /// Can use to reduce the helth and check the state of game
    /// </summary>
    /// <param name="value"> health amount to remove </param>
    public void ModifyHealth(float value) {
        // A HealthDecreaseIntensity of zero or less turns all damage and healing off; Shield
        // divides what is left, so 6 damage with Shield 2 removes 3.
        health -= value * /*This is a very bad and lazy hack, since no mono biher implements the multiplier*/(HealthDecreaseIntensity > 0 ? 1 : 0) / Shield;

		// Negative values heal, but never above 100.
		if (health > 100) {
			health = 100;
		}

		UpdateUI();
        CheckLostPossiblity();
    }

    /// <summary>
    /// Collision Damage
    /// </summary>
    /// <param name="other"></param>
    void OnCollisionEnter(Collision other) {
        // if hit delay didn't pass
        if (Time.time - LastHitTime < CollisionDelay) {
            // Hits inside 0.7 seconds of the last counted one are ignored, so one crash does not
            // score on every contact.
            return;
        }

        if (!other.collider.isTrigger) {
            LastHitTime = Time.time;

			float ownSpeed = GetComponent <Rigidbody>().velocity.magnitude;
			float hitMag = other.relativeVelocity.magnitude;

			// Against a static object the share is impact speed over MaxVelDif: 10 over 20 gives
			// 0.5.
			hitMag /= MaxVelDif;

			if (other.collider.GetComponent <Rigidbody>() != null && other.collider.GetComponent <Rigidbody>().velocity.magnitude + ownSpeed > 0) {
				// Against a moving body the share is that body's speed over the sum of both
				// speeds: 30 against our 10 gives 0.75. Two stopped bodies keep the impact share.
				hitMag = other.collider.GetComponent <Rigidbody>().velocity.magnitude / (other.collider.GetComponent <Rigidbody>().velocity.magnitude + ownSpeed);
			}

			// Every counted hit takes at least 20% and at most 100% of HealthDecreaseIntensity, so
			// 1.2 to 6 by default.
			var damageMul = Mathf.Clamp(hitMag, .2f, 1);

			ModifyHealth(damageMul * HealthDecreaseIntensity);
        }
    }
}
