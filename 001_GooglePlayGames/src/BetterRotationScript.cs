using UnityEngine;

public class BetterRotationScript : MonoBehaviour {
    public float degreesPerSecond = 120.0f;


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Rotates about local up, scaled by deltaTime; at 120 degrees per second one turn takes 3
        // seconds.
        transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime);

    }
}
