/*
 * A click handler that asks the scene's GarageCamera, found once in Awake, to ease its orbit to
 * the preset in pos.
 */
using UnityEngine;

public class SetGarageCameraToSpecialPosition : MonoBehaviour {

    public CameraPolarPos	pos;
	private GarageCamera	garageCamera;

	private void Awake () {
		garageCamera = FindObjectOfType<GarageCamera>();
	}

	public void OnClick () {
		garageCamera.MoveToSpetialPolarPosition(pos);
	}
	
}
