/*
 * Renders a reflection cubemap with a hidden helper camera into a render texture that this
 * renderer's material reads as _Cube, refreshed in LateUpdate. It runs in edit mode too. OnDisable
 * destroys the helper camera and texture, and both are rebuilt lazily on the next update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RTReflaction : MonoBehaviour {

	public int	cubemapSize = 64;
	public bool	oneFacePerFrame;
	public Transform targetObj;

	public LayerMask	mask;

	private Camera	cam;
	private RenderTexture	rtex;
	private Vector3 newCamPos;
	
	void Start () {
		UpdateCubemap(63);
	}

	void LateUpdate () {

		if (oneFacePerFrame) {
			// Cycles through the six faces, one bit per face; e.g. frame 14 gives face 2 and mask
			// 1 << 2 = 4, so every face refreshes every six frames.
			int faceToRender = Time.frameCount % 6;
			int faceMask = 1 << faceToRender;
			UpdateCubemap (faceMask);
		} else {
			UpdateCubemap (55);
		}
	}

	private void UpdateCubemap(int faceMask) {
		if (!cam)
		{
			// Created lazily and hidden from the hierarchy and from saving; it stays disabled so
			// it renders only through RenderToCubemap.
			GameObject go = new GameObject("CubemapCamera", typeof(Camera));
			go.hideFlags = HideFlags.HideAndDontSave;
			go.transform.position = transform.position;
			go.transform.rotation = Quaternion.identity;
			cam = go.GetComponent<Camera> ();
			cam.depth = -10;
			cam.cullingMask = mask;
			cam.farClipPlane = 30;
			cam.enabled = false;
			cam.backgroundColor = Color.black;
		}
		
		if (!rtex)
		{
			// cubemapSize is read only when the texture is created, so later changes apply only
			// after it is rebuilt.
			rtex = new RenderTexture(cubemapSize, cubemapSize, 16);
			rtex.isCubemap = true;
			rtex.hideFlags = HideFlags.HideAndDontSave;
			GetComponent<Renderer>().sharedMaterial.SetTexture ("_Cube", rtex);
		}
		
		cam.transform.position = Camera.main.transform.position;
		newCamPos = cam.transform.position;
		// With targetObj set, y is minus the vertical gap between the main camera and targetObj;
		// e.g. camera at 5 and target at 1 give -4. Without it, the main camera's height is
		// negated.
		if (targetObj != null)
			newCamPos.y = -Mathf.Abs(targetObj.position.y - Camera.main.transform.position.y);
		
		else
			newCamPos.y = -Camera.main.transform.position.y;

		cam.transform.position = newCamPos;

		cam.transform.rotation = Quaternion.Euler (Camera.main.transform.rotation.eulerAngles.x, Camera.main.transform.rotation.eulerAngles.y, Camera.main.transform.rotation.eulerAngles.z - 180);

		cam.RenderToCubemap(rtex, faceMask);
	}
	 
	void OnDisable()
	{
		if (cam)
			DestroyImmediate (cam.gameObject);
		DestroyImmediate (rtex);
	}
}
