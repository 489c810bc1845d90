/*
 * Spins an object about a local axis at rotationSpeed degrees per second and implements Freeze by
 * pausing the spin for 7 seconds. The freezed flag, checked in Update, is the only link between
 * the freeze and the rotation, and OnEnable clears it so a re-enabled object spins again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateTargets : TargetBase {

	public Vector3 axis = Vector3.right;
	public float rotationSpeed = 1;
	public ParticleSystem freezeParticle;

	private Transform tr;
	private bool freezed;
	private bool hidden;

	//-----------------------------------------------------------------------

	void Start () {

		tr = GetComponent<Transform>();
	}

	//-----------------------------------------------------------------------

	void OnEnable()
	{
		freezed = false;
		freezeParticle.Stop();
	}

	//-----------------------------------------------------------------------

	void Update () {
	
		if(!freezed)
			tr.Rotate(axis, Time.deltaTime*rotationSpeed, Space.Self);
	}

	//-----------------------------------------------------------------------

	public override void Freeze () {

		if(!freezed)
		{
			freezed = true;
			// StopCoroutine by name only matches coroutines started by name, so both calls must
			// keep the string form.
			StopCoroutine("UnFreeze");
			StartCoroutine("UnFreeze");
		}
	}
	
	//-----------------------------------------------------------------------

	IEnumerator UnFreeze () {
		
		freezeParticle.Play();
		
		float t = 0;
		while(t<7)
		{
			yield return null; 
			t += Time.deltaTime;
		}
	
		freezed = false;
		freezeParticle.Stop();
	}
}
