// One test per feature of the game, played through the scene examples/Game builds and its host commands.
using System.IO;
using System.Linq;
using GameExample;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static Tests.Game.Play;
using GS = GameController.GameState;

namespace Tests.Game
{
	/// <summary>
	/// Every test begins with NewPlayer, which returns the boot text. Do runs host commands in
	/// order and returns text that the tests search. After that, the tests assert on the game
	/// state, which objects are shown, texts, tints and saved prefs.
	/// </summary>
	public class GameJobTests
	{
		[Fact]
		public void BootLoadsGameSeedsTheProfileIsRefusedSignInAndFadesTheTitle()
		{
			// The player starts with no saved prefs. The returned boot text is checked for the
			// loading-bar steps, the refused sign-in and the scene load.
			string boot = NewPlayer();
			// The IndexOf positions fix the order: the bar reaches 40% before 100%, and 100% comes
			// before the scene reports loaded.
			Assert.True(boot.IndexOf("loading bar 40%") < boot.IndexOf("loading bar 100%") && boot.IndexOf("loading bar 100%") < boot.IndexOf("scene Game loaded"));
			Assert.Contains("[play games] sign-in refused", boot);
			Assert.Equal(GS.STARTMENU, State);
			// A fresh profile has a key for Level 1 only. The completion test later expects a
			// Level 2 key once level 1 is cleared, so a key being present is what lets a level be
			// started.
			Assert.True(ZPlayerPrefs.HasKey("Level 1") && !ZPlayerPrefs.HasKey("Level 2"));
			// Gold starts at 0 and the star counter at 0 of a possible 30.
			Assert.Equal(new[] { "0", "0 / 30" }, new[] { Text("Gold"), Text("Stars") });
			Assert.True(Shown("Title") && Shown("Title Panel"));
			// After 1.2 s, the title, subtitle and their panel have faded out and are hidden.
			Do("wait 1.2");
			Assert.False(Shown("Title") || Shown("Subtitle") || Shown("Title Panel"));
		}

		[Fact]
		public void StartGameOpensLevelSelectAndExitGoesBackToTheStartMenu()
		{
			NewPlayer();
			// At 0.3 s into the start transition, the screen fader is still more than 30% opaque.
			// A further second finishes the switch to the level menu.
			Do("click GameController StartGame", "wait 0.3");
			Assert.True(SceneBuilder.Fader.color.a > 0.3f);
			Do("wait 1");
			Assert.Equal(GS.LEVELMENU, State);
			// The level camera replaces the start camera, and the menu panel gives way to level
			// select and its icons.
			Assert.True(Gc.levelCam.activeSelf && !Gc.startCam.activeSelf && !Shown("Menu") && Shown("Level Select") && Gc.levelIconns.activeSelf);
			Assert.Equal("Map Music", Music);
			// Leaving level select reverses each of those switches and brings back the menu track.
			Do("click GameController ExitLevelSelectScreen", "wait 1.2");
			Assert.Equal(GS.STARTMENU, State);
			Assert.True(Gc.startCam.activeSelf && !Gc.levelCam.activeSelf && Shown("Menu") && !Shown("Level Select"));
			Assert.Equal("Menu Music", Music);
		}

		[Fact]
		public void BrowsingLevelsWrapsAndShowsLockOrStarsWhileTheCameraEasesThere()
		{
			// Level 1 is seeded with two stars, so level select shows exactly two star icons for
			// it.
			NewPlayer("Level 1=2");
			Do("click GameController StartGame", "wait 1.2");
			Assert.True(Shown("Select Star 1") && Shown("Select Star 2") && !Shown("Select Star 3"));
			// Stepping back from level 1 wraps round to level 10. Level 10 has no key, so it shows
			// the lock and no star background.
			Do("click LevelSelect SelectLevel -1", "wait 1");
			Assert.Equal("LEVEL 10", Text("Level Select Text"));
			Assert.True(Shown("Locked") && !Shown("Stars Background"));
			// The level camera eases toward the selected icon. A second later it is near x 890 to
			// 901 for level 10, and after the step forward it is near x 0 for level 1.
			Assert.InRange(Gc.levelCam.transform.position.x, 890f, 901f);
			// Stepping forward from level 10 wraps round to level 1.
			Do("click LevelSelect SelectLevel 1", "wait 1");
			Assert.Equal("LEVEL 1", Text("Level Select Text"));
			Assert.True(!Shown("Locked") && Shown("Select Star 2") && !Shown("Select Star 3"));
			Assert.InRange(Gc.levelCam.transform.position.x, -1f, 10f);
		}

