using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GooglePlayGames.Relay;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LordeNor.Tests
{
	/// <summary>
	/// One run of the game for a test, as a fresh launch of the app: its own temporary data folder
	/// (LORDENOR_DATA, where PlayerPrefs and the stand-in PlayFab accounts are kept), the relay of
	/// this test run (LORDENOR_RELAY, on a free port, so that test runs of other checkouts never
	/// meet), the engine reset, the game's process-wide singletons and statics back to their start
	/// values, and the example's scenes registered. Relaunch() starts the app again on the same
	/// data folder.
	/// </summary>
	public sealed class TestGame : IDisposable
	{
		static readonly string[] Variables = { "LORDENOR_DATA", "LORDENOR_PLAYFAB_DATA", "LORDENOR_PLAYER_ID", "LORDENOR_PLAYER_NAME", "LORDENOR_RELAY" };

		static readonly RelayServer relay = RelayServer.Start(0);

		readonly Dictionary<string, string> savedVariables = new Dictionary<string, string>();

		public string DataFolder { get; private set; }

		public TestGame()
		{
			foreach (string name in Variables)
			{
				savedVariables[name] = Environment.GetEnvironmentVariable(name);
			}
			DataFolder = Path.Combine(Path.GetTempPath(), "lordenor-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("LORDENOR_DATA", DataFolder);
			Environment.SetEnvironmentVariable("LORDENOR_PLAYFAB_DATA", null);
			Environment.SetEnvironmentVariable("LORDENOR_PLAYER_ID", null);
			Environment.SetEnvironmentVariable("LORDENOR_PLAYER_NAME", null);
			Environment.SetEnvironmentVariable("LORDENOR_RELAY", "127.0.0.1:" + relay.Port);
			Relaunch();
		}

		/// <summary>Quits and starts the app again: nothing is kept but the data folder.</summary>
		public void Relaunch()
		{
			Host.Reset();
			ResetGameStatics();
			GameScenes.RegisterAll();
		}

		/// <summary>What a new process would start with: the plain-class singletons (account,
		/// multiplayer controller) are made again on first use, and the match statics are cleared.</summary>
		static void ResetGameStatics()
		{
			SetStatic(typeof(LordeNorUserAccount), "_instance", null);
			SetStatic(typeof(MultiplayerController), "_instance", null);
			GameController.Instance = null;
			GameController.players = new Dictionary<GameObject, LordeNorPlayer>();
			GameController.localPlayer = null;
			GameController.NumAIPlayersOnSinglePlayer = 0;
			GameController.isOnlineMultiplayer = false;
			GameController.AIDifficulty = AIDifficultLevel.Easy;
			GameController.gameControllerState = GameController.GameControllerState.GameSetup;
			GameController.CurrentLevelPlayed = string.Empty;
			SettingsPreferences.preferenceObservers.Clear();
			SetStatic(typeof(SettingsPreferences), "isMusicOn", true);
			SetStatic(typeof(SettingsPreferences), "isSFXOn", true);
			SetStatic(typeof(SettingsPreferences), "language", null);
		}

		static void SetStatic(Type type, string field, object value)
		{
			FieldInfo f = type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			Assert.NotNull(f);
			f.SetValue(null, value);
		}

		public static string ActiveScene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		public static int Frames(float seconds)
		{
			return Mathf.CeilToInt(seconds / Host.FrameDeltaTime);
		}

		/// <summary>Steps until `done` holds; fails the test with `what` if it does not within `seconds`.</summary>
		public static void StepUntil(Func<bool> done, float seconds, string what)
		{
			Assert.True(Host.StepUntil(done, Frames(seconds)), "Timed out waiting for: " + what);
		}

		/// <summary>Boots from the first scene up to the splash screen's "tap to continue".</summary>
		public void BootToSplashReady()
		{
			GameScenes.PlayFrom(GameScenes.Splash);
			StepUntil(SplashScene.IsReadyForTap, 30f, "the splash screen to be ready");
		}

		public void Dispose()
		{
			Host.Reset();
			ResetGameStatics();
			foreach (KeyValuePair<string, string> v in savedVariables)
			{
				Environment.SetEnvironmentVariable(v.Key, v.Value);
			}
			try
			{
				Directory.Delete(DataFolder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
