/*
 * Makes the on-screen joystick appear wherever the player touches. Pointer events arriving on this
 * object are forwarded to the Joystick. During the LEVEL game state, a press moves the joystick
 * origin and its graphics to the touch point and shows them. Releasing or calling Reset hides the
 * graphics again and parks the background at the Joystick's own position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;

public class PHDynamicJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public GameController gameController;
    public Joystick joy;
    public RectTransform joyGraphic;
    public RectTransform joyBackground;
    public Image joyGraphicImage;
    public Image joyBackgroundImage;

    public GameObject arrowSymbols;

    public void Start()
    {
        joyBackground.position = joy.transform.position;
        joyGraphicImage.enabled = false;
        joyBackgroundImage.enabled = false;
        arrowSymbols.SetActive(false);

    }

    public void OnPointerDown(PointerEventData data)
    {
        if (gameController.GetGameState() == GameController.GameState.LEVEL)
        {
            joyGraphicImage.enabled = true;
            joyBackgroundImage.enabled = true;
            arrowSymbols.SetActive(true);
            joy.SetDynamicStartPosition(data.position);
            joy.OnPointerDown(data);
            joyGraphic.position = data.position;
            joyBackground.position = data.position;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (gameController.GetGameState() == GameController.GameState.LEVEL)
        {
            joy.OnDrag(data);
        }
    }

    /// <summary>
    /// Release is not gated by game state, so a touch lifted after leaving LEVEL still releases the
    /// joystick and hides the graphics.
    /// </summary>
    public void OnPointerUp(PointerEventData data)
    {
        joy.OnPointerUp(data);
        joyBackground.position = joy.transform.position;
        joyGraphicImage.enabled = false;
        joyBackgroundImage.enabled = false;
        arrowSymbols.SetActive(false);
    }

    public void Reset()
    {
        joy.Reset();
        joyBackground.position = joy.transform.position;
        joyGraphicImage.enabled = false;
        joyBackgroundImage.enabled = false;
        arrowSymbols.SetActive(false);
    }
}