		[Fact]
		public void TappingTheSelectedUnlockedIconStartsItsLevel()
		{
			NewPlayer();
			// A tap at (40, 40) hits no icon, and the menu stays as it was.
			Do("click GameController StartGame", "wait 1.2", "tap 40 40", "wait 0.5");
			// Level 2 has no key on a fresh profile, so tapping its icon leaves the game in the
			// level menu.
			Do("click LevelSelect SelectLevel 1", "wait 1", "tap 640 360", "wait 1.5");
			Assert.Equal(GS.LEVELMENU, State);
			// Back on level 1, the same tap starts it. Its level root, the level UI and the player
			// become active, while level 2's root stays off.
			Do("click LevelSelect SelectLevel -1", "wait 1", "tap 640 360", "wait 1.5");
			Assert.Equal(GS.LEVEL, State);
			Assert.True(SceneBuilder.Levels[0].activeSelf && !SceneBuilder.Levels[1].activeSelf && Shown("Level UI") && Gc.player.gameObject.activeSelf);
			Assert.Equal("LEVEL 1", Text("Level"));
			// The player stands at level 1's origin, raised by the eye height.
			Assert.Equal(SceneBuilder.LevelOrigin(1) + new Vector3(0f, SceneBuilder.EyeHeight, 0f), Gc.player.position);
			Assert.Equal("Level Music", Music);
		}

		[Fact]
		public void TheClockCountsDownTurnsRedAndTimeUpPaysTheScoreOnTheFailedScreen()
		{
			NewPlayer();
			StartLevel(1);
			Shoot();
			// One shot takes a few seconds off the clock, which lands in the 115 to 118 window.
			// From there, 00:10 comes after about 106 s, inside the 110 s limit below.
			Assert.InRange(Clock, 115, 118);
			Assert.Equal(Color.white, Tint("Time"));
			Assert.True(Until(() => Text("Time") == "00:10", 110f));
			// The clock's tint is white until the ten-second mark and then changes to this red.
			Assert.Equal(new Color(1f, 0f, 0.25f), Tint("Time"));
			// A further 10.5 s runs the clock out and the state becomes game over. The failed
			// panel replaces the level UI within the next 5 s.
			Do("wait 10.5");
			Assert.Equal(GS.LEVELGAMEOVER, State);
			Do("wait 5");
			Assert.True(Shown("Failed") && !Shown("Complete") && !Shown("Level UI"));
			// The failed screen shows level 1 and a score of 2000, which is the one centre hit
			// doubled from 1000.
			Assert.Equal(new[] { "LEVEL 1", "2000" }, new[] { Text("Failed Header"), Text("Failed Score") });
			// The failed wrapper's own scale is reset after its pop.
			Assert.Equal(Vector3.one, Gc.levelFailedWrapper.localScale);
			// Time-up pays the score into Gold, but gives Level 1 no stars and creates no Level 2
			// key.
			Assert.Equal(2000, Pref("Gold"));
			Assert.Equal(0, Pref("Level 1"));
			Assert.False(ZPlayerPrefs.HasKey("Level 2"));
		}

		[Fact]
		public void AFullDrawShootsFromTheRingTheArrowCameraFollowsAndWaterSplashes()
		{
			NewPlayer();
			StartLevel(1);
			// A 0.2 s draw scores nothing, and one second later no arrow is in the air.
			Do("press Fire1", "wait 0.2", "release Fire1", "wait 1");
			Assert.Equal("0", Text("Score"));
			Assert.Contains("arrows flying: 0", Do("show"));
			// Six turns of 100 px at 15 degrees each give -90 degrees, facing away from the
			// targets, so the arrow lands in water.
			Turn(-100, 0, 6);
			Do("press Fire1", "wait 0.5");
			// Half a second of drawing reaches full power, 1.
			Assert.Equal(1f, Gc.bow.GetPower());
			Do("release Fire1", "wait 0.3");
			string flight = Do("show");
			// While the arrow flies, the view has switched to the arrow camera.
			Assert.Contains("arrows flying: 1", flight);
			Assert.Contains("cameras: Arrow Camera", flight);
			// The splash appears within 2 s. The view returns to the player within the following
			// second, and the splash is gone within 1.5 s after that.
			Assert.True(Until(() => Do("show").Contains("water splashes: 1"), 2f));
			Assert.True(Until(() => Do("show").Contains("cameras: Player"), 1f));
			Assert.True(Until(() => Do("show").Contains("water splashes: 0"), 1.5f));
			// Held at full draw, the aim starts to wobble by itself.
			Do("press Fire1", "wait 9");
			// The six turns left the yaw at -90. After 9 s held at full draw, it has drifted
			// outside plus or minus 0.2 of that value.
			Assert.NotInRange(Yaw, -90.2f, -89.8f);
			Do("release Fire1", "wait 0.1");
			// Releasing the wobbling bow still puts one arrow in the air.
			Assert.Contains("arrows flying: 1", Do("show"));
		}

