/*
 * A hittable target that scores once per arrow hit and then stays inert until reset. A collision
 * with an "Arrow"-tagged collider turns off the collider, plays a hit effect, hides the renderer
 * after 0.15 s and reports a score to the GameController, doubled when the contact lies near the
 * local centre. The score floats up from the target as detached text facing the main camera, then
 * is reparented. The disabled flag is the state other target scripts read through IsDisabled,
 * while ShowTarget and HideTarget toggle collider and renderer without changing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Target : MonoBehaviour {

	public int scoreValue = 100;
	public GameController gameController;
	public AudioClip[] audioClips;

	private Transform tr;
	private Collider col;
	private Renderer rend;
	private TextMesh scoreText;
	private ParticleSystem targetHitSystem;
	private AudioSource audio;
	private bool hitted;
	private bool resetReady;
	private bool disabled;

	//-----------------------------------------------------------------------

	void Awake () {

		tr = GetComponent<Transform>();
		col = GetComponent<Collider>();
		rend = GetComponent<Renderer>();
		targetHitSystem = transform.FindChild("TargetHitSystem").GetComponent<ParticleSystem>();
		scoreText = transform.FindChild("ScoreText").GetComponent<TextMesh>();
		audio = GetComponent<AudioSource>();
	}

	//-----------------------------------------------------------------------

	void OnEnable()
	{
		ResetTarget ();
		// Reports double the value, which is the most a single hit can score.
		gameController.SetMaxLevelScore(scoreValue*2);
	}

	//-----------------------------------------------------------------------

	void OnDisable()
	{
		scoreText.color = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b, 0);
	}

	//-----------------------------------------------------------------------

	void OnCollisionEnter (Collision collision) {

		// hitted makes only the first arrow collision count until ResetTarget clears it.
		if(collision.collider.tag=="Arrow" && !hitted)
		{
			hitted = true;
			disabled = true;
			col.enabled = false;
			StartCoroutine (TargetHited(collision.collider));

			bool doubleScore = false;
			// The contact point is taken in the target's local space and z is ignored; local (0.3,
			// 0.3) gives a distance of about 0.42, under 0.5, so that hit scores double.
			float x = transform.InverseTransformPoint(collision.contacts[0].point).x;
			float y = transform.InverseTransformPoint(collision.contacts[0].point).y;
			float dist = Mathf.Sqrt(x*x+y*y);

			if(dist < 0.5f)
				doubleScore = true;

			StartCoroutine (ShowScore(doubleScore));
		}
	}

	//-----------------------------------------------------------------------

	IEnumerator TargetHited (Collider collider) {
	
		targetHitSystem.Play();
		audio.PlayOneShot(audioClips[Random.Range(0, audioClips.Length)]);
		yield return new WaitForSeconds (0.15f);
		rend.enabled = false;
	}
	
	//-----------------------------------------------------------------------

	IEnumerator ShowScore (bool doubleScore) {
		
		int score = scoreValue;
		scoreText.color = new Color(1,1,1, scoreText.color.a);
		
		if(doubleScore)
		{
			score *= 2;
			scoreText.color = new Color(1,0,0, scoreText.color.a);
		}
		
		gameController.SetScore(score);

		float scoreToHealth = (float)score/1000;

		scoreText.text = score.ToString();
		scoreText.fontSize = 400;

		scoreText.transform.rotation = Quaternion.LookRotation(scoreText.transform.position-Camera.main.transform.position);
		scoreText.transform.position = transform.position;
		// Detached, the text rises and fades independently of the target's transform; it is
		// reparented when the animation ends.
		scoreText.transform.parent = null;
		scoreText.transform.localScale = Vector3.one;
		float textStartPosY = transform.position.y;
		float t = 0;
		
		while(t<1)
		{
			scoreText.transform.rotation = Quaternion.LookRotation(scoreText.transform.position-Camera.main.transform.position);
			// Over one second the text rises 2 units (t/0.5), and its alpha 2-2t stays at or above
			// 1 for the first half second, then falls to 0.
			scoreText.transform.position = new Vector3(scoreText.transform.position.x, textStartPosY+t/0.5f, scoreText.transform.position.z);
			scoreText.color = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b, 2-2*t);
			yield return true;
			t+=Time.deltaTime;
		}
		
		scoreText.color = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b, 0);
		scoreText.transform.parent = transform;
		resetReady = true;
	}

	//-----------------------------------------------------------------------

	public void ResetTarget () {

		// Clears the score text, reattaches it and re-enables collider and renderer so the target
		// can be hit again; OnEnable calls this.
		scoreText.color = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b, 0);
		scoreText.transform.parent = transform;
		hitted = false;
		disabled = false;
		col.enabled = true;
		scoreText.transform.parent = transform;
		scoreText.transform.localScale = Vector3.one;
		rend.enabled = true;
	}

	//-----------------------------------------------------------------------

	public void EnableTarget()
	{
		disabled = false;
	}

	//-----------------------------------------------------------------------

	public void DisableTarget()
	{
		disabled = true;
	}

	//-----------------------------------------------------------------------
	
	public bool IsDisabled()
	{
		// Set by a hit or DisableTarget, cleared by ResetTarget or EnableTarget.
		return disabled;
	}
	
	//-----------------------------------------------------------------------
	
	public void ShowTarget()
	{
		col.enabled = true;
		rend.enabled = true;
	}
	
	//-----------------------------------------------------------------------
	
	public void HideTarget()
	{
		col.enabled = false;
		rend.enabled = false;
	}

	//-----------------------------------------------------------------------

	public bool IsVisible()
	{
		return rend.enabled;
	}
}
