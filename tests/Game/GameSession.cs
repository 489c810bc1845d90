// The game as a player meets it: a fresh prefs folder, the example's scenes started, host commands typed in.
using System;
using System.IO;
using System.Text;
using GameExample;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
	static class Play
	{
		public static string Folder;

		public static GameController Gc { get { return SceneBuilder.Game; } }
		public static GameController.GameState State { get { return Gc.GetGameState(); } }

		// A new player: a fresh prefs folder holding `prefs` ("Gold=30000", "Level 3=2") saved as the game saves them, then the game started.
		public static string NewPlayer(params string[] prefs)
		{
			if (Folder != null && Directory.Exists(Folder)) Directory.Delete(Folder, true);
			Folder = Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH", Folder);
			if (prefs.Length > 0)
			{
				Host.Reset();
				ZPlayerPrefs.Initialize("PREFS_PASSWORD", SystemInfo.deviceModel + SystemInfo.graphicsDeviceName + SystemInfo.graphicsDeviceID);
				// A saved profile always holds "Level 1" (the game's first-run marker).
				ZPlayerPrefs.SetInt("Level 1", 0);
				foreach (string p in prefs) ZPlayerPrefs.SetInt(p.Split('=')[0], int.Parse(p.Split('=')[1]));
				ZPlayerPrefs.Save();
			}
			return Restart();
		}

		// The game started again on the same prefs folder: the next run of the player.
		public static string Restart()
		{
			string output = SceneBuilder.Start();
			Assert.Contains("scene Game loaded", output);
			Assert.DoesNotContain("error: ", output);
			return output;
		}

		// Host commands, one a line; every script they run must run without an exception.
		public static string Do(params string[] lines)
		{
			var all = new StringBuilder();
			foreach (string line in lines) all.Append(Commands.Run(line));
			Assert.DoesNotContain("error: ", all.ToString());
			return all.ToString();
		}

		// Runs frames until `done` holds (true) or `seconds` pass (false).
		public static bool Until(Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds; t += 0.1f)
			{
				if (done()) return true;
				Do("wait 0.1");
			}
			return done();
		}

		public static GameObject Obj(string name) { return Commands.Find(name); }
		public static string Text(string name) { return Obj(name).GetComponent<Text>().text; }
		public static Color Tint(string name) { return Obj(name).GetComponent<Text>().color; }
		public static bool Shown(string name) { return Obj(name).activeInHierarchy; }
		public static Vector3 At(string name) { return Obj(name).transform.position; }
		public static bool Up(string name) { return Obj(name).GetComponent<Target>().IsVisible(); }
		public static int Pref(string key) { return ZPlayerPrefs.GetInt(key); }
		public static int Clock { get { string t = Text("Time"); return int.Parse(t.Substring(0, 2)) * 60 + int.Parse(t.Substring(3)); } }
		public static string Music { get { return SceneBuilder.Audio.musicSource.clip.name; } }

		// From the start menu or level select: browse to level n, tap its icon at the screen's centre, wait for the level.
		public static string StartLevel(int n)
		{
			var s = new StringBuilder(State == GameController.GameState.LEVELMENU ? "" : Do("click GameController StartGame", "wait 1.2"));
			while (Gc.levelSelect.GetLevelIndex() != "Level " + n) s.Append(Do("click LevelSelect SelectLevel 1"));
			s.Append(Do("wait 1", "tap 640 360", "wait 1.5"));
			Assert.Equal(GameController.GameState.LEVEL, State);
			return s.ToString();
		}

		// Hold Fire1 to full draw, release, let the arrow fly and the bow come back.
		public static string Shoot() { return Do("press Fire1", "wait 0.5", "release Fire1", "wait 1.5"); }

		// Frames of the stick pushed dx, dy pixels (100 is a full push, 15 degrees a frame at normal sensitivity), then the aim settles.
		public static string Turn(int dx, int dy = 0, int frames = 1)
		{
			var s = new StringBuilder(Do("touch 640 360"));
			for (int i = 0; i < frames; i++) s.Append(Do("move " + (640 + dx) + " " + (360 + dy)));
			s.Append(Do("lift", "wait 1"));
			return s.ToString();
		}

		public static float Yaw { get { return Angle(Gc.player.eulerAngles.y); } }
		public static float Angle(float a) { return a > 180f ? a - 360f : a; }

		// Level 1's three targets stand in the bow's line: three straight shots hit their centres; then the count-up ends.
		public static void ClearLevel1()
		{
			StartLevel(1);
			Shoot(); Shoot(); Shoot();
			Do("wait 5");
			Assert.Equal(GameController.GameState.LEVELCOMPLETE, State);
		}
	}
}
