/*
 * On click, returns the garage to the car view using the manager found at Start.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	    Manager = FindObjectOfType<CareerGarageUIManager>();
	}
    CareerGarageUIManager Manager;
	
	void OnClick()
	{
	    Manager.SetState(CareerGarageUIManager.State.ShowCar);
	}
}
