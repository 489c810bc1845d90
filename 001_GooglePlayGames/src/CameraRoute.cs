/*
 * Moves a camera forward continuously and every few seconds cuts it to another segment of a
 * waypoint route, with each jump placed between calls to the screen fader. Waypoints are read as
 * pairs: the first of a pair is where the camera is placed and the second is the point it faces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraRoute : MonoBehaviour {

	public GameObject credits;
	public GameObject waypointContainer;
	public ScreenFader screenFader;
	public GameObject mainCamera;
	public GameObject gameCanvas;
	public float speed = 10;

	private Transform tr;
	private Transform[] waypoints;
	private int index;

	// Use this for initialization
	void Awake () {

		tr = GetComponent<Transform>();
		// GetComponentsInChildren also returns the container's own Transform, so that is element
		// 0, the first start point.
		waypoints = waypointContainer.GetComponentsInChildren<Transform>(false);
	}

	//-----------------------------------------------------------------------

	void OnEnable()
	{
		index = 0;
		tr.position = waypoints[index].position;
		Vector3 wantedDirection = waypoints[index+1].position - tr.position;
		tr.rotation = Quaternion.LookRotation(wantedDirection);

		StartCoroutine(FlyOverIsland());
	}

	//-----------------------------------------------------------------------

	void OnDisable()
	{
		StopAllCoroutines ();
	}

	//-----------------------------------------------------------------------

	void Update () {
		
		// Moves speed units per frame, not per second.
		tr.Translate(Vector3.forward*speed);
	}

	//-----------------------------------------------------------------------
	
	IEnumerator FlyOverIsland () {
	
		while(true)
		{
			yield return new WaitForSeconds (7);
			screenFader.FadeIn (0.5f);

			yield return new WaitForSeconds (0.5f);

			index += 2;

			// Keeps index+1 in range: with 5 entries the start points go 0, 2, then 4 > 3 wraps to
			// 0.
			if(index > waypoints.Length-2)
				index = 0;

			tr.position = waypoints[index].position;
			Vector3 wantedDirection = waypoints[index+1].position - tr.position;
			tr.rotation = Quaternion.LookRotation(wantedDirection);

			screenFader.FadeOut (0.5f);

			yield return new WaitForSeconds (0.5f);
		}
	}
}
