// The rules the game's features rest on, and checks that faults once in the game scripts stay fixed, played as in GameJobTests.
using System.Linq;
using GameExample;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;
using GS = GameController.GameState;

namespace Tests.Game
{
	/// <summary>
	/// Each test seeds prefs through NewPlayer and checks one scoring, saving, shop, ad or
	/// achievement rule, or one target's movement, using the same commands.
	/// </summary>
	public class GameRuleTests
	{
		// Level 1's targets stand 9, 13 and 17 m out in the bow's line, each worth 1000, doubled within 0.5 m of its centre
		// (maximum 6000). Turning the stick 59 px for a frame aims 3.5 degrees right, -40 px 1.2 degrees back.
		[Fact]
		public void StarsFollowTheShareOfTheMaximumAndAWorseReplayKeepsTheBetterRating()
		{
			NewPlayer();
			// 2000 + 1000 + 1000 = 67 %: two stars, half the maximum as bonus.
			StartLevel(1);
			// The hits score 4000, and the 3000 bonus brings the result and the gold added to
			// 7000.
			Shoot(); Turn(59); Shoot(); Turn(-40); Shoot();
			Assert.Equal(new object[] { "7000", 2, "+3000" }, Result());
			Assert.Equal(2, Pref("Level 1"));
			// 1000 + 1000 + 1000 = 50 %: one star, a quarter as bonus; the stored two stars stay.
			Do("click GameController BackToLevelSelection", "wait 1");
			StartLevel(1);
			// Turning before the first shot moves it off centre as well. That makes 3000, plus a
			// 1500 bonus, for 4500.
			Turn(59); Shoot(); Shoot(); Turn(-40); Shoot();
			Assert.Equal(new object[] { "4500", 1, "+1500" }, Result());
			// The stars keep the better rating of 2, but Gold gains from both runs: 7000 + 4500 =
			// 11500.
			Assert.Equal(2, Pref("Level 1"));
			Assert.Equal(7000 + 4500, Pref("Gold"));
		}

		/// <summary>
		/// Reads the bonus 2.5 s into the results, while the score is still counting. After another
		/// 2.5 s it reads the final score and how many of the three stars are shown.
		/// </summary>
		static object[] Result()
		{
			Assert.Equal(GS.LEVELCOMPLETE, State);
			Do("wait 2.5");
			string bonus = Text("Bonus");
			Do("wait 2.5");
			return new object[] { Text("Complete Score"), Enumerable.Range(1, 3).Count(i => Shown("Complete Star " + i)), bonus };
		}

		[Fact]
		public void CompletingALevelUnlocksOnlyTheNextAndNeverResetsItsStars()
		{
			// Level 2 is seeded with three stars. Clearing level 1 must leave them at 3 and must
			// not create a Level 3 key.
			NewPlayer("Level 2=3");
			ClearLevel1();
			Assert.Equal(3, Pref("Level 2"));
			Assert.False(ZPlayerPrefs.HasKey("Level 3"));
			Do("click GameController BackToLevelSelection", "wait 1");
			// The total is level 1's 3 plus level 2's 3, which is 6 of 30.
			Assert.Equal("6 / 30", Text("Stars"));
		}

		[Fact]
		public void ItemStockDecreasesWithEachUseAndAUseWithNoneLeftIsRefused()
		{
			NewPlayer("Item1=2");
			StartLevel(1);
			Do("click GameController UseItem 1");
			// Each use lowers the in-level counter, the shop counter and the saved count by one.
			Assert.Equal(new[] { "1", "1" }, new[] { Text("Level Item 1 Qty"), Text("Shop Item 1 Qty") });
			Assert.Equal(1, Pref("Item1"));
			Do("click GameController UseItem 1", "wait 2.5");
			Assert.Equal("0", Text("Level Item 1 Qty"));
			Assert.Equal(0, Pref("Item1"));
			int clock = Clock;
			Do("click GameController UseItem 1");
			// A third use with none left adds no time, though the clock may tick by one second.
			// The count stays 0 and the item's frame is not shown.
			Assert.InRange(Clock, clock - 1, clock);
			Assert.Equal("0", Text("Level Item 1 Qty"));
			Assert.False(Shown("Magic Frame 1"));
			Assert.Equal(0, Pref("Item1"));
		}

