/*
 * Runs a target through a repeating appear, stay and vanish cycle of chained coroutines. Show
 * plays the attack animation, then an effect and sound, and reveals the Target before starting
 * Stay. Stay waits showTime and starts Hide, which hides the Target, waits delayTime and starts
 * Show again unless hasTrigger is set. With hasTrigger, a cycle starts only through Trigger. While
 * shown and not frozen, Update moves the object forward, and Freeze pauses both the movement and
 * the Stay countdown.
 */
using System.Collections;
using UnityEngine;

public class MagicFlyingTarget : TargetBase {
    
    public float showTime = 1,
        startDelay = 0,
        delayTime = 10,
        speed = 5;

    public ParticleSystem magicParticle, freezeParticle;
    public Target target;
    public AudioClip[] audioClips;
    public bool rotateTarget;
    public float rotationSpeed;
    public bool hasTrigger;

    public Animation anim;
    
    private Transform tr;
    private Vector3 startPosition;
    private bool blocked = false, freezed = false;
    private bool hidden;
    AudioSource audio1;

    void Awake () {
        tr = GetComponent<Transform>();
        // Set once here so every Show plays the attack clip at double speed.
        anim["Magic Attack2"].speed = 2;
        startPosition = tr.position;
        audio1 = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Re-enabling resets to hidden at the start position and clears blocked, so an interrupted
    /// cycle restarts cleanly and a triggered target can be triggered again.
    /// </summary>
    void OnEnable () {
        blocked = freezed = false;
        freezeParticle.Stop();
        anim.Play("Idle2");
        tr.position = startPosition;
        target.HideTarget();
        hidden = true;
        freezeParticle.Stop();

        if (!hasTrigger)
            StartCoroutine(Show());
    }

    void OnDisbale () {
        StopAllCoroutines();
        
    }

    void OnDisable () {
        StopAllCoroutines();
        freezeParticle.Stop();
    }

    void Update () {
        if (rotateTarget) {
            tr.Rotate(0, Time.deltaTime * rotationSpeed, 0, Space.World);
        }

        // Translate defaults to local space, so with rotateTarget on, the target moves along a
        // turning heading.
        if (!hidden && !freezed && !target.IsDisabled())
            tr.Translate(Vector3.forward * Time.deltaTime * speed);
    }

    IEnumerator Show () {
        yield return new WaitForSeconds(0.05f);
        yield return new WaitForEndOfFrame();

        if (!target.IsDisabled()) {
            if (!hasTrigger)
                yield return new WaitForSeconds(startDelay);

            if (!target.IsDisabled()) {
                anim.Play("Magic Attack2");

                yield return new WaitForSeconds(1.75f);

                tr.position = startPosition;
                magicParticle.Play();
                audio1.PlayOneShot(audioClips[0], 0.5f);

                yield return new WaitForSeconds(0.05f);
                target.ShowTarget();
                hidden = false;

                StartCoroutine(Stay());
            }
        }
    }

    IEnumerator Stay () {
        anim.Play("Idle2");

        float t = showTime;

        while (t > 0) {
            // This cancels the subtraction after the yield, so the countdown pauses while frozen.
            // For example, showTime 1 with 0.5 s frozen stays visible about 1.5 s.
            if (freezed) t += Time.deltaTime;

            yield return null;

            t -= Time.deltaTime;
        }

        if (!target.IsDisabled())
            StartCoroutine(Hide());
    }

    IEnumerator Hide () {
        if (!target.IsDisabled()) {
            magicParticle.Play();
            audio1.PlayOneShot(audioClips[1], 1f);

            yield return new WaitForSeconds(0.05f);

            target.HideTarget();
            hidden = true;
        }

        yield return new WaitForSeconds(delayTime);

        // A triggered target stops after one cycle, and Trigger is ignored until OnEnable clears
        // blocked.
        if (!target.IsDisabled() && !hasTrigger)
            StartCoroutine(Show());
    }

    public override void Trigger () {
        if (hasTrigger && !blocked && !target.IsDisabled()) {
            blocked = true;
            StartCoroutine(Show());
        }
    }

    public override void Freeze () {

        // The freezed check keeps overlapping Freeze calls from starting a second UnFreeze.
        if (!hidden && !freezed && !target.IsDisabled()) {
            freezed = true;
            StartCoroutine(UnFreeze());
        }
    }

    IEnumerator UnFreeze () {
        freezeParticle.Play();

        float t = 0;

        // A freeze lasts 7 seconds of game time, or ends early once the target is disabled.
        while (t < 7) {
            if (target.IsDisabled()) break;

            yield return null;

            t += Time.deltaTime;
        }

        freezed = false;
        freezeParticle.Stop();
    }
}
