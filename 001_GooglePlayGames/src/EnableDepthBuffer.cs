/*
 * At start, makes the camera render a depth texture unless it already has a mode set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableDepthBuffer : MonoBehaviour {
	
	void Start () {
		Set();
	}
	
	void Set () {
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None) {
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}

	}
}
