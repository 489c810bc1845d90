/*
 * Aims the transform from the cross-platform Horizontal and Vertical axes, accumulating yaw and
 * pitch, clamping both and adding the yaw to the one the object had in Awake. Two coroutines
 * started in Awake drift inaccuracyX and inaccuracyY toward random values within ±inaccuracyRange,
 * at a rate set by speed. LateUpdate adds those offsets to the aim every frame. speed only grows
 * while Fire1 is held and inaccuracyRange is at least 0.75, and the offsets stay put whenever
 * speed is zero.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{

    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    };

    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;

    public float minimumX = -360F;
    public float maximumX = 360F;

    public float minimumY = -60F;
    public float maximumY = 60F;

    float rotationX = 0F;
    float rotationY = 0F;
    float startX = 0;
    public Bow bow;

    float inaccuracyRange = 0;

    float inaccuracyX = 0F;
    float inaccuracyY = 0F;

    float speed = 0;

    void LateUpdate()
    {
        Debug.Log(inaccuracyX);
        if (CrossPlatformInputManager.GetButton("Fire1") && inaccuracyRange >= 0.75f)//SHOOT
        {
            // speed ramps by 1/2.25 per second and reaches the 2.5 cap after 5.625 seconds of
            // holding; releasing drops it straight to 0.
            speed += Time.deltaTime / 2.25f;

            if (speed > 2.5f)
            {
                speed = 2.5f;
            }
        }
        else
        {
            speed = 0;
        }

        if (axes == RotationAxes.MouseXAndY)
        {

            rotationY += CrossPlatformInputManager.GetAxis("Vertical") * sensitivityY + inaccuracyY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            rotationX += CrossPlatformInputManager.GetAxis("Horizontal") * sensitivityX + inaccuracyX;
            rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);

            // Pitch is negated so that positive Vertical input tilts the view up, and startX keeps
            // the Awake yaw as the base.
            transform.localEulerAngles = new Vector3(-rotationY, rotationX + startX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    void Awake()
    {
        startX = transform.rotation.eulerAngles.y;

        if (GetComponent<Rigidbody>())
        {
            // Freezing physics rotation stops a rigidbody from turning the object while LateUpdate
            // sets the rotation directly.
            GetComponent<Rigidbody>().freezeRotation = true;
        }

        StartCoroutine(ChangeInaccuracyRange());
        StartCoroutine(ChangeInaccuracyX());
        StartCoroutine(ChangeInaccuracyY());
    }

    IEnumerator ChangeInaccuracyRange()
    {
        while (true)
        {
            yield return true;
        }
    }

    IEnumerator ChangeInaccuracyX()
    {
        while (true)
        {
            float _newInaccuracyX = UnityEngine.Random.Range(-inaccuracyRange, inaccuracyRange);

            while (true)
            {
                // MoveTowards never overshoots its target, so the exact equality check below ends
                // each leg. At speed 0 the value does not move and this loop simply waits.
                inaccuracyX = Mathf.MoveTowards(inaccuracyX, _newInaccuracyX, Time.deltaTime * speed);
                if (inaccuracyX == _newInaccuracyX)
                {
                    break;
                }
                yield return true;
            }
            yield return true;
        }
    }

    IEnumerator ChangeInaccuracyY()
    {
        while (true)
        {
            float _newInaccuracyY = UnityEngine.Random.Range(-inaccuracyRange, inaccuracyRange);

            while (true)
            {
                inaccuracyY = Mathf.MoveTowards(inaccuracyY, _newInaccuracyY, Time.deltaTime * speed);
                if (inaccuracyY == _newInaccuracyY)
                {
                    break;
                }
                yield return true;
            }
            yield return true;
        }
    }

    public void ResetPosition(float pos)
    {
        // Clears the accumulated aim and makes pos the new base yaw, so the next LateUpdate faces
        // pos.
        rotationX = 0;
        rotationY = 0;
        startX = pos;
    }

}
