using System;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>
	/// Jobs M3 (spawn and respawn) and the rules an offline match rests on: touch control of the
	/// local fighter, scoring and placement, the countdown and clock, the HUD health bar and the
	/// result rows of the game over panel.
	/// </summary>
	public class MatchRulesTests
	{
		/// <summary>Starts in the level with `bots` bots, picks Atlas and plays on to InGame.</summary>
		internal static void StartMatch(int bots)
		{
			GameController.isOnlineMultiplayer = false;
			GameController.NumAIPlayersOnSinglePlayer = bots;
			GameScenes.PlayFrom(GameScenes.LevelOlympus);
			TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");
			Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
			TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 10f, "the match to start");
		}

		internal static LordeNorPlayer Player(string name)
		{
			return GameController.players.Values.First(p => p.UserAccount_NetworkName == name);
		}

		/// <summary>
		/// Holds the stick left, so the local fighter runs off the floor's left edge, until `done`
		/// holds (at most 8 s); `whileFalling` runs once, when it has dropped below the floor.
		/// </summary>
		internal static void RunOffTheLeftEdge(Func<bool> done, Action whileFalling = null)
		{
			LordeNorPlayer me = GameController.localPlayer;
			UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
			stick.StandInMove(new Vector2(-1f, 0f));
			TestGame.StepUntil(() =>
			{
				if (whileFalling != null && me.isAlive && me.gameCharacter.transform.position.y < -10f)
				{
					whileFalling();
					whileFalling = null;
				}
				return done();
			}, 8f, "the fighter to run off the edge");
			stick.StandInRelease();
		}

		/// <summary>Holds the primary button past the charge time, lets go, and returns whether the
		/// fighter's next step also saw a tap.</summary>
		static bool ChargedReleaseAlsoTaps(LordeNorPlayer me)
		{
			UltimateButton primary = UltimateButton.GetUltimateButton("PrimaryButton");
			LordeNorPlayerMachine machine = me.gameCharacter.GetComponent<LordeNorPlayerMachine>();
			primary.StandInPress();
			Host.StepSeconds(0.5f);
			primary.StandInRelease();
			uint step = machine.currentInput.inputCount;
			Assert.True(Host.StepUntil(() => machine.currentInput.inputCount != step, 10));
			return machine.currentInput.IsPrimaryTapped;
		}

		// M3 (and a bot per NumAIPlayersOnSinglePlayer): each player's fighter appears at the spawn
		// point of its number (1 and 2 on the side platforms, 3 and 4 on the floor) with its name
		// tag over it, the camera follows every fighter, and once the match runs the stick moves
		// the local fighter.
		[Fact]
		public void M3_FightersSpawnAtTheirPointsWithNameTagCameraAndControl()
		{
			using (new TestGame())
			{
				StartMatch(3);
				Assert.Equal(4, GameController.players.Count);
				LordeNorPlayer me = GameController.localPlayer;
				Assert.Equal(0, me.PlayerNum);
				Assert.False(me.isAIController);
				ProCamera2D camera = ProCamera2D.Instance;
				Assert.Equal(4, camera.CameraTargets.Count);
				foreach (LordeNorPlayer p in GameController.players.Values)
				{
					if (p != me)
					{
						Assert.Equal("AI-" + p.PlayerNum, p.UserAccount_NetworkName);
						Assert.True(p.isAIController);
					}
					LordeNorGameCharacter fighter = p.gameCharacterScript;
					Assert.True(p.isAlive && p.ControlEnabled && fighter.gameObject.activeInHierarchy);
					Assert.Equal(GameController.Instance.spawnLocations[p.PlayerNum].transform.position.x, fighter.transform.position.x, 1);
					Assert.Equal(new[] { "PlatformLeft", "PlatformRight", "MainFloor", "MainFloor" }[p.PlayerNum], fighter.playerMachine.controller.currentGround.transform.name);
					Assert.Equal(LayerMask.NameToLayer("Player" + (p.PlayerNum + 1)), fighter.gameObject.layer);
					Assert.Equal(p.UserAccount_NetworkName, fighter.PlayerNameIndicator.text);
					Assert.True(fighter.AbovePlayerInfoCanvas.activeInHierarchy);
					Assert.Same(GameController.CanvasRuntimeAdditions.transform, fighter.AbovePlayerInfoCanvas.transform.parent);
					Assert.True(fighter.AbovePlayerInfoCanvas.transform.position.y > fighter.transform.position.y);
					Assert.Equal(p == me ? Color.white : Color.green, fighter.PlayerNameArrow.color);
					Assert.NotNull(camera.GetCameraTarget(fighter.transform));
				}

				float x = me.gameCharacter.transform.position.x;
				UltimateJoystick.GetJoystick("LeftDPad").StandInMove(new Vector2(1f, 0f));
				Host.StepSeconds(0.5f);
				Assert.True(me.gameCharacter.transform.position.x > x + 5f, "the stick did not move the fighter");
			}
		}

		// M3: a fighter that leaves the level's bounds is knocked out and comes back at the spawn
		// point farthest from the fighters still alive, with its tag and camera target.
		[Fact]
		public void M3_RespawnAtTheSpawnPointFarthestFromTheOthers()
		{
			using (new TestGame())
			{
				StartMatch(1);
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorPlayer bot = Player("AI-1");
				// The bot stays where it spawned, alive, instead of chasing the player off the edge.
				bot.AIBehaviorTree.DisableBehavior();
				GameController controller = GameController.Instance;
				Rect bounds = new Rect(controller.boundsTopLeft, new Vector2(controller.boundsWidth, controller.boundsHeight));
				RunOffTheLeftEdge(() => !me.isAlive);
				Assert.False(bounds.Contains(me.gameCharacter.transform.position));

				TestGame.StepUntil(() => me.isAlive, controller.GAMERESPAWNTIME + 2f, "the respawn");
				GameObject farthest = controller.spawnLocations
					.OrderByDescending(s => Vector2.Distance(s.transform.position, bot.gameCharacter.transform.position)).First();
				Assert.Equal(farthest.transform.position.x, me.gameCharacter.transform.position.x, 1);
				Assert.Equal(1, ProCamera2D.Instance.CameraTargets.Count(t => t.TargetTransform == me.gameCharacter.transform));
				Assert.Same(GameController.CanvasRuntimeAdditions.transform, me.gameCharacterScript.AbovePlayerInfoCanvas.transform.parent);
				Assert.Equal(me.UserAccount_NetworkName, me.gameCharacterScript.PlayerNameIndicator.text);
			}
		}

		// M3 control: the one set of touch controls drives the local fighter alone and once: a
		// charged release is not also a tap, and while the local fighter is out the controls reach
		// nobody, even when a bot comes back meanwhile.
		[Fact]
		public void M3_TouchControlsDriveOnlyTheLocalFighterOnce()
		{
			using (new TestGame())
			{
				StartMatch(1);
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorPlayer bot = Player("AI-1");
				Assert.False(ChargedReleaseAlsoTaps(me));

				// The bot is thrown out of the level, then the player runs out too.
				bot.gameCharacterScript.playerMachine.controller.SetInitialPosition(new Vector2(-400f, 0f));
				TestGame.StepUntil(() => !bot.isAlive, 2f, "the bot's KO");
				RunOffTheLeftEdge(() => !me.isAlive);
				TestGame.StepUntil(() => bot.isAlive, GameController.Instance.GAMERESPAWNTIME + 2f, "the bot's respawn");
				Assert.False(me.isAlive);
				UltimateButton.GetUltimateButton("PrimaryButton").StandInTap();
				UltimateButton.GetUltimateButton("JumpButton").StandInTap();

				TestGame.StepUntil(() => me.isAlive, GameController.Instance.GAMERESPAWNTIME + 2f, "the player's respawn");
				Host.StepSeconds(1f);
				Assert.False(ChargedReleaseAlsoTaps(me));
			}
		}

		/// <summary>Totals follow the points of the classic mode, and placements rank the totals
		/// densely (equal totals share a place, the next total takes the next place).</summary>
		static void AssertScoresAndPlacements()
		{
			List<int> totals = GameController.players.Values.Select(p => p.GetTotalScore()).Distinct().OrderByDescending(t => t).ToList();
			foreach (LordeNorPlayer p in GameController.players.Values)
			{
				Assert.Equal(p.GetNumberOfKOs() * GlobalParameters.GameModeClassic_PointsKO
					+ p.GetDeathsFromOtherPlayer() * GlobalParameters.GameModeClassic_PointsDeathByOther
					+ p.GetDeathsFromSelf() * GlobalParameters.GameModeClassic_PointsDeathBySelf, p.GetTotalScore());
				Assert.Equal(totals.IndexOf(p.GetTotalScore()) + 1, p.PlacementInCurrentGame);
			}
		}

		// M4's rules: a KO counts for the last fighter that hit the one knocked out, unless that one
		// got back in control (ran) since, when it is a self KO; placements rank the totals, ties
		// sharing a place.
		[Fact]
		public void M4_Rule_KOGoesToTheLastAttackerElseCountsAsSelfAndTiesSharePlaces()
		{
			using (new TestGame())
			{
				StartMatch(2);
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorPlayer bot1 = Player("AI-1");
				LordeNorPlayer bot2 = Player("AI-2");

				// Hit while standing, then it runs off by itself: a self KO; the bots tie on 0.
				me.gameCharacterScript.TakeDamage(10f, bot1);
				RunOffTheLeftEdge(() => !me.isAlive);
				Assert.Equal(1, me.GetDeathsFromSelf());
				Assert.Equal(0, me.GetDeathsFromOtherPlayer());
				Assert.Equal(0, bot1.GetNumberOfKOs());
				Assert.Equal(1, bot1.PlacementInCurrentGame);
				Assert.Equal(1, bot2.PlacementInCurrentGame);
				Assert.Equal(2, me.PlacementInCurrentGame);
				AssertScoresAndPlacements();

				// Hit while falling out: the KO is AI-1's.
				TestGame.StepUntil(() => me.isAlive, GameController.Instance.GAMERESPAWNTIME + 2f, "the respawn");
				Host.StepSeconds(1f);
				RunOffTheLeftEdge(() => !me.isAlive, () => me.gameCharacterScript.TakeDamage(10f, bot1));
				Assert.Equal(1, me.GetDeathsFromSelf());
				Assert.Equal(1, me.GetDeathsFromOtherPlayer());
				Assert.Equal(1, bot1.GetNumberOfKOs());
				Assert.Equal(1, bot1.PlacementInCurrentGame);
				AssertScoresAndPlacements();
			}
		}

		// M1's countdown: after Play the fighters stand on the stage but do not move for the
		// countdown; then control comes on and the clock shows the time left of the match.
		[Fact]
		public void M1_Rule_FightersWaitOutTheCountdownThenTheClockCountsDown()
		{
			using (new TestGame())
			{
				GameController.isOnlineMultiplayer = false;
				GameController.NumAIPlayersOnSinglePlayer = 1;
				GameScenes.PlayFrom(GameScenes.LevelOlympus);
				TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");
				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
				GameController controller = GameController.Instance;
				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.PreGameCountdown, 3f, "the countdown");
				float countdownAt = Time.time;
				Assert.False(controller.GameStartValueText.gameObject.activeSelf);
				Assert.False(LevelOlympusScene.Pane.gameObject.activeInHierarchy);

				LordeNorPlayer me = GameController.localPlayer;
				Host.StepSeconds(1f);
				Assert.True(controller.GameCountDownAnimator.GetBool("StartCountdown"));
				foreach (LordeNorPlayer p in GameController.players.Values)
				{
					Assert.True(p.isAlive && p.gameCharacter.activeInHierarchy);
					Assert.False(p.ControlEnabled);
					// Nobody has scored yet: all share first place.
					Assert.Equal(1, p.PlacementInCurrentGame);
				}
				float x = me.gameCharacter.transform.position.x;
				UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
				stick.StandInMove(new Vector2(1f, 0f));
				Host.StepSeconds(0.5f);
				Assert.Equal(x, me.gameCharacter.transform.position.x, 1);
				stick.StandInRelease();

				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 5f, "the match to start");
				Assert.InRange(Time.time - countdownAt, 3.5f, 4.6f);
				Assert.True(me.ControlEnabled);
				Host.Step(1);
				Assert.Equal("00", controller.GameEndCountMinutes.text);
				Assert.Equal(((int)LevelOlympusScene.MatchSeconds - 1).ToString("00"), controller.GameEndCountSeconds.text);
				Host.StepSeconds(10f);
				Assert.Equal(((int)LevelOlympusScene.MatchSeconds - 11).ToString("00"), controller.GameEndCountSeconds.text);
			}
		}

		// M4's HUD: the health bar runs from full down to the health left after a hit, and a
		// fighter that comes back starts full again, so its next hit shows the same way. A hit
		// landing while the bar still runs takes it on down from where it is.
		[Fact]
		public void M4_Rule_HealthBarFallsFromFullOnAHitAndIsFullAgainAfterARespawn()
		{
			using (new TestGame())
			{
				StartMatch(1);
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorPlayerUI hud = GameController.Instance.playerUIContainer.GetComponentsInChildren<LordeNorPlayerUI>().First(u => u.player == me);
				for (int life = 0; life < 2; life++)
				{
					Assert.Equal(1f, hud.healthSlider.fillAmount);
					me.gameCharacterScript.TakeDamage(50f, null);
					Host.Step(1);
					Assert.True(hud.DamageAnimator.GetBool("IsTakingDamage"));
					for (int i = 0; i < 40; i++)
					{
						Assert.InRange(hud.healthSlider.fillAmount, 0.9f, 1f);
						Host.Step(1);
					}
					Assert.Equal(0.9f, hud.healthSlider.fillAmount, 3);

					RunOffTheLeftEdge(() => !me.isAlive);
					TestGame.StepUntil(() => me.isAlive, GameController.Instance.GAMERESPAWNTIME + 2f, "the respawn");
					Host.Step(2);
				}

				me.gameCharacterScript.TakeDamage(50f, null);
				Host.Step(5);
				for (int i = 0; i < 40; i++)
				{
					float shown = hud.healthSlider.fillAmount;
					if (i == 0)
						me.gameCharacterScript.TakeDamage(50f, null);
					Host.Step(1);
					Assert.InRange(hud.healthSlider.fillAmount, 0.8f, shown);
				}
				Assert.Equal(0.8f, hud.healthSlider.fillAmount, 3);
				Assert.False(hud.DamageAnimator.GetBool("IsTakingDamage"));
			}
		}

		// M5's result rows: one row per player in order of placement, each with the player's points,
		// place and its eliminations, times eliminated and self-destructs.
		[Fact]
		public void M5_Rule_ResultRowsFollowThePlacesAndShowEachPlayersCounts()
		{
			using (new TestGame())
			{
				StartMatch(1);
				LordeNorPlayer me = GameController.localPlayer;
				RunOffTheLeftEdge(() => !me.isAlive, () => me.gameCharacterScript.TakeDamage(10f, Player("AI-1")));
				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.PostGame, LevelOlympusScene.MatchSeconds + 1f, "the end of the match");
				Dictionary<string, LordeNorPlayer> players = GameController.players.Values.ToDictionary(p => p.UserAccount_NetworkName);
				TestGame.StepUntil(LevelOlympusScene.IsGameOverShown, 10f, "the game over panel");

				GameOverPanel panel = UnityEngine.Object.FindObjectOfType<GameOverPanel>();
				List<LordeNorPlayerUI> rows = panel.GameStatsPanel.GetComponentsInChildren<LordeNorPlayerUI>().ToList();
				Assert.Equal(2, rows.Count);
				int lastPlace = 0;
				foreach (LordeNorPlayerUI row in rows)
				{
					LordeNorPlayer p = players[row.name];
					Assert.True(p.PlacementInCurrentGame >= lastPlace, "rows out of placement order");
					lastPlace = p.PlacementInCurrentGame;
					Assert.Equal(p.GetTotalScore().ToString(), row.totalScore.text);
					Assert.Equal(p.PlacementInCurrentGame.ToString(), row.PlayerGamePlacement.text);
					List<string> cells = row.ScoreDetailsList.GetComponentsInChildren<PlayerPostGameExperienceCellView>().Select(c => c.ValueText.text).ToList();
					Assert.Equal(new[] { p.GetNumberOfKOs().ToString(), p.GetDeathsFromOtherPlayer().ToString(), p.GetDeathsFromSelf().ToString() }, cells);
				}
				Assert.True(players["AI-1"].GetNumberOfKOs() >= 1 && me.GetDeathsFromOtherPlayer() >= 1);
			}
		}
	}
}
