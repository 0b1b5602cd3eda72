using System.Collections.Generic;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace LordeNor.Tests
{
	/// <summary>
	/// One phone of an online match, for the online tests that run several in one process. Every
	/// singleton of the game and of the stand-ins is static, so each phone needs its own copy of the
	/// game's assemblies (an assembly load context of its own); this is the entry point a Device
	/// calls in that copy. It boots the phone signed in at the main menu, steps its frames, taps what
	/// its player taps and hands out the game's objects to look at. The Device sets the phone's
	/// environment (LORDENOR_DATA, LORDENOR_PLAYER_ID, LORDENOR_RELAY) before each call.
	/// </summary>
	public static class OnlineDevice
	{
		static readonly List<string> problems = new List<string>();
		static bool listening;

		/// <summary>Starts the app in the main menu, signed in, as pressing Play on it does.</summary>
		public static void Boot()
		{
			if (!listening)
			{
				Application.logMessageReceived += Logged;
				listening = true;
			}
			problems.Clear();
			Host.Reset();
			GameScenes.RegisterAll();
			GameScenes.PlayFrom(GameScenes.MainMenu);
		}

		/// <summary>Closes the app: everything goes, its connection to the relay too.</summary>
		public static void Quit()
		{
			Host.Reset();
		}

		public static void Step(int frames)
		{
			Host.Step(frames);
		}

		public static float Time
		{
			get { return UnityEngine.Time.time; }
		}

		public static string ActiveScene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		/// <summary>Taps a button of the menu or of the searching widget by name; false if it is not there.</summary>
		public static bool Tap(string button)
		{
			return MainMenuScene.Tap(button);
		}

		/// <summary>The searching widget is showing.</summary>
		public static bool IsSearchShown()
		{
			AsyncMatchmakingDisplay display = Object.FindObjectOfType<AsyncMatchmakingDisplay>();
			return display != null && display.MainContainerDisplay.activeInHierarchy;
		}

		/// <summary>In the level: picks the fighter in the selection pane and presses Play.</summary>
		public static bool ChooseFighterAndPlay(string fighter)
		{
			return LevelOlympusScene.IsSelectionShown() && LevelOlympusScene.ChooseFighterAndPlay(fighter);
		}

		public static bool IsGameOverShown()
		{
			return LevelOlympusScene.IsGameOverShown();
		}

		/// <summary>Holds the left joystick at `x` (-1..1); 0 lets it go.</summary>
		public static void Move(float x)
		{
			UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
			if (x == 0f)
			{
				stick.StandInRelease();
			}
			else
			{
				stick.StandInMove(new Vector2(x, 0f));
			}
		}

		public static object Multiplayer()
		{
			return MultiplayerController.Instance;
		}

		public static object Account()
		{
			return LordeNorUserAccount.Instance;
		}

		public static string GameState
		{
			get { return global::GameController.gameControllerState.ToString(); }
		}

		public static bool IsOnline
		{
			get { return global::GameController.isOnlineMultiplayer; }
		}

		public static object LocalPlayer
		{
			get { return global::GameController.localPlayer; }
		}

		/// <summary>The player of this participant in the match, or null.</summary>
		public static object Player(string participantId)
		{
			foreach (LordeNorPlayer player in global::GameController.players.Values)
			{
				if (player.PlayersGoogleNetworkID == participantId)
				{
					return player;
				}
			}
			return null;
		}

		/// <summary>A new copy of a prefab under Resources.</summary>
		public static object Instantiate(string resource)
		{
			return Object.Instantiate(Resources.Load(resource));
		}

		public static object Find(string name)
		{
			return GameObject.Find(name);
		}

		/// <summary>Exceptions and errors the game has logged since Boot.</summary>
		public static string[] Problems()
		{
			lock (problems)
			{
				return problems.ToArray();
			}
		}

		static void Logged(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception || type == LogType.Error)
			{
				lock (problems)
				{
					problems.Add(type + ": " + condition + "\n" + stackTrace);
				}
			}
		}
	}
}
