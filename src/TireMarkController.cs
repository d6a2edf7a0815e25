/*
 * Shows skid trails and tire smoke when the car's speed is above 98. A sharp steering difference
 * marks one side, braking marks both, and otherwise none are shown. Below that speed, everything
 * is off.
 */
using UnityEngine;

public class TireMarkController : MonoBehaviour {

	public TrailRenderer left, right;
	public ParticleSystem leftSmoke, rightSmoke;
	CarMove carMove;
	private float DeltaSteer;
	private float accelerometerCurrntX;

	public void Start()
	{
		carMove = GetComponent<CarMove>();
		leftSmoke.enableEmission = false; 
		rightSmoke.enableEmission = false; 
	}

	void Update()
	{
		// The difference is clamped to -1..1. For example, with accelerometerCurrntX at 0 and
		// Steer 0.6, it is -0.6, which passes the 0.45 threshold and marks the left side.
		DeltaSteer = Mathf.Clamp(accelerometerCurrntX - carMove.Steer, -1F, 1F);

		if (carMove.Speed > 98)
		{
			if (Mathf.Abs(DeltaSteer) > 0.45f)
			{
				if (DeltaSteer < 0)
				{
					right.enabled = false;
					left.enabled = true;
					
					leftSmoke.enableEmission = true;
					rightSmoke.enableEmission = false; 
				}
				else
				{
					right.enabled = true;
					left.enabled = false;
					
					rightSmoke.enableEmission = true; 
					leftSmoke.enableEmission = false; 
				}
			}
			else
			{
				right.enabled = false;
				left.enabled = false;
				
				leftSmoke.enableEmission = false; 
				rightSmoke.enableEmission = false; 
			}

			// This check runs after the steering branch, so braking overrides it and turns both
			// sides on.
			if (carMove.braking)
			{
				right.enabled = true;
				left.enabled = true;

				leftSmoke.enableEmission = true; 
				rightSmoke.enableEmission = true; 
			}
		}
		else
		{
			right.enabled = false;
			left.enabled = false;
			
			leftSmoke.enableEmission = false; 
			rightSmoke.enableEmission = false; 
		}
    }
}
