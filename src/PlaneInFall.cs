using UnityEngine;

public class PlaneInFall : MonoBehaviour {

	// the target to follow; if not set, the parent is used
	public Transform Target;
	float FallX;

	/// <summary>
	/// Without a Target the parent must have a Rigidbody, which gets a forward speed of 25 and a
	/// spin.
	/// </summary>
	void Start () {
		// if target is not set yet
		if (Target == null) {
			Target = transform.parent;
			// the target is a rigidbody, so make it move forward and rotate
			Target.GetComponent<Rigidbody>().velocity = Vector3.forward * 25;
			Target.GetComponent<Rigidbody>().AddTorque(Vector3.up * 720); // rotate along up
			Target.GetComponent<Rigidbody>().AddTorque(Vector3.right * 320);   // rotate along right
		}

		// choose a random center to fall around
		FallX = Random.Range(-3f, 3f);

		// unparent from target so it does not rotate and move with target
		transform.SetParent(null);
	}

	/// <summary>
	/// Target must still exist; a missing Target or Rigidbody throws here every frame.
	/// </summary>
	void Update () {
		// rotate target along up
		Target.GetComponent<Rigidbody>().AddTorque(Vector3.up * 1720 * Time.deltaTime);

		// move with target, but always follow on a fixed position at y = 0
		transform.position = new Vector3(Target.position.x, 0, Target.position.z);
		// keep a fixed rotation of 90 degrees along right
		transform.eulerAngles = Vector3.right * 90;

		// move target towards corssing position (fall)
		Target.transform.position = Vector3.MoveTowards(Target.transform.position ,
		                                                new Vector3(FallX, Target.transform.position.y, Target.transform.position.z),
		                                                15 * Time.deltaTime);
	}
}
