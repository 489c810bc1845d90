// Stand-in for UnityEngine.PlayerPrefs: int, float and string values saved to a file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_Store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if (s_Store == null)
					s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return s_Store;
			}
		}

		// Forgets what is held in memory, so the next read comes from the saved file (a new run of the player).
		internal static void Reload() { s_Store = null; }

		public static bool HasKey(string key) { return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key); }

		public static void DeleteKey(string key) { Data.Ints.Remove(key); Data.Floats.Remove(key); Data.Strings.Remove(key); }

		public static void SetInt(string key, int value) { DeleteKey(key); Data.Ints[key] = value; }
		public static void SetFloat(string key, float value) { DeleteKey(key); Data.Floats[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); Data.Strings[key] = value; }

		public static int GetInt(string key) { int v; return Data.Ints.TryGetValue(key, out v) ? v : 0; }
		public static float GetFloat(string key) { float v; return Data.Floats.TryGetValue(key, out v) ? v : 0f; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Data.Strings.TryGetValue(key, out v) ? v : defaultValue; }

		/// <summary>
		/// Unity also saves prefs when the application quits; in this stub only a call to Save
		/// writes the file, so values set after the last Save are lost on Reload.
		/// </summary>
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
	}
}
