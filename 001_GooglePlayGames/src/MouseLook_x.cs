/*
 * Aims the transform from the cross-platform Horizontal and Vertical axes with smoothing. Input
 * accumulates into clamped goal angles, newRotationX and newRotationY, and the applied angles,
 * rotationX and rotationY, ease toward them at a rate set by damp. Input strength is shaped by an
 * ease-in sine curve and scaled by a stored sensitivity read in OnEnable. StartInnaccuracy runs a
 * coroutine that slowly builds a random drift, adds it to the goal angles and raises damp as it
 * grows. StopInnaccuracy, SoftResetJoy and ResetJoystick clear the drift, and ResetJoystick also
 * zeroes the aim.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook_x : MonoBehaviour
{

    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    };

    public PHDynamicJoystick phJoy;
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

    float inaccuracyX = 0F;
    float inaccuracyY = 0F;

    float newRotationX = 0f;
    float newRotationY = 0f;

    float damp = 15;
    float sens = 1;
    //Use CrossPlatformInputManager to get Mous or Joystick input

    void Awake()
    {
        startX = transform.rotation.eulerAngles.y;
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
    }

    void OnEnable()
    {
        // ZPlayerPrefs supplies the multiplier applied to both axes. Enabling also clears the aim
        // and drift and takes the current yaw as the new base.
        sens = ZPlayerPrefs.GetFloat("Sensitivity");
        rotationX = 0F;
        rotationY = 0F;
        inaccuracyX = 0F;
        inaccuracyY = 0F;
        newRotationX = 0f;
        newRotationY = 0f;
        startX = transform.rotation.eulerAngles.y;
    }

    void LateUpdate()
    {
        if (axes == RotationAxes.MouseXAndY)
        {
            float vertical = CrossPlatformInputManager.GetAxis("Vertical");
            float horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
            // The combined stick deflection, clamped to 0..1, goes through the sine ease. For
            // example, 0.5 gives 1 - cos(π/4) ≈ 0.29, so small movements aim finely while full
            // deflection keeps the full rate.
            float eased = GetEaseInSine(Mathf.Clamp(Mathf.Abs(vertical) + Mathf.Abs(horizontal), 0f, 1f), 0f, 1f, 1);

            newRotationY += vertical * eased * sensitivityY * sens + inaccuracyX * 0.1f;
            if (newRotationY > maximumY)
                newRotationY = maximumY;
            if (newRotationY < minimumY)
                newRotationY = minimumY;

            // With damp 15 at 60 fps the factor is 0.25, so each frame closes a quarter of the
            // remaining gap.
            rotationY = Mathf.Lerp(rotationY, newRotationY, Time.deltaTime * damp);
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            newRotationX += horizontal * eased * sensitivityX * sens + inaccuracyY * 0.1f;

            if (newRotationX > maximumX)
                newRotationX = maximumX;

            if (newRotationX < minimumX)
                newRotationX = minimumX;

            rotationX = Mathf.Lerp(rotationX, newRotationX, Time.deltaTime * damp);
            rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);


            transform.localEulerAngles = new Vector3(-rotationY, rotationX + startX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += CrossPlatformInputManager.GetAxis("Vertical") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    public void StartInnaccuracy()
    {
        // The coroutine is started by name so that StopInnaccuracy can stop it by the same name.
        StartCoroutine("Inaccuracy");
    }

    public void StopInnaccuracy()
    {
        StopCoroutine("Inaccuracy");
        inaccuracyX = 0;
        inaccuracyY = 0;
        damp = 15;
    }

    IEnumerator Inaccuracy()
    {
        yield return new WaitForSeconds(1);
        float speed = 0;
        // speed ramps by 0.2 per second to its cap of 5, reached after 25 seconds, and damp
        // follows as 15 + speed.
        damp = 15 + speed;

        while (true)
        {
            // Targets are drawn from ±speed/2 using speed at the moment of drawing. The first draw
            // happens at speed 0, so both targets are exactly 0.
            float _newInaccuracyX = UnityEngine.Random.Range(-speed / 2, speed / 2);
            float _newInaccuracyY = UnityEngine.Random.Range(-speed / 2, speed / 2);

            while (true)
            {
                speed += Time.deltaTime * 0.2f;

                if (speed > 5)
                {
                    speed = 5;
                }
                damp = 15 + speed;

                // Drift only moves once speed exceeds 1, five seconds into the ramp. A leg ends
                // when both offsets are within 0.05 of their targets, and new targets are then
                // drawn.
                if (speed > 1)
                {
                    inaccuracyX = Mathf.MoveTowards(inaccuracyX, _newInaccuracyX, Time.deltaTime * speed);
                    inaccuracyY = Mathf.MoveTowards(inaccuracyY, _newInaccuracyY, Time.deltaTime * speed);

                    if (Mathf.Abs(inaccuracyX - _newInaccuracyX) < 0.05f && Mathf.Abs(inaccuracyY - _newInaccuracyY) < 0.05f)
                    {
                        break;
                    }
                }
                yield return true;
            }
            yield return true;
        }
    }

    public void SoftResetJoy()
    {
        // Stops the drift and resets the joystick but keeps the current aim.
        StopAllCoroutines();
        inaccuracyX = 0f;
        inaccuracyY = 0f;
        damp = 15;
        phJoy.Reset();
    }

    public void ResetJoystick()
    {
        base.StopAllCoroutines();
        rotationX = 0F;
        rotationY = 0F;
        inaccuracyX = 0F;
        inaccuracyY = 0F;
        newRotationX = 0f;
        newRotationY = 0f;
        damp = 15;
    }

    private float GetEaseInSine(float t, float b, float c, float d)
    {
        // Ease-in sine: at t=0 it returns b and at t=d it returns b+c, so with the arguments used
        // here it maps 0..1 onto 0..1.
        return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b;
    }
}
