/*
 * Flies an object around a closed loop of waypoints, turning gradually toward the current one and
 * moving forward each frame. Awake records the starting pose and OnEnable restores it with the
 * index at zero, so each time the object is enabled it restarts the route from the same place.
 */
using UnityEngine;

public class AIShip : MonoBehaviour {

	public Transform[] waypoints;
	public float speed = 5;

	private Transform tr;
	private int waypointIndex;
	private Vector3 startPos;
	private Quaternion startRot;
	
	//-----------------------------------------------------------------------
	
	void Awake () {
		
		tr = GetComponent<Transform>();

		startPos = tr.position;
		startRot = tr.rotation;
	}
	
	//-----------------------------------------------------------------------
	
	void OnEnable()
	{
		waypointIndex = 0;
		tr.position = startPos;
		tr.rotation = startRot;
	}

	//-----------------------------------------------------------------------
	
	void Update () {
	
		if(gameObject.activeSelf)
		{
			tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(waypoints[waypointIndex].position-tr.position), Time.deltaTime*0.5f);
			tr.Translate(Vector3.forward*Time.deltaTime*speed);
			
			// Within 10 units the next waypoint is chosen, wrapping to 0 after the last one.
			if(Vector3.Distance(tr.position, waypoints[waypointIndex].position) < 10f)
			{
				waypointIndex ++;
				
				if(waypointIndex > waypoints.Length-1)
					waypointIndex = 0;
			}
		}
	}
	//-----------------------------------------------------------------------
}
