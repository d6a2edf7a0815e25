/*
 * Each frame sets the child Slider to the assigned health divided by 100, so 100 health shows a
 * full bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour {
    public IHealth health;
    Slider progress;

	void Start () {
        progress = GetComponentInChildren<Slider>();
	}
	
	void Update () {
        progress.value = health.GetHealth() / 100;
	}
}
