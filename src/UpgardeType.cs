/*
 * Five upgradeable vehicle attributes, from top speed to nitro; topSpeed is zero.
 */
using UnityEngine;

public enum UpgardeType{
	topSpeed,Acceleration,brake,handling,nitro
}
