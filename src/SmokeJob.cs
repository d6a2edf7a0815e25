/*
 * Lowers CurrentPercentOfSpeed by 0.6 on any entering root collider tagged Enemy.
 */
using UnityEngine;

public class SmokeJob : MonoBehaviour {
	void OnTriggerEnter(Collider other){
		Collider r = other.transform.root.GetComponent<Collider>();
		if(r!=null && r.CompareTag("Enemy")){
			r.GetComponent<CarMove>().CurrentPercentOfSpeed -=.6f;

		}
	}
}
