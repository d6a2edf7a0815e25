/*
 * Waits one second after start, then loads the dynamic texture asynchronously and shows it on the
 * UITexture when the callback delivers it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class runTextester : MonoBehaviour {
    public DynamicResourceTexture runTex;
    public UITexture tex;
	// Use this for initialization
	void Start () {
        StartCoroutine(Load());
	}

    IEnumerator Load()
    {
        yield return new WaitForSeconds(1);
        runTex.LoadAsync((Texture2D texture) =>
        {
            tex.mainTexture = texture;
        });
    }
}
