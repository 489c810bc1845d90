/*
 * Swings a lid open about its local x axis, keeps the Target shown for openTime seconds, then
 * swings it shut. OnEnable restores the saved rotation and, unless hasTrigger is set, starts an
 * endless open/wait/close cycle with closeTime seconds hidden between rounds. With hasTrigger,
 * each Trigger runs a single round. Freeze does not stop the coroutine: it sets a flag that pauses
 * whichever phase is running for seven seconds, and the lid then carries on from where it stopped.
 */
using UnityEngine;
using System.Collections;

public class ChestTarget : TargetBase {

	public float openCloseSpeed = 1;
	public float startDelay;
	public float openTime = 10;
	public float closeTime = 10;
	public float unfreezeDelay;
	public Target target;
	public Transform tr;
	public ParticleSystem freezeParticle;
	public bool hasTrigger;

	private bool blocked;
	private Quaternion startRot;
	private bool freezed;
	private bool inAction;

	void Awake ()
	{
		startRot = tr.localRotation;
	}
		
	void OnEnable(){
		tr.localRotation = startRot;
		blocked = false;
		freezed = false;
		freezeParticle.Stop();
		target.HideTarget();

		if(!hasTrigger)
			StartCoroutine (Open());
	}

	void OnDisable(){
		StopAllCoroutines ();
		freezeParticle.Stop();
	}

	IEnumerator Open(){
		yield return new WaitForSeconds (0.05f);
		yield return new WaitForEndOfFrame();
		if(!target.IsDisabled()){
			if(!hasTrigger)
				yield return new WaitForSeconds (startDelay);
			if(!target.IsDisabled()){		
				while(true){
					inAction = true;
					target.ShowTarget();
					// t runs from 0 to 1 at openCloseSpeed per second, giving x angles from 0 to
					// -100 degrees. With openCloseSpeed 2, the swing takes half a second.
					float t = 0f;

					//OPEN
					while (t < 1f) {
						// Only the x angle is animated; the start yaw and roll are kept.
						tr.localRotation = Quaternion.Euler(-100*t, startRot.eulerAngles.y, startRot.eulerAngles.z);
						// While frozen, this subtraction cancels the increment after the yield, so
						// t holds still. The wait and close phases use the same pattern.
						if(freezed){
							t -= (Time.deltaTime * openCloseSpeed);
						}
						yield return null;
						t += (Time.deltaTime * openCloseSpeed);
					}
					tr.localRotation = Quaternion.Euler(-100, startRot.eulerAngles.y, startRot.eulerAngles.z);

					t = 0f;
					//WAIT
					while (t < openTime) {
						if(freezed){
							t -= Time.deltaTime;
						}
						yield return null ;
						t += Time.deltaTime;
					}

					//CLOSE
					t = 1f;
					while (t > 0f) {
						tr.localRotation = Quaternion.Euler(-100*t, startRot.eulerAngles.y, startRot.eulerAngles.z);
						if(freezed){
							t += (Time.deltaTime * openCloseSpeed);
						}
						yield return null;
						t -= (Time.deltaTime * openCloseSpeed);
					}
					tr.localRotation = Quaternion.Euler(0, startRot.eulerAngles.y, startRot.eulerAngles.z);
					// A triggered round ends here, clearing blocked so that Trigger can start the
					// next one.
					if(hasTrigger || target.IsDisabled()){
						blocked = false;
						inAction = false;
						break;
					}
					inAction = false;
					target.HideTarget();
					yield return new WaitForSeconds (closeTime);
					yield return null;
				}
			}
		}
		if(target.IsDisabled()){
			StopAllCoroutines();
		}
		yield return true;
	}

	public override void Trigger(){
		if(hasTrigger && !blocked && !target.IsDisabled()){
			blocked = true;
			StartCoroutine(Open());
		}
	}

	public override void Freeze(){
		// Freeze is only accepted while inAction is true, which runs from ShowTarget to the end of
		// the close swing.
		if(!freezed && inAction){
			freezed = true;
			StartCoroutine(UnFreeze());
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
		freezed = false;
		freezeParticle.Stop();
	}
}
