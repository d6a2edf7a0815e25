/*
 * Spins the object about its own RotationAxis at Speed degrees per second, each frame.
 */
using UnityEngine;

public class ChopperScr : MonoBehaviour {

	public Vector3 RotationAxis;
	public float Speed = 45;

	void Update () {
		transform.Rotate(RotationAxis, Speed * Time.deltaTime, Space.Self);
	}
}
