/*
 * Shows how far the recorded career timer is from the wave's desired time.
 */
using System;
using UnityEngine;
public class TimeLabel : MonoBehaviour
{
    private void Start()
    {
        var diff = CareerModeStats.Instance.GetTimer() - TimeSpan.FromMinutes(FindObjectOfType<CareerJobs>().datas[GameManager.Instance.CareerModeWaveIndex].DesiredTime);
        UILabel label = GetComponent<UILabel>();
        label.text = string.Empty;

        // Minutes and seconds are shown without a sign: a 3:20 run against 4 desired minutes gives
        // -40 s, displayed as 0':40''.
        label.text += Mathf.Abs(diff.Minutes) + "'";
        label.text += ":" + Mathf.Abs(diff.Seconds) + "''";
        
    }

}
