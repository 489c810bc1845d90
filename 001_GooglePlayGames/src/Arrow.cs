/*
 * Drives one reusable arrow projectile. Fly and FlyMulti move it to the pose of the scene object
 * named Arrow, reset its physics and launch it with an impulse. A short coroutine then reveals it
 * and lets Update keep it pointing along its velocity, while CameraChange hands the view to the
 * ArrowCamera that follows it. The first collision with anything not tagged Arrow ends the flight,
 * hides the arrow and, through CamChangeDelay, returns to the player camera. A Water trigger
 * instead shows a splash. When a flight ends, the arrow is parked at -10000 on each axis until it
 * is fired again.
 */
using UnityEngine;
using System.Collections;

public class Arrow : MonoBehaviour {
    public ArrowCamera arrowCam;
    public Camera playerCamera;
    public Transform arrowCamera;
    public AudioClip[] audioClips;
    public Transform waterSplashParticleContainer;

    private Transform tr;
    private Transform realArrow;
    private Transform fakeArrow;
    private Rigidbody rb;
    private Collider col;
    private TrailRenderer trail;
    private AudioSource audio1;
    private Renderer rend;
    private ParticleSystem fireArrowSystem;
    /// <summary>
    /// Splash effects under waterSplashParticleContainer, including inactive children;
    /// OnTriggerEnter reuses the first inactive one.
    /// </summary>
    private ParticleSystem[] waterSplashParticle;

    /// <summary>
    /// isFlying gates the velocity-facing rotation in Update, dealsDamage lets only the first
    /// qualifying collision end a flight, and camChanged keeps the camera from being switched back
    /// twice for one shot.
    /// </summary>
    private bool isFlying;
    private bool camChange;
    private bool camChanged;
    private bool hittedWater;
    /// <summary>
    /// With ForceMode.Impulse the launch speed is this value divided by the rigidbody's mass;
    /// FlyMulti adds up to 3.5 to it.
    /// </summary>
    private float speed = 22.5f;
    private bool dealsDamage = true;
    
    void Awake () {
        tr = GetComponent<Transform>();
        realArrow = transform.FindChild("arrow");
        // The pose of this scene object is the launch point copied in Fly and FlyMulti.
        fakeArrow = GameObject.Find("Arrow").transform;
        rend = realArrow.GetComponent<Renderer>();
        // The arrow stays hidden with its collider off until a shot, so an idle arrow neither
        // shows nor collides.
        rend.enabled = false;
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
        col.enabled = false;
        rb.useGravity = false;
        trail = GetComponent<TrailRenderer>();
        audio1 = GetComponent<AudioSource>();

        fireArrowSystem = tr.Find("Fire_01A").GetComponent<ParticleSystem>();

        waterSplashParticle = waterSplashParticleContainer.GetComponentsInChildren<ParticleSystem>(true);
    }

    void OnDisable()
    {
        fireArrowSystem.Stop();
        trail.time = 0;
        rend.enabled = false;
        // Parks the arrow at the same far-off spot used when a flight ends.
        transform.position = new Vector3(-10000, -10000, -10000);
    }
	
	void Update () {
	    // Skipped during the short reveal delay and after a hit, so the rotation is only driven
	    // while the arrow is in flight.
	    if(isFlying) {
            transform.rotation = Quaternion.LookRotation(rb.velocity);
        }
	}

    public void Fly() {
        // Plain shots carry no fire effect; FlyMulti turns it on for each of its arrows.
        hittedWater = false;
        fireArrowSystem.gameObject.SetActive(false);
        fireArrowSystem.Stop();

        camChanged = false;
        audio1.PlayOneShot(audioClips[0]);
        isFlying = false;
        dealsDamage = true;
        transform.tag = "Arrow";
        rb.WakeUp();
        rb.useGravity = true;
        // Velocity and spin left over from the previous flight are cleared so the impulse alone
        // sets the new path.
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.useGravity = true;
        tr.position = fakeArrow.position;
        tr.rotation = fakeArrow.rotation;
        col.enabled = true;
        // The trail stays at 0 until SetFlyRotation, so no streak is drawn from where the arrow
        // was parked.
        rb.AddForce(transform.forward * speed, ForceMode.Impulse);
        trail.time = 0;
        // Started by name so that OnCollisionEnter can stop it by name.
        StartCoroutine("SetFlyRotation");
        StartCoroutine(CameraChange());
    }

    public void FlyMulti(int i) {
        hittedWater = false;
        fireArrowSystem.gameObject.SetActive(true);
        fireArrowSystem.Play();

        camChanged = false;
        isFlying = false;
        dealsDamage = true;
        transform.tag = "Arrow";
        rb.WakeUp();
        rb.useGravity = true;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.useGravity = true;
        tr.position = fakeArrow.position;
        tr.rotation = fakeArrow.rotation;
        col.enabled = true;

        // Each arrow gets a random extra forward push between 0 and 3.5, spreading the volley in
        // depth.
        float random = UnityEngine.Random.Range(0f, 3.5f);

        // Indexes 0 to 7 add a fixed 0.55 sideways and/or vertical push to fan the volley out; for
        // example, i = 5 gives forward*(22.5+random) - up*0.55 + right*0.55, aimed down and right.
        // Index 8 flies straight with no random part, and only i = 0 plays the release sound, so a
        // nine-arrow volley sounds once.
        if (i == 0)
        {
            audio1.PlayOneShot(audioClips[0]);
            rb.AddForce(tr.forward * (speed + random) + tr.up * .55f - tr.right * .55f, ForceMode.Impulse);
        }
        else if (i == 1)
        {
            rb.AddForce(tr.forward * (speed + random) + tr.right * .55f, ForceMode.Impulse);
        }
        else if (i == 2)
        {
            rb.AddForce(tr.forward * (speed + random) - tr.right * .55f, ForceMode.Impulse);
        }
        else if (i == 3)
        {
            rb.AddForce(tr.forward * (speed + random) + tr.up * .55f, ForceMode.Impulse);
        }
        else if (i == 4)
        {
            rb.AddForce(tr.forward * (speed + random) - tr.up * .55f, ForceMode.Impulse);
        }
        else if (i == 5)
        {
            rb.AddForce(tr.forward * (speed + random) - tr.up * .55f + tr.right * .55f, ForceMode.Impulse);
        }
        else if (i == 6)
        {
            rb.AddForce(tr.forward * (speed + random) - tr.up * .55f - tr.right * .55f, ForceMode.Impulse);
        }
        else if (i == 7)
        {
            rb.AddForce(tr.forward * (speed + random) + tr.up * .55f + tr.right * .55f, ForceMode.Impulse);
        }
        else if (i == 8)
        {
            rb.AddForce(tr.forward * speed, ForceMode.Impulse);
        }

        trail.time = 0;
        StartCoroutine("SetFlyRotation");
        StartCoroutine(CameraChange());
    }

