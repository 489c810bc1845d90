/*
 * Makes a Target appear and vanish in a cycle of Show, Stay and Hide coroutines, each playing the
 * magic particle and a clip before toggling the target. Without hasTrigger the cycle starts on
 * enable after startDelay and repeats every delayTime. With hasTrigger, one Trigger call starts a
 * single cycle, and blocked stays set until the next OnEnable. A freeze, accepted only while the
 * target is shown, holds the stay timer for up to 7 seconds, and the stages check
 * target.IsDisabled so a hit target is not shown again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicTarget : TargetBase {

	public float startDelay;
	public ParticleSystem magicParticle;
	public Target target;
	public ParticleSystem freezeParticle;
	public AudioClip[] audioClips;

	public float showTime = 1f;
	public float delayTime = 10f;
	public bool rotateTarget;
	public float rotationSpeed;
	public bool hasTrigger;

	private Transform tr;
	private AudioSource audio;
	private bool blocked;
	private bool freezed;
	private bool hidden;

	//-----------------------------------------------------------------------

	void Awake () {

		tr = GetComponent<Transform>();
		audio = GetComponent<AudioSource>();
		target.HideTarget ();
		hidden = true;
	}

	//-----------------------------------------------------------------------

	void OnEnable()
	{
		blocked = false;
		freezed = false;

		target.HideTarget ();
		hidden = true;
		freezeParticle.Stop ();

		if(!hasTrigger)
			StartCoroutine(Show());
	}

	//-----------------------------------------------------------------------

	void OnDisbale()
	{
		StopAllCoroutines ();
	}

	//-----------------------------------------------------------------------

	void OnDisable()
	{
		StopAllCoroutines ();
		freezeParticle.Stop ();
	}

	//-----------------------------------------------------------------------

	void Update () {
	
		if(rotateTarget)
			tr.Rotate(0, Time.deltaTime*rotationSpeed, 0, Space.Self);
	}

	//-----------------------------------------------------------------------

	IEnumerator Show () {

		yield return new WaitForSeconds (0.05f);
		yield return new WaitForEndOfFrame ();
		if (!target.IsDisabled ()) {
			if (!hasTrigger)
				yield return new WaitForSeconds (startDelay);

			if (!target.IsDisabled ()) {
				magicParticle.Play ();
				audio.PlayOneShot (audioClips [0], 0.4f);
				yield return new WaitForSeconds (0.25f);
				target.ShowTarget ();
				hidden = false;
				StartCoroutine (Stay());
			}
		}
	}

	//-----------------------------------------------------------------------
	
	IEnumerator Stay () {
	
		float t = showTime;
	
		while(t>0)
		{
			// While frozen, this frame's deltaTime is added back before the subtraction after the
			// yield, so the timer roughly stands still; showTime 1 with a full 7 s freeze keeps
			// the target up about 8 s.
			if (freezed)
				t += Time.deltaTime;

			yield return null; 
			t -= Time.deltaTime;
		}
	
		if(!target.IsDisabled())
			StartCoroutine(Hide());
	}

	//-----------------------------------------------------------------------

	IEnumerator Hide () {

		if (!target.IsDisabled()) {
			magicParticle.Play ();
			audio.PlayOneShot (audioClips [1], 1f);
			yield return new WaitForSeconds (0.25f);
			target.HideTarget();
			hidden = true;
		}
		// The delay runs even when the target was disabled, but the restart below is then skipped.
		yield return new WaitForSeconds (delayTime);

		if(!target.IsDisabled() && !hasTrigger)
			StartCoroutine(Show());
	}
	
	//-----------------------------------------------------------------------

	public override void Trigger () {

		if(hasTrigger && !blocked && !target.IsDisabled())
		{
			blocked = true;
			StartCoroutine(Show());
		}
	}

	//-----------------------------------------------------------------------

	public override void Freeze () {

		if(!hidden && !freezed && !target.IsDisabled())
		{
			freezed = true;
			StartCoroutine(UnFreeze());
		}
	}
	
	//-----------------------------------------------------------------------

	IEnumerator UnFreeze () {
		
		freezeParticle.Play();
		
		float t = 0;
		// Ends after 7 s or as soon as the target is disabled, whichever comes first.
		while(t<7)
		{
			if(target.IsDisabled ())
				break;

			yield return null; 
			t += Time.deltaTime;
		}
	
		freezed = false;
		freezeParticle.Stop();
	}
}
