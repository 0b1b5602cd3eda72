using System.Collections.Generic;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>An offline match in the example's level scene (jobs M1, M2, M5).</summary>
	public class MatchTests
	{
		/// <summary>Starts in the level as pressing Play on it does, with `bots` bots (as the main
		/// menu would set), up to the character selection pane.</summary>
		static void StartInLevel(int bots)
		{
			GameController.isOnlineMultiplayer = false;
			GameController.NumAIPlayersOnSinglePlayer = bots;
			GameScenes.PlayFrom(GameScenes.LevelOlympus);
			TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");
		}

		/// <summary>Plays with the touch controls until the game over panel shows, noting each state
		/// of the match and the time it began.</summary>
		static List<KeyValuePair<GameController.GameControllerState, float>> PlayToGameOver()
		{
			List<KeyValuePair<GameController.GameControllerState, float>> states = new List<KeyValuePair<GameController.GameControllerState, float>>();
			MatchPlayer player = new MatchPlayer(LevelOlympusScene.FloorWidth / 2f);
			bool shown = player.PlayUntil(() =>
			{
				GameController.GameControllerState state = GameController.gameControllerState;
				if (states.Count == 0 || states[states.Count - 1].Key != state)
				{
					states.Add(new KeyValuePair<GameController.GameControllerState, float>(state, Time.time));
				}
				return LevelOlympusScene.IsGameOverShown();
			}, TestGame.Frames(LevelOlympusScene.MatchSeconds + 30f));
			Assert.True(shown, "the game over panel never showed");
			return states;
		}

		// M1: the match waits for the player's choice, pools, counts down, runs for the match time
		// and ends in PostGame with a result row per player on the game over panel.
		[Fact]
		public void M1_OfflineMatchAgainstABotReachesPostGameWithAResult()
		{
			using (new TestGame())
			{
				StartInLevel(1);
				Assert.Equal(2, GameController.players.Count);
				Assert.True(GameController.localPlayer.isLocalPlayerForSinglePlayer);

				// Offline, the match waits until every player has chosen.
				Host.Step(TestGame.Frames(3f));
				Assert.Equal(GameController.GameControllerState.PreGame, GameController.gameControllerState);

				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
				List<KeyValuePair<GameController.GameControllerState, float>> states = PlayToGameOver();

				List<GameController.GameControllerState> order = states.ConvertAll(s => s.Key);
				Assert.Equal(new[]
				{
					GameController.GameControllerState.PreGamePoolNeededObjects,
					GameController.GameControllerState.PreGameCountdown,
					GameController.GameControllerState.InGame,
					GameController.GameControllerState.PostGame,
				}, order);
				// The state loop ticks once a second, so each step may come up to a second late.
				float inGame = states[3].Value - states[2].Value;
				Assert.InRange(inGame, LevelOlympusScene.MatchSeconds - 0.1f, LevelOlympusScene.MatchSeconds + 1.1f);

				// The result: one row per player, back to normal speed, the match torn down.
				GameOverPanel panel = Object.FindObjectOfType<GameOverPanel>();
				List<string> rows = new List<string>();
				foreach (LordeNorPlayerUI row in panel.GameStatsPanel.GetComponentsInChildren<LordeNorPlayerUI>())
				{
					rows.Add(row.gameObject.name);
				}
				rows.Sort();
				Assert.Equal(new[] { "AI-1", LordeNorUserAccount.Instance.GetPlayerUsername() }, rows);
				Assert.Equal(1f, Time.timeScale);
				Assert.Empty(GameController.players);
				Assert.Null(GameController.Instance);
			}
		}

		// M2: the player picks another fighter in the pane and presses Play; that fighter spawns.
		[Fact]
		public void M2_ChosenFighterSpawnsAfterPlay()
		{
			using (new TestGame())
			{
				StartInLevel(1);
				Assert.Equal("Atlas", GameController.localPlayer.GetSelectedCharacterName());
				// A locked fighter's toggle cannot be tapped.
				Assert.False(LevelOlympusScene.ChooseFighterAndPlay("Kratos"));

				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Prometheus"));
				Assert.Equal("Prometheus", GameController.localPlayer.GetSelectedCharacterName());
				Assert.False(LevelOlympusScene.Pane.playButton.interactable);
				Assert.True(GameController.localPlayer.isAlive);
				Assert.Equal("Prometheus", GameController.localPlayer.gameCharacterScript.GameCharacterName);

				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 10f, "the match to start");
				Assert.True(GameController.localPlayer.ControlEnabled);
				Assert.False(LevelOlympusScene.Pane.gameObject.activeInHierarchy);
			}
		}

		// M4 (and M3's KO and respawn): the player runs off the floor's edge and falls out of the
		// level. The KO is counted, the points and placements change, the HUD shows them for every
		// player, and the fighter comes back after the respawn time.
		[Fact]
		public void M4_KnockOutIsScoredRankedAndShown()
		{
			using (new TestGame())
			{
				StartInLevel(1);
				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 10f, "the match to start");
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorPlayer bot = null;
				foreach (LordeNorPlayer p in GameController.players.Values)
				{
					if (p != me)
					{
						bot = p;
					}
				}

				UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
				stick.StandInMove(new Vector2(-1f, 0f));
				TestGame.StepUntil(() => !me.isAlive, 8f, "the player to fall out of the level");
				stick.StandInRelease();
				float knockedOutAt = Time.time;

				Assert.Equal(1, me.GetDeathsFromSelf() + me.GetDeathsFromOtherPlayer());
				Assert.Equal(me.GetDeathsFromSelf() * GlobalParameters.GameModeClassic_PointsDeathBySelf
					+ me.GetDeathsFromOtherPlayer() * GlobalParameters.GameModeClassic_PointsDeathByOther, me.GetTotalScore());
				Assert.Equal(bot.GetNumberOfKOs() * GlobalParameters.GameModeClassic_PointsKO, bot.GetTotalScore());
				Assert.Equal(2, me.PlacementInCurrentGame);
				Assert.Equal(1, bot.PlacementInCurrentGame);

				// The HUD panel of each player shows its points and place.
				Host.Step(2);
				foreach (LordeNorPlayerUI panel in GameController.Instance.playerUIContainer.GetComponentsInChildren<LordeNorPlayerUI>())
				{
					Assert.Equal(panel.player.GetTotalScore().ToString(), panel.totalScore.text);
					Assert.Equal(panel.player.PlacementInCurrentGame.ToString(), panel.PlayerGamePlacement.text);
				}

				TestGame.StepUntil(() => me.isAlive, GameController.Instance.GAMERESPAWNTIME + 3f, "the respawn");
				Assert.True(Time.time - knockedOutAt >= GameController.Instance.GAMERESPAWNTIME);
				Assert.True(me.gameCharacter.activeSelf);
				Assert.True(me.ControlEnabled);
			}
		}

		// M5: at the end the game over cloud script is called for the signed-in player, and the
		// panel shows the XP and credits it earned; Main menu leaves for the menu scene.
		[Fact]
		public void M5_GameOverSendsTheResultAndShowsTheRewards()
		{
			using (new TestGame())
			{
				StartInLevel(1);
				// Started in the level, the player signed in first, as the splash screen would have.
				LordeNorUserAccount account = LordeNorUserAccount.Instance;
				Assert.True(account.IsAuthenticated());
				long xpBefore = account.GetPlayerExperienceValue();
				long creditsBefore = account.GetPlayerCreditValue();

				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
				PlayToGameOver();
				Host.Step(10);

				Assert.Equal(1, account.Get_Leaderboard_GamesPlayed());
				Assert.True(account.GetPlayerExperienceValue() >= xpBefore + 20);
				Assert.True(account.GetPlayerCreditValue() >= creditsBefore + 5);
				GameOverPanel panel = Object.FindObjectOfType<GameOverPanel>();
				Assert.Equal("+" + (account.GetPlayerExperienceValue() - xpBefore), panel.XPEarned.text);
				Assert.Equal("+" + (account.GetPlayerCreditValue() - creditsBefore), panel.CreditEarned.text);
				Assert.Equal((account.GetPlayerLevelValue() + 1).ToString(), panel.NextLevelNumber.text);
				Assert.Equal(3, panel.PlayerOverviewContainer.transform.childCount);

				panel.MainMenuPressed();
				TestGame.StepUntil(() => TestGame.ActiveScene == GameScenes.MainMenu, 2f, "the main menu");
				Host.Step(2);
				// Nothing of the match is left over in the menu.
				Assert.Empty(Object.FindObjectsOfType<LordeNorNetworkIdentity>());
			}
		}

		// M5: Play again starts a new match in the level; its end is sent and shown like the first,
		// and only the panel on screen hears about the result.
		[Fact]
		public void M5_PlayAgainPlaysASecondMatch()
		{
			using (new TestGame())
			{
				StartInLevel(1);
				LordeNorUserAccount account = LordeNorUserAccount.Instance;
				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
				// A fall in the first match, so the lifetime counts differ from the second match's.
				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 10f, "the match to start");
				MatchRulesTests.RunOffTheLeftEdge(() => !GameController.localPlayer.isAlive);
				PlayToGameOver();
				Object.FindObjectOfType<GameOverPanel>().PlayAgainPressed();

				TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane again");
				Assert.Equal(2, GameController.players.Count);
				Assert.Equal(2, Object.FindObjectsOfType<LordeNorPlayer>().Length);
				Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Prometheus"));
				PlayToGameOver();
				Host.Step(10);

				Assert.Equal(2, account.Get_Leaderboard_GamesPlayed());
				GameOverPanel panel = Object.FindObjectOfType<GameOverPanel>();
				Assert.StartsWith("+", panel.XPEarned.text);
				// Each row's average is the player's count over both games.
				long[] totals = { account.Get_Leaderboard_Eliminations(), account.Get_Leaderboard_BeingEliminated(), account.Get_Leaderboard_SelfDestruct() };
				Assert.True(totals[0] + totals[1] + totals[2] > 0);
				Assert.Equal(System.Array.ConvertAll(totals, t => (t / 2f).ToString("0.##")),
					System.Array.ConvertAll(panel.PlayerOverviewContainer.GetComponentsInChildren<PlayerPostGameExperienceCellView>(true), c => c.AverageText.text));
				foreach (GameOverUpdateObserver observer in account.gameOverObservers)
				{
					Assert.True((observer as GameOverPanel) == panel, "a panel of an earlier match is still told about results");
				}
			}
		}
	}
}
