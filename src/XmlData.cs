/*
 * Shared data shapes: a health interface, a serializable enemy vehicle record, and a high-score
 * record. The high-score record has safeFloat and safeInt values, option flags and a long time
 * value.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;



public interface IHealth{
	float GetHealth();
	GameObject Owner{get;}
}

[Serializable]
public struct EnemyVehichleData{
	public enum Type{Car,Copter,Motor}
	public GameObject Obj;
	/// <summary>
	/// Read by name as the distance at which this vehicle becomes active.
	/// </summary>
	public int DistToActive;
	public Type type;
	public string ID;
	public bool IsScort;
}






public struct ClassicHighScore{
	public safeFloat HighScore;
	public safeInt MaxComboOverTake;
	public string CarName;
	public bool MoreSpeed;
	public bool FullNitroVolum;
	public bool x2NitroPower;
	public bool x2NitroVolume;
	public bool x2BrakeExpire;
	public bool x2CoinExpire;
	public bool OneExtraLife;
	public long Time;
}
