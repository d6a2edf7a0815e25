using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashController : MonoBehaviour
{	
	public float waitTime = 3;
	private static int m_LockLevel = 0;
	
	public static int LockLevel
	{
		get
		{
			return m_LockLevel;
		}
		set
		{
			// Clamped so unbalanced decrements can never drive the lock below zero.
			m_LockLevel = Mathf.Clamp(value, 0, int.MaxValue);
		}
	}
	
	private AnimatedAlpha alpha;
	
	// Use this for initialization
	IEnumerator Start()
	{
		StartCoroutine(GotoNextScene());
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		alpha = GetComponentInChildren<AnimatedAlpha>();
		
		float blend = 0;
		alpha.alpha = 0;
		while (blend < 1)
		{
			// Lerping from the current alpha with a growing blend eases in, over about 2 s at 0.5 per
			// second.
			alpha.alpha = Mathf.Lerp(alpha.alpha, 1, blend);
			blend += Time.deltaTime * 0.5f;
			yield return null;
		}
		alpha.alpha = 1;
	}
	
	/// <summary>
	/// Waits at least waitTime, then keeps waiting until every lock is released before loading
	/// MainMenu.
	/// </summary>
	IEnumerator GotoNextScene()
	{
		yield return new WaitForSeconds(waitTime);
		
		while (true)
		{
			if (LockLevel == 0)
			{
				break;
			}
			yield return null;
		}
		LevelChange.LoadLevelAsync("MainMenu", false, false);
	}
}
