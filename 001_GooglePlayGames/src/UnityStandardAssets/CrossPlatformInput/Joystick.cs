/*
 * Turns dragging an on-screen handle into horizontal and vertical virtual axes for
 * CrossPlatformInputManager. OnEnable registers an axis for each enabled direction, and OnDisable
 * unregisters them by name. A drag places the handle at most MovementRange away from m_StartPos,
 * and UpdateVirtualAxes reports that offset divided by MovementRange, so each axis lies in -1..1.
 * SetDynamicStartPosition can move m_StartPos, while m_realStartPos keeps the resting spot the
 * handle returns to on release or Reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public enum AxisOption
        {
            Both, 
            OnlyHorizontal, 
            OnlyVertical 
        }
        
        public int MovementRange = 100;
        public AxisOption axesToUse = AxisOption.Both; 
        public string horizontalAxisName = "Horizontal"; 
        public string verticalAxisName = "Vertical"; 
        
        private Vector3 m_StartPos;
        /// <summary>
        /// The resting position recorded in Start; unlike m_StartPos, it is not changed later.
        /// </summary>
        private Vector3 m_realStartPos;
        private bool m_UseX;
        private bool m_UseY; 
        private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
        private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;
        
        void OnEnable()
        {
            CreateVirtualAxes();
        }

        void Start() {
            m_StartPos = transform.position;
            m_realStartPos = transform.position;
        }

        private void UpdateVirtualAxes(Vector3 value)
        {
            // This works out to (value - start) / MovementRange on each axis, with x negated when
            // sent and y negated here.
            var delta = m_StartPos - value;
            delta.y = -delta.y;
            delta /= MovementRange;
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Update(-delta.x);
            }

            if (m_UseY)
            {
                m_VerticalVirtualAxis.Update(delta.y);
            }
        }

        private void CreateVirtualAxes()
        {
            m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical); 

            if (m_UseX)
            {
                m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
            }
            if (m_UseY)
            {
                m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
            }
        }

        public void OnDrag(PointerEventData data)
        {
            Vector3 newPos = Vector3.zero;

            if (m_UseX)
            {
                // Each axis offset is truncated to whole units and clamped to ±MovementRange, then
                // the combined offset is clamped to length MovementRange. With a range of 100, a
                // drag of (80, 80) becomes about (70.7, 70.7), giving axes of about 0.71 each.
                int delta = (int) (data.position.x - m_StartPos.x);
                delta = Mathf.Clamp(delta, - MovementRange, MovementRange);
                newPos.x = delta;
            }

            if (m_UseY)
            {
                int delta = (int) (data.position.y - m_StartPos.y);
                delta = Mathf.Clamp(delta, -MovementRange, MovementRange);
                newPos.y = delta;
            }

            transform.position = Vector3.ClampMagnitude(new Vector3(newPos.x, newPos.y, newPos.z), MovementRange) + m_StartPos;
            UpdateVirtualAxes(transform.position);
        }

        public void OnPointerUp(PointerEventData data)
        {
            // The handle returns to its resting spot, and the axes are sent the start position,
            // which gives 0 on both.
            transform.position = m_StartPos;
            transform.position = m_realStartPos;
            UpdateVirtualAxes(m_StartPos);
        }

        public void OnPointerDown(PointerEventData data) { }

        void OnDisable()
        {
            if (m_UseX) CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
            if (m_UseY) CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        }

        public void SetDynamicStartPosition(Vector3 pos) {
            m_StartPos = pos;
        }

        public void Reset() {
            transform.position = m_StartPos;
            transform.position = m_realStartPos;
            UpdateVirtualAxes(m_StartPos);
            // Also releases the Fire1 virtual button, so a press held during the reset ends.
            CrossPlatformInputManager.SetButtonUp("Fire1");
        }
    }
}
