/*
 * Launches a hidden physics body with a relative impulse and spin, shows it for delayTime seconds,
 * then snaps it back to its saved start pose and hides it again. OnEnable starts this cycle on its
 * own unless hasTrigger is set; with hasTrigger, each Trigger call runs one cycle, and the blocked
 * flag turns away a second Trigger while one is running. Freeze stops every coroutine and holds
 * the body kinematic. UnFreeze lets it fall again after seven seconds and then resumes the cycle.
 * Whenever the linked Target reports disabled, the body is put back to rest at the start pose.
 */
using UnityEngine;
using System.Collections;

public class BoomTarget : TargetBase {

	public float delayTime = 10;
	public Vector3 impulseForce;
	public Vector3 rotationForce;
	public float startDelay;
	public float unfreezeDelay;
	public Target target;
	public Transform tr;
	public Rigidbody rb;
	public Renderer rend;
	public ParticleSystem ps;
	public ParticleSystem freezeParticle;
	public bool hasTrigger;

	private bool blocked;
	private Vector3 startPos;
	private Quaternion startRot;
	private bool freezed;
	private AudioSource audio1;

	/// <summary>
	/// The start pose is read here once, so OnEnable, OnDisable and every cycle return the body to
	/// where it was placed in the scene.
	/// </summary>
	void Awake(){
		audio1 = GetComponent<AudioSource>();
		rend.enabled = false;
		rb.isKinematic = true;
		startPos = tr.position;
		startRot = tr.rotation;
	}

	void OnEnable ()
	{
		freezed = false;
		freezeParticle.Stop();
		blocked = false;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		rb.isKinematic = true;
		rend.enabled = false;
		rb.position = startPos;
		rb.rotation = startRot;

		if(!hasTrigger)
			StartCoroutine (Impulse());
	}

	void OnDisable(){
		StopAllCoroutines ();
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		rb.isKinematic = true;
		rb.position = startPos;
		rb.rotation = startRot;
		rend.enabled = false;
		freezeParticle.Stop();
	}

	IEnumerator Impulse(){
		// The short wait and the end-of-frame yield mean the first disabled check runs after that
		// delay, not in the same frame as OnEnable or Trigger.
		yield return new WaitForSeconds (0.05f);
		yield return new WaitForEndOfFrame();
		if(!target.IsDisabled()){
			if(!hasTrigger)
				yield return new WaitForSeconds (startDelay);
			if(!target.IsDisabled()){
				while(true){
					rend.enabled = true;
					ps.Play();
					audio1.Play();
					rb.isKinematic = false;
					rb.AddRelativeForce(impulseForce, ForceMode.Impulse);
					rb.AddRelativeTorque (rotationForce , ForceMode.Impulse);
					yield return new WaitForSeconds (delayTime);
					rb.velocity = Vector3.zero;
					rb.angularVelocity = Vector3.zero;
					rb.isKinematic = true;
					tr.position = startPos;
					tr.rotation = startRot;
					rend.enabled = false;
					// In triggered mode there is one launch per Trigger, and clearing blocked lets
					// the next Trigger in. In auto mode the loop repeats until the Target is
					// disabled.
					if(hasTrigger || target.IsDisabled()){
						blocked = false;
						break;
					} 
				}
			}	
		}
		if(target.IsDisabled()){
			StopAllCoroutines();
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.isKinematic = true;
			rb.position = startPos;
			rb.rotation = startRot;
			rend.enabled = false;
		}
		yield return true;
	}

	public override void Trigger(){
		if(hasTrigger && !blocked && !target.IsDisabled()){
			blocked = true;
			StartCoroutine(Impulse());
		}
	}

	public override void Freeze(){
		if(!freezed){
			// Freezing only takes effect while the Target is above the start height, that is,
			// mid-flight. StopAllCoroutines here also cancels a running Impulse.
			if(target.transform.position.y > startPos.y){
				freezed = true;
				StopAllCoroutines();
				rb.isKinematic = true;
				StartCoroutine(UnFreeze());
			}
		}
	}

	IEnumerator UnFreeze(){
		freezeParticle.Play();
		float t = 0;
		while(t < 7){
			if(target.IsDisabled()){
				break;
			}
			yield return null;
			t += Time.deltaTime;
		}
		freezeParticle.Stop();
		// Physics resumes from the frozen pose, so the body falls on from there before the cycle
		// restarts after unfreezeDelay.
		rb.isKinematic = false;
		yield return new WaitForSeconds(unfreezeDelay);

		freezed = false;
		blocked = false;
		if(!hasTrigger && !target.IsDisabled())
			StartCoroutine (Impulse ());
		if(target.IsDisabled()){
			StopAllCoroutines();
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.isKinematic = true;
			rb.position = startPos;
			rb.rotation = startRot;
			rend.enabled = false;
		}
	}
}
