/*
 * Each physics step, Momentum loses DragCoef units per second along its own direction. It snaps to
 * zero once its squared length is 0.1 or less, and a magnitude of 15 or more is cut back to 14.
 */
using UnityEngine;

public class ImpactMomentum : MonoBehaviour {

	public float DragCoef = 14;
    public Vector3 Momentum = Vector3.zero;


	void FixedUpdate () {

        Vector3 dir = Momentum.normalized;
        
        if (Momentum.sqrMagnitude <= 0.1) {
            Momentum = Vector3.zero;
        } else {
            Momentum -= DragCoef * dir * Time.fixedDeltaTime;
        }

        if (Momentum.magnitude >= 15) {
            Momentum = dir * 14;
        }

	}
}
