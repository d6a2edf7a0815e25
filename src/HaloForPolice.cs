/*
 * Pulses a police light halo in size and tint. It runs only in TestLevel outside hostage levels,
 * and only while its renderer is on screen.
 */
using UnityEngine;

public class HaloForPolice : MonoBehaviour {
    public Color FirstColor;
    public Color SecondColor;
    public float CycleOffset;
    public float MinSize = 1;
    public float MaxSize = 4;
	public float speed = 2;
	// Update is called once per frame

    bool InGame = false;
    void Awake()
    {
        name = "halo";
    }
    void Start()
    {
        // Applies the level rule for the starting scene, since OnLevelWasLoaded only fires on
        // later loads.
        OnLevelWasLoaded(0);
    }
	void Update () {
        if (!enabled)
            return;
        // The absolute sine repeats every π / speed seconds. A CycleOffset of 0.5 shifts it by
        // half a cycle, so paired lights alternate.
        float cycle = Mathf.Abs (Mathf.Sin (Time.time * speed + Mathf.PI * CycleOffset));
		float size = cycle * (MaxSize - MinSize) + MinSize;
        Color tintColor = Color.Lerp(FirstColor, SecondColor, cycle);
		transform.localScale = Vector3.one * size;

        GetComponent<Renderer>().material.SetColor("_TintColor" , tintColor);
	}

    void OnLevelWasLoaded(int level)
    {
        enabled = InGame = LevelChange.loadedLevelName == "TestLevel" && !GameManager.Instance.careerState.HostageLevel;
        GetComponent<Renderer>().enabled = enabled;
    }

    void OnBecameVisible()
    {
        enabled = true && InGame;
        GetComponent<Renderer>().enabled = enabled;
    }

    void OnBecameInvisible()
    {
        enabled = false;
        GetComponent<Renderer>().enabled = enabled;
    }
}
