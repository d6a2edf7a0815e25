/*
 * Its Start and Update bodies are empty, so it changes nothing at runtime.
 */
using UnityEngine;

public class SetSpriteSize : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	
	}
}
