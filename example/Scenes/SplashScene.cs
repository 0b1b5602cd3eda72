using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace LordeNor.Example
{
	/// <summary>
	/// The first scene (build index 0): the splash screen that restores the settings, signs in and
	/// loads the next scene, and the persistent singletons that live on through every later scene.
	/// </summary>
	public static class SplashScene
	{
		public static void Setup()
		{
			CreatePersistentObjects();

			SceneKit.EventSystem();

			GameObject canvas = SceneKit.Object("SplashCanvas");
			SceneKit.Add<Canvas>(canvas);
			SceneKit.Image("Background", canvas, "Splash_Background");

			GameObject splashObject = SceneKit.Object("CustomSplashScreen", canvas);
			CustomSplashScreen splash = SceneKit.Add<CustomSplashScreen>(splashObject);
			splash.LoadingProgress = SceneKit.Image("LoadingProgress", canvas, "Splash_ProgressBar");
			splash.LoadingProgress.fillAmount = 0f;
			splash.LoadingStageText = SceneKit.Text("LoadingStageText", canvas);
			splash.ReadyToPlayText = SceneKit.Text("ReadyToPlayText", canvas, "Tap to continue");
			splash.TextAnimator = SceneKit.Add<Animator>(splash.ReadyToPlayText.gameObject);
			splash.ClickAnywhereToContinue = SceneKit.Button("ClickAnywhereToContinue", canvas, splash.ActivateScene);
			splash.TestIsForceLaunceTrainingScene = false;

			// The loading spinner of the splash screen.
			GameObject loadingIconObject = SceneKit.Object("LoadingIcon", canvas);
			LoadingIcon loadingIcon = SceneKit.Add<LoadingIcon>(loadingIconObject);
			loadingIcon.animator = SceneKit.Add<Animator>(loadingIconObject);
		}

		/// <summary>
		/// The singletons of the first scene. Each keeps itself with DontDestroyOnLoad in Awake (and
		/// destroys itself if one exists already).
		/// </summary>
		public static void CreatePersistentObjects()
		{
			SceneKit.Add<UserAccountManager>(SceneKit.Object("UserAccountManager"));

			SceneKit.Add<GlobalSceneGameObject>(SceneKit.Object("GlobalSceneGameObject"));

			GameObject audio = SceneKit.Object("AudioController");
			AudioController audioController = SceneKit.Add<AudioController>(audio);
			SingletonHelper singletonHelper = SceneKit.Add<SingletonHelper>(audio);
			singletonHelper.ThisAudioController = audioController;

			LordeNorLevelBuilder levelBuilder = SceneKit.Add<LordeNorLevelBuilder>(SceneKit.Object("LordeNorLevelBuilder"));
			levelBuilder.ScriptRef = SceneKit.Asset<LevelBuilderSettings>("Settings/LevelBuilder");

			CharacterBuilder characterBuilder = SceneKit.Add<CharacterBuilder>(SceneKit.Object("CharacterBuilder"));
			characterBuilder.ScriptRef = SceneKit.Asset<TaldetoCharacterSettings>("Settings/CharacterSettings");

			PlayerCardBuilder cardBuilder = SceneKit.Add<PlayerCardBuilder>(SceneKit.Object("PlayerCardBuilder"));
			cardBuilder.ScriptRef = SceneKit.Asset<PlayerCardSettings>("Settings/PlayerCards");
			cardBuilder.preference.IsDefault = true;
			cardBuilder.preference.PlayFab_ItemID = "Card_Default";
			cardBuilder.preference.CardSprite = SceneKit.Sprite("Card_Default");
			cardBuilder.CardContainerPrefab = SceneKit.Asset<GameObject>("UI/PlayerCard");
			cardBuilder.CardNotFoundSprite = SceneKit.Sprite("Card_NotFound");

			GameObject ai = SceneKit.Object("GlobalAIHelper");
			GlobalAIHelper aiHelper = SceneKit.Add<GlobalAIHelper>(ai);
			aiHelper.manager = SceneKit.Add<BehaviorManager>(ai);
			aiHelper.manager.UpdateIntervalSeconds = 0.25f;
			aiHelper.defaultDifficultySettings = SceneKit.Asset<AIDifficultySettings>("Settings/AIDifficulty/Easy");
			aiHelper.difficulties.Add(aiHelper.defaultDifficultySettings);
			aiHelper.difficulties.Add(SceneKit.Asset<AIDifficultySettings>("Settings/AIDifficulty/Medium"));
			aiHelper.difficulties.Add(SceneKit.Asset<AIDifficultySettings>("Settings/AIDifficulty/Hard"));

			GameObject achievementsObject = SceneKit.Object("LordenorLeaderboardAchievements");
			LordenorLeaderboardAchievements achievements = SceneKit.Add<LordenorLeaderboardAchievements>(achievementsObject);
			achievements.AndroidScriptRef = SceneKit.Asset<AchievementsLeaderboardSettings>("Settings/AchievementsLeaderboard");
			achievements.IOSScriptRef = achievements.AndroidScriptRef;

			// Error popup: a message and an OK button that closes it.
			GameObject errorObject = SceneKit.Object("GenericErrorLog");
			SceneKit.Add<Canvas>(errorObject);
			GenericErrorLog errorLog = SceneKit.Add<GenericErrorLog>(errorObject);
			errorLog.Container = SceneKit.Object("ErrorPopup", errorObject);
			errorLog.ErrorMessage = SceneKit.Text("ErrorMessage", errorLog.Container);
			SceneKit.Button("OK", errorLog.Container, errorLog.OKPressedOnerror);

			GameObject notificationObject = SceneKit.Object("GenericNotification");
			SceneKit.Add<Canvas>(notificationObject);
			GenericNotification notification = SceneKit.Add<GenericNotification>(notificationObject);
			notification.Container = SceneKit.Object("NotificationPopup", notificationObject);
			notification.Message = SceneKit.Text("Message", notification.Container);
			SceneKit.Button("OK", notification.Container, notification.OKPressed);
		}

		/// <summary>
		/// What the splash screen does before it loads the next scene, for a run that starts in
		/// another scene: sign in, wait (at most `seconds`) until the account tells its sign-in
		/// listeners the outcome, then restore the local settings.
		/// </summary>
		public static void SignInWithoutSplash(float seconds = 10f)
		{
			SignInOutcome outcome = new SignInOutcome();
			LordeNorUserAccount.Instance.RegisterSignInListener(outcome, false);
			LordeNorUserAccount.Instance.TrySignIn();
			Host.StepUntil(() => outcome.Told, Mathf.CeilToInt(seconds / Host.FrameDeltaTime));
			LordeNorUserAccount.Instance.UnRegisterSignInListener(outcome);
			LordeNorUserAccount.Instance.LoadLocalSettings();
		}

		sealed class SignInOutcome : SignInObserver
		{
			public bool Told;

			public void OnNotifyUserSignIn()
			{
				Told = true;
			}
		}

		public static CustomSplashScreen Screen
		{
			get { return Object.FindObjectOfType<CustomSplashScreen>(); }
		}

		/// <summary>The splash shows "tap to continue": sign-in, settings and loading are done.</summary>
		public static bool IsReadyForTap()
		{
			CustomSplashScreen splash = Screen;
			return splash != null && splash.LoadNextSceneComplete && splash.ClickAnywhereToContinue.gameObject.activeInHierarchy;
		}

		/// <summary>The player taps the screen: the full-screen button's OnClick runs.</summary>
		public static void TapToContinue()
		{
			Screen.ClickAnywhereToContinue.onClick.Invoke();
		}

		public static string ActiveScene
		{
			get { return SceneManager.GetActiveScene().name; }
		}
	}
}
