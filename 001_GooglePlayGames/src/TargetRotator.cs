/*
 * Swings an object to a set rotation and back on a repeating timer. After startTime, each cycle
 * waits delayTime, turns to the target rotation, holds it for showTime and turns back to the
 * start. Both turns use the same rate, so each takes about rotationTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetRotator : TargetBase {

	public float startTime;
	public Vector3 rotationAxis = Vector3.right;
	public float rotationAngle = 90;
	public float rotationTime = 1f;
	public float delayTime = 1f;
	public float showTime = 1f;

	private Transform tr;
	private Quaternion startRotation;

	//-----------------------------------------------------------------------

	 void Start () {
	
		tr = GetComponent<Transform>();
		startRotation = tr.rotation;
		StartCoroutine (RotateIt());
	}

	//-----------------------------------------------------------------------
	
	IEnumerator RotateIt () {
		
		float startAngle = 0;

		// A quaternion component of magnitude 1 means a 180-degree turn about that single axis;
		// only then is its Euler angle used as the base angle, otherwise the base is 0.
		if(Mathf.Abs(startRotation.x)==1)
			startAngle = startRotation.eulerAngles.x;
		else if(Mathf.Abs(startRotation.y)==1)
			startAngle = startRotation.eulerAngles.y;
		else if(Mathf.Abs(startRotation.z)==1)
			startAngle = startRotation.eulerAngles.z;
		
		yield return new WaitForSeconds (startTime);
	
		while(true)
		{
			yield return new WaitForSeconds (delayTime);
			Quaternion wantedRotation = Quaternion.AngleAxis(startAngle+rotationAngle, rotationAxis);

			float wantedAngle = Quaternion.Angle(tr.localRotation, wantedRotation);
			
			while(true)
			{
				// The rate is wantedAngle/rotationTime degrees per second, so 90 degrees over 1 s
				// turns 90 degrees per second; within 0.05 degrees the rotation snaps exactly.
				tr.rotation = Quaternion.RotateTowards(tr.localRotation, wantedRotation, Time.deltaTime*(wantedAngle/rotationTime));

				if (Quaternion.Angle (tr.localRotation, wantedRotation) < 0.05f) 
				{
					tr.localRotation = wantedRotation;
					break;
				}

				yield return true;
			}

			yield return new WaitForSeconds (showTime);

			while(true)
			{
				tr.rotation = Quaternion.RotateTowards(tr.localRotation, startRotation, Time.deltaTime*(wantedAngle/rotationTime));

				if (Quaternion.Angle (tr.localRotation, startRotation) < 0.05f) 
				{
					tr.localRotation = startRotation;
					break;
				}

				yield return true;
			}
		}
	}
	//-----------------------------------------------------------------------
}
