using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace LordeNor.Example
{
	/// <summary>
	/// The start: plays Unity's part for the game's scripts. With no argument it loads the first
	/// scene, which restores the settings, signs in and loads the next scene; when the splash screen
	/// says it is ready the player taps once and the next scene activates, and the run goes on there
	/// for a few seconds. With a scene name it starts in that scene as pressing Play on it in the
	/// editor does; in a level it plays an offline match against a bot up to the game over panel.
	/// The game's log (Debug.Log) goes to standard output.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			ExampleSettings settings = ExampleSettings.FromEnvironment();
			Say("data folder " + Application.persistentDataPath);
			GameScenes.RegisterAll();

			if (args.Length == 0)
			{
				return RunFromFirstScene(settings);
			}
			string scene = args[0];
			if (scene != GameScenes.Splash && scene != GameScenes.MainMenu && scene != GameScenes.IntroTraining && !GameScenes.IsLevel(scene))
			{
				Say("unknown scene " + scene + "; scenes: " + GameScenes.Splash + ", " + GameScenes.MainMenu + ", "
					+ GameScenes.IntroTraining + ", " + GameScenes.LevelOlympus);
				return 2;
			}
			if (GameScenes.IsLevel(scene))
			{
				return PlayOfflineMatch(scene, settings);
			}
			if (scene == GameScenes.Splash)
			{
				return RunFromFirstScene(settings);
			}
			GameScenes.PlayFrom(scene);
			Host.StepSeconds(settings.RunSeconds);
			Say("ran " + settings.RunSeconds + " s in " + SplashScene.ActiveScene);
			return 0;
		}

		static int RunFromFirstScene(ExampleSettings settings)
		{
			GameScenes.PlayFrom(GameScenes.Splash);
			if (!StepUntil(SplashScene.IsReadyForTap, settings))
			{
				Say("the splash screen never became ready");
				return 1;
			}
			Say("splash ready, tapping to continue");
			SplashScene.TapToContinue();
			if (!StepUntil(() => SplashScene.ActiveScene != GameScenes.Splash, settings))
			{
				Say("the next scene never activated");
				return 1;
			}
			Say("scene " + SplashScene.ActiveScene + " active");
			Host.StepSeconds(settings.RunSeconds);
			Say("ran " + settings.RunSeconds + " s in " + SplashScene.ActiveScene);
			return 0;
		}

		static int PlayOfflineMatch(string level, ExampleSettings settings)
		{
			// What the main menu would set before loading a level for an offline match.
			GameController.isOnlineMultiplayer = false;
			GameController.NumAIPlayersOnSinglePlayer = settings.AIPlayers;
			GameScenes.PlayFrom(level);

			if (!StepUntil(LevelOlympusScene.IsSelectionShown, settings))
			{
				Say("the character selection never showed");
				return 1;
			}
			if (!LevelOlympusScene.ChooseFighterAndPlay(settings.Fighter))
			{
				Say("cannot choose " + settings.Fighter + "; playing the preselected fighter");
				LevelOlympusScene.Pane.playButton.onClick.Invoke();
			}
			Say("pressed Play with " + GameController.localPlayer.GetSelectedCharacterName());

			if (!StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, settings))
			{
				Say("the match never started");
				return 1;
			}
			Say("match started");
			MatchPlayer player = new MatchPlayer(LevelOlympusScene.FloorWidth / 2f);
			if (!player.PlayUntil(LevelOlympusScene.IsGameOverShown, Frames(settings.TimeoutSeconds)))
			{
				Say("the game over panel never showed");
				return 1;
			}
			Say("game over panel shown");
			Host.StepSeconds(settings.RunSeconds);
			GameOverPanel panel = UnityEngine.Object.FindObjectOfType<GameOverPanel>();
			foreach (LordeNorPlayerUI row in panel.GameStatsPanel.GetComponentsInChildren<LordeNorPlayerUI>())
			{
				Say("result " + row.gameObject.name + ": " + row.totalScore.text + " points, place " + row.PlayerGamePlacement.text);
			}
			Say("earned " + panel.XPEarned.text + " XP and " + panel.CreditEarned.text + " credits");
			return 0;
		}

		static bool StepUntil(Func<bool> done, ExampleSettings settings)
		{
			return Host.StepUntil(done, Frames(settings.TimeoutSeconds));
		}

		static int Frames(float seconds)
		{
			return Mathf.CeilToInt(seconds / Host.FrameDeltaTime);
		}

		static void Say(string message)
		{
			Console.Out.WriteLine("[Example] " + message);
		}
	}
}
