/*
 * Repeatedly launches a rigidbody with a local-space impulse and puts it back at its starting pose
 * after delayTime seconds. It stays kinematic until the first launch after startDelay. Each cycle
 * zeroes both velocities before moving it back, so the next impulse starts from rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetImpulse : TargetBase {
	
	public Vector3 impulseForce;
	public float startDelay;
	public float delayTime = 10f;
	public Transform graphic;

	private Transform tr;
	private Rigidbody rb;
	private Vector3 startPos;
	private Quaternion startRot;

	//-----------------------------------------------------------------------

	void Start () {

		tr = GetComponent<Transform>();
		rb = GetComponent<Rigidbody>();
		rb.isKinematic = true;
		startPos = tr.position;
		startRot = tr.rotation;
		StartCoroutine (Impulse());
	}

	//-----------------------------------------------------------------------

	IEnumerator Impulse () {
	
		yield return new WaitForSeconds(startDelay);
		while(true)
		{
			rb.isKinematic = false;
			rb.AddRelativeForce(impulseForce, ForceMode.Impulse);
			yield return new WaitForSeconds(delayTime);
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			tr.position = startPos;
			tr.rotation = startRot;
		}
	}
	//-----------------------------------------------------------------------

	void Update () {
	
		// The zero check avoids LookRotation on a zero vector; otherwise the graphic faces along
		// the flight path.
		if(rb.velocity.sqrMagnitude!=0 && graphic!=null)
			graphic.rotation = Quaternion.LookRotation(rb.velocity);
	}
}
