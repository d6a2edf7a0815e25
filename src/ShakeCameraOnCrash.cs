/*
 * Shakes the camera on collisions in proportion to the impact speed along the contact normal, and
 * vibrates Android devices on hard hits when vibration is enabled. The camera is found on level
 * load only for Player-tagged objects; on any other object this component removes itself.
 */
using UnityEngine;

public class ShakeCameraOnCrash : MonoBehaviour 
{
	private CameraFixed myCamera;

	private void OnLevelWasLoaded(int lvl)
	{
		if (CompareTag("Player"))
		{
			myCamera = FindObjectOfType<CameraFixed>();
		}
		else
		{
			Destroy(this);
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (myCamera != null)
		{
			float collisionForce = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);

			if (collisionForce > 10f && Application.platform == RuntimePlatform.Android && GameSettings.Instance.data.VibrationEnabled)
			{
				AndroidHelper.Instance.Viberate();
			}
			
			// For example, a force of 30 becomes 1.5 and shakes at 1.2. A force of 2 becomes 0.1,
			// is raised to the 0.15 floor, and shakes at 0.12.
			collisionForce /= 20f;
			collisionForce = Mathf.Max(collisionForce, 0.15f);
			myCamera.Shake(collisionForce * 0.8f);	
		}
	}
}
