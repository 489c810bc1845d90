// The host commands (one a line, the player's device): click, tap, touch/move/lift, press/release, wait and show.
// Each runs at least one frame after it; Run returns everything printed meanwhile, stand-in service lines included.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace GameExample
{
	/// <summary>
	/// Turns one text command into input on the running Game scene and reports what the scene shows
	/// as text. Run wraps Execute in Capture, which points Console.Out at a buffer, so normal
	/// output and the error line of a command that throws both come back as one string. Execute
	/// splits the line into words and dispatches on the lowercased first word. The verbs cover
	/// reflected method calls on scripts, taps, joystick pointer events, Fire1 button state, waits
	/// and the Show report, and most verbs then advance the host by one frame. The touch position
	/// is held in a static between touch, move and lift. Show and Find read the lists that
	/// SceneBuilder filled during its last build.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// Printed by Execute for an unknown verb and by Program once at startup.
		/// </summary>
		public const string Usage =
			"commands: click <object> <method> [arg], tap <x> <y>, touch <x> <y>, move <x> <y>, lift, " +
			"press Fire1, release Fire1, wait <seconds>, show";

		/// <summary>
		/// Invariant culture, so "0.5" parses and prints with a dot whatever the machine's locale
		/// is.
		/// </summary>
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		/// <summary>
		/// Last position given by touch or move. Lift reuses it, so a lift arrives where the
		/// pointer last was. It starts at zero and keeps its value across Run calls.
		/// </summary>
		static Vector2 s_Pointer;

		// Runs one command line and returns what it printed.
		public static string Run(string line) { return Capture(delegate { Execute(line); }); }

		public static string Capture(Action action)
		{
			// The previous writer is restored in finally, so Console output goes back to normal
			// even when the action throws.
			TextWriter previous = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try { action(); }
			catch (Exception e)
			{
				// Invoke from a click wraps the script's own exception in
				// TargetInvocationException; unwrapping it reports the script's real error type
				// and message.
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
				// Only the first frame of the stack trace is printed, indented under the error
				// line. A null trace counts as empty.
				string[] stack = (e.StackTrace ?? "").Split('\n');
				if (stack.Length > 0) output.WriteLine("  " + stack[0].Trim());
			}
			finally { Console.SetOut(previous); }
			// Exceptions are not rethrown: the caller gets the output and the error text as one
			// string.
			return output.ToString();
		}

		static void Execute(string line)
		{
			// Runs of spaces or tabs count as one separator, so "tap  10   20" works. Verbs are
			// case-insensitive but object and method names are not.
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with '#' do nothing, not even a frame, and they are
			// skipped before the scene check.
			if (words.Length == 0 || words[0].StartsWith("#")) return;
			string verb = words[0].ToLowerInvariant();
			// Game stays null until SceneBuilder.Start has seen the Game scene built. Until then
			// the joystick and the other statics the verbs use are not ready.
			if (SceneBuilder.Game == null) { Console.WriteLine("the Game scene is not loaded"); return; }
			switch (verb)
			{
				case "click":
					if (words.Length < 3) { Console.WriteLine("usage: click <object> <method> [arg]"); return; }
					// Everything after the method name is joined again with single spaces as one
					// argument. For example, "click Shop Buy  3   4" passes "3 4", and with no
					// extra words the argument is empty.
					Click(words[1], words[2], string.Join(" ", words, 3, words.Length - 3));
					break;
				case "tap":
					// A missing or non-numeric coordinate makes Number throw. Capture reports the
					// error, and the frame at the end is skipped.
					Host.Tap(Number(words, 1), Number(words, 2));
					break;
				case "touch":
					// Touch and move both store the new position before sending the event, so a
					// later lift uses it.
					s_Pointer = new Vector2(Number(words, 1), Number(words, 2));
					SceneBuilder.Joystick.OnPointerDown(Pointer());
					break;
				case "move":
					s_Pointer = new Vector2(Number(words, 1), Number(words, 2));
					SceneBuilder.Joystick.OnDrag(Pointer());
					break;
				case "lift":
					SceneBuilder.Joystick.OnPointerUp(Pointer());
					break;
				case "press":
					// The button name defaults to Fire1 when none is given; any other name is
					// passed through unchanged.
					CrossPlatformInputManager.SetButtonDown(words.Length > 1 ? words[1] : "Fire1");
					break;
				case "release":
					CrossPlatformInputManager.SetButtonUp(words.Length > 1 ? words[1] : "Fire1");
					break;
				case "wait":
					// This returns instead of breaking, so no extra Host.Frame follows the wait.
					Host.Run(Number(words, 1));
					return;
				case "show":
					Show();
					break;
				default:
					// An unknown verb also returns early, so it advances no frame.
					Console.WriteLine("unknown command '" + words[0] + "'; " + Usage);
					return;
			}
			// The frame after the command lets the scripts react to the input within the same Run
			// call.
			Host.Frame();
		}

		/// <summary>
		/// Index 1 is the first argument after the verb. Parsing uses NumberStyles.Float with
		/// invariant culture, so "-3.5" and "1e2" are accepted and "3,5" is not. The error names
		/// the verb and the index, for example "tap needs a number as argument 2".
		/// </summary>
		static float Number(string[] words, int index)
		{
			float value;
			if (index >= words.Length || !float.TryParse(words[index], NumberStyles.Float, Inv, out value))
				throw new ArgumentException(words[0] + " needs a number as argument " + index);
			return value;
		}

		static PointerEventData Pointer()
		{
			// The event data has no EventSystem and only its position is set; every other field
			// keeps its default.
			var data = new PointerEventData(null);
			data.position = s_Pointer;
			return data;
		}

		// ---- click: a button's persistent call on the named object's scripts ----

		static void Click(string objectName, string method, string arg)
		{
			// Find prefers an active object over an inactive one with the same name.
			GameObject go = Find(objectName);
			if (go == null) { Console.WriteLine("click: no object named " + objectName); return; }
			// Each MonoBehaviour on the object is checked in turn, with each of its public
			// instance methods, inherited ones included. The first method whose name matches
			// exactly and whose parameters Bind can fill is invoked, so overloads are tried in
			// reflection order.
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					object[] args;
					if (m.Name != method || !Bind(m.GetParameters(), arg, out args)) continue;
					// The invoked method's return value is discarded; only what it prints is seen.
					m.Invoke(script, args);
					return;
				}
			// This is reached only when no script had a matching method that could take the given
			// argument.
			Console.WriteLine("click: " + objectName + " has no public method " + method + (arg.Length > 0 ? " taking '" + arg + "'" : ""));
		}

		// The argument is parsed as the method's parameter asks: int, float or text (several, space separated, if it takes several).
		static bool Bind(ParameterInfo[] parameters, string arg, out object[] args)
		{
			// Args stays null whenever binding fails.
			args = null;
			// A one-parameter method takes the whole argument, spaces included, so a string
			// parameter receives "two words" intact. A method with several parameters gets one
			// part for each space-separated word.
			string[] parts = parameters.Length == 1 ? new[] { arg } : arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// An empty argument gives zero parts. So only parameterless methods bind without an
			// argument, and a one-parameter string method never receives "".
			if (arg.Length == 0) parts = new string[0];
			// The counts must match exactly. For example, a method taking two ints with argument
			// "3" is rejected and the search continues.
			if (parts.Length != parameters.Length) return false;
			args = new object[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				int n;
				float f;
				bool b;
				// Strings pass unchanged; int, float and bool must parse (bool through
				// bool.TryParse, so "true" or "False"). Any other parameter type, or text that
				// doesn't parse, rejects the method. For example, "click Shop Buy 2" on Buy(int)
				// binds args to { 2 }.
				if (type == typeof(string)) args[i] = parts[i];
				else if (type == typeof(int) && int.TryParse(parts[i], NumberStyles.Integer, Inv, out n)) args[i] = n;
				else if (type == typeof(float) && float.TryParse(parts[i], NumberStyles.Float, Inv, out f)) args[i] = f;
				else if (type == typeof(bool) && bool.TryParse(parts[i], out b)) args[i] = b;
				else return false;
			}
			return true;
		}

		// By name among the scene's objects, active ones first (UI buttons may sit on inactive panels).
		public static GameObject Find(string name)
		{
			// The first inactive match is remembered in case no active one turns up.
			GameObject inactive = null;
			foreach (GameObject go in SceneBuilder.Objects)
			{
				// `!go` uses Unity's overloaded bool test, skipping entries whose objects have
				// been destroyed.
				if (!go || go.name != name) continue;
				if (go.activeInHierarchy) return go;
				if (inactive == null) inactive = go;
			}
			// When the built lists hold no match, this falls back to Unity's GameObject.Find,
			// which searches only active objects.
			return inactive ?? GameObject.Find(name);
		}

		// ---- show: what the screen holds ----

		static void Show()
		{
			GameController gc = SceneBuilder.Game;
			// Time is shown to two decimals. A time scale of zero is reported as paused.
			Console.WriteLine("screen at " + Time.time.ToString("0.00", Inv) + " s, state " + gc.GetGameState() +
				(Time.timeScale == 0f ? ", paused (time scale 0)" : ""));
			var names = new List<string>();
			foreach (GameObject go in SceneBuilder.Objects)
			{
				Camera cam = go ? go.GetComponent<Camera>() : null;
				// A camera is listed only if its Camera component is enabled and its object is
				// active in the hierarchy.
				if (cam != null && cam.enabled && go.activeInHierarchy) names.Add(go.name + " at " + Vec(go.transform.position));
			}
			Console.WriteLine("  cameras: " + List(names));
			// The fader line appears only while the fader is at least partly opaque.
			if (SceneBuilder.Fader && SceneBuilder.Fader.color.a > 0f)
				Console.WriteLine("  screen fader: " + SceneBuilder.Fader.color.a.ToString("0.00", Inv));
			names.Clear();
			// Panels holds the UI panels plus the Shop and Credits roots, so those are listed here
			// too when active.
			foreach (GameObject go in SceneBuilder.Panels)
				if (go && go.activeInHierarchy) names.Add(go.name);
			Console.WriteLine("  panels: " + List(names));
			foreach (GameObject go in SceneBuilder.Objects)
			{
				if (!go || !go.activeInHierarchy) continue;
				Text text = go.GetComponent<Text>();
				// UI Text shows when its object is active and the component is enabled. A 3D
				// TextMesh also needs a non-zero alpha and non-empty text, so the transparent
				// score texts built on targets stay out of the report.
				if (text != null && text.enabled) Console.WriteLine("  text " + go.name + ": \"" + text.text + "\"" + Tint(text.color));
				TextMesh mesh = go.GetComponent<TextMesh>();
				if (mesh != null && mesh.color.a > 0f && mesh.text.Length > 0)
					Console.WriteLine("  3d text " + go.name + ": \"" + mesh.text + "\"" + Tint(mesh.color));
			}
			ShowIcons(gc);
			ShowLevel(gc);
			ShowWorld(gc);
			AudioEngine audio = SceneBuilder.Audio;
			float music, sound;
			// The two mixer values start at -3 dB from the build and are printed with at most one
			// decimal.
			audio.audioMixer.GetFloat("musicVolume", out music);
			audio.audioMixer.GetFloat("audioVolume", out sound);
			Console.WriteLine("  audio: music " + (audio.musicSource.clip ? audio.musicSource.clip.name : "none") +
				(audio.musicSource.isPlaying ? " playing" : " stopped") + " at " + music.ToString("0.#", Inv) + " dB, sounds at " +
				sound.ToString("0.#", Inv) + " dB" + (audio.audioSource.isPlaying ? ", a sound is playing" : ""));
		}

		static void ShowIcons(GameController gc)
		{
			// Icons are reported only while the level camera and the icon container are both
			// active.
			if (!gc.levelCam.activeInHierarchy || !gc.levelIconns.activeInHierarchy) return;
			foreach (GameObject icon in SceneBuilder.Icons)
			{
				Vector2 p;
				// Icons behind the camera or outside the screen are left out; positions are
				// rounded to whole pixels.
				if (ToScreen(gc.levelCamera, icon.transform.position, out p))
					Console.WriteLine("  icon " + icon.name + " on screen at (" + p.x.ToString("0", Inv) + ", " + p.y.ToString("0", Inv) + ")");
			}
		}

		static void ShowLevel(GameController gc)
		{
			GameObject level = null;
			// Levels are children of GameController, so activeSelf picks the level switched on. If
			// several are active, the last one in the list wins. With none active, nothing below
			// is printed, not even the arrow line.
			foreach (GameObject l in SceneBuilder.Levels) if (l && l.activeSelf) level = l;
			if (level == null) return;
			Transform player = gc.player;
			// Angle folds each Euler angle into ±180. Pitch is negated because a positive Unity X
			// rotation tilts the view down, so "+" here means aiming up.
			Console.WriteLine("  " + level.name + ": player at " + Vec(player.position) + ", aim yaw " + Signed(Angle(player.eulerAngles.y)) + ", pitch " +
				Signed(-Angle(player.eulerAngles.x)) + ", bow power " + gc.bow.GetPower().ToString("0.00", Inv));
			// Passing true includes inactive targets. A target that is hit is reported as hit even
			// when it is also visible.
			foreach (Target t in level.GetComponentsInChildren<Target>(true))
			{
				string state = t.IsDisabled() ? "hit" : t.IsVisible() ? "up" : "hidden";
				Console.WriteLine("  target " + Name(t.transform) + ": " + state + Where(player, t.transform.position) + Turned(t.transform));
			}
			foreach (TargetTrigger plate in level.GetComponentsInChildren<TargetTrigger>(true))
				Console.WriteLine("  plate " + plate.name + ": sets off " + plate.triggerTarget.name + Where(player, plate.transform.position));
			// The enemy's non-public "dead" field is read by reflection; the "Attack" animator
			// bool separates attacking from walking.
			FieldInfo dead = typeof(AIEnemy).GetField("dead", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (AIEnemy enemy in level.GetComponentsInChildren<AIEnemy>(true))
			{
				Animator anim = enemy.GetComponent<Animator>();
				string state = (bool)dead.GetValue(enemy) ? "dead" : anim.GetBool("Attack") ? "attacking" : "walking";
				// The position is raised by one metre, so the bearing and distance refer to the
				// enemy's body rather than its feet.
				Console.WriteLine("  enemy " + enemy.name + " (" + enemy.GetType().Name + "): " + state + Where(player, enemy.transform.position + Vector3.up));
			}
			int flying = 0;
			foreach (Transform a in gc.bow.arrows)
				if (a.position.y > -1000f && a.GetComponent<Rigidbody>().velocity.sqrMagnitude > 0.01f) flying++;
			int splashes = 0;
			// The splash container is read from the first ring arrow. Every ring arrow is built
			// with the same container.
			foreach (Transform s in gc.bow.arrows[0].GetComponent<Arrow>().waterSplashParticleContainer)
				if (s.gameObject.activeSelf) splashes++;
			Console.WriteLine("  arrows flying: " + flying + ", water splashes: " + splashes +
				", hit particles: " + Playing("HitParticlePool") + ", dead particles: " + Playing("DeadParticlePool"));
		}

		static void ShowWorld(GameController gc)
		{
			// Nothing about the world is printed while its root is inactive.
			if (!gc.worldSpecificObjects.activeInHierarchy) return;
			var parts = new List<string>();
			foreach (GameObject go in SceneBuilder.WorldProps)
			{
				// A destroyed entry in WorldProps is reported with this fixed text instead of a
				// value.
				if (!go) { parts.Add("(a light burnt out)"); continue; }
				if (go.name == "Foam") parts.Add("Foam scale " + go.transform.localScale.x.ToString("0.0", Inv));
				else if (go.name == "Windmill" || go.name == "Cloud") parts.Add(go.name + " turned " + ((float)Math.Round(go.transform.eulerAngles.y) + 0f).ToString("0", Inv) + "°");
				else if (go.GetComponent<Light>() != null) parts.Add(go.name + " " + go.GetComponent<Light>().intensity.ToString("0.0", Inv));
				else if (go.name == "Ship" || go.name == "Seagull") parts.Add(go.name + " at " + Vec(go.transform.position));
			}
			// The props appear in WorldProps order. An entry that matches no branch, such as the
			// atlas plane root, adds nothing.
			Console.WriteLine("  world: " + string.Join(", ", parts.ToArray()));
			// The planes that PlaneCreateController made, numbered in the order found.
			PlaneController[] found = UnityEngine.Object.FindObjectsOfType<PlaneController>();
			var planes = new StringBuilder();
			for (int i = 0; i < found.Length; i++)
			{
				UFTSelectTextureFromAtlas atlas = found[i].GetComponent<UFTSelectTextureFromAtlas>();
				Vector2[] uv = found[i].GetComponent<MeshFilter>().mesh.uv;
				// The UV bounding box is grown from the first UV over all of them. For example,
				// UVs (0.5,0), (1,0.5) give "(0.5, 0)-(1, 0.5)".
				Vector2 lo = uv[0], hi = uv[0];
				foreach (Vector2 p in uv) { lo = Vector2.Min(lo, p); hi = Vector2.Max(hi, p); }
				planes.Append(", Atlas Plane " + (i + 1) + " (" + atlas.atlasMetadata.entries[atlas.textureIndex].name + ", uv " + Vec(lo) + "-" + Vec(hi) + ")");
			}
			// The builder text starts with ", " for each plane, so it follows the count directly.
			Console.WriteLine("  atlas planes: " + found.Length + planes);
		}

		// ---- helpers ----

		// Unity's projection: the inverse of Camera.ScreenPointToRay.
		public static bool ToScreen(Camera cam, Vector3 world, out Vector2 screen)
		{
			// Rotating by the inverse camera rotation puts the point in camera space, with +Z
			// pointing forward.
			Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
			screen = Vector2.zero;
			// Points on or behind the camera plane have no screen position; screen stays zero.
			if (local.z <= 0f) return false;
			// Field of view is vertical, so the horizontal half-extent is tan times aspect.
			float tan = (float)Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = Screen.width / (float)Screen.height;
			// Example: 1920x1080, 60° field of view, local (1, 0, 2). Then tan = 0.577, aspect =
			// 1.778, x = (1/2.053 + 1) × 960 ≈ 1428, and y = 540.
			screen = new Vector2((local.x / (local.z * tan * aspect) + 1f) * 0.5f * Screen.width, (local.y / (local.z * tan) + 1f) * 0.5f * Screen.height);
			// Off-screen points still get their computed coordinates but return false.
			return screen.x >= 0f && screen.x <= Screen.width && screen.y >= 0f && screen.y <= Screen.height;
		}

		static string Where(Transform player, Vector3 p)
		{
			// The distance is measured flat, in X and Z, so height differences don't count.
			Vector3 d = p - player.position;
			// Atan2(x, z) is the heading clockwise from +Z; subtracting the player's yaw makes
			// positive mean to the right. Example: d = (1, 0, 1) at yaw 0 gives bearing +45.0°.
			float bearing = Angle((float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg - player.eulerAngles.y);
			return " at " + Vec(p) + ", " + new Vector2(d.x, d.z).magnitude.ToString("0.0", Inv) + " m, bearing " + Signed(bearing) + "°";
		}

		static string Turned(Transform t)
		{
			Vector3 e = t.eulerAngles;
			e = new Vector3(Angle(e.x), Angle(e.y), Angle(e.z));
			// Rotations under half a degree in all (vector length of the folded angles) count as
			// unturned and print nothing.
			return e.magnitude < 0.5f ? "" : ", turned " + Vec(e);
		}

		static int Playing(string pool)
		{
			GameObject go = GameObject.Find(pool);
			int n = 0;
			// A missing pool counts zero; only particle systems currently playing are counted.
			if (go != null) foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>()) if (ps.isPlaying) n++;
			return n;
		}

		/// <summary>
		/// The parent name is prefixed unless it is the level's "Targets" container; for example,
		/// the wheel's child target prints as "Wheel/Target".
		/// </summary>
		static string Name(Transform t) { return t.parent != null && t.parent.name != "Targets" ? t.parent.name + "/" + t.name : t.name; }
		/// <summary>
		/// C# % keeps the sign, so 350 becomes -10 and -350 becomes 10, while exactly ±180 is left
		/// as it is.
		/// </summary>
		static float Angle(float a) { a %= 360f; return a > 180f ? a - 360f : a < -180f ? a + 360f : a; }
		/// <summary>
		/// Zero gets a "+": -0.04 rounds to -0, which compares equal to 0, so it prints "+0.0".
		/// </summary>
		static string Signed(float a) { return (Math.Round(a, 1) >= 0 ? "+" : "") + Tenths(a); }
		static string Vec(Vector3 v) { return "(" + Tenths(v.x) + ", " + Tenths(v.y) + ", " + Tenths(v.z) + ")"; }
		/// <summary>
		/// Adding 0f turns negative zero into positive zero, so a rounded -0.04 prints "0.0" and
		/// not "-0.0".
		/// </summary>
		static string Tenths(float f) { return ((float)Math.Round(f, 1) + 0f).ToString("0.0", Inv); }
		/// <summary>
		/// The 2D form prints up to two decimals without trailing zeros; it is used for UVs.
		/// </summary>
		static string Vec(Vector2 v) { return "(" + v.x.ToString("0.##", Inv) + ", " + v.y.ToString("0.##", Inv) + ")"; }
		/// <summary>
		/// An empty list prints as "none".
		/// </summary>
		static string List(List<string> names) { return names.Count == 0 ? "none" : string.Join(", ", names.ToArray()); }

		static string Tint(Color c)
		{
			string s = "";
			// Colours with r, g and b all exactly 1 get no tint word. Strong red (r > 0.9, g <
			// 0.1) and strong green (g > 0.7, r < 0.7, b < 0.1) are named; anything else is
			// "(coloured)".
			if (c.r != 1f || c.g != 1f || c.b != 1f)
				s = c.r > 0.9f && c.g < 0.1f ? " (red)" : c.g > 0.7f && c.r < 0.7f && c.b < 0.1f ? " (green)" : " (coloured)";
			// Transparency is added separately. For example, white at alpha 0.5 gives " (alpha
			// 0.50)".
			if (c.a < 1f) s += " (alpha " + c.a.ToString("0.00", Inv) + ")";
			return s;
		}
	}
}
