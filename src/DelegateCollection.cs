/*
 * Shared delegate signatures, a one-method Init interface and a width-and-height pair used across
 * the game.
 */
using UnityEngine;
public delegate void CollisionFunc(Collision collision);
public delegate void RestartJob();
public delegate void CountdownEndDelegate();
public delegate void OnHttpWebRequestComplete(HttpPostResponseData data);
public delegate void ThreadRoutine<T>(T state);
public delegate void LandScapeCardClickLisener(int index);
public delegate void OnLevelChangingDelegate();
public delegate void OnQualitySettingsChangedDelegate();
public interface Iinitializable{
	void Init();
}

/// <summary>
/// A value type, so copies are independent and both fields start at zero.
/// </summary>
public struct NGUIDisplaySize{
	public int width;
	public int height;
}
