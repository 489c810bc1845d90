/*
 * Returns the view from the arrow camera to the player camera. When an arrow leaves this trigger
 * and its shot has not already switched back, following stops and the switch happens 0.25 s later.
 * ResetCameras does the switch at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CamReset : MonoBehaviour {
    public Camera playerCam;
    public GameObject arrowCam;
    public ArrowCamera arrowCamera;

    void OnTriggerExit(Collider other) {
        if(other.tag == "Arrow") {
            Arrow arrow = other.GetComponent<Arrow>();
            if(!arrow.GetCamChanged()) {
                arrow.SetCamChanged(true);
                arrowCamera.StopFollow();
                StartCoroutine(CamChangeDelay());
            }
        }
    }

    IEnumerator CamChangeDelay() {
        Time.timeScale = 1;
        yield return new WaitForSeconds(.25f);
        arrowCam.SetActive(false);
        playerCam.enabled = true;
    }

    public void ResetCameras() {
        arrowCamera.StopFollow();
        arrowCam.SetActive(false);
        playerCam.enabled = true;
    }
}
