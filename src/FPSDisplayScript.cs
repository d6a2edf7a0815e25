using UnityEngine;

public class FPSDisplayScript : MonoBehaviour
{
    public float updateInterval = 0.5f;

    float accum; // FPS accumulated over the interval
    int frames; // Frames drawn over the interval
    float timeleft; // Left time for current interval


    void Start()
    {
        // Turns itself off when there is no GUIText to write to.
        if (!GetComponent<GUIText>())
        {
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Divides timeScale by the frame time, so the readout scales with game speed and a paused
        // game reads 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            GetComponent<GUIText>().text = System.String.Format("{0:F2} FPS", fps);

            // Below 10 shows red, below 30 yellow, and anything else green.
            if (fps < 10)
                GetComponent<GUIText>().material.color = Color.red;
            else
                if (fps < 30)
                GetComponent<GUIText>().material.color = Color.yellow;
            else
                GetComponent<GUIText>().material.color = Color.green;
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
