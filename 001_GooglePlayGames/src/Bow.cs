/*
 * Handles the player's bow. Holding Fire1 during the LEVEL game state charges power from 0 to 1,
 * which drives the pull animation, the bow's pose and its transparency, and releasing at 0.95 or
 * more shoots. Each shot takes arrows round-robin from the arrows array: Fly on one arrow, or
 * FlyMulti on nine after SetMultiArrow has armed a volley. isShooting blocks charging and pose
 * updates until Shoot has played its release animation and lowered the bow. Reaching full power
 * starts the MouseLook_x wobble, which Shoot stops.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class Bow : MonoBehaviour {
    private GameObject bow;
    private Transform bowstring;
    private GameObject arrow;
    private GameObject realArrow;
    private Renderer realArrowRenderer;
    /// <summary>
    /// The draw strength, kept within 0..1; it is also used as the Pull animation time.
    /// </summary>
    private float power;
    /// <summary>
    /// Set when power first reaches 1, so the wobble starts only once and the charge no longer
    /// drains when the button is let go.
    /// </summary>
    private bool willShoot;
    private bool isShooting;
    private bool multiArrow;
    public GameController gameController;
    public Transform[] arrows;
    public MouseLook_x inaccuracy;
    public Material bowMaterial;

    private Arrow[] arrowsScripts;
    /// <summary>
    /// Index of the next arrow to fire; it wraps to 0 after the last.
    /// </summary>
    private int arrowIndex;
    private Animation anim;
    private AudioSource audio1;

    private Camera mainCamera;
    private ParticleSystem fireArrowSystem;
    private float powerSpeed = 2.5f;
    private float startPosY = -.55f;
    private float startPosZ = 2.0f;

	void Awake () {
        bow = transform.Find("Bow Object").gameObject;
        bowstring = bow.transform.Find("Armature/main/string");
        arrow = bowstring.Find("Arrow").gameObject;
        realArrow = arrow.transform.Find("arrow").gameObject;
        realArrowRenderer = realArrow.GetComponent<Renderer>();

        arrowsScripts = new Arrow[arrows.Length];
        for(int i = 0; i < arrows.Length; i++) {
            arrowsScripts[i] = arrows[i].GetComponent<Arrow>();
        }
        anim = bow.GetComponent<Animation>();
        audio1 = GetComponent<AudioSource>();

        // The camera on the object named Player; charging and shooting only happen while it is
        // enabled.
        mainCamera = GameObject.Find("Player").GetComponent<Camera>();

        fireArrowSystem = arrow.transform.Find("Fire_01").GetComponent<ParticleSystem>();
	}

    void OnEnable()
    {
        // Every enable gives a fresh state, so a shot cut off by disabling doesn't leave
        // isShooting set.
        power = 0;
        isShooting = false;
        willShoot = false;
        multiArrow = false;

        realArrowRenderer.enabled = true;

    }

    void OnDisable()
    {
        fireArrowSystem.Stop();
    }

    void Update()
    {
        if (gameController.GetGameState() == GameController.GameState.LEVEL && !isShooting)
        {
            if (CrossPlatformInputManager.GetButton("Fire1") && mainCamera.enabled == true)
            {
                // The draw sound starts at the point in the clip that matches the current power,
                // e.g. from the middle at power 0.5.
                if (!audio1.isPlaying && power < 1)
                {
                    audio1.time = audio1.clip.length * power;
                    audio1.Play();
                }
                // A powerSpeed of 2.5 fills power from 0 to 1 in 0.4 s.
                power += Time.deltaTime * powerSpeed;
                if (power > 1)
                {
                    if (!willShoot)
                    {
                        inaccuracy.StartInnaccuracy();
                        willShoot = true;
                    }
                    power = 1;
                    power = 1;
                }
            }
            else if (!willShoot)
            {
                // Let go before full power: the sound stops and power drains at the same 2.5 per
                // second.
                audio1.Stop();
                power -= Time.deltaTime * powerSpeed;
                if (power < 0)
                    power = 0;
            }
        }
        if (!isShooting)
        {
            if (power <= 0 && anim.isPlaying)
            {
                anim.Stop();
            }

            // At power 0 the bow sits at y -0.55 and z 2, tilted -45 degrees; at power 1 it is at
            // y -0.05 and z 1, upright.
            transform.localPosition = new Vector3(transform.localPosition.x, startPosY + power / 2, startPosZ - power);
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45 + 45 * power));

            // The Pull clip time is set to power each frame, so the string tracks the charge.
            anim["Pull"].time = power;
            if (power > 0)
            {
                anim.Play();
            }
            arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 87.5f + 2.5f * power, 0));
        }

        // This check doesn't depend on the game state, only on the release, the power and the
        // camera.
        if (CrossPlatformInputManager.GetButtonUp("Fire1") && power >= .95f && mainCamera.enabled == true)
        {
            isShooting = true;
            StartCoroutine(Shoot());
        }

        // Outside the LEVEL state the charge drains back toward 0.
        if (gameController.GetGameState() != GameController.GameState.LEVEL)
        {
            power -= Time.deltaTime * powerSpeed;
            if (power < 0)
                power = 0;
        }

        // The bow fades as it is drawn, from alpha 1 at power 0 down to 0.75 at full power.
        bowMaterial.color = new Color(1f, 1f, 1f, 1f - (power / 4f));
    }

    IEnumerator Shoot()
    {
        if (!multiArrow)
        {
            inaccuracy.StopInnaccuracy();
            power = 0;
            // Fires the current arrow and advances the index, wrapping past the last entry.
            arrowsScripts[arrowIndex].Fly();
            arrowIndex++;
            if (arrowIndex > arrows.Length - 1)
                arrowIndex = 0;
            realArrowRenderer.enabled = false;
            anim.Play("Shoot");
            while (anim.IsPlaying("Shoot")) yield return true;
            float posY = transform.localPosition.y;
            float posZ = transform.localPosition.z;
            // Over 0.5 s the bow drops by t, moves back by 2t and tilts to -45*2t, ending near the
            // power-0 pose of -45 degrees.
            for (float t = 0; t < .5f; t += Time.deltaTime)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, posY - t, posZ + t * 2);
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45 * (t * 2)));
                yield return true;
            }
            anim["Pull"].time = power;
            anim.Play();
            realArrowRenderer.enabled = true;
            isShooting = false;
            willShoot = false;
        }
        else
        {
            multiArrow = false;
            inaccuracy.StopInnaccuracy();
            power = 0;
            // Uses nine consecutive arrows, each given its volley index. With arrowIndex 5 and 10
            // arrows, that is indexes 5 to 9 and 0 to 3, leaving arrowIndex at 4.
            for (int i = 0; i < 9; i++)
            {
                arrowsScripts[arrowIndex].FlyMulti(i);
                arrowIndex++;
                if (arrowIndex > arrows.Length - 1)
                    arrowIndex = 0;
            }
            realArrowRenderer.enabled = false;
            anim.Play("Shoot");
            while (anim.IsPlaying("Shoot")) yield return true;
            float posY = transform.localPosition.y;
            float posZ = transform.localPosition.z;
            for (float t = 0; t < .5f; t += Time.deltaTime)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, posY - t, posZ + t * 2);
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45 * (t * 2)));
                yield return true;
            }
            anim["Pull"].time = power;
            anim.Play();
            realArrowRenderer.enabled = true;
            isShooting = false;
            willShoot = false;

            // The volley's fire effect on the held arrow ends once the shot is done.
            fireArrowSystem.Stop();
        }

    }

    public float GetPower() {
        return power;
    }

    /// <summary>
    /// Arms the next shot as a nine-arrow volley; Shoot clears the flag when it uses it.
    /// </summary>
    public void SetMultiArrow()
    {
        fireArrowSystem.Play();
        multiArrow = true;
    }
}
