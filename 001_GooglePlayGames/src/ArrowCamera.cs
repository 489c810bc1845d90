/*
 * Chases the transform given to SetActiveArrow, staying 0.15 to its left and 0.3 above it and
 * turning to face it, until StopFollow freezes the camera in place.
 */
using UnityEngine;

public class ArrowCamera : MonoBehaviour {
    private Transform tr;
    private Transform activeArrow;
    private bool follow = true;

	void Start () {
        tr = GetComponent<Transform>();
    }

    void FixedUpdate() {
        if(this.gameObject.activeSelf && follow) {
            // Position closes deltaTime*15 of the gap each physics step, while rotation eases more
            // slowly at deltaTime*2.5.
            tr.position = Vector3.Lerp(tr.position, activeArrow.position - (activeArrow.right*.15f) + (activeArrow.up*.3f), Time.deltaTime*15);
            tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation((activeArrow.position - tr.position)), Time.deltaTime*2.5f);
        }
    }

    public void SetActiveArrow(Transform arrow) {
        follow = true;
        activeArrow = arrow;
    }

    public void StopFollow() {
        follow = false;
    }
}
