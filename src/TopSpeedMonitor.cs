/*
 * Runs on the player car each frame and passes its top-speed state and current speed to
 * Achievements.Instance.
 */
using UnityEngine;

public class TopSpeedMonitor : MonoBehaviour
{

	CarMove carMove;
	
	void Start ()
    {
		carMove = GetComponent<CarMove>();
	}

	void Update ()
    {

		// Retries the CarMove lookup each frame until one is found.
		if(carMove == null)
        {
			Start();
			return;
		}
		bool inTopSpeed = carMove.enabled && carMove.accelerating && carMove.CurrentPercentOfSpeed > 0.99f;
        float speed = carMove.Speed;

		if(Achievements.Instance != null)
        {
			Achievements.Instance.UpdateTopSpeed(inTopSpeed);
            Achievements.Instance.SetCurrentSpeed(speed);
		}
	}
}