		[Fact]
		public void TheTouchJoystickTurnsAndTiltsTheAimOnlyInALevel()
		{
			NewPlayer();
			StartLevel(1);
			// A turn made while paused is dropped, so after continuing the yaw is still 0.
			Do("click GameController PauseGame");
			Turn(100);
			Do("click GameController ContinueLevel", "wait 1");
			Assert.Equal(0f, Yaw);
			// A drag of 100 px to the right shows the stick's background image and arrow symbols
			// while the finger is down.
			Do("touch 640 360", "move 740 360");
			Assert.True(SceneBuilder.Joystick.joyBackgroundImage.enabled && SceneBuilder.Joystick.arrowSymbols.activeSelf);
			Do("lift", "wait 1");
			Assert.False(SceneBuilder.Joystick.joyBackgroundImage.enabled);
			// The 100 px drag turns 15 degrees at normal sensitivity, and Turn(-100) brings the
			// yaw back to 0.
			Assert.InRange(Yaw, 14.9f, 15.1f);
			Turn(-100);
			Assert.InRange(Yaw, -0.1f, 0.1f);
			// A tilt of 100 px pitches the aim by 15 degrees, which reads back as Euler x 345,
			// that is -15.
			Turn(0, 100);
			Assert.InRange(Gc.player.eulerAngles.x, 344.9f, 345.1f);
			// Leaving a level mid-drag drops the stick's axes with the level's UI.
			Do("touch 640 360", "move 740 360", "click GameController QuitLevel", "wait 1");
			// The Horizontal axis is 0 after the quit even though the finger was never lifted.
			Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
		}

		[Fact]
		public void HittingEveryTargetCompletesTheLevelWithStarsBonusGoldAndTheNextLevelUnlocked()
		{
			NewPlayer();
			StartLevel(1);
			Shoot();
			// A centre hit on the first target scores 2000 and marks that target as hit.
			Assert.Equal("2000", Text("Score"));
			Assert.Contains("target Target 1: hit", Do("show"));
			// Three centre hits make 6000, the maximum, and the level completes at once.
			Shoot(); Shoot();
			Assert.Equal(GS.LEVELCOMPLETE, State);
			// At 2.5 s into the results, the score is still counting up and only the first star is
			// shown.
			Do("wait 2.5");
			Assert.Equal("LEVEL 1 COMPLETE", Text("Complete Header"));
			Assert.InRange(int.Parse(Text("Complete Score")), 1000, 11999);
			Assert.True(Shown("Complete Star 1") && !Shown("Complete Star 3"));
			Do("wait 2.5");
			// After 5 s the count stops at 12000. That is 6000 from the hits plus a bonus equal to
			// the full 6000 maximum, and all three stars show.
			Assert.Equal("12000", Text("Complete Score"));
			Assert.True(Shown("Complete Star 2") && Shown("Complete Star 3"));
			Assert.Equal("+6000", Text("Bonus"));
			// Level 1 saves 3 stars, a Level 2 key appears with 0, and Gold gains the whole 12000.
			Assert.Equal(new[] { 3, 0, 12000 }, new[] { Pref("Level 1"), Pref("Level 2"), Pref("Gold") });
			Assert.True(ZPlayerPrefs.HasKey("Level 2"));
			Do("click GameController BackToLevelSelection", "wait 1");
			Assert.Equal(GS.LEVELMENU, State);
			// The level menu shows the new gold and 3 of 30 stars, and level 2 can now be started.
			Assert.Equal(new[] { "12000", "3 / 30" }, new[] { Text("Gold"), Text("Stars") });
			Assert.True(Shown("Select Star 3"));
			StartLevel(2);
			Assert.Equal("LEVEL 2", Text("Level"));
		}

