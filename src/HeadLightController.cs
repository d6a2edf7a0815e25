/*
 * Shows or hides this renderer and any extra renderers as headlights. They are off at start and
 * after each level load. In TestLevel they follow the clock: on at night, off by day, after a
 * random delay.
 */
using UnityEngine;

public class HeadLightController : MonoBehaviour {
	public Renderer[] AdditionalRenderers;
	private Renderer myRenderer;
	private bool state;
	void Start () {
		myRenderer = GetComponent<Renderer>();
		state = false;
		UpdateState();
	}
	void OnLevelWasLoaded(int level){
		state = false;
		UpdateState();
		// Clock events are subscribed only in TestLevel. Removing first stops repeated loads from
		// adding duplicate handlers.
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
		state = false;
		// The random delay up to 0.7 seconds staggers the lights, so they don't all switch
		// together.
		this.Invoke("UpdateState",Random.Range(0.0f,0.7f));
	}
	private void OnNight(){
		state = true;
		this.Invoke("UpdateState",Random.Range(0.0f,0.7f));
	}
	
	private void UpdateState(){
		// If Start has not cached the renderer yet, Start runs instead, and it applies state
		// false.
		if(myRenderer==null){
			Start();
			return;
		}
		myRenderer.enabled = state;
		// The null check sits in the loop condition, so a missing array just skips the loop.
		for(int i=0;AdditionalRenderers!=null&&i<AdditionalRenderers.Length; i++){
			AdditionalRenderers[i].enabled=state;
		}
	}
}
