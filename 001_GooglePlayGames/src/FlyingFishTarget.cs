/*
 * Moves a fish along a ballistic arc. Jump places it at its start position, plays a splash sound
 * and particle, shows the Target and sets its upward speed to heightForce; Update then adds
 * gravity and forward motion each frame. When the fish drops to resetHeight, Update hides it,
 * splashes again and starts Wait, which returns it to the start and, in auto mode, jumps again
 * after delayTime. The hidden flag gates Update, so motion only runs between a Jump and the next
 * splash. Freeze pauses that motion for seven seconds through the freezed flag, which Update also
 * checks.
 */
using UnityEngine;
using System.Collections;

public class FlyingFishTarget : TargetBase {

	public float delayTime = 10;
	public float heightForce = 25;
	public float startDelay;
	public float forwardSpeed = 0.25f;
	public float gravity = -40f;
	public float resetHeight = -3;
	public float timeScaler = 1;
	public Target target;
	public ParticleSystem freezeParticle;
	public Transform waterSplashParticleContainer;
	public AudioClip[] audioClips;
	public bool hasTrigger;

	private Transform tr;
	private Vector3 startPosition;
	private float velocityY;
	private float positionY;
	private bool blocked;
	private bool freezed;
	private ParticleSystem[] waterSplashParticle;
	private AudioSource audio1;
	private bool hidden = true;

	void Awake(){
		tr = GetComponent<Transform>();
		startPosition = tr.position;
		// Passing true includes inactive children, so splash effects that are switched off are
		// still collected for reuse.
		waterSplashParticle = waterSplashParticleContainer.GetComponentsInChildren<ParticleSystem>(true);
		audio1 = GetComponent<AudioSource>();
	}

	void OnEnable ()
	{
		tr.position = startPosition;
		freezed = false;
		blocked = false;
		freezeParticle.Stop();
		target.HideTarget();
		hidden = true;
		if(!hasTrigger){
			velocityY = heightForce;
			// Pitch follows vertical speed: heightForce 25 gives -43.75 degrees, pointing up for
			// the climb, flattening at the top and tipping down on the fall.
			tr.rotation = Quaternion.Euler(-velocityY*1.75f, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);
			StartCoroutine (Jump(false));
		}
	}

	void OnDisable(){
		StopAllCoroutines();
		freezeParticle.Stop();
		tr.position = startPosition;
		velocityY = heightForce;
		tr.rotation = Quaternion.Euler(-velocityY*1.75f, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);
	}

	void Update(){
		// The timeScale check matters because the forward Translate below moves a fixed amount per
		// frame and is not scaled by deltaTime.
		if(Time.timeScale > 0 && !hidden && !freezed){
			velocityY += gravity * Time.deltaTime*timeScaler;
			// positionY is a separate field from tr.position; Jump resets it to the start height.
			positionY += velocityY * Time.deltaTime*timeScaler;
			tr.position = new Vector3(tr.position.x, positionY, tr.position.z);
			tr.Translate(Vector3.forward*forwardSpeed*timeScaler);
			tr.rotation = Quaternion.Euler(-velocityY*1.75f, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);

			if(tr.position.y <= resetHeight){
				target.HideTarget();
				hidden = true;

				// Random.Range with int arguments excludes the upper bound, so only audioClips[0]
				// or audioClips[1] is ever picked.
				audio1.PlayOneShot(audioClips[Random.Range(0, 2)], 1);
				// The first inactive splash effect is reused. If every effect is active, no splash
				// is shown.
				for(int i = 0; i < (waterSplashParticle.Length); i ++){
					if(!waterSplashParticle[i].gameObject.activeSelf){
						waterSplashParticle[i].transform.position = new Vector3(tr.position.x, 0.05f, tr.position.z);
						waterSplashParticle[i].gameObject.SetActive(true);
						break;
					}
				}

				StartCoroutine(Wait());
			}
		}
	}

	IEnumerator Jump(bool started){
		if(!target.IsDisabled()){
			// Passing started as true skips startDelay; repeat jumps and triggered jumps do this.
			if(!hasTrigger && !started)
				yield return new WaitForSeconds (startDelay);
			if(!target.IsDisabled()){
				tr.position = startPosition;
				positionY = startPosition.y;
				yield return new WaitForEndOfFrame();

				audio1.PlayOneShot(audioClips[Random.Range(0, 2)], 1);
				for(int i = 0; i < (waterSplashParticle.Length); i ++){
					if(!waterSplashParticle[i].gameObject.activeSelf){
						waterSplashParticle[i].transform.position = new Vector3(tr.position.x, 0.05f, tr.position.z);
						waterSplashParticle[i].gameObject.SetActive(true);
						break;
					}
				}

				target.ShowTarget();
				velocityY = heightForce;
				tr.rotation = Quaternion.Euler(-velocityY*1.75f, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);

				// hidden is only cleared after another frame end, so Update starts moving the fish
				// from the reset start height.
				yield return new WaitForEndOfFrame();
				hidden = false;
			}
		}
	}

	IEnumerator Wait(){
		tr.position = startPosition;
		tr.rotation = Quaternion.Euler(-velocityY*1.75f, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z);
		yield return new WaitForSeconds(delayTime);
		if(!hasTrigger && !target.IsDisabled())
			StartCoroutine (Jump(true));
	}

	public override void Trigger(){
		if(hasTrigger && !blocked && !target.IsDisabled()){
			blocked = true;
			StartCoroutine(Jump(true));
		}
	}

	public override void Freeze(){
		// Freeze only takes effect while the fish is in flight.
		if(!hidden && !freezed){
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