		[Fact]
		public void TheShopRefusesAPlayerWhoIsTooPoorWithARedFlash()
		{
			// 9999 is one short of the 10000 price.
			NewPlayer("Gold=9999");
			Do("click GameController StartGame", "wait 1.2", "click GameController GotoTheShop", "wait 1", "click GameController BuyItem 2");
			// The refusal tints the gold text red, spends nothing and gives no item. The tint is
			// white again 1.2 s later.
			Assert.Equal(Color.red, Tint("Shop Gold"));
			Assert.Equal(new[] { "9999", "0" }, new[] { Text("Shop Gold"), Text("Shop Item 2 Qty") });
			Assert.Equal(new[] { 9999, 0 }, new[] { Pref("Gold"), Pref("Item2") });
			Do("wait 1.2");
			Assert.Equal(Color.white, Tint("Shop Gold"));
		}

		[Fact]
		public void SensitivityCyclesNormalHighLowAndEachStepIsSaved()
		{
			NewPlayer();
			Do("click GameController OpenSettings");
			// A new profile already has sensitivity 1, normal, before any click.
			Assert.Equal(1f, ZPlayerPrefs.GetFloat("Sensitivity"));
			// Three clicks go to high 1.3, then low 0.7, then back to normal 1. Each step is
			// written to the prefs as soon as it is clicked.
			foreach (var step in new[] { ("HIGH", 1.3f), ("LOW", 0.7f), ("NORMAL", 1f) })
			{
				Do("click GameController ChangeJoySensitivity");
				Assert.Equal("SENSITIVITY: " + step.Item1, Text("Sensitivity"));
				Assert.Equal(step.Item2, ZPlayerPrefs.GetFloat("Sensitivity"));
			}
		}

		[Fact]
		public void AnAdIsShownOnlyAfterTwoExitsAndAtMostEvery120Seconds()
		{
			NewPlayer();
			Do("wait 121");
			// Even after 121 s, the first exit shows no ad. The second exit shows one.
			Assert.DoesNotContain("[ads]", Leave());
			Assert.Contains("[ads] an ad was shown", Leave());
			// The two exits straight after that ad show none. After a further 110 s, the next exit
			// shows one again.
			Assert.DoesNotContain("[ads]", Leave());
			Assert.DoesNotContain("[ads]", Leave());
			Do("wait 110");
			Assert.Contains("[ads] an ad was shown", Leave());
		}

		/// <summary>
		/// Starts level 1 and quits it, then returns the text from both steps.
		/// </summary>
		static string Leave() { return StartLevel(1) + Do("click GameController QuitLevel", "wait 1"); }

		[Fact]
		public void RefusedAchievementReportsClearTheirFlagAndAreRetriedOnlyOnTheNextRun()
		{
			// With three levels at three stars and level 10 at one star, the first leave reports
			// achievements 1 and 4, both refused, and does not report 2.
			NewPlayer("Level 1=3", "Level 2=3", "Level 3=3", "Level 10=1");
			string first = Leave();
			Assert.Contains("[play games] achievement ACHIEVEMENT_1_ID refused", first);
			Assert.Contains("[play games] achievement ACHIEVEMENT_4_ID refused", first);
			Assert.DoesNotContain("ACHIEVEMENT_2_ID", first);
			// A refused report leaves its a1 or a4 flag at 0. The same run does not report it
			// again, and only a Restart brings another attempt.
			Assert.Equal(new[] { 0, 0 }, new[] { Pref("a1"), Pref("a4") });
			Assert.DoesNotContain("[play games] achievement", Leave());
			Restart();
			Assert.Contains("[play games] achievement ACHIEVEMENT_1_ID refused", Leave());
		}

		// ---- faults that must stay fixed ----

		[Fact]
		public void CheckAchievementsStoresTheHensCount()
		{
			NewPlayer();
			StartLevel(1);
			Do("click GameController HittedHenCount", "click GameController HittedHenCount", "click GameController HittedHenCount");
			Assert.Equal(0, Pref("Hens"));
			Do("click GameController QuitLevel", "wait 1");
			// Three hens are counted during the level, but Hens is saved only when the level is
			// left.
			Assert.Equal(3, Pref("Hens"));
		}

