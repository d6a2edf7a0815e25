/*
 * Lazily created singleton that holds one career run's results: three boolean checks, an elapsed
 * timer and a lose reason. Reset clears all three between runs. SetCheck and GetStat index Checks
 * directly, so an index outside 0 to 2 throws.
 */
using UnityEngine;
using System;

public class CareerModeStats {

    private static CareerModeStats instance = null;
    public static CareerModeStats Instance
    {
        get{
            if(instance == null){
                instance = new CareerModeStats();
            }
            return instance;
        }
    }

    public bool[] Checks;
    
    public enum LoseReason
    {
        None = 0,
        LostTarget,
        SuspectDetectedYou,
        StarsEnded,
        Busted
    }

    public TimeSpan timer;

    public LoseReason Reason;

    public CareerModeStats()
    {
        // Checks is fixed at three entries, and Reset keeps that size.
        Checks = new bool[3];
        timer = TimeSpan.FromSeconds(0);
    }
    public void Reset()
    {
        for (int i = 0; i < Checks.Length; i++)
        {
            Checks[i] = false;
        }
        timer = TimeSpan.FromSeconds(0);
        Reason = LoseReason.None;
    }

    public void SetCheck(int index)
    {
        Checks[index] = true;
    }

    public bool GetStat(int index)
    {
        return Checks[index];
    }

    public void SetTimer(TimeSpan time)
    {
        timer = time;
    }

    public TimeSpan GetTimer()
    {
        return timer;
    }
}
