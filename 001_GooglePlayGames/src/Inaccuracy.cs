/*
 * Shakes the player transform around its starting position. After a 0.5 s delay, RandomInaccuracy
 * keeps choosing a random nearby target and moves toward it for 0.2 s, with the spread growing
 * over time. SetReset asks the loop to stop, which clears the spread and lets Reset glide the
 * player back to its start.
 */
using UnityEngine;
using System.Collections;

public class Inaccuracy : MonoBehaviour {
    public Transform player;
    private Vector3 startPos;
    private float inaccuracyRange;
    private bool reset;

    void Start()
    {
        startPos = player.position;
    }

    public void StartInaccuracy() {
        StartCoroutine("RandomInaccuracy");
    }

    public void SetReset()
    {
        reset = true;
    }

    IEnumerator RandomInaccuracy() {
        yield return new WaitForSeconds(.5f);
        while(true) {
            float timer = 0;
            // Offsets use only the x of the scaled right vector and the y of the scaled up vector;
            // z stays at the start.
            Vector3 wantedPosition = new Vector3(startPos.x + (player.right * UnityEngine.Random.Range(-inaccuracyRange, inaccuracyRange)).x,
                startPos.y + (player.up * UnityEngine.Random.Range(-inaccuracyRange, inaccuracyRange)).y, startPos.z);
            while (true)
            {
                // The spread grows by 0.1 per second up to 1, reaching it after about 10 s, and
                // movement speed is 1.5 times the spread.
                if(inaccuracyRange < 1) {
                    inaccuracyRange += Time.deltaTime * .1f;
                }  else {
                    inaccuracyRange = 1;
                }
                player.position = Vector3.MoveTowards(player.position, wantedPosition,
                    Time.deltaTime * (inaccuracyRange*1.5f));
                timer += Time.deltaTime;
                if (timer > .2f)
                    break;
                if (reset)
                    break;
                yield return true;
            }
            if(reset) {
                reset = false;
                inaccuracyRange = 0;
                StartReset();
                break;
            }
            yield return true;
        }

        yield return true;
    }

    void StartReset()
    {
        StopCoroutine("RandomInaccuracy");
        StartCoroutine("Reset");
    }

    IEnumerator Reset()
    {
        while (true)
        {
            // The player moves back at 5 units per second and snaps to the start once within 0.1.
            player.position = Vector3.MoveTowards(player.position, startPos, Time.deltaTime * 5);
            if (Vector3.Distance(player.position, startPos) < .1f)
                break;
            yield return true;
        }
        player.position = startPos;
    }
}
