/*
 * Logs the global maximum shader LOD once at start; Update does nothing.
 */
using UnityEngine;

public class ShaderLODLogger : MonoBehaviour {

	
	void Start () {
		Debug.Log("Shader LOD IS: "+Shader.globalMaximumLOD);
	}
	

	void Update () {
	}
}
