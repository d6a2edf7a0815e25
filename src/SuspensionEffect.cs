/*
 * Spaces the Middles evenly in height between Base and Top, changing only y. For example, Base 0,
 * Top 3 and two middles give 1 and 2.
 */
using UnityEngine;

public class SuspensionEffect : MonoBehaviour 
{
	public Transform[] Middles;
	public Transform Top;
	public Transform Base;
	
	void Start()
	{
		if (Base == null)
		{
			Base = transform.Find("Base");
		}
		ArrangePositions();
	}
	
	public void ArrangePositions()
	{
		float diffrence = Top.position.y - Base.position.y;
		diffrence /= Middles.Length + 1;
		for (int i = 0; i < Middles.Length; i++)
		{
			Vector3 pos = Middles[i].position;
			pos.y = Base.position.y + (i + 1) * diffrence;
			Middles[i].position = pos;
		}
		
	}
}
