/*
 * Forwards arrow hits on a switch to a linked target's Trigger and plays a tilt animation on the
 * tr transform. Awake records the starting x angle. OnEnable restores it and clears the animating
 * flag, so a re-enabled switch can play the animation again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetTrigger : MonoBehaviour {

	public TargetBase triggerTarget;
	public AudioSource audio;
	public Transform tr;

	private float startRotX;
	private bool animating;

	void Awake () {
	
		startRotX = tr.rotation.eulerAngles.x;
	}

	void OnEnable () {
	
		animating = false;
		tr.rotation = Quaternion.Euler(startRotX, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);
	}

	void OnDisable () {
	
		StopAllCoroutines ();
	}

	//-----------------------------------------------------------------------

	void OnCollisionEnter(Collision collision) {

		if(collision.collider.tag=="Arrow")
		{
			// Every arrow hit forwards Trigger, even mid-animation; animating only keeps the tilt
			// animation from restarting.
			triggerTarget.Trigger();

			if(!animating)
			{
				animating = true;
				StartCoroutine(HitAnim());
			}
		}
	}
	
	//-----------------------------------------------------------------------

	IEnumerator HitAnim () {

		audio.Play();

		float t = 0;

		while(t<0.5f)
		{
			// The first half second tilts x from startRotX to startRotX - 90, since 90*t*2 reaches
			// 90 at t = 0.5. The next second brings x from -90 back to 0, and the end snaps it to
			// startRotX.
			tr.rotation = Quaternion.Euler(startRotX - 90*t*2, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);
			yield return null; 
			t+=Time.deltaTime;
		}

		t = 0;

		while(t<1f)
		{
			tr.rotation = Quaternion.Euler(-90 + 90*t, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);
			yield return null; 
			t+=Time.deltaTime;
		}

		tr.rotation = Quaternion.Euler(startRotX, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);

		animating = false;
	}
}
