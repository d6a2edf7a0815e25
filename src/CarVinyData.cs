using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vinyl: its thumbnail is in the scene, its full texture is loaded from Resources when used.
/// Loaded textures are kept until CleanUp.
/// </summary>
[Serializable]
public class CarVinyData
{
    public Texture2D ThumbTexture;
    public float Price;
    public string UseTexturePath;

    static Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();
    static CoroutineAgent loader;

    /// <summary>
    /// With cleanUp, the other vinyls' textures are let go first.
    /// </summary>
    public Texture2D GetUseTexture(bool cleanUp)
    {
        Texture2D texture;
        if (!loaded.TryGetValue(UseTexturePath, out texture))
        {
            if (cleanUp)
            {
                CleanUp();
            }
            texture = Resources.Load<Texture2D>(UseTexturePath);
            loaded[UseTexturePath] = texture;
        }
        return texture;
    }

    /// <summary>
    /// Loads on a later frame; StopLoadings drops the loads not yet done, so their callbacks never run.
    /// </summary>
    public void GetUseTextureAsync(Action<Texture2D> onLoaded, bool cleanUp)
    {
        if (loader == null)
        {
            loader = new GameObject("VinylLoader").AddComponent<CoroutineAgent>();
        }
        loader.StartCoroutine(Loading(onLoaded, cleanUp));
    }

    IEnumerator Loading(Action<Texture2D> onLoaded, bool cleanUp)
    {
        yield return null;
        onLoaded(GetUseTexture(cleanUp));
    }

    public static void StopLoadings()
    {
        if (loader != null)
        {
            loader.StopAllCoroutines();
        }
    }

    public static void CleanUp()
    {
        loaded.Clear();
    }
}
