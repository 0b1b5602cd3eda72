using UnityEngine.StandIn;

namespace LordeNor.Example
{
	/// <summary>
	/// The game's build settings: the scenes in build order, each with the setup that builds its
	/// objects. The first one (build index 0) is the splash scene with the persistent singletons.
	/// </summary>
	public static class GameScenes
	{
		public const string Splash = "SplashScreen";
		public const string MainMenu = "MainMenu";
		public const string IntroTraining = "IntroTrainingScene";
		public const string LevelOlympus = "Level_Olympus";

		/// <summary>
		/// Not a scene of the game: what pressing Play on another scene needs first (the persistent
		/// singletons of the splash scene). Registered last, after the game's scenes.
		/// </summary>
		public const string PlayModeBootstrap = "PlayModeBootstrap";

		public static void RegisterAll()
		{
			Host.RegisterScene(Splash, SplashScene.Setup);
			Host.RegisterScene(MainMenu, MainMenuScene.Setup);
			Host.RegisterScene(IntroTraining, IntroTrainingScene.Setup);
			Host.RegisterScene(LevelOlympus, LevelOlympusScene.Setup);
			Host.RegisterScene(PlayModeBootstrap, SplashScene.CreatePersistentObjects);
		}

		public static bool IsLevel(string scene)
		{
			return scene == LevelOlympus;
		}

		/// <summary>
		/// Starts in `scene` as pressing Play on it in the editor does. Unless it is the splash
		/// scene, what the splash scene would have done comes first: its persistent objects are
		/// built, the player signs in and the local settings are restored; then the scene loads.
		/// </summary>
		public static void PlayFrom(string scene)
		{
			if (scene != Splash)
			{
				Host.LoadScene(PlayModeBootstrap);
				SplashScene.SignInWithoutSplash();
			}
			Host.LoadScene(scene);
		}
	}
}
