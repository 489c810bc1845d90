// Stand-in host calls: what the Unity player would do for the examples and tests (scenes, frames, input).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;

		public static void RegisterScene(string name, Action builder) { SceneManager.builders[name] = builder; }

		// Builds objects in code; Awake and OnEnable run once all of them are built and wired.
		public static void Build(Action builder) { Engine.BuildScene(builder); }

		public static void Frame() { Engine.Frame(FrameTime); }

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
			for (int i = 0; i < frames; i++) Frame();
		}

		// A touch or click at screen pixel (x, y): GetMouseButtonDown(0) is true for the next frame.
		public static void Tap(float x, float y) { Input.Press(new Vector3(x, y, 0f)); }


		// A fresh player: no objects, time at zero, prefs read again from their file.
		public static void Reset()
		{
			Engine.Clear();
			Time.time = Time.fixedTime = Time.realtimeSinceStartup = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Input.Clear();
			PlayerPrefs.Reload();
			SceneManager.builders.Clear();
		}
	}
}
