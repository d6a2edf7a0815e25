/*
 * Moves this object to the Asphalt layer. In TestLevel it stays active only at night, driven by
 * the clock's day and night events.
 */
using UnityEngine;

public class PostLight : MonoBehaviour {
	void Start () {
		// Calls the level-load handler directly, so the first scene also subscribes; the level
		// number is ignored.
		this.OnLevelWasLoaded(0);
		this.gameObject.layer = LayerMask.NameToLayer("Asphalt");
	}

	void OnLevelWasLoaded(int level){
		if(Application.loadedLevelName.Equals("TestLevel")){
			ClockController cc = ClockController.Instance;
			if(cc!=null){
				cc.OnDay -= OnDay;
				cc.OnNight -= OnNight;
				cc.OnDay += OnDay;
				cc.OnNight += OnNight;
			}
		}
	}

	private void OnDay(){
		this.gameObject.SetActive(false);
	}
	private void OnNight(){
		this.gameObject.SetActive(true);
	}
}
