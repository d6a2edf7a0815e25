/*
 * Each physics step, reports this car's z position to ScoreManager as distance while the game has
 * started and the car has not crashed.
 */
using UnityEngine;

public class DistanceScoreController : MonoBehaviour 
{
    #region Class Members

    private Transform myTransform;
    private CarMove myCar;

    #endregion

	// Use this for initialization
    void Awake()
    {
        myTransform = transform;
        myCar = GetComponent<CarMove>();
    }

    void FixedUpdate()
    {
        if (!myCar.Crached && GameManager.Instance.GameStarted)
        {
            ScoreManager.Instance.SetDistanceAmount(myTransform.transform.position.z);
        }
    }

}
