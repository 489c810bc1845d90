/*
 * Moves a target between points, either looping forever or, when hasTrigger is set, once out to
 * points[1] and back to points[0] after a Trigger call. The movement coroutines move at moveSpeed
 * units per second, count a point as reached within 0.5 units and pause delayTime there, turning
 * the object toward lookAt when set. Freeze stops all coroutines for up to 7 seconds, and UnFreeze
 * restarts the leg that index selects. blocked limits the triggered trip to once per enable, and a
 * hit on the linked Target ends movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetMover : TargetBase {

	public Transform[] points;
	public Transform lookAt;
	public float moveSpeed = 1f;
	public float delayTime = 1f;
	public float startTime;
	public ParticleSystem freezeParticle;
	public bool hasTrigger;
	public Target target;

	private Transform tr;
	private Vector3 startPos;
	private int index;
	private bool blocked;
	private bool freezed;

	//-----------------------------------------------------------------------

	void Awake () {
	
		tr = GetComponent<Transform>();
		startPos = tr.position;
	}

	//-----------------------------------------------------------------------

	void OnEnable()
	{
		freezed = false;
		blocked = false;
		// index is not reset here, so a re-enabled looping mover heads first for the point it last
		// aimed at.
		tr.position = startPos;
		freezeParticle.Stop(); 

		if(!hasTrigger)
			StartCoroutine(MoveIt(true));
	}

	//-----------------------------------------------------------------------

	void OnDisable()
	{
		StopAllCoroutines ();
		tr.position = startPos;
		freezeParticle.Stop(); 
	}

	//-----------------------------------------------------------------------

	IEnumerator MoveIt (bool wait) {
	
		// Only the first run waits startTime; the unfreeze restart passes false.
		if(wait)
			yield return new WaitForSeconds(startTime);

		while(true)
		{
			if(lookAt!=null)
			{
				tr.rotation = Quaternion.LookRotation(lookAt.position-tr.position);
				// The extra 90 degrees of yaw turns the object sideways to lookAt rather than
				// pointing its forward axis at it.
				tr.rotation = Quaternion.Euler(tr.rotation.eulerAngles.x, tr.rotation.eulerAngles.y+90, tr.rotation.eulerAngles.z);
			}

			tr.position = Vector3.MoveTowards(tr.position, points[index].position, Time.deltaTime*moveSpeed);

			if(Vector3.Distance(tr.position, points[index].position) < 0.5f)
			{
				index ++;

				// Wraps to 0 after the last point; with 3 points the order is 0, 1, 2, 0.
				if(index > points.Length-1)
					index = 0;

				yield return new WaitForSeconds(delayTime);
			}

			yield return true;
		}
	}
	
	//-----------------------------------------------------------------------

	IEnumerator MoveItStartTrigger () {
	
		// The outbound leg aims at points[1]; index also tells UnFreeze which leg to resume.
		index = 1;

		while(true)
		{
			if(lookAt!=null)
			{
				tr.rotation = Quaternion.LookRotation(lookAt.position-tr.position);
				tr.rotation = Quaternion.Euler(tr.rotation.eulerAngles.x, tr.rotation.eulerAngles.y+90, tr.rotation.eulerAngles.z);
			}

			tr.position = Vector3.MoveTowards(tr.position, points[index].position, Time.deltaTime*moveSpeed);

			if(Vector3.Distance(tr.position, points[index].position) < 0.5f)
			{
				yield return new WaitForSeconds(delayTime);
				break;
			}

			yield return null;
		}

		// The return leg is skipped once the target has been hit, leaving the mover where it
		// stopped.
		if(!target.IsDisabled())
			StartCoroutine(MoveItEndTrigger());
	}
	
	//-----------------------------------------------------------------------

	IEnumerator MoveItEndTrigger () {
	
		index = 0;

		while(true)
		{
			if(lookAt!=null)
			{
				tr.rotation = Quaternion.LookRotation(lookAt.position-tr.position);
				tr.rotation = Quaternion.Euler(tr.rotation.eulerAngles.x, tr.rotation.eulerAngles.y+90, tr.rotation.eulerAngles.z);
			}

			tr.position = Vector3.MoveTowards(tr.position, points[index].position, Time.deltaTime*moveSpeed);

			if(Vector3.Distance(tr.position, points[index].position) < 0.5f)
			{
				yield return new WaitForSeconds(delayTime);
				break;
			}

			yield return null;
		}
	}

	//-----------------------------------------------------------------------

	public override void Trigger () {
	
		if(hasTrigger && !blocked && !target.IsDisabled())
		{
			blocked = true;
			StartCoroutine(MoveItStartTrigger());
		}
	}
	
	//-----------------------------------------------------------------------
	
	public override void Freeze () {

		if(!freezed && !target.IsDisabled())
		{
			freezed = true;
			// Stopping every coroutine halts whichever leg is running, so the frozen object stays
			// put.
			StopAllCoroutines();
			StartCoroutine(UnFreeze());
		}
	}
	
	//-----------------------------------------------------------------------
	
	IEnumerator UnFreeze () {
		
		freezeParticle.Play ();
		float t = 0;
		
		while(t<7)
		{
			if(target.IsDisabled ())
				break;

			yield return null; 
			t += Time.deltaTime;
		}
		
		freezeParticle.Stop ();
		freezed = false;

		// A hit during the freeze ends all movement; otherwise the matching leg or the loop
		// restarts. With hasTrigger, an index of 0 starts the return leg even if Trigger was never
		// called.
		if(target.IsDisabled ())
		{
			StopAllCoroutines();
		}
		else if(!target.IsDisabled () && hasTrigger)
		{
			if(index==1)
				StartCoroutine (MoveItStartTrigger());
			else if(index==0)
				StartCoroutine (MoveItEndTrigger());
		}
		else if(!target.IsDisabled () && !hasTrigger)
		{
			StartCoroutine (MoveIt(false));
		}
	}
}
