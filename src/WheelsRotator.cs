/*
 * Each frame, turns every wheel about its x axis, in its parent's space, by an amount proportional
 * to the body's forward velocity. The circumference comes from the first wheel's renderer height
 * times π.
 */
using UnityEngine;
using System.Collections.Generic;

public class WheelsRotator : MonoBehaviour
{
	private float dps;
	private Rigidbody MyRigidbody;
	private float circumference;
	public List<Transform> wheels;
	
	public void Start()
	{
		MyRigidbody = GetComponent<Rigidbody>();
		if(wheels != null && wheels.Count > 0 && wheels[0] != null)
		{
			circumference = wheels[0].GetComponentInChildren<Renderer>().bounds.size.y * Mathf.PI;
		}
	}
	
	void Update()
	{
		// For example, a z velocity of 10, a circumference of 2 and a 0.02 s frame give 10/2 × 360
		// × 0.02 = 36, which is passed to each wheel.
		dps = (MyRigidbody.velocity.z / circumference) * 60f * 6f * Time.deltaTime;
		
		for (int i = 0; i < wheels.Count; i ++)
		{
			wheels[i].RotateInOtherSpace(dps, 0f, 0f, wheels[i].parent);
		}
	}
}