		[Fact]
		public void EachTargetKindMovesAsItsScriptSays()
		{
			// Levels 2 to 9 are given keys so each can be started without clearing the one before.
			NewPlayer("Level 2=0", "Level 3=0", "Level 4=0", "Level 5=0", "Level 6=0", "Level 7=0", "Level 8=0", "Level 9=0");
			// Level 1: a plate (TargetTrigger) tips back when hit; it sets off the BoomCannon, a plain TargetBase.
			StartLevel(1);
			// Two turns of 15 degrees aim 30 degrees right, so the shot hits the trigger plate.
			Turn(100, 0, 2);
			Do("press Fire1", "wait 0.5", "release Fire1");
			Assert.True(Until(() => Angle(Obj("Trigger Plate").transform.eulerAngles.x) < -30f, 1.5f));
			// Level 2: a TargetMover patrols to its next point.
			Next(2);
			// The mover gets more than 5.4 m along x past level 2's origin within 8 s.
			Assert.True(Until(() => At("Mover").x > SceneBuilder.LevelOrigin(2).x + 5.4f, 8f));
			// Level 3: a TargetRotator turns 90 degrees; a plate launches the BoomTarget.
			Next(3);
			// The boom target's starting height is kept so the launch can be measured against it.
			float boomY = At("Boom Target").y;
			// The rotator reaches 90 degrees, within 1 degree, inside 6 s. Then a shot 30 degrees
			// right hits the plate and the boom target rises more than 1 m.
			Assert.True(Until(() => Mathf.Abs(Angle(Obj("Rotator").transform.eulerAngles.y) - 90f) < 1f, 6f));
			Turn(100, 0, 2);
			Do("press Fire1", "wait 0.5", "release Fire1");
			Assert.True(Until(() => At("Boom Target").y > boomY + 1f, 2f));
			// Level 4: the ChestTarget opens its lid and shows its target.
			Next(4);
			// The chest's target starts hidden. Within 4 s it shows, and the lid has turned more
			// than 99 degrees from closed.
			Assert.False(Up("Chest"));
			Assert.True(Until(() => Up("Chest") && Quaternion.Angle(Obj("Lid").transform.localRotation, Quaternion.identity) > 99f, 4f));
			// Level 5: the FlyingFishTarget leaps out of the water with a splash.
			Next(5);
			Assert.True(Until(() => Up("Flying Fish") && At("Flying Fish").y > 3f, 4f));
			// At least one object whose name starts with "Splash " is active while the fish leaps.
			Assert.Contains(SceneBuilder.Objects.Where(o => o && o.name.StartsWith("Splash ")), o => o.activeSelf);
			// Level 6: the LumberATarget's log is thrown up.
			Next(6);
			// The log is thrown more than 3 m above its resting height within 5 s.
			float logY = At("Log").y;
			Assert.True(Until(() => Up("Log") && At("Log").y > logY + 3f, 5f));
			// Level 7: MagicTargets appear; one spins.
			Next(7);
			// Magic 2's yaw is taken before it appears. Both magic targets show within 5 s, and by
			// then Magic 2's yaw has changed.
			float spin = Obj("Magic 2").transform.eulerAngles.y;
			Assert.True(Until(() => Up("Magic") && Up("Magic 2"), 5f));
			Assert.NotEqual(spin, Obj("Magic 2").transform.eulerAngles.y);
			// Level 8: the MagicFlyingTarget appears and flies toward the player.
			Next(8);
			Assert.True(Until(() => Up("Flying Magic"), 4f));
			// The flying target's z falls by more than 0.2 in one second.
			float z = At("Flying Magic").z;
			Do("wait 1");
			Assert.True(At("Flying Magic").z < z - 0.2f);
			// Level 9: the TargetImpulse hops; RotateTargets spins its wheel.
			Next(9);
			// The jumper's height and the wheel's roll are taken first. The jumper then rises more
			// than 0.5 m within 4 s, and the wheel's roll changes.
			float hopY = At("Jumper").y, wheel = Obj("Wheel").transform.eulerAngles.z;
			Assert.True(Until(() => At("Jumper").y > hopY + 0.5f, 4f));
			Assert.NotEqual(wheel, Obj("Wheel").transform.eulerAngles.z);
		}

		/// <summary>
		/// Quits the running level, waits one second, then starts the given level.
		/// </summary>
		static void Next(int level) { Do("click GameController QuitLevel", "wait 1"); StartLevel(level); }

