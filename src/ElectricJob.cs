/*
 * Temporary control override added by the electric item. Start disables the car's DozdMoveMentAI,
 * LateUpdate forces it to accelerate without braking and steer at SteerValue, and OnDestroy turns
 * the AI back on.
 */
using UnityEngine;

public class ElectricJob : MonoBehaviour {

    private CarMove carMove;
    private DozdMoveMentAI AI;

    public float SteerValue = 1;

    // Use this for initialization
	void Start () {
        carMove = GetComponent<CarMove>();
        AI = GetComponent<DozdMoveMentAI>();
        if (AI != null) { AI.enabled = false; }
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // LateUpdate runs after every Update in the frame, so these inputs replace any set earlier
        // in the same frame.
        carMove.accelerating = true;
        carMove.Steer = SteerValue;
        carMove.braking = false;

        // Past x of ±5.7, steering drops to 0 and is never set back. For example, a car reaching x
        // 6 drives straight from then on.
        if (transform.position.x > 5.7f)
        {
            SteerValue = 0;
        }
        else if (transform.position.x < -5.7f)
        {
            SteerValue = 0;
        }
	}

    void OnDestroy()
    {
        if (AI != null) { AI.enabled = true; }
    }
}
