/*
 * Asset that only stores raw image bytes for serialization.
 */
using System;

using UnityEngine;


[Serializable]
public class RuntimeTexture : ScriptableObject
{
    public byte[] ImageBytes;
}