    IEnumerator SetFlyRotation() {
        // After 0.025 s the arrow is shown, starts facing its velocity and gets a 3 s trail.
        yield return new WaitForSeconds(.025f);
        rend.enabled = true;
        isFlying = true;
        trail.time = 3;
    }

    void OnCollisionEnter(Collision collision) {
        // Contacts with other arrows are ignored, so volley arrows don't stop each other.
        if(collision.collider.tag != "Arrow") {
            // dealsDamage is cleared on the first hit, so later contacts before the arrow is
            // parked only reach the CamReset check below.
            if(dealsDamage) {
                col.enabled = false;
                isFlying = false;
                dealsDamage = false;
                StartCoroutine(HitedTarget(collision.collider));
                StopCoroutine("SetFlyRotation");
                // A short trail lets the streak fade quickly after impact.
                trail.time = .5f;
                if(!camChanged) {
                    camChanged = true;
                    arrowCam.StopFollow();
                    StartCoroutine(CamChangeDelay());
                }
            }
            // A collider tagged CamReset returns the camera even after the arrow has already hit
            // something.
            if(collision.collider.tag == "CamReset") {
                if(!camChanged) {
                    camChanged = true;
                    arrowCam.StopFollow();
                    StartCoroutine(CamChangeDelay());
                }
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        if(other.tag == "Water") {
            // Uses the first inactive splash; if all are active, no splash or sound plays. Integer
            // Random.Range excludes its maximum, so the sound is clip 2 or 3.
            for (int i = 0; i < waterSplashParticle.Length; i++) {
                if(!waterSplashParticle[i].gameObject.activeSelf) {
                    waterSplashParticle[i].transform.position = tr.position + (Vector3.up*.02f);
                    waterSplashParticle[i].gameObject.SetActive(true);
                    // Marks the splash so that HitedTarget skips its own impact sound.
                    hittedWater = true;
                    audio1.PlayOneShot(audioClips[UnityEngine.Random.Range(2, 4)], 1);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Plays the impact sound at 0.75 volume unless a water splash already made one, then after 0.5
    /// s stops the physics and parks the arrow.
    /// </summary>
    IEnumerator HitedTarget(Collider collider) {
        fireArrowSystem.Stop();
        rend.enabled = false;
        if(!hittedWater)
            audio1.PlayOneShot(audioClips[1], .75f);
        hittedWater = false;
        yield return new WaitForSeconds(.5f);
        trail.time = 0;
        rb.useGravity = false;
        rb.Sleep();
        this.transform.position = new Vector3(-10000, -10000, -10000);
    }

    IEnumerator CamChangeDelay() {
        // Normal time scale is restored before waiting, because WaitForSeconds counts scaled time.
        Time.timeScale = 1;
        yield return new WaitForSeconds(.25f);
        // After 0.25 s the view returns to the player camera, and 2 s later the arrow is parked
        // even if it is still moving.
        arrowCamera.gameObject.SetActive(false);
        playerCamera.enabled = true;
        camChange = false;
        yield return new WaitForSeconds(2f);
        trail.time = 0;
        rb.useGravity = false;
        isFlying = false;
        rb.Sleep();
        this.transform.position = new Vector3(-10000, -10000, -10000);
    }

    IEnumerator CameraChange() {
        // The arrow camera starts at the current main camera's pose, so the switch 0.15 s later
        // has no jump; ArrowCamera then eases toward the arrow.
        arrowCam.SetActiveArrow(tr);
        arrowCamera.position = Camera.main.transform.position;
        arrowCamera.rotation = Camera.main.transform.rotation;
        yield return new WaitForSeconds(.15f);
        Time.timeScale = 1;
        playerCamera.enabled = false;
        arrowCamera.gameObject.SetActive(true);
        // With this tag, Camera.main resolves to the arrow camera.
        arrowCamera.tag = "MainCamera";
        camChange = true;
        // After 7.5 s, an arrow that never hit anything is stopped and parked.
        yield return new WaitForSeconds(7.5f);
        trail.time = 0;
        rb.useGravity = false;
        isFlying = false;
        rb.Sleep();
        this.transform.position = new Vector3(-10000, -10000, -10000);
        yield return true;
    }

    public bool GetDealsDamage() {
        return dealsDamage;
    }

    /// <summary>
    /// Lets CamReset mark this shot's camera return as done, so it happens only once.
    /// </summary>
    public void SetCamChanged(bool c) {
        camChanged = c;
    }

    public bool GetCamChanged() {
        return camChanged;
    }
}
