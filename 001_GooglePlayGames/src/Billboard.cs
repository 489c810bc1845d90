using UnityEngine;

public class Billboard : MonoBehaviour {

	public Transform levelCam;
	private Transform tr;

	// Use this for initialization
	void Start () {
	
		tr = GetComponent<Transform>();
	}

	// Update is called once per frame
	void Update () {
	
		// Forward points away from the camera, which turns the sprite's front toward it.
		tr.rotation = Quaternion.LookRotation(tr.position-levelCam.position);
	}
}
