// The game's two scenes built in code, as the Unity player would load them: the Preloader scene and the "Game" scene
// with every object, name, tag, component and wired field the scripts need (blank art: boxes, placeholder clips).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace GameExample
{
	/// <summary>
	/// Builds the game's Preloader and Game scenes in code and records the objects made in static
	/// lists for the host commands and tests. Start resets the host, registers BuildGame under the
	/// name "Game", builds the Preloader and steps frames until BuildGame has set Game. BuildGame
	/// creates the GameController, then audio, UI, cameras, player and arrows, world, shop,
	/// credits, icons and ten levels. The order matters, because later steps read fields that
	/// earlier ones set (Audio, Joystick, gc.bow, gc.levelCam, gc.screenFader). Targets are placed
	/// with AimPoint, so they sit where an unpitched shot from a level's start pose passes. Every
	/// object goes through Make or Ui, which add it to Objects; Clear empties the lists at the
	/// start of each build.
	/// </summary>
	public static class SceneBuilder
	{
		// Arrow.speed 22.5 as an impulse on the ring arrows' mass of 1, under Physics.gravity, stepped every 0.02 s.
		public const float ArrowSpeed = 22.5f;
		/// <summary>
		/// The physics step AimPoint assumes when it sums the drop of each step.
		/// </summary>
		public const float FixedStep = 0.02f;
		// Every level's "Start" pose stands this high over the level's origin and faces +Z.
		public const float EyeHeight = 8f;
		/// <summary>
		/// Level n's origin lies at x = (n - 1) × 100; for example, level 3 is at (200, 0, 0).
		/// </summary>
		public const float LevelSpacing = 100f;
		/// <summary>
		/// Icons sit 60 over their level's origin, 40 below the level camera at 100.
		/// </summary>
		public const float IconHeight = 60f;
		public const float LevelCameraHeight = 100f;

		// What the last build made, for the host commands and the tests.
		public static readonly List<GameObject> Objects = new List<GameObject>();
		/// <summary>
		/// Holds UI panels plus the Shop and Credits roots.
		/// </summary>
		public static readonly List<GameObject> Panels = new List<GameObject>();
		public static readonly List<GameObject> Levels = new List<GameObject>();
		public static readonly List<GameObject> Icons = new List<GameObject>();
		public static readonly List<AIEnemy> Enemies = new List<AIEnemy>();
		public static readonly List<GameObject> WorldProps = new List<GameObject>();
		/// <summary>
		/// Set by BuildGame and cleared by Start; a non-null value means the Game scene has been
		/// built.
		/// </summary>
		public static GameController Game { get; private set; }
		public static Image LoadingBar { get; private set; }
		public static AudioEngine Audio { get; private set; }
		public static PHDynamicJoystick Joystick { get; private set; }
		public static Image Fader { get; private set; }

		/// <summary>
		/// The same controller as Game, kept for the build steps that wire its fields.
		/// </summary>
		static GameController gc;
		/// <summary>
		/// The blank material and cube mesh are shared by every Art call, so BuildGame must create
		/// them before any object gets art.
		/// </summary>
		static Material s_Blank;
		static Mesh s_Cube;
		static AudioClip s_Hit;
		/// <summary>
		/// The splash pool is shared by the ring arrows and the level-5 fish. The targets and props
		/// containers belong to the level being built and are replaced by each BuildLevel.
		/// </summary>
		static Transform s_Splashes, s_Targets, s_Props;
		/// <summary>
		/// The level being built; Spot and BuildEnemies pass it to AimPoint.
		/// </summary>
		static int s_Level;

		/// <summary>
		/// Levels are numbered from 1, so level 1 sits at the world origin.
		/// </summary>
		public static Vector3 LevelOrigin(int level) { return new Vector3((level - 1) * LevelSpacing, 0f, 0f); }

		// Where an arrow shot from level `level`'s start pose, turned `yaw` degrees right (no pitch), passes after flying
		// `distance` metres forward: the bowstring arrow sits 1 ahead of and 0.05 below the eye at full draw, and the
		// drop follows the physics step (velocity gains gravity, then moves, every 0.02 s).
		public static Vector3 AimPoint(int level, float yaw, float distance)
		{
			Quaternion turn = Quaternion.Euler(0f, yaw, 0f);
			// At yaw 0 the launch point is (origin x, 7.95, 1): one ahead of the eye and 0.05
			// below it.
			Vector3 launch = LevelOrigin(level) + new Vector3(0f, EyeHeight, 0f) + turn * new Vector3(0f, -0.05f, 1f);
			// Each step moves 22.5 × 0.02 = 0.45 m, so 12 m takes about 26.67 steps.
			float steps = distance / (ArrowSpeed * FixedStep);
			// The velocity gains g·dt before each move, so step k drops k·g·dt² and the total is
			// ½·g·dt²·s(s+1). With gravity -9.81 and 12 m this gives 0.5 × 9.81 × 0.0004 × 26.67 ×
			// 27.67 ≈ 1.45 m.
			float drop = 0.5f * -Physics.gravity.y * FixedStep * FixedStep * steps * (steps + 1f);
			// Level 1, yaw 0, 12 m gives (0, 8 - 0.05 - 1.45, 13) ≈ (0, 6.50, 13). Height does not
			// depend on the level or the yaw.
			return launch + turn * new Vector3(0f, -drop, distance);
		}

		// A fresh player: resets the host, registers the "Game" scene, builds the Preloader scene and runs frames until
		// the Preloader has loaded "Game". Random is seeded, so a session replays alike. Returns what was printed meanwhile.
		public static string Start()
		{
			// Everything printed while loading, including the loading bar lines, is returned as
			// text.
			return Commands.Capture(delegate
			{
				Host.Reset();
				// The fixed seed makes random choices in the scripts repeat from one Start to the
				// next.
				UnityEngine.Random.InitState(1);
				// Clears any Fire1 press held over from an earlier session in the same process.
				CrossPlatformInputManager.SetButtonUp("Fire1");
				// Game is cleared so the loop below waits for this build's GameController and not
				// an older one.
				Game = null;
				// The scene is registered before the Preloader is built, so its request to load
				// "Game" can find BuildGame.
				Host.RegisterScene("Game", BuildGame);
				Host.Build(BuildPreloader);
				float shown = -1f;
				// The loop gives up after 600 frames; it stops as soon as BuildGame has set Game.
				for (int i = 0; i < 600 && Game == null; i++)
				{
					Host.Frame();
					// A line is printed only when the bar's width scale changes. The `LoadingBar
					// &&` test fails once the bar's object has been destroyed.
					if (LoadingBar && LoadingBar.rectTransform.localScale.x != shown)
					{
						shown = LoadingBar.rectTransform.localScale.x;
						// A scale of 0.5 prints "loading bar 50%".
						Console.WriteLine("loading bar " + Mathf.RoundToInt(shown * 100f) + "%");
					}
				}
				// One more frame runs after the loop, whether or not the scene loaded.
				Host.Frame();
				Console.WriteLine(Game != null ? "scene Game loaded" : "scene Game did not load");
			});
		}

		// ---- the Preloader scene ----

		public static void BuildPreloader()
		{
			// The Preloader's objects replace the lists' contents; BuildGame clears them again
			// when it runs.
			Clear();
			Transform canvas = Ui("Canvas", null).transform;
			LoadingBar = Picture("Loading Bar", canvas);
			// The bar starts at zero width, so the first change Start sees is the Preloader's
			// first progress.
			LoadingBar.rectTransform.localScale = new Vector3(0f, 1f, 1f);
			CameraObject("Preloader Camera", null, Vector3.zero, Quaternion.identity, true);
			Make("Preloader", null, Vector3.zero).AddComponent<Preloader>().loadingImage = LoadingBar;
		}

		// ---- the Game scene ----

		public static void BuildGame()
		{
			Clear();
			s_Blank = new Material(Shader.Find("Standard"));
			s_Blank.name = "Blank";
			s_Cube = CubeMesh();
			s_Hit = Clip("Target Hit", 0.3f);

			// GameController first, so its Awake (prefs, sign-in) runs before every other script's.
			gc = Make("GameController", null, Vector3.zero).AddComponent<GameController>();
			// Setting Game here is what ends Start's loading loop.
			Game = gc;

			// BuildAudio comes before BuildUi, which sets Audio's text labels. BuildUi comes
			// before the player, which needs Joystick, and before the cameras, which need
			// gc.levelSelect. The shop needs gc.bow, credits need gc.screenFader and gc.startCam,
			// and icons need gc.levelCam.
			BuildAudio();
			Transform canvas = BuildUi();
			BuildCameras();
			BuildPlayerAndArrows();
			BuildWorld();
			BuildShop();
			BuildCredits(canvas);
			BuildIcons();
			for (int n = 1; n <= 10; n++) BuildLevel(n);
		}

		static void BuildAudio()
		{
			GameObject go = Make("AudioEngine", null, Vector3.zero);
			Audio = go.AddComponent<AudioEngine>();
			Audio.audioMixer = new AudioMixer();
			Audio.audioMixer.name = "Mixer";
			// Both mixer groups start at -3 dB; Show prints these values.
			Audio.audioMixer.SetFloat("musicVolume", -3f);
			Audio.audioMixer.SetFloat("audioVolume", -3f);
			Audio.musicSource = Make("Music", go.transform, Vector3.zero).AddComponent<AudioSource>();
			// Three music clips of 90 s each, in menu, map, level order.
			Audio.musicClips = new[] { Clip("Menu Music", 90f), Clip("Map Music", 90f), Clip("Level Music", 90f) };
			Audio.audioSource = Make("Sounds", go.transform, Vector3.zero).AddComponent<AudioSource>();
			string[] sounds = { "Confirm", "Back", "Complete", "Fail", "Star", "Item 1", "Item 2", "Item 3" };
			Audio.audioClips = new AudioClip[sounds.Length];
			// Each sound clip is 0.3 s long, stored in the order of the names above.
			for (int i = 0; i < sounds.Length; i++) Audio.audioClips[i] = Clip(sounds[i], 0.3f);
			// The menu track plays from the start, as an AudioSource set to play on awake would.
			Audio.musicSource.clip = Audio.musicClips[0];
			Audio.musicSource.loop = true;
			Audio.musicSource.Play();
			gc.audioEngine = Audio;
		}

		static Transform BuildUi()
		{
			Transform canvas = Ui("Canvas", null).transform;

			gc.titlePanel = Picture("Title Panel", canvas);
			gc.titleImage = Picture("Title Image", gc.titlePanel.transform);
			gc.titleTex = Label("Title", canvas, "ISLAND ARCHERY");
			gc.titleSubText = Label("Subtitle", canvas, "TEN LEVELS, THIRTY STARS");

			// Panel's last argument sets whether the panel starts active: the menu and its Start
			// page are on, Settings and How To Play are off.
			gc.menuUI = Panel("Menu", canvas, true);
			gc.startWrapper = Panel("Start", gc.menuUI.transform, true);
			gc.startGoldText = Label("Gold", gc.startWrapper.transform, "0");
			gc.startStarsText = Label("Stars", gc.startWrapper.transform, "0 / 30");
			gc.settingsWrapper = Panel("Settings", gc.menuUI.transform, false);
			gc.sensitivityText = Label("Sensitivity", gc.settingsWrapper.transform, "SENSITIVITY: NORMAL");
			Audio.musicText = Label("Music", gc.settingsWrapper.transform, "MUSIC: ON");
			Audio.audioText = Label("Audio", gc.settingsWrapper.transform, "AUDIO: ON");
			gc.howToPlayWrapper = Panel("How To Play", gc.menuUI.transform, false);
			Label("How To Play Text", gc.howToPlayWrapper.transform, "HOLD FIRE TO DRAW, RELEASE TO SHOOT, DRAG TO AIM");

			gc.levelSelectUI = Panel("Level Select", canvas, false);
			LevelSelect select = Make("LevelSelect", null, Vector3.zero).AddComponent<LevelSelect>();
			gc.levelSelect = select;
			select.levelSelectText = Label("Level Select Text", gc.levelSelectUI.transform, "LEVEL 1");
			select.lockedIcon = Panel("Locked", gc.levelSelectUI.transform, false);
			select.starsBGIcon = Panel("Stars Background", gc.levelSelectUI.transform, true);
			select.star1 = Panel("Select Star 1", select.starsBGIcon.transform, false);
			select.star2 = Panel("Select Star 2", select.starsBGIcon.transform, false);
			select.star3 = Panel("Select Star 3", select.starsBGIcon.transform, false);
			// One camera spot over each level, at index n - 1; for example, level 2's spot is
			// (100, 100, 0).
			select.levelPositions = new Vector3[10];
			for (int n = 1; n <= 10; n++) select.levelPositions[n - 1] = LevelOrigin(n) + new Vector3(0f, LevelCameraHeight, 0f);

			gc.levelUI = Panel("Level UI", canvas, false);
			gc.timeText = Label("Time", gc.levelUI.transform, "02:00");
			gc.levelText = Label("Level", gc.levelUI.transform, "LEVEL 1");
			gc.scoreText = Label("Score", gc.levelUI.transform, "0");
			gc.levelItem1QtyText = Label("Level Item 1 Qty", gc.levelUI.transform, "0");
			gc.levelItem2QtyText = Label("Level Item 2 Qty", gc.levelUI.transform, "0");
			gc.levelItem3QtyText = Label("Level Item 3 Qty", gc.levelUI.transform, "0");
			// The glow images start hidden and fully transparent.
			gc.item1Underlay1 = Glow("Item 1 Glow", gc.levelUI.transform);
			gc.item1Underlay2 = Glow("Item 2 Glow", gc.levelUI.transform);
			gc.item1Underlay3 = Glow("Item 3 Glow", gc.levelUI.transform);
			gc.magicFrame1 = Glow("Magic Frame 1", gc.levelUI.transform);
			gc.magicFrame2 = Glow("Magic Frame 2", gc.levelUI.transform);
			gc.magicFrame3 = Glow("Magic Frame 3", gc.levelUI.transform);
			gc.magicFrame4 = Glow("Magic Frame 4", gc.levelUI.transform);
			// The joystick hangs under Level UI, so it is active in the hierarchy only while that
			// panel is.
			BuildJoystick(gc.levelUI.transform);

			gc.pauseWrapper = Panel("Pause", canvas, false);
			gc.levelPauseText = Label("Pause Level", gc.pauseWrapper.transform, "LEVEL 1");

			gc.levelCompleteUI = Panel("Level End", canvas, false);
			GameObject complete = Panel("Complete", gc.levelCompleteUI.transform, false);
			// The cast holds because Ui always creates its objects with a RectTransform.
			gc.levelCompleteWrapper = (RectTransform)complete.transform;
			gc.levelCompleteHeaderText = Label("Complete Header", complete.transform, "");
			gc.levelCompleteScoreText = Label("Complete Score", complete.transform, "0");
			gc.levelBonusText = Label("Bonus", complete.transform, "");
			// The bonus label is switched off on its own, although its panel is also inactive.
			gc.levelBonusText.gameObject.SetActive(false);
			gc.levelCompleteStar1 = (RectTransform)Panel("Complete Star 1", complete.transform, false).transform;
			gc.levelCompleteStar2 = (RectTransform)Panel("Complete Star 2", complete.transform, false).transform;
			gc.levelCompleteStar3 = (RectTransform)Panel("Complete Star 3", complete.transform, false).transform;
			GameObject failed = Panel("Failed", gc.levelCompleteUI.transform, false);
			gc.levelFailedWrapper = (RectTransform)failed.transform;
			gc.levelFailedHeaderText = Label("Failed Header", failed.transform, "");
			gc.levelFailedScoreText = Label("Failed Score", failed.transform, "0");

			// The fader covers everything else, so it is the canvas's last child.
			Fader = Picture("Screen Fader", canvas);
			// The fader's Image and its ScreenFader share the same object.
			gc.screenFader = Fader.gameObject.AddComponent<ScreenFader>();
			return canvas;
		}

		static void BuildJoystick(Transform levelUi)
		{
			GameObject area = Ui("Joystick Area", levelUi);
			// The area gets a fully transparent image covering it.
			area.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			Image background = Picture("Joystick Background", area.transform);
			Image knob = Picture("Joystick", area.transform);
			// Background and knob start at the same screen point, (160, 160).
			background.rectTransform.position = new Vector3(160f, 160f, 0f);
			knob.rectTransform.position = new Vector3(160f, 160f, 0f);
			Joystick = area.AddComponent<PHDynamicJoystick>();
			Joystick.gameController = gc;
			// This is the CrossPlatformInput Joystick on the knob, not the PHDynamicJoystick on
			// the area.
			Joystick.joy = knob.gameObject.AddComponent<UnityStandardAssets.CrossPlatformInput.Joystick>();
			Joystick.joyGraphic = knob.rectTransform;
			Joystick.joyBackground = background.rectTransform;
			Joystick.joyGraphicImage = knob;
			Joystick.joyBackgroundImage = background;
			// The arrow symbols start hidden.
			Joystick.arrowSymbols = Panel("Arrow Symbols", area.transform, false);
		}

		static void BuildCameras()
		{
			// Only the start camera begins active; the level and shop cameras start switched off.
			gc.startCam = CameraObject("Start Camera", null, new Vector3(-20f, 25f, -80f), Quaternion.Euler(10f, 20f, 0f), true);
			gc.startCam.AddComponent<EnableDepthBuffer>();
			// The level camera looks straight down from over the selected level's icon, so the icon is at the screen's centre.
			gc.levelCam = CameraObject("Level Camera", null, LevelOrigin(1) + new Vector3(0f, LevelCameraHeight, 0f), Quaternion.Euler(90f, 0f, 0f), false);
			gc.levelCamTransform = gc.levelCam.transform;
			// The level camera's Camera component is what ShowIcons projects icons through.
			gc.levelCamera = gc.levelCam.GetComponent<Camera>();
			gc.levelSelect.levelCam = gc.levelCam.transform;
			gc.shopCamera = CameraObject("Shop Camera", null, new Vector3(0f, 20f, -210f), Quaternion.identity, false);
		}

		static void BuildPlayerAndArrows()
		{
			// The player (camera, look, bow) is inactive until a level starts, so MouseLook_x reads its prefs after GameController.Awake.
			GameObject player = Make("Player", null, LevelOrigin(1) + new Vector3(0f, EyeHeight, 0f), false);
			// Make's inactive flag means components added here get no Awake until the player is
			// switched on.
			player.tag = "MainCamera";
			Camera playerCamera = player.AddComponent<Camera>();
			MouseLook_x look = player.AddComponent<MouseLook_x>();
			look.phJoy = Joystick;
			player.AddComponent<Inaccuracy>().player = player.transform;
			gc.player = player.transform;
			gc.mouseLook = look;

			// The bow hangs 0.55 under and 2 ahead of the eye.
			GameObject bowObject = Make("Bow", player.transform, new Vector3(0f, -0.55f, 2f));
			AudioSource draw = bowObject.AddComponent<AudioSource>();
			draw.clip = Clip("Bow Draw", 0.6f);
			GameObject model = Make("Bow Object", bowObject.transform, Vector3.zero);
			Material bowMaterial = new Material(Shader.Find("Standard"));
			bowMaterial.name = "Bow";
			Art(model, bowMaterial);
			Animation anim = model.AddComponent<Animation>();
			// The one-second "Pull" clip is also the Animation's default clip; "Shoot" lasts 0.25
			// s.
			var pull = new AnimationClip("Pull", 1f);
			anim.AddClip(pull, "Pull");
			anim.clip = pull;
			anim.AddClip(new AnimationClip("Shoot", 0.25f), "Shoot");
			Transform armature = Make("Armature", model.transform, Vector3.zero).transform;
			Transform main = Make("main", armature, Vector3.zero).transform;
			Transform bowString = Make("string", main, Vector3.zero).transform;
			// Bow turns the nocked arrow 90 degrees about Y at full draw; the string turns it back, so shots leave along the view.
			bowString.localRotation = Quaternion.Euler(0f, -90f, 0f);
			GameObject nocked = Make("Arrow", bowString, Vector3.zero);
			Art(Make("arrow", nocked.transform, Vector3.zero), s_Blank);
			// The nocked arrow gets a "Fire_01" particle system; the ring arrows get "Fire_01A".
			Particles("Fire_01", nocked.transform);
			Bow bow = bowObject.AddComponent<Bow>();
			bow.gameController = gc;
			bow.inaccuracy = look;
			bow.bowMaterial = bowMaterial;
			gc.bow = bow;

			GameObject arrowCamera = CameraObject("Arrow Camera", null, Vector3.zero, Quaternion.identity, false);
			// CameraObject tags every camera MainCamera; the arrow camera has the tag taken off
			// again.
			arrowCamera.tag = "Untagged";
			ArrowCamera follow = arrowCamera.AddComponent<ArrowCamera>();

			// The splash pool stays active, so each splash's DelayRemover can put it back.
			s_Splashes = Make("Water Splashes", null, new Vector3(0f, -50f, 0f)).transform;
			for (int i = 1; i <= 6; i++)
			{
				// Six splashes, each inactive until used, each with a DelayRemover set to one
				// second.
				GameObject splash = Make("Splash " + i, s_Splashes, Vector3.zero, false);
				splash.AddComponent<ParticleSystem>();
				splash.AddComponent<DelayRemover>().delay = 1f;
			}

			// The Arrows root starts inactive, and the ring arrows and Cam Reset volume are
			// inactive with it.
			GameObject arrows = Make("Arrows", null, Vector3.zero, false);
			gc.arrows = arrows;
			AudioClip[] arrowClips = { Clip("Arrow Release", 0.3f), Clip("Arrow Impact", 0.3f), Clip("Water Splash 1", 0.5f), Clip("Water Splash 2", 0.5f) };
			bow.arrows = new Transform[20];
			for (int i = 0; i < bow.arrows.Length; i++)
			{
				// Ring arrows must not be named "Arrow": that name finds the nocked one.
				GameObject a = Make("Ring Arrow " + (i + 1), arrows.transform, new Vector3(-10000f, -10000f, -10000f));
				a.AddComponent<Rigidbody>();
				// A 0.01 radius makes the arrow's collider nearly a point.
				a.AddComponent<SphereCollider>().radius = 0.01f;
				a.AddComponent<TrailRenderer>();
				a.AddComponent<AudioSource>();
				Art(Make("arrow", a.transform, Vector3.zero), s_Blank);
				Particles("Fire_01A", a.transform);
				Arrow arrow = a.AddComponent<Arrow>();
				arrow.arrowCam = follow;
				arrow.playerCamera = playerCamera;
				arrow.arrowCamera = arrowCamera.transform;
				arrow.audioClips = arrowClips;
				arrow.waterSplashParticleContainer = s_Splashes;
				bow.arrows[i] = a.transform;
			}

			// The play area: an arrow leaving it hands the view back to the player (active with the arrows, in levels only).
			GameObject bounds = Make("Cam Reset", arrows.transform, new Vector3(450f, 20f, 40f));
			BoxCollider volume = bounds.AddComponent<BoxCollider>();
			// Centre (450, 20, 40) and size 1100 × 100 × 200 give x -100 to 1000, y -30 to 70 and
			// z -60 to 140. That covers every level origin from x 0 to 900.
			volume.size = new Vector3(1100f, 100f, 200f);
			volume.isTrigger = true;
			CamReset camReset = bounds.AddComponent<CamReset>();
			camReset.playerCam = playerCamera;
			camReset.arrowCam = arrowCamera;
			camReset.arrowCamera = follow;
			gc.camReset = camReset;

			// The sea (a water trigger) and the seabed beneath it, which stops arrows that miss.
			GameObject sea = Make("Sea", null, new Vector3(450f, -0.5f, 0f));
			sea.tag = "Water";
			BoxCollider water = sea.AddComponent<BoxCollider>();
			// The water trigger spans y -1 to 0, so its top lies at sea level.
			water.size = new Vector3(2000f, 1f, 2000f);
			water.isTrigger = true;
			GameObject seabed = Make("Seabed", null, new Vector3(450f, -3f, 0f));
			seabed.tag = "CamReset";
			// The seabed is solid (no trigger), spans y -3.5 to -2.5 and carries the "CamReset"
			// tag.
			seabed.AddComponent<BoxCollider>().size = new Vector3(2000f, 1f, 2000f);

			// Each pool sits at y -50 with seven child particle systems; Show counts the ones
			// playing.
			Pool("HitParticlePool").AddComponent<HitParticleSpawner>();
			Pool("DeadParticlePool").AddComponent<DeadParticleSpawner>();
		}

		static void BuildWorld()
		{
			GameObject world = Make("World", null, Vector3.zero);
			// GameController receives the world root; ShowWorld prints nothing while it is
			// inactive.
			gc.worldSpecificObjects = world;

			Transform route = Make("Ship Route", world.transform, Vector3.zero).transform;
			// Four route stops; the ship itself starts at (-200, 0, 0), which is not one of them.
			Vector3[] stops = { new Vector3(-150f, 0f, 250f), new Vector3(350f, 0f, 300f), new Vector3(600f, 0f, -150f), new Vector3(-200f, 0f, -200f) };
			var waypoints = new Transform[stops.Length];
			for (int i = 0; i < stops.Length; i++) waypoints[i] = Make("Ship Waypoint " + (i + 1), route, stops[i]).transform;
			GameObject ship = Make("Ship", world.transform, new Vector3(-200f, 0f, 0f));
			Art(ship, s_Blank);
			AIShip aiShip = ship.AddComponent<AIShip>();
			aiShip.waypoints = waypoints;
			// WorldProps ends up as Ship, Seagull, Windmill, Cloud, Foam, Flash Light, Glow Light,
			// Atlas Planes, and ShowWorld prints in that order.
			WorldProps.Add(ship);

			GameObject gull = Make("Seagull", world.transform, Vector3.zero);
			Art(gull, s_Blank);
			Animation wings = gull.AddComponent<Animation>();
			wings.AddClip(new AnimationClip("Flying", 1f), "Flying");
			wings.AddClip(new AnimationClip("Idle", 1f), "Idle");
			Seagul seagul = gull.AddComponent<Seagul>();
			seagul.anim = wings;
			// The seagull's waypoint is its own child, so it starts at the gull's position.
			seagul.waypoint = Make("Seagull Waypoint", gull.transform, Vector3.zero).transform;
			WorldProps.Add(gull);

			GameObject windmill = Make("Windmill", world.transform, new Vector3(40f, 10f, 60f));
			Art(windmill, s_Blank);
			windmill.AddComponent<BetterRotationScript>();
			WorldProps.Add(windmill);

			GameObject cloud = Make("Cloud", world.transform, new Vector3(-30f, 40f, 120f));
			Art(cloud, s_Blank);
			cloud.AddComponent<BillBoard>();
			WorldProps.Add(cloud);

			GameObject foam = Make("Foam", world.transform, new Vector3(0f, 0.05f, 30f));
			Foam shore = foam.AddComponent<Foam>();
			shore.foamColor = new Material(Shader.Find("Standard"));
			shore.foamColor2 = new Material(Shader.Find("Standard"));
			// ShowWorld reports Foam's x scale, not these fields.
			shore.scale = 40f;
			shore.sacelDiff = 4f;
			WorldProps.Add(foam);

			GameObject flash = Make("Flash Light", world.transform, new Vector3(0f, 5f, 20f));
			flash.AddComponent<Light>();
			flash.AddComponent<lightScript>();
			WorldProps.Add(flash);
			GameObject glow = Make("Glow Light", world.transform, new Vector3(0f, 5f, 25f));
			glow.AddComponent<Light>();
			glow.AddComponent<lightScriptLong>();
			WorldProps.Add(glow);

			// Three entries, each with a pixel rect and a normalised rect; ShowWorld prints an
			// entry's name through a plane's textureIndex.
			var atlas = ScriptableObject.CreateInstance<UFTAtlasMetadata>();
			atlas.atlasName = "atlas0";
			atlas.entries = new[]
			{
				new UFTAtlasEntryMetadata("flag", "Assets/Atlas/flag.png", new Rect(0f, 0f, 64f, 32f), new Rect(0f, 0f, 0.5f, 0.25f), false),
				new UFTAtlasEntryMetadata("sign", "Assets/Atlas/sign.png", new Rect(64f, 0f, 64f, 64f), new Rect(0.5f, 0f, 0.5f, 0.5f), false),
				new UFTAtlasEntryMetadata("sail", "Assets/Atlas/sail.png", new Rect(0f, 64f, 128f, 64f), new Rect(0f, 0.5f, 1f, 0.5f), true),
			};
			GameObject planes = Make("Atlas Planes", world.transform, Vector3.zero);
			PlaneCreateController creator = planes.AddComponent<PlaneCreateController>();
			creator.metadata = atlas;
			creator.material = new Material(Shader.Find("Standard"));
			WorldProps.Add(planes);
		}

		static void BuildShop()
		{
			// Inactive at (0, 20, -200), 10 m in front of the shop camera at z -210.
			GameObject shop = Make("Shop", null, new Vector3(0f, 20f, -200f), false);
			Panels.Add(shop);
			gc.shopObjects = shop;
			gc.shopGoldText = Label("Shop Gold", shop.transform, "0");
			gc.item1QtyText = Label("Shop Item 1 Qty", shop.transform, "0");
			gc.item2QtyText = Label("Shop Item 2 Qty", shop.transform, "0");
			gc.item3QtyText = Label("Shop Item 3 Qty", shop.transform, "0");
			for (int i = 1; i <= 3; i++)
			{
				// Three items at x -4, 0 and 4, each spinning through BetterRotationScript.
				GameObject item = Make("Shop Item " + i, shop.transform, new Vector3(-4f + 4f * (i - 1), 0f, 0f));
				Art(item, s_Blank);
				item.AddComponent<BetterRotationScript>();
			}
			// MouseLook (which nothing references) turns the shop's bow on display with the stick.
			GameObject display = Make("Shop Bow", shop.transform, new Vector3(0f, 2f, 0f));
			Art(display, s_Blank);
			display.AddComponent<MouseLook>().bow = gc.bow;
		}

		static void BuildCredits(Transform canvas)
		{
			// The Credits root starts inactive and is listed with the panels.
			GameObject credits = Make("Credits", null, Vector3.zero, false);
			Panels.Add(credits);
			gc.creditsWrapper = credits;
			gc.creditsText = Label("Credits Text", credits.transform, "THANK YOU FOR PLAYING");
			// The container counts as the first waypoint: it plus five children make three start/heading pairs.
			GameObject route = Make("Credits Route", credits.transform, new Vector3(-100f, 40f, -100f));
			Vector3[] points = { new Vector3(100f, 40f, 100f), new Vector3(300f, 30f, -100f), new Vector3(500f, 30f, 100f), new Vector3(800f, 50f, -100f), new Vector3(900f, 50f, 150f) };
			// The route root is unrotated and its parent sits at the origin, so each child's local
			// offset makes its world position equal the listed point.
			for (int i = 0; i < points.Length; i++) Make("Credits Waypoint " + (i + 1), route.transform, points[i] - route.transform.position);
			// Active itself, the camera stays inactive in the hierarchy until Credits is switched
			// on.
			GameObject cam = CameraObject("Credits Camera", credits.transform, Vector3.zero, Quaternion.identity, true);
			CameraRoute fly = cam.AddComponent<CameraRoute>();
			fly.credits = credits;
			fly.waypointContainer = route;
			fly.screenFader = gc.screenFader;
			fly.mainCamera = gc.startCam;
			fly.gameCanvas = canvas.gameObject;
			// CameraRoute also gets the start camera and the canvas alongside the fader.
			fly.speed = 0.2f;
		}

		static void BuildIcons()
		{
			// The icon container starts inactive; ShowIcons needs it and the level camera active.
			GameObject icons = Make("Level Icons", null, Vector3.zero, false);
			gc.levelIconns = icons;
			for (int n = 1; n <= 10; n++)
			{
				// Level n's icon sits at (origin x, 60, 0); for example, level 10's icon is at
				// (900, 60, 0).
				GameObject icon = Make("Level " + n, icons.transform, LevelOrigin(n) + new Vector3(0f, IconHeight, 0f));
				icon.tag = "LevelIcon";
				// Each icon is tagged "LevelIcon" with a 3 m box collider and turned toward the
				// level camera by Billboard.
				Solid(icon, new Vector3(3f, 3f, 3f));
				icon.AddComponent<Billboard>().levelCam = gc.levelCam.transform;
				Icons.Add(icon);
			}
		}

		// ---- the ten levels ----

		static void BuildLevel(int n)
		{
			// Set first, so every Spot below places its pieces from this level's start pose.
			s_Level = n;
			// Each level is a child of GameController, inactive, at its origin.
			GameObject level = Make("Level " + n, gc.transform, LevelOrigin(n), false);
			Levels.Add(level);
			// The "Start" pose at eye height matches the launch point that AimPoint assumes.
			Make("Start", level.transform, new Vector3(0f, EyeHeight, 0f));
			s_Targets = Make("Targets", level.transform, Vector3.zero).transform;
			s_Props = Make("Props", level.transform, Vector3.zero).transform;

			switch (n)
			{
				case 1:
				{
					// Three plain targets in a row along the bow's aim: each shot hits the nearest one still standing.
					Plain("Target 1", 0f, 8f, 1000);
					Plain("Target 2", 0f, 12f, 1000);
					Plain("Target 3", 0f, 16f, 1000);
					// The cannon stands 12 left, 1 up and 20 ahead; the plate 30° to the right
					// sets it off.
					GameObject cannon = Make("Boom Cannon", s_Targets, new Vector3(-12f, 1f, 20f));
					Art(cannon, s_Blank);
					Plate("Trigger Plate", 30f, 10f, cannon.AddComponent<BoomCannon>());
					break;
				}
				case 2:
				{
					GameObject mover = Spot("Mover", 0f, 10f);
					Target t = AddTarget(mover, 500);
					TargetMover patrol = mover.AddComponent<TargetMover>();
					// The mover patrols between its spot and 6 m to the right, waiting 4 s at each
					// end; its points live under Props.
					patrol.points = new[] { Point("Mover Point 1", mover.transform.position), Point("Mover Point 2", mover.transform.position + new Vector3(6f, 0f, 0f)) };
					patrol.moveSpeed = 3f;
					patrol.delayTime = 4f;
					patrol.freezeParticle = Particles("Freeze", mover.transform);
					patrol.target = t;

					GameObject lift = Spot("Lift", 0f, 14f);
					t = AddTarget(lift, 500);
					TargetMover liftMover = lift.AddComponent<TargetMover>();
					// The lift rises 4 m. It has hasTrigger set, and the plate 30° to the left
					// sets it off.
					liftMover.points = new[] { Point("Lift Point 1", lift.transform.position), Point("Lift Point 2", lift.transform.position + new Vector3(0f, 4f, 0f)) };
					liftMover.moveSpeed = 2f;
					liftMover.delayTime = 2f;
					liftMover.hasTrigger = true;
					liftMover.freezeParticle = Particles("Freeze", lift.transform);
					liftMover.target = t;
					Plate("Trigger Plate", -30f, 10f, liftMover);
					Plain("Target", 0f, 18f, 500);
					break;
				}
				case 3:
				{
					GameObject turner = Spot("Rotator", 0f, 10f);
					AddTarget(turner, 500);
					TargetRotator rotator = turner.AddComponent<TargetRotator>();
					// The target turns 90° about the vertical axis in 0.5 s, with a one-second
					// start, a 3 s delay and a 2 s show time.
					rotator.startTime = 1f;
					rotator.rotationAxis = Vector3.up;
					rotator.rotationAngle = 90f;
					rotator.rotationTime = 0.5f;
					rotator.delayTime = 3f;
					rotator.showTime = 2f;

					GameObject boom = Perch("Boom Target", 14f);
					// The target's own AudioSource, added by AddTarget, gets the boom clip.
					Target t = AddTarget(boom, 500);
					boom.GetComponent<AudioSource>().clip = Clip("Boom", 0.5f);
					BoomTarget launcher = boom.AddComponent<BoomTarget>();
					launcher.tr = boom.transform;
					launcher.rb = boom.AddComponent<Rigidbody>();
					launcher.rend = Art(Make("Prop", boom.transform, Vector3.zero), s_Blank);
					launcher.ps = Particles("Smoke", boom.transform);
					launcher.freezeParticle = Particles("Freeze", boom.transform);
					launcher.target = t;
					launcher.hasTrigger = true;
					// The launch kicks 10 straight up and spins about Z; the plate 30° to the
					// right triggers it.
					launcher.impulseForce = new Vector3(0f, 10f, 0f);
					launcher.rotationForce = new Vector3(0f, 0f, 2f);
					launcher.delayTime = 3f;
					launcher.unfreezeDelay = 1f;
					Plate("Trigger Plate", 30f, 10f, launcher);
					Plain("Target", 0f, 18f, 500);
					break;
				}
				case 4:
				{
					GameObject chest = Spot("Chest", 0f, 10f);
					Target t = AddTarget(chest, 500);
					// The lid sits 1.1 over the chest's centre, and it is the transform that
					// ChestTarget moves.
					GameObject lid = Make("Lid", chest.transform, new Vector3(0f, 1.1f, 0f));
					Art(lid, s_Blank);
					ChestTarget box = chest.AddComponent<ChestTarget>();
					box.tr = lid.transform;
					box.target = t;
					box.freezeParticle = Particles("Freeze", chest.transform);
					box.startDelay = 1f;
					box.openTime = 8f;
					box.closeTime = 2f;
					Plain("Target", 0f, 14f, 500);
					break;
				}
				case 5:
				{
					Plain("Target", 0f, 8f, 500);
					// The fish (a tall one) leaps straight up from the sea, no forward speed, in slow motion, to just over the
					// bow's aim, so it crosses the aim for about half of each leap.
					Vector3 aim = AimPoint(n, 0f, 12f);
					GameObject fish = Make("Flying Fish", s_Targets, Vector3.zero);
					fish.transform.position = new Vector3(aim.x, 0f, aim.z);
					// A 4-high face instead of 2 keeps more of the fish on the aim line during a
					// leap.
					Target t = AddTarget(fish, 500, 4f);
					FlyingFishTarget leaper = fish.AddComponent<FlyingFishTarget>();
					leaper.gravity = -40f;
					// v = √(2gh) carries the fish from the reset height of -0.5 up to the aim
					// height. With aim.y ≈ 6.50 this gives √(80 × 7.0) ≈ 23.7.
					leaper.heightForce = Mathf.Sqrt(2f * 40f * (aim.y + 0.5f));
					leaper.forwardSpeed = 0f;
					leaper.timeScaler = 0.3f;
					leaper.resetHeight = -0.5f;
					leaper.startDelay = 1f;
					leaper.delayTime = 1f;
					leaper.target = t;
					leaper.freezeParticle = Particles("Freeze", fish.transform);
					leaper.waterSplashParticleContainer = s_Splashes;
					leaper.audioClips = new[] { Clip("Fish Splash 1", 0.4f), Clip("Fish Splash 2", 0.4f) };
					Plain("Target 2", 0f, 16f, 500);
					break;
				}
				case 6:
				{
					Plain("Target", 0f, 8f, 500);
					GameObject log = Perch("Log", 12f);
					Target t = AddTarget(log, 500);
					GameObject jack = Make("Lumberjack", s_Props, Vector3.zero);
					// The lumberjack stands 2 right of the log and 1 lower.
					jack.transform.position = log.transform.position + new Vector3(2f, -1f, 0f);
					Art(jack, s_Blank);
					Animation swing = jack.AddComponent<Animation>();
					swing.AddClip(new AnimationClip("Idle", 1f), "Idle");
					swing.AddClip(new AnimationClip("Lumbering", 1f), "Lumbering");
					LumberATarget thrower = log.AddComponent<LumberATarget>();
					thrower.rb = log.AddComponent<Rigidbody>();
					thrower.target = t;
					thrower.anim = swing;
					thrower.audio1 = log.GetComponent<AudioSource>();
					thrower.freezeParticle = Particles("Freeze", log.transform);
					thrower.startTime = 2f;
					thrower.delayTime = 8f;
					Plain("Target 2", 0f, 16f, 500);
					break;
				}
				case 7:
				{
					Magic("Magic", 10f, 1f, false);
					Magic("Magic 2", 14f, 2f, true);
					Plain("Target", 0f, 18f, 500);
					break;
				}
				case 8:
				{
					// It flies slowly toward the player, along the bow's aim.
					GameObject flyer = Spot("Flying Magic", 0f, 12f);
					// Turned 180°, the flyer faces back toward the start pose.
					flyer.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					Target t = AddTarget(flyer, 500);
					Animation spell = flyer.AddComponent<Animation>();
					spell.AddClip(new AnimationClip("Magic Attack2", 1.5f), "Magic Attack2");
					spell.AddClip(new AnimationClip("Idle2", 1f), "Idle2");
					MagicFlyingTarget witch = flyer.AddComponent<MagicFlyingTarget>();
					witch.anim = spell;
					witch.target = t;
					witch.magicParticle = Particles("Magic Sparkle", flyer.transform);
					witch.freezeParticle = Particles("Freeze", flyer.transform);
					witch.audioClips = new[] { Clip("Magic Appear", 0.3f), Clip("Magic Vanish", 0.3f) };
					witch.showTime = 5f;
					witch.startDelay = 0.5f;
					witch.delayTime = 2f;
					witch.speed = 0.3f;
					Plain("Target", 0f, 16f, 500);
					break;
				}
				case 9:
				{
					GameObject jumper = Perch("Jumper", 10f);
					AddTarget(jumper, 500);
					// The jumper's Rigidbody is added after Target, so TargetImpulse finds it on
					// the same object.
					jumper.AddComponent<Rigidbody>();
					TargetImpulse hop = jumper.AddComponent<TargetImpulse>();
					hop.impulseForce = new Vector3(0f, 5f, 0f);
					hop.startDelay = 2f;
					hop.delayTime = 4f;
					hop.graphic = Make("Spring", jumper.transform, new Vector3(0f, -0.5f, 0f)).transform;
					Art(hop.graphic.gameObject, s_Blank);

					GameObject wheel = Spot("Wheel", 0f, 14f);
					Art(wheel, s_Blank);
					RotateTargets spin = wheel.AddComponent<RotateTargets>();
					spin.axis = Vector3.forward;
					spin.rotationSpeed = 45f;
					spin.freezeParticle = Particles("Freeze", wheel.transform);
					// The wheel's target is a child at the wheel's centre, and the wheel spins
					// about its forward axis at 45°/s.
					AddTarget(Make("Target", wheel.transform, Vector3.zero), 500);
					Plain("Target 2", 0f, 18f, 500);
					break;
				}
				case 10:
				{
					Plain("Target 1", 0f, 8f, 500);
					Plain("Target 2", 0f, 12f, 500);
					// One turn of the stick (15 degrees) to the right.
					Plain("Target 3", 15f, 10f, 500);
					BuildEnemies();
					break;
				}
			}
		}

		// Level 10's enemies walk on a plateau (layer "Terrain") to the left, one stick turn (15 degrees) from the start
		// heading; every route ends on the bow's aim there, 14 m out, where an enemy's body is at the arrow's height.
		// A body (its capsule) floats 0.2 over the enemy's feet, so enemies that spawn on the same spot walk apart.
		static void BuildEnemies()
		{
			// A negative yaw turns left.
			const float yaw = -15f;
			Quaternion turn = Quaternion.Euler(0f, yaw, 0f);
			// The ground lies 1.2 below the aim height at 14 m, so a body whose centre is 1.2 up
			// is on the aim line at each route's end.
			float ground = AimPoint(s_Level, yaw, 14f).y - 1.2f;
			// Takes the point on the turned aim line at the given distance, moves it sideways
			// perpendicular to that line, then puts it on the ground height.
			Func<float, float, Vector3> onGround = delegate(float distance, float side)
			{
				Vector3 p = AimPoint(s_Level, yaw, distance) + turn * new Vector3(side, 0f, 0f);
				return new Vector3(p.x, ground, p.z);
			};

			GameObject plateau = Make("Plateau", s_Props, Vector3.zero);
			// The plateau's centre lies 22 m out and half its 1 m thickness below the ground, so
			// its top is the ground. Its 26 m length covers 9 to 35 m, enough for the routes that
			// run from 30 to 14 m.
			plateau.transform.position = onGround(22f, 0f) - new Vector3(0f, 0.5f, 0f);
			plateau.transform.rotation = turn;
			plateau.layer = LayerMask.NameToLayer("Terrain");
			Solid(plateau, new Vector3(12f, 1f, 26f));

			Transform routeRoot = Make("Enemy Routes", s_Props, Vector3.zero).transform;
			float[] sides = { -3f, -1.5f, 0f, 1.5f, 3f };
			var routes = new Transform[5][];
			// Each route starts 30 m out at its side offset, passes 22 m out at half the offset
			// and ends on the aim line at 14 m. All five routes meet there.
			for (int r = 0; r < 5; r++)
				routes[r] = new[]
				{
					Point("Route " + (r + 1) + " Start", onGround(30f, sides[r]), routeRoot),
					Point("Route " + (r + 1) + " Middle", onGround(22f, sides[r] / 2f), routeRoot),
					Point("Route " + (r + 1) + " End", onGround(14f, 0f), routeRoot),
				};

			// Enemies hang under the level next to Targets, so ShowLevel's search of the level
			// finds them.
			Transform enemies = Make("Enemies", s_Targets.parent, Vector3.zero).transform;
			// The start index picks the route an enemy spawns on: routes 1 to 4. Route 5 gets no
			// one at spawn, but every enemy is given all five.
			Enemy<AIEnemy>("Walker", "Skeleton", 0, routes, enemies);
			Enemy<Orc>("Orc", "Orc", 1, routes, enemies);
			Enemy<Mage>("Mage", "necromancer", 2, routes, enemies);
			Enemy<Skeleton>("Skeleton", "Skeleton", 3, routes, enemies);
		}

		static void Enemy<T>(string name, string graphic, int start, Transform[][] routes, Transform parent) where T : AIEnemy
		{
			GameObject go = Make(name, parent, Vector3.zero);
			go.transform.position = routes[start][0].position;
			// A 165° yaw points back along the -15° heading, toward the player.
			go.transform.rotation = Quaternion.Euler(0f, 165f, 0f);
			go.AddComponent<Rigidbody>();
			CapsuleCollider body = go.AddComponent<CapsuleCollider>();
			body.center = new Vector3(0f, 1.2f, 0f);
			body.radius = 0.5f;
			body.height = 2f;
			go.AddComponent<Animator>();
			// The art child sits 1.2 up, at the capsule's centre.
			Art(Make(graphic, go.transform, new Vector3(0f, 1.2f, 0f)), s_Blank);
			// The script is added last, after its Rigidbody, collider, Animator and art.
			T enemy = go.AddComponent<T>();
			enemy.route1Waypoints = routes[0];
			enemy.route2Waypoints = routes[1];
			enemy.route3Waypoints = routes[2];
			enemy.route4Waypoints = routes[3];
			enemy.route5Waypoints = routes[4];
			enemy.Velocity = 2f;
			Enemies.Add(enemy);
		}

		// ---- level pieces ----

		static GameObject Spot(string name, float yaw, float distance)
		{
			GameObject go = Make(name, s_Targets, Vector3.zero);
			// The spot is placed on the aim line, then turned to face along the same yaw.
			go.transform.position = AimPoint(s_Level, yaw, distance);
			go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			return go;
		}

		static Target Plain(string name, float yaw, float distance, int score)
		{
			return AddTarget(Spot(name, yaw, distance), score);
		}

		// A 2 x 2 target face (Target, added before any script that uses it), with its hit particles and score text.
		static Target AddTarget(GameObject go, int score) { return AddTarget(go, score, 2f); }

		static Target AddTarget(GameObject go, int score, float height)
		{
			// The box collider is 2 wide, `height` tall and 0.2 deep; the cube art keeps its own
			// unit size.
			Solid(go, new Vector3(2f, height, 0.2f));
			go.AddComponent<AudioSource>();
			Particles("TargetHitSystem", go.transform);
			// The score text starts fully transparent, so Show's 3D-text report skips it until a
			// script makes it visible.
			Make("ScoreText", go.transform, Vector3.zero).AddComponent<TextMesh>().color = new Color(1f, 1f, 1f, 0f);
			Target target = go.AddComponent<Target>();
			target.gameController = gc;
			// Every target shares the one "Target Hit" clip made in BuildGame.
			target.audioClips = new[] { s_Hit };
			target.scoreValue = score;
			return target;
		}

		static void Magic(string name, float distance, float startDelay, bool spin)
		{
			GameObject go = Spot(name, 0f, distance);
			Target t = AddTarget(go, 500);
			MagicTarget magic = go.AddComponent<MagicTarget>();
			magic.target = t;
			magic.magicParticle = Particles("Magic Sparkle", go.transform);
			magic.freezeParticle = Particles("Freeze", go.transform);
			magic.audioClips = new[] { Clip("Magic Appear", 0.3f), Clip("Magic Vanish", 0.3f) };
			magic.startDelay = startDelay;
			magic.showTime = 6f;
			magic.delayTime = 2f;
			// Only "Magic 2" spins, at 20 per second; both targets show for 6 s with a 2 s delay.
			magic.rotateTarget = spin;
			magic.rotationSpeed = 20f;
		}

		// A plate off the bow's aim (turn the stick to hit it) that sets off `target`.
		static void Plate(string name, float yaw, float distance, TargetBase target)
		{
			GameObject go = Spot(name, yaw, distance);
			// The plate has its own 1.5 × 1.5 × 0.2 box collider.
			Solid(go, new Vector3(1.5f, 1.5f, 0.2f));
			AudioSource sound = go.AddComponent<AudioSource>();
			sound.clip = Clip("Plate", 0.3f);
			TargetTrigger plate = go.AddComponent<TargetTrigger>();
			plate.triggerTarget = target;
			plate.audio = sound;
			plate.tr = go.transform;
		}

		// A thrown or hopping target: its face rests 0.3 under the bow's aim, on a small post that a thrown body lands
		// back on and that shots pass over once the target is down.
		static GameObject Perch(string name, float distance)
		{
			GameObject go = Spot(name, 0f, distance);
			// The face is lowered 0.3 below the aim line.
			go.transform.position -= new Vector3(0f, 0.3f, 0f);
			GameObject post = Make(name + " Post", s_Props, Vector3.zero);
			// A 0.1 cube collider sits 0.05 below the face's centre.
			post.transform.position = go.transform.position - new Vector3(0f, 0.05f, 0f);
			post.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
			return go;
		}

		/// <summary>
		/// Points without a parent go under the current level's Props.
		/// </summary>
		static Transform Point(string name, Vector3 position) { return Point(name, position, s_Props); }

		static Transform Point(string name, Vector3 position, Transform parent)
		{
			GameObject go = Make(name, parent, Vector3.zero);
			go.transform.position = position;
			return go.transform;
		}

		// ---- building blocks ----

		static void Clear()
		{
			// The six lists are emptied; the static properties (Game, Audio, Joystick and so on)
			// keep their values until the next build sets them.
			Objects.Clear();
			Panels.Clear();
			Levels.Clear();
			Icons.Clear();
			Enemies.Clear();
			WorldProps.Clear();
		}

		static GameObject Make(string name, Transform parent, Vector3 localPosition, bool active = true)
		{
			var go = new GameObject(name);
			// Parenting with worldPositionStays false, then setting localPosition, makes the
			// position relative to the parent.
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			// An object is deactivated only after creation, so components added later get no Awake
			// until it is activated.
			if (!active) go.SetActive(false);
			// Every object goes into Objects, which is where Find and Show search.
			Objects.Add(go);
			return go;
		}

		static GameObject Ui(string name, Transform parent)
		{
			// UI objects get a RectTransform and keep their default local position.
			var go = new GameObject(name, typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent, false);
			Objects.Add(go);
			return go;
		}

		static GameObject Panel(string name, Transform parent, bool active)
		{
			GameObject go = Ui(name, parent);
			if (!active) go.SetActive(false);
			// Panels gets every panel, active or not.
			Panels.Add(go);
			return go;
		}

		static Text Label(string name, Transform parent, string text)
		{
			Text label = Ui(name, parent).AddComponent<Text>();
			label.text = text;
			return label;
		}

		static Image Picture(string name, Transform parent) { return Ui(name, parent).AddComponent<Image>(); }

		static Image Glow(string name, Transform parent)
		{
			Image image = Picture(name, parent);
			// Starts fully transparent and inactive.
			image.color = new Color(0.58f, 0.74f, 0f, 0f);
			image.gameObject.SetActive(false);
			return image;
		}

		static GameObject CameraObject(string name, Transform parent, Vector3 position, Quaternion rotation, bool active)
		{
			// The object is made at the local origin, then given a world position and rotation, so
			// a parent doesn't shift it.
			GameObject go = Make(name, parent, Vector3.zero, active);
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.tag = "MainCamera";
			go.AddComponent<Camera>();
			return go;
		}

		static Renderer Art(GameObject go, Material material)
		{
			// Shared mesh and material: every Art object uses the same unit cube.
			go.AddComponent<MeshFilter>().sharedMesh = s_Cube;
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = material;
			return renderer;
		}

		static void Solid(GameObject go, Vector3 size)
		{
			Art(go, s_Blank);
			go.AddComponent<BoxCollider>().size = size;
		}

		static ParticleSystem Particles(string name, Transform parent)
		{
			return Make(name, parent, Vector3.zero).AddComponent<ParticleSystem>();
		}

		static GameObject Pool(string name)
		{
			GameObject pool = Make(name, null, new Vector3(0f, -50f, 0f));
			for (int i = 1; i <= 7; i++) Particles(name + " " + i, pool.transform);
			return pool;
		}

		static AudioClip Clip(string name, float seconds)
		{
			// Mono at 22050 Hz: samples = seconds × 22050, so 0.3 s gives 6615.
			return AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false);
		}

		static Mesh CubeMesh()
		{
			var mesh = new Mesh();
			mesh.name = "Cube";
			var v = new Vector3[8];
			// Bits 0, 1 and 2 of i choose x, y and z as ±0.5; for example, i = 5 gives (0.5, -0.5,
			// 0.5).
			for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			mesh.vertices = v;
			// Twelve triangles, two for each face of the cube.
			mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
			mesh.RecalculateBounds();
			// The eight corners are shared by three faces each, so the recalculated normals are
			// averaged across faces.
			mesh.RecalculateNormals();
			return mesh;
		}
	}
}
