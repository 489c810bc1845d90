/*
 * Throws a rigidbody target upward from a fixed start pose in time with a lumbering animation.
 * Each ThrowTarget round plays the animation, shows the Target after half a second, resets the
 * body and gives it an upward impulse of 20 along its local up axis, then returns to Idle. In auto
 * mode each round schedules the next one itself; with hasTrigger, each Trigger runs one round.
 */
using UnityEngine;
using System.Collections;

public class LumberATarget : TargetBase {

	public float startTime;
	public float delayTime;
	public Target target;
	public Rigidbody rb;
	public Animation anim;
	public AudioSource audio1;
	public ParticleSystem freezeParticle;
	public bool hasTrigger;

	private Vector3 startPos;
	private Quaternion startRot;
	private bool blocked;
	private bool freezed;

	void Awake(){
		startPos = rb.position;
		startRot = rb.rotation;
	}

	void OnEnable ()
	{
		anim.Play("Idle");
		target.ResetTarget();
		target.HideTarget();
		rb.transform.position = startPos;
		rb.transform.rotation = startRot;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		rb.useGravity = false;
		rb.isKinematic = true;
		blocked = false;

		if(!hasTrigger)
			StartTarget();
	}

	void OnDisable(){
		StopAllCoroutines();

	}

	void StartTarget(){
		StartCoroutine(ThrowTarget(true));
	}

	IEnumerator ThrowTarget(bool wait){
		// Only the first throw waits startTime; the loop's later throws pass false.
		if(wait && !hasTrigger && !target.IsDisabled())
			yield return new WaitForSeconds(startTime);
		anim.Play("Lumbering");
		yield return new WaitForSeconds(0.5f);
		if(!target.IsDisabled()){
			target.ShowTarget();
			rb.transform.position = startPos;
			rb.transform.rotation = startRot;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.isKinematic = false;
			rb.useGravity = true;

			rb.AddForce(rb.transform.up*20, ForceMode.Impulse);
		}
		yield return new WaitForSeconds(0.5f);
		anim.Play("Idle");
		// Together with the two half-second waits, a round lasts delayTime seconds; for example,
		// delayTime 4 starts the next throw 4 seconds after the previous one began.
		yield return new WaitForSeconds(delayTime-1);
		if(!hasTrigger && !target.IsDisabled())
			StartCoroutine(ThrowTarget(false));
	}

	public override void Trigger(){
		if(hasTrigger && !blocked && !target.IsDisabled()){
			blocked = true;
			StartTarget();
		}
	}

	public override void Freeze(){
		// Freezing holds the body kinematic for a fixed seven seconds, with no early end if the
		// Target is disabled in the meantime.
		if(target.IsVisible()){
			freezed = true;
			rb.isKinematic = true;
			StartCoroutine(UnFreeze());
		}
	}

	IEnumerator UnFreeze(){
		freezeParticle.Play();
		yield return new WaitForSeconds(7);
		freezed = false;
		rb.isKinematic = false;
		freezeParticle.Stop();
	}
}
