/*
 * Creates a scene object that hosts a TapsellWrapper component and survives scene loads.
 */
using TapsellSDK;
using UnityEngine;
public class TapsellObject {
	public TapsellWrapper wrapper;
	public GameObject gameObject ;

	public TapsellObject () 
	{
		gameObject = new GameObject ("TapsellObject");
		wrapper = gameObject.AddComponent<TapsellWrapper> ();
		GameObject.DontDestroyOnLoad(gameObject);

	}



}
