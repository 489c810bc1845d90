// Stand-in for UnityEngine's Application, Debug, SystemInfo, Screen and Input (state the host sets).
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get { return AppContext.BaseDirectory; } }

		// STANDIN_PERSISTENT_DATA_PATH chooses the folder; prefs are saved there.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityStandIn");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		/// <summary>
		/// Only prints the URL; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[url] opened " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string graphicsDeviceName { get { return "Stand-in renderer"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static bool supportsRenderTextures { get; set; } = true;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static partial class Input
	{
		static bool s_PendingDown, s_Down;

		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// Only button 0 is ever reported down here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		/// <summary>
		/// Always 0 here, for any name; Unity returns the axis input and throws for an axis name
		/// that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }

		internal static void Press(Vector3 position) { mousePosition = position; s_PendingDown = true; }
		internal static void BeginFrame() { s_Down = s_PendingDown; s_PendingDown = false; }
		internal static void Clear() { s_PendingDown = s_Down = false; }
	}
}
