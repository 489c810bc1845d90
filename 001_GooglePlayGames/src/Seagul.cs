/*
 * Flies the object between random waypoints over a square area. Awake places it at a random spot,
 * detaches the waypoint and starts the Flying coroutine, which keeps moving the waypoint and
 * picking a target speed. Update steers and eases the speed toward them each frame. Each new
 * waypoint restarts a coroutine that crossfades to the flying animation and later back to idle.
 */
using UnityEngine;
using System.Collections;

public class Seagul : MonoBehaviour
{
    private float speed = 0.25f;
    private float wantedSpeed = 0.25f;

    public float minXZRange = -250;
    public float maxXZRange = 250.0f;

    private Transform tr;
    public Animation anim;
    public Transform waypoint;
    void Awake()
    {
        tr = GetComponent<Transform>();
      
        // The integer overload of Random.Range gives a whole-number height from 44 to 59; X and Z
        // come from the serialized range, -250 to 250 by default.
        tr.position = new Vector3(Random.Range(minXZRange, maxXZRange), Random.Range(44, 60), Random.Range(minXZRange, maxXZRange));

        // Detached so the waypoint stays fixed in the world instead of moving with the object it
        // steers.
        waypoint.SetParent(null);
        StartCoroutine(Flying());
    }

    IEnumerator Flying()
    {
        while (true)
        {
            // Stopping first drops any pending wait from the last leg, so an older timer cannot
            // switch to Idle during the new one.
            StopCoroutine("ChangeAnimation");
            StartCoroutine("ChangeAnimation");
            waypoint.position = new Vector3(Random.Range(minXZRange, maxXZRange), Random.Range(44, 60), Random.Range(minXZRange, maxXZRange));
            wantedSpeed = Random.Range(0.15f, 0.5f);
            while (true)
            {
                // Polls four times a second; the leg ends once the object is within 10 units of
                // the waypoint.
                if (Vector3.Distance(tr.position, waypoint.position) < 10.0f)
                {
                    break;
                }
                yield return new WaitForSeconds(0.25f);
            }
            yield return true;
        }
    }

    IEnumerator ChangeAnimation()
    {
        anim.CrossFade("Flying");
        yield return new WaitForSeconds(Random.Range(3f, 15f));
        anim.CrossFade("Idle");
    }

    void Update()
    {
        if (Time.timeScale > 0f)
        {
            Vector3 relativePos = waypoint.position - tr.position;
            // Rotation and speed ease toward their targets at a rate scaled by frame time, while
            // the move below adds speed units per frame along the forward axis.
            tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(relativePos), Time.deltaTime * 1.25f);
            speed = Mathf.Lerp(speed, wantedSpeed, Time.deltaTime * 1.25f);
            tr.Translate(Vector3.forward * speed);
        }
    }
}
