/*
 * Applies its inspector-chosen Action to the banner through AdvertiseController on Start, then
 * repeats it ten more times half a second apart, over about five seconds.
 */
using UnityEngine;
using System.Collections;

public class AdvertiseAgent : MonoBehaviour
{
    public enum Action
    {
        Start,
        Stop
    }

    public Action action;

    private void Start()
    {
        DoJob();
        StartCoroutine(DoingJob());
    }

    private void DoJob()
    {
        if (action == Action.Start)
        {
            AdvertiseController.StartAdvertise();
        }
        else if (action == Action.Stop)
        {
            // Stop only disables the banner; it never creates one.
            AdvertiseController.ChangeAdvertiseState(false);
        }
    }

    private IEnumerator DoingJob()
    {
        for (int i = 0; i < 10; i++)
        {
            DoJob();
            yield return new WaitForSeconds(0.5f);
        }
    }
}
