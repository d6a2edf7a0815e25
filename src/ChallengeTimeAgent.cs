/*
 * Persistent challenge timer. CreateAgent builds it, it survives scene loads, it counts down in
 * unscaled time, and it fires OnTimeOver once only HTTP_DELAY seconds remain. It destroys itself
 * when the "ChallengeLevel" scene loads.
 */
using UnityEngine;
using System.Collections;
using System;

public class ChallengeTimeAgent : MonoBehaviour
{
    #region content
    /// <summary>
    /// Seconds held back from the countdown: StartCounting(60) fires after about 50 s.
    /// </summary>
    private const float HTTP_DELAY = 10f;

    #endregion

    #region singelton
    private static ChallengeTimeAgent instance;
    public static ChallengeTimeAgent Instance
    {
        get
        {
            return instance;
        }
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    public static void CreateAgent()
    {
        GameObject agentObject = new GameObject("ChallengeTimeAgent");
        instance = agentObject.AddComponent<ChallengeTimeAgent>();
    }
    #endregion

    void OnLevelWasLoaded(int index)
    {
        if (Application.loadedLevelName == "ChallengeLevel")
        {
            Destroy(gameObject);
        }
    }


    private float time;

    public Action OnTimeOver = delegate { };
    public void StartCounting(float time)
    {
        this.time = time;
        StartCoroutine(DecreaseTime());
    }

    IEnumerator DecreaseTime()
    {
        while (time - HTTP_DELAY > 0)
        {
            // Unscaled time keeps the countdown running when Time.timeScale is lowered.
            time -= Time.unscaledDeltaTime;
            yield return null;
        }
        OnTimeOver();
    }
}
