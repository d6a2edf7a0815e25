/*
 * Scrolls the renderer's main texture offset by x and y per second, using modulo to keep each
 * component below 1 in magnitude.
 */
using UnityEngine;



public class TileAnimation : MonoBehaviour {
	private Material myMat;
	public float x = 0.1f;
	public float y = 0.1f;
	private Vector2 offset;
	void Start()
	{
		myMat = GetComponent<Renderer>().material;
	}
	void Update()
	{
		offset.x = (offset.x + Time.deltaTime * x) % 1f;
		offset.y = (offset.y + Time.deltaTime * y) % 1f;
		myMat.mainTextureOffset = offset;
	}
}
