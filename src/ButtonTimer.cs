/*
 * Counts a timer down in unscaled time, so it keeps running while the time scale is zero, and
 * refreshes a label with the remaining whole seconds about twice per second. When the timer passes
 * zero, it runs the button's click handlers and stops.
 */
using UnityEngine;

public class ButtonTimer : MonoBehaviour
{
    public float myTime = 5.0f;
    public UILabel TimeLabel;
    public bool Parenthesis;
    UIButton myButton;

    void Awake()
    {
        myButton = GetComponent<UIButton>();
        InvokeRepeating("UpdateLabel", 0, .49f);
    }

    // Update is called once per frame
    void Update()
    {
        myTime -= Time.unscaledDeltaTime;
        // Disabling the component stops Update, so the click handlers fire a single time. The
        // repeating label refresh keeps going and shows 0.
        if (myTime < 0)
        {
            if (myButton) EventDelegate.Execute(myButton.onClick);
            myTime = 0;
            UpdateLabel();
            enabled = false;
        }
    }

    void UpdateLabel()
    {
        if (Parenthesis)
        {
            // The "0" format rounds, so 4.6 seconds shows as 5.
            TimeLabel.text = "(" + myTime.ToString("0") + ")";
        }
        else
        {
            TimeLabel.text = myTime.ToString("0");
        }
    }
}