		[Fact]
		public void EnemiesWalkTheirRouteAttackAtItsEndDieFromAnArrowAndRespawn()
		{
			NewPlayer("Level 10=0");
			StartLevel(10);
			// Level 10 starts with four enemies active, and none of them is attacking yet.
			Assert.Equal(4, SceneBuilder.Enemies.Count(e => e.gameObject.activeInHierarchy));
			Assert.DoesNotContain("attacking", Do("show"));
			Do("wait 8");
			// After 8 s, all four are attacking, and Count finds four "): attacking" entries in
			// the show text.
			Assert.Equal(4, Count(Do("show"), "): attacking"));
			// One turn of 15 degrees left and a shot kill one enemy. The show text then lists one
			// dead enemy and its death particles, and the hit particle count is not 0.
			Turn(-100);
			Shoot();
			string hit = Do("show");
			Assert.Equal(1, Count(hit, "): dead"));
			Assert.Contains("dead particles: 1", hit);
			Assert.DoesNotContain("hit particles: 0", hit);
			// Within 5 s the dead enemy has come back, and it is the one enemy walking.
			Assert.True(Until(() => !Do("show").Contains("): dead"), 5f));
			string back = Do("show");
			Assert.Equal(0, Count(back, "): dead"));
			Assert.Equal(1, Count(back, "): walking"));
		}

		/// <summary>
		/// Counts occurrences by splitting: n occurrences leave n + 1 pieces. For example, "a):
		/// dead b): dead" splits into 3 pieces, giving 2, and a string without part gives 1 piece,
		/// giving 0.
		/// </summary>
		static int Count(string s, string part) { return s.Split(part).Length - 1; }

		[Fact]
		public void PauseStopsTheClockContinueResumesRestartResetsTheTargetsAndQuitLeaves()
		{
			NewPlayer();
			StartLevel(1);
			Shoot();
			Do("click GameController PauseGame");
			// The shot comes first so the level is running. While paused, timeScale is 0, so 2 s
			// of frames leave the clock at this value.
			int paused = Clock;
			Do("wait 2");
			Assert.Equal(GS.LEVELPAUSED, State);
			Assert.True(Shown("Pause") && Time.timeScale == 0f && Clock == paused);
			Assert.Equal("LEVEL 1", Text("Pause Level"));
			// Continuing restores time, and 2 s later the clock is below the paused value.
			Do("click GameController ContinueLevel", "wait 2");
			Assert.Equal(GS.LEVEL, State);
			Assert.True(Clock < paused);
			// Restart clears the score and every hit, and puts the clock back above the paused
			// value.
			Do("click GameController RestartLevel", "wait 1.5");
			Assert.Equal("0", Text("Score"));
			Assert.True(Clock > paused);
			Assert.DoesNotContain(": hit", Do("show"));
			// Three centre hits complete the restarted level again.
			Shoot(); Shoot(); Shoot();
			Assert.Equal(GS.LEVELCOMPLETE, State);
			// A restart from the complete screen puts its wrapper and stars away.
			Do("wait 5", "click GameController RestartLevel", "wait 1.5");
			Assert.False(Gc.levelCompleteWrapper.gameObject.activeSelf || Gc.levelCompleteStar1.gameObject.activeSelf);
			// Quitting from the pause menu returns to level select with timeScale back at 1 and
			// both the level root and the player switched off.
			Do("click GameController PauseGame", "click GameController QuitLevel", "wait 1");
			Assert.Equal(GS.LEVELMENU, State);
			Assert.True(Time.timeScale == 1f && !SceneBuilder.Levels[0].activeSelf && !Gc.player.gameObject.activeSelf && Shown("Level Select"));
		}

		[Fact]
		public void CompletingLevel10LeadsToTheCreditsAndBackToTheStartMenu()
		{
			NewPlayer("Level 10=0");
			StartLevel(10);
			// Level 10 is cleared by two shots straight ahead and one after a turn of 15 degrees
			// right.
			Shoot(); Shoot();
			Turn(100);
			Shoot();
			Assert.Equal(GS.LEVELCOMPLETE, State);
			// A sixth waypoint leaves the last start point without a heading point: the route starts over there.
			new GameObject("Credits Waypoint 6").transform.parent = Obj("Credits Route").transform;
			// Going back to level selection after level 10's results opens the credits instead of
			// the level menu.
			Do("wait 5", "click GameController BackToLevelSelection", "wait 1");
			Assert.Equal(GS.CREDITS, State);
			Assert.True(Shown("Credits") && !SceneBuilder.Levels[9].activeSelf && !Shown("Level Select"));
			Assert.Equal("Menu Music", Music);
			// Level 10 saves 3 stars and Level 11 reads 0. The total is 3 of 30 because only level
			// 10 has stars.
			Assert.Equal(new[] { 3, 0 }, new[] { Pref("Level 10"), Pref("Level 11") });
			Assert.Equal("3 / 30", Text("Stars"));
			Vector3 cam = At("Credits Camera");
			Do("wait 1");
			// One second into the credits, the text is more than half opaque and the credits
			// camera has moved.
			Assert.True(Tint("Credits Text").a > 0.5f && At("Credits Camera") != cam);
			// The credits camera comes within 7 m of the route object within 23 s.
			Assert.True(Until(() => Vector3.Distance(At("Credits Camera"), At("Credits Route")) < 7f, 23f));
			// Exiting the credits returns to the start menu and its camera.
			Do("click GameController ExitCreditsScreen", "wait 1.2");
			Assert.Equal(GS.STARTMENU, State);
			Assert.True(!Shown("Credits") && Shown("Menu") && Gc.startCam.activeSelf);
		}

