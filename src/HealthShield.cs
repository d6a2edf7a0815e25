/*
 * Only stores a ShieldValue that defaults to 1; it has no behaviour of its own.
 */
using UnityEngine;

public class HealthShield : MonoBehaviour {
	public float ShieldValue = 1;
}
