// Stand-in for the standard assets' CrossPlatformInputManager: virtual axes the joystick drives and virtual buttons the host presses.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		public class VirtualAxis
		{
			internal readonly string name;
			internal float value;

			public VirtualAxis(string name) { this.name = name; }

			public void Update(float value) { this.value = value; }
		}

		class VirtualButton
		{
			internal bool pressed;
			internal int releasedFrame = int.MinValue;
		}

		static readonly Dictionary<string, VirtualAxis> s_Axes = new Dictionary<string, VirtualAxis>();
		static readonly Dictionary<string, VirtualButton> s_Buttons = new Dictionary<string, VirtualButton>();

		// A later axis with the same name takes the place of the earlier one.
		public static void RegisterVirtualAxis(VirtualAxis axis) { s_Axes[axis.name] = axis; }

		public static void UnRegisterVirtualAxis(string name) { s_Axes.Remove(name); }

		public static float GetAxis(string name)
		{
			VirtualAxis axis;
			return s_Axes.TryGetValue(name, out axis) ? axis.value : 0f;
		}

		public static bool GetButton(string name) { return Button(name).pressed; }

		// True during the frame after the one in which SetButtonUp was called (frameCount is raised at
		// the start of each frame, so a release between frames shows in the next frame only).
		public static bool GetButtonUp(string name) { return Button(name).releasedFrame == Time.frameCount - 1; }

		public static void SetButtonDown(string name) { Button(name).pressed = true; }

		public static void SetButtonUp(string name)
		{
			VirtualButton button = Button(name);
			button.pressed = false;
			button.releasedFrame = Time.frameCount;
		}

		static VirtualButton Button(string name)
		{
			VirtualButton button;
			if (!s_Buttons.TryGetValue(name, out button))
				s_Buttons[name] = button = new VirtualButton();
			return button;
		}
	}
}