		[Fact]
		public void TheShopSellsEachItemFor10000GoldWithAGreenFlash()
		{
			// 30000 gold is enough for exactly three items at 10000 each.
			NewPlayer("Gold=30000");
			Do("click GameController StartGame", "wait 1.2", "click GameController GotoTheShop", "wait 1");
			Assert.Equal(GS.SHOP, State);
			Assert.True(Gc.shopCamera.activeSelf && Shown("Shop") && !Gc.levelCam.activeSelf);
			Assert.Equal("30000", Text("Shop Gold"));
			// Each purchase lowers the gold to 20000, then 10000, then 0. The bought item's
			// quantity reads 1 and its label takes this green.
			for (int i = 1; i <= 3; i++)
			{
				Do("click GameController BuyItem " + i);
				Assert.Equal((30000 - 10000 * i).ToString(), Text("Shop Gold"));
				Assert.Equal("1", Text("Shop Item " + i + " Qty"));
				Assert.Equal(new Color(0.58f, 0.74f, 0f), Tint("Shop Item " + i + " Qty"));
			}
			// The spent gold and each item's stock are already saved.
			Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { Pref("Gold"), Pref("Item1"), Pref("Item2"), Pref("Item3") });
			Do("click GameController ExitTheShop", "wait 1.2");
			Assert.Equal(GS.LEVELMENU, State);
			Assert.True(Gc.levelCam.activeSelf && !Shown("Shop") && Shown("Level Select"));
			// Back in level select, the gold counter and the level UI's item counters show the
			// purchase.
			Assert.Equal(new[] { "0", "1" }, new[] { Text("Gold"), Text("Level Item 2 Qty") });
		}

		[Fact]
		public void ItemsAddTimeFreezeAFreshLevelsTargetsAndArmAVolley()
		{
			// Level 2 is unlocked, with one of each item in stock.
			NewPlayer("Level 2=0", "Item1=1", "Item2=1", "Item3=1");
			StartLevel(2);
			Do("click GameController UseItem 1");
			// Item 1 adds time, and the clock reads 128 or 129 straight after.
			Assert.InRange(Clock, 128, 129);
			// The targets of a level just started are found, so item 2 freezes the patrolling mover.
			Do("click GameController UseItem 2");
			// The mover's position is taken when item 2 freezes it. Its Freeze particles are
			// playing, and 5 s later it has not moved.
			Vector3 mover = At("Mover");
			Assert.True(Obj("Mover").transform.Find("Freeze").GetComponent<ParticleSystem>().isPlaying);
			Do("wait 5");
			Assert.Equal(mover, At("Mover"));
			Do("click GameController UseItem 3", "press Fire1", "wait 0.5", "release Fire1", "wait 0.1");
			// Item 3 arms a volley, so the next full draw puts nine arrows in the air.
			Assert.Contains("arrows flying: 9", Do("show"));
			// Each use takes the single item, both on screen and in the saved stock.
			Assert.Equal(new[] { "0", "0", "0" }, new[] { Text("Level Item 1 Qty"), Text("Level Item 2 Qty"), Text("Level Item 3 Qty") });
			Assert.Equal(new[] { 0, 0, 0 }, new[] { Pref("Item1"), Pref("Item2"), Pref("Item3") });
		}

		[Fact]
		public void SettingsAndHowToPlayPanelsAndAHigherSensitivityTurnsTheAimFaster()
		{
			NewPlayer();
			Do("click GameController OpenSettings");
			// Opening settings hides the start panel, and closing it brings the panel back.
			Assert.True(Shown("Settings") && !Shown("Start"));
			// One sensitivity click moves from normal to high.
			Do("click GameController ChangeJoySensitivity", "click GameController CloseSettings");
			Assert.True(!Shown("Settings") && Shown("Start"));
			Do("click GameController OpenHowToPlay");
			Assert.True(Shown("How To Play"));
			Do("click GameController CloseHowToPlay");
			Assert.False(Shown("How To Play"));
			StartLevel(1);
			Turn(100);
			// At high sensitivity, 1.3, a 100 px turn gives 15 × 1.3 = 19.5 degrees instead of 15.
			Assert.InRange(Yaw, 19.4f, 19.6f);
		}

