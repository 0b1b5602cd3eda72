using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using GooglePlayGames.Relay;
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
	/// "online" plays one phone of an online match, "relay" runs only the real-time relay.
	/// The game's log (Debug.Log) goes to standard output.
	/// </summary>
	public static class Program
	{
		// Online, frames keep to the wall clock (60 a second, as on a phone): the peers compare
		// clocks and the host's waits are timed.
		static Stopwatch wallClock;
		static long pacedFrames;

		public static int Main(string[] args)
		{
			if (args.Length > 0 && args[0] == "relay")
			{
				return RunRelay();
			}
			ExampleSettings settings = ExampleSettings.FromEnvironment();
			Say("data folder " + Application.persistentDataPath);
			GameScenes.RegisterAll();

			if (args.Length == 0)
			{
				return RunFromFirstScene(settings);
			}
			if (args[0] == "online")
			{
				return PlayOnline(args.Length > 1 ? args[1] : "", settings);
			}
			string scene = args[0];
			if (scene != GameScenes.Splash && scene != GameScenes.MainMenu && scene != GameScenes.IntroTraining && !GameScenes.IsLevel(scene))
			{
				Say("unknown scene " + scene + "; scenes: " + GameScenes.Splash + ", " + GameScenes.MainMenu + ", "
					+ GameScenes.IntroTraining + ", " + GameScenes.LevelOlympus + "; or online [invite|accept], relay");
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
			return PlayMatch(settings);
		}

		/// <summary>
		/// One phone of an online match, from the main menu (signed in) to the game over panel:
		/// taps Quick match ("invite": Invite friends; "accept": waits for the invitation badge and
		/// accepts from the profile menu's inbox), waits for the room and the level its leader
		/// chose, and plays the match there.
		/// </summary>
		static int PlayOnline(string mode, ExampleSettings settings)
		{
			if (mode != "" && mode != "invite" && mode != "accept")
			{
				Say("unknown online mode " + mode + "; modes: invite, accept");
				return 2;
			}
			GameScenes.PlayFrom(GameScenes.MainMenu);
			wallClock = Stopwatch.StartNew();
			if (mode == "accept")
			{
				if (!StepUntil(MainMenuScene.IsInvitationShown, settings))
				{
					Say("no invitation came");
					return 1;
				}
				Say("invitation received, accepting it from the profile menu's inbox");
				MainMenuScene.Tap("ProfileButton");
				StepSeconds(0.5f);
				MainMenuScene.Tap("MyProfileButton");
				MainMenuScene.Tap("GameInvitationsButton");
			}
			else
			{
				string button = mode == "invite" ? "InviteFriendsButton" : "QuickMatchButton";
				if (!MainMenuScene.Tap(button))
				{
					Say("no " + button + " to tap");
					return 1;
				}
				Say("tapped " + button);
			}
			if (!StepUntil(() => GameScenes.IsLevel(SplashScene.ActiveScene), settings))
			{
				Say("no room started");
				return 1;
			}
			Say("in the room's level " + SplashScene.ActiveScene);
			return PlayMatch(settings);
		}

		/// <summary>
		/// In a level: picks the fighter, presses Play, plays the match through to the game over
		/// panel and prints the result rows.
		/// </summary>
		static int PlayMatch(ExampleSettings settings)
		{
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
			StepSeconds(settings.RunSeconds);
			GameOverPanel panel = UnityEngine.Object.FindObjectOfType<GameOverPanel>();
			foreach (LordeNorPlayerUI row in panel.GameStatsPanel.GetComponentsInChildren<LordeNorPlayerUI>())
			{
				Say("result " + row.gameObject.name + ": " + row.totalScore.text + " points, place " + row.PlayerGamePlacement.text);
			}
			Say("earned " + panel.XPEarned.text + " XP and " + panel.CreditEarned.text + " credits");
			return 0;
		}

		/// <summary>Runs only the relay, on LORDENOR_RELAY, until the process is stopped.</summary>
		static int RunRelay()
		{
			try
			{
				RelayServer relay = RelayServer.StartAtSetting();
				Say("relay on port " + relay.Port + "; stop it with Ctrl+C");
			}
			catch (SocketException e)
			{
				Say("cannot start the relay: " + e.Message);
				return 1;
			}
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>One frame; online, once the wall clock has caught up with the frames run.</summary>
		internal static void Step()
		{
			if (wallClock != null)
			{
				int ahead = (int)(pacedFrames * Host.FrameDeltaTime * 1000f - wallClock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
				pacedFrames++;
			}
			Host.Step();
		}

		static void StepSeconds(float seconds)
		{
			for (int i = Frames(seconds); i > 0; i--)
			{
				Step();
			}
		}

		/// <summary>Steps until `done` holds (checked before each frame); false if it did not within the timeout.</summary>
		static bool StepUntil(Func<bool> done, ExampleSettings settings)
		{
			for (int i = Frames(settings.TimeoutSeconds); i > 0; i--)
			{
				if (done())
				{
					return true;
				}
				Step();
			}
			return done();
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
