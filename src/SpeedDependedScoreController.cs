/*
 * On each physics step where the car is enabled and its speed is above 100, adds one fixed time
 * step to the high-speed amount. It also adds a step to the opposite-lane amount when the car is
 * in the opposite lane and has not crashed, so both amounts count seconds.
 */
using UnityEngine;

public class SpeedDependedScoreController : MonoBehaviour
{
    private CarMove myCar;

	void Awake ()
	{
        myCar = GetComponent<CarMove>();
	}
	
	void FixedUpdate ()
	{

        if (myCar.enabled && myCar.Speed > 100)
	    {
            ScoreManager.Instance.IncKeepSpeedAbove100Kmh(Time.fixedDeltaTime);


	        if (myCar.InOppositLine && !myCar.Crached)
	        {
                ScoreManager.Instance.IncOppositLine(Time.fixedDeltaTime);
	        }
	    }
	}
}