		[Fact]
		public void SoundsMusicTracksAndMuting()
		{
			NewPlayer();
			float volume;
			Do("click GameController OpenSettings");
			// The sound-effect source is playing right after settings opens.
			Assert.True(SceneBuilder.Audio.audioSource.isPlaying);
			Do("wait 1", "click AudioEngine PlaySound 8 1");
			Assert.False(SceneBuilder.Audio.audioSource.isPlaying);
			Do("click AudioEngine MuteAudio", "click GameController CloseSettings");
			// Muting sound sets the label to OFF, stops the effect source and drops the mixer's
			// audioVolume to -80 dB.
			Assert.Equal("AUDIO: OFF", SceneBuilder.Audio.audioText.text);
			Assert.False(SceneBuilder.Audio.audioSource.isPlaying);
			Assert.True(SceneBuilder.Audio.audioMixer.GetFloat("audioVolume", out volume) && volume == -80f);
			Do("click GameController OpenSettings", "click AudioEngine MuteAudio", "click AudioEngine MuteMusic");
			// Unmuting sound and muting music swap the two labels, and musicVolume drops to -80.
			Assert.Equal(new[] { "AUDIO: ON", "MUSIC: OFF" }, new[] { SceneBuilder.Audio.audioText.text, SceneBuilder.Audio.musicText.text });
			Assert.True(SceneBuilder.Audio.audioMixer.GetFloat("musicVolume", out volume) && volume == -80f);
			// Muted, a new track is swapped in without a fade; unmuting goes back to the menu track with one.
			Do("click GameController CloseSettings", "click GameController StartGame");
			// The start transition changes the track to map music even while music is muted.
			Assert.Equal("Map Music", Music);
			Do("wait 1.2", "click AudioEngine MuteMusic", "wait 0.3");
			Assert.Equal("MUSIC: ON", SceneBuilder.Audio.musicText.text);
			// At 0.3 s after unmuting, the volume is still below the -3 dB full level, so it is
			// fading in. Once the fade ends, menu music plays at exactly -3.
			Assert.True(SceneBuilder.Audio.audioMixer.GetFloat("musicVolume", out volume) && volume < -3f);
			Do("wait 1.5");
			Assert.Equal("Menu Music", Music);
			Assert.True(SceneBuilder.Audio.musicSource.isPlaying && SceneBuilder.Audio.audioMixer.GetFloat("musicVolume", out volume) && volume == -3f);
			// Muting during a track's fade stops the fade, so the music stays off.
			Do("click GameController ExitLevelSelectScreen", "wait 1.2", "click GameController StartGame", "wait 0.3", "click AudioEngine MuteMusic", "wait 1.5");
			Assert.True(SceneBuilder.Audio.audioMixer.GetFloat("musicVolume", out volume) && volume == -80f);
		}

		[Fact]
		public void TenHensReportAnAchievementTheLeaderboardRetriesSignInAndSetBonusScores()
		{
			NewPlayer();
			StartLevel(1);
			// The first nine hens report nothing. The tenth reports ACHIEVEMENT_5_ID, which is
			// refused, so its a5 flag stays 0.
			for (int i = 1; i < 10; i++) Assert.DoesNotContain("achievement", Do("click GameController HittedHenCount"));
			Assert.Contains("[play games] achievement ACHIEVEMENT_5_ID refused", Do("click GameController HittedHenCount"));
			Assert.Equal(0, Pref("a5"));
			Do("click GameController SetBonus 250");
			// SetBonus adds 250 to the score and the level keeps running.
			Assert.Equal("250", Text("Score"));
			Assert.Equal(GS.LEVEL, State);
			string quit = Do("click GameController QuitLevel", "wait 1");
			// Quitting the level sends nothing to the games service.
			Assert.DoesNotContain("[play games]", quit);
			string board = Do("click GameController OpenHighscores");
			// Opening highscores tries sign-in again. When that is refused, it reports that the
			// player is not signed in.
			Assert.Contains("[play games] sign-in refused", board);
			Assert.Contains("[play games] leaderboard LEADERBOARD_ID: the player is not signed in", board);
		}

