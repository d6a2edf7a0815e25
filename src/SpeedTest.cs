/*
 * Times count POST requests sent one after another, starting each only when the previous callback
 * arrives. It prints every duration, then a final running average.
 */
using System.Diagnostics;
using UnityEngine;

public class SpeedTest : MonoBehaviour
{

    public int count = 1000;

	// Use this for initialization
	void Start ()
    {
        StartProcess(count, 0);
	}

    void StartProcess(int count,long time)
    {
        if(count > 0)
        {
            // count is decremented before sending, so count + 1 in the prints counts down from the
            // total to 1.
            count--;
            Stopwatch watch = new Stopwatch();
            watch.Start();
            HttpWebRequestSender.Instance.SendPostRequest("Highwayracerusers/version", " ", (data) =>
            {
                watch.Stop();
                if (data.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    print("Request "+(count + 1)+"  Took: " + watch.ElapsedMilliseconds);
                    // Each duration is averaged with the running value, so recent requests weigh
                    // more. Starting from 0, 100 ms gives 50, then 200 ms gives 125; long division
                    // truncates.
                    StartProcess(count, (time + watch.ElapsedMilliseconds) / 2);
                }
                else
                {
                    print("BadRequest " + (count + 1) + "  Took: " + watch.ElapsedMilliseconds);
                    StartProcess(count, (time + watch.ElapsedMilliseconds) / 2);
                }
            },true);
        }
        else
        {
            print("Average Time: " + time);
        }
    }
}