		[Fact]
		public void AFrozenLumberjacksLogThawsAfterSevenSeconds()
		{
			NewPlayer("Level 6=0", "Item2=1");
			StartLevel(6);
			float rest = At("Log").y;
			// The log is first thrown more than 3 m, and then item 2 freezes it in the air.
			Assert.True(Until(() => Up("Log") && At("Log").y > rest + 3f, 5f));
			Do("click GameController UseItem 2");
			Rigidbody log = Obj("Log").GetComponent<Rigidbody>();
			// When frozen, the log is kinematic and its Freeze particles play. At 6.8 s it still
			// hangs at the same height, and by 7.2 s it is released and moves within half a
			// second.
			Assert.True(log.isKinematic && Obj("Log").transform.Find("Freeze").GetComponent<ParticleSystem>().isPlaying);
			float held = At("Log").y;
			Do("wait 6.8");
			Assert.True(log.isKinematic);
			Assert.Equal(held, At("Log").y);
			Do("wait 0.4");
			Assert.False(log.isKinematic);
			Assert.True(Until(() => At("Log").y != held, 0.5f));
		}

		[Fact]
		public void ATriggeredMoverRunsItsOneShotLegAndStops()
		{
			NewPlayer("Level 2=0");
			StartLevel(2);
			float rest = At("Lift").y;
			// A full-draw shot 30 degrees left triggers the lift, which rises more than 3 m within
			// 2.5 s. Ten seconds later it rests within 0.6 m of its start, and 5 s after that it
			// is still there.
			Turn(-100, 0, 2);
			Do("press Fire1", "wait 0.5", "release Fire1");
			Assert.True(Until(() => At("Lift").y > rest + 3f, 2.5f));
			Do("wait 10");
			Assert.InRange(At("Lift").y, rest, rest + 0.6f);
			Do("wait 5");
			Assert.InRange(At("Lift").y, rest, rest + 0.6f);
		}

		[Fact]
		public void ABoomTargetRestsAtItsStartBetweenLaunchesAndATriggerAfterAFreezeRunsALaunch()
		{
			NewPlayer("Level 3=0", "Item2=1");
			StartLevel(3);
			float rest = At("Boom Target").y;
			Turn(100, 0, 2);
			Do("press Fire1", "wait 0.5", "release Fire1");
			// A launch lifts the target more than 1 m. Four seconds later it is back at exactly
			// its start height and kinematic, and a second trigger launches it again.
			Assert.True(Until(() => At("Boom Target").y > rest + 1f, 2f));
			Do("wait 4");
			Assert.Equal(rest, At("Boom Target").y);
			Assert.True(Obj("Boom Target").GetComponent<Rigidbody>().isKinematic);
			Do("press Fire1", "wait 0.5", "release Fire1");
			Assert.True(Until(() => At("Boom Target").y > rest + 1f, 2f));
			// Frozen in flight, it thaws and falls where it was; the next trigger still runs a launch back to the start.
			Do("click GameController UseItem 2", "wait 8.5");
			Assert.NotEqual(rest, At("Boom Target").y);
			Do("press Fire1", "wait 0.5", "release Fire1");
			// Within 4.5 s of the next trigger, the target is back at its start height and
			// kinematic.
			Assert.True(Until(() => At("Boom Target").y == rest && Obj("Boom Target").GetComponent<Rigidbody>().isKinematic, 4.5f));
		}

		[Fact]
		public void AFlyingFishLeapsAsHighEachTime()
		{
			NewPlayer("Level 5=0");
			StartLevel(5);
			// Records the highest y of each of two leaps, sampling every 0.05 s while the fish is
			// up. The two tops must agree within 0.05 m.
			float[] tops = new float[2];
			for (int leap = 0; leap < 2; leap++)
			{
				Assert.True(Until(() => Up("Flying Fish"), 4f));
				while (Up("Flying Fish")) { tops[leap] = Mathf.Max(tops[leap], At("Flying Fish").y); Do("wait 0.05"); }
			}
			Assert.InRange(tops[1], tops[0] - 0.05f, tops[0] + 0.05f);
		}

		[Fact]
		public void ATriggeredLumberjackThrowsOnlyOnATriggerAndAgainAfterARestart()
		{
			NewPlayer("Level 6=0");
			StartLevel(6);
			float rest = At("Log").y;
			LumberATarget thrower = Obj("Log").GetComponent<LumberATarget>();
			// The log is set to wait for a trigger. After each restart and 4 s it has not been
			// thrown, and Trigger then throws it more than 3 m within 2 s, both times.
			thrower.hasTrigger = true;
			for (int run = 0; run < 2; run++)
			{
				Do("click GameController RestartLevel", "wait 4");
				Assert.False(Up("Log"));
				thrower.Trigger();
				Assert.True(Until(() => Up("Log") && At("Log").y > rest + 3f, 2f));
			}
		}
	}
}