		[Fact]
		public void RateAndMoreGamesOpenTheStorePages()
		{
			NewPlayer();
			// Each button's store URL shows up in the command's returned text.
			Assert.Contains("[url] opened market://details?id=com.examplestudio.bowisland", Do("click GameController RateGame"));
			Assert.Contains("[url] opened market://search?q=pub:examplestudio.example", Do("click GameController MoreGames"));
		}

		[Fact]
		public void TheWorldMovesAroundTheMenus()
		{
			NewPlayer();
			GameObject ship = Obj("Ship"), gull = Obj("Seagull"), mill = Obj("Windmill"), foam = Obj("Foam");
			// The positions and rotation are taken before 3 s of the start menu. The ship, seagull
			// and windmill all move, the seagull by more than 5 m.
			Vector3 shipAt = ship.transform.position, gullAt = gull.transform.position;
			Quaternion millTurn = mill.transform.rotation;
			Do("wait 3");
			Assert.NotEqual(shipAt, ship.transform.position);
			Assert.True(Vector3.Distance(gullAt, gull.transform.position) > 5f);
			Assert.NotEqual(millTurn, mill.transform.rotation);
			// The foam has grown past 30 in x.
			Assert.True(foam.transform.localScale.x > 30f);
			// The cloud has the start camera's rotation.
			Assert.Equal(Gc.startCam.transform.rotation, Obj("Cloud").transform.rotation);
			// Neither light object is found by name.
			Assert.True(Obj("Flash Light") == null && Obj("Glow Light") == null);
			// The start camera renders a depth texture.
			Assert.Equal(DepthTextureMode.Depth, Gc.startCam.GetComponent<Camera>().depthTextureMode);
			Do("click GameController StartGame", "wait 1.2");
			Transform icon = SceneBuilder.Icons[0].transform;
			// The first icon's forward axis lies along the line from the level camera through the
			// icon, within 0.1 degree.
			Assert.True(Vector3.Angle(icon.forward, icon.position - Gc.levelCam.transform.position) < 0.1f);
			// MouseLook turns the shop's bow and Inaccuracy sits on the player: both run without an error.
			Do("click GameController GotoTheShop", "wait 1", "click GameController ExitTheShop", "wait 1");
			StartLevel(1);
		}

		[Fact]
		public void AtlasPlanesGetTheirEntrysUvRectAndFileNamesTakeTheNextFreeNumber()
		{
			NewPlayer();
			string world = Do("wait 2.5", "show");
			// After 2.5 s, the show text lists three atlas planes, each with its entry name and
			// its uv rectangle as (min)-(max).
			Assert.Contains("atlas planes: 3, Atlas Plane 1 (flag, uv (0, 0)-(0.5, 0.25)), Atlas Plane 2 (sign, uv (0.5, 0)-(1, 0.5)), Atlas Plane 3 (sail, uv (0, 0.5)-(1, 1))", world);
			// The first plane's mesh is 64 by 32 and flat in z.
			Assert.Equal(new Vector3(64f, 32f, 0f), Object.FindObjectsOfType<PlaneController>()[0].GetComponent<MeshFilter>().mesh.bounds.size);
			// A random eight-character part keeps these names apart from any other file in the
			// data folder.
			string mask = "gametests-atlas-" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "-";
			// With no matching file, the number is 0.
			Assert.Equal(mask + "0", UFTFileUtil.getFileName(mask));
			string[] files = { Path.Combine(Application.dataPath, mask + "0.asset"), Path.Combine(Application.dataPath, mask + "3.png") };
			try
			{
				foreach (string f in files) File.WriteAllText(f, "");
				// With 0 and 3 taken, across both .asset and .png, the next number is 4, which is
				// one past the highest rather than the gap at 1.
				Assert.Equal(mask + "4", UFTFileUtil.getFileName(mask));
			}
			finally { foreach (string f in files) File.Delete(f); }
		}

		[Fact]
		public void ProgressIsSavedAndFoundByTheNextRun()
		{
			NewPlayer();
			// ClearLevel1 finishes level 1. Restart begins a new run over the saved prefs, and
			// those prefs still hold 12000 gold, 3 stars and normal sensitivity.
			ClearLevel1();
			Restart();
			Assert.Equal(new[] { "12000", "3 / 30" }, new[] { Text("Gold"), Text("Stars") });
			Assert.Equal("SENSITIVITY: NORMAL", Text("Sensitivity"));
			StartLevel(2);
			Assert.Equal("LEVEL 2", Text("Level"));
		}
	}
}
