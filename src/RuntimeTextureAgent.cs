/*
 * Loads an image from StreamingAssets with WWW inside a coroutine and optionally compresses it. It
 * hands the Texture2D to the callback, or null after logging the error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RuntimeTextureAgent: MonoBehaviour
{
    Coroutine lastLoad;

    public void GetTextureAsync(Action<Texture2D> OnLoaded, string AssetName, bool Compress)
    {
       lastLoad = StartCoroutine(LoadTexture(OnLoaded, AssetName, Compress));
    }

    /// <summary>
    /// Stops every coroutine on this component, not only the last load. lastLoad holds only the latest
    /// one.
    /// </summary>
    public void StopAllLoadings()
    {
        if (lastLoad != null) StopCoroutine(lastLoad);
        StopAllCoroutines();
    }

    IEnumerator LoadTexture(Action<Texture2D> OnLoaded, string AssetName, bool Compress)
    {
        string path = ("file://" + Application.streamingAssetsPath + AssetName);
        if (Application.platform == RuntimePlatform.Android)
        {
            path = Application.streamingAssetsPath + AssetName;
        }
        Debug.Log(path);
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;
            // Compress(false) skips high-quality compression.
            if (Compress) tex.Compress(false);
            OnLoaded(tex);
        }
        else
        {
            OnLoaded(null);
            Debug.LogError(www.error);
        }
    }
}
