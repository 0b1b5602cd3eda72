using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using LordeNor.Example;
using PlayFab;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>Start, sign-in and account (jobs A1-A3), through the example's first scene.</summary>
	public class StartTests
	{
		// A1: the first launch signs in, restores the settings, loads the training scene behind the
		// splash screen, and the tap activates it. The next launch goes to the main menu.
		[Fact]
		public void A1_FirstSceneSignsInAndLoadsTrainingThenMainMenuOnNextLaunch()
		{
			using (TestGame game = new TestGame())
			{
				GameScenes.PlayFrom(GameScenes.Splash);
				Host.Step(2);
				CustomSplashScreen splash = SplashScene.Screen;
				Assert.False(splash.ClickAnywhereToContinue.gameObject.activeSelf);

				// The bar moves on with the loading and is not full before the scene has loaded; while
				// the scene loads (in even steps here), it moves in even steps.
				float lastFill = splash.LoadingProgress.fillAmount;
				List<float> loading = new List<float>();
				TestGame.StepUntil(() =>
				{
					Assert.True(splash.LoadingProgress.fillAmount >= lastFill, "the loading bar went back");
					lastFill = splash.LoadingProgress.fillAmount;
					Assert.True(splash.LoadNextSceneComplete || lastFill < 1f, "the bar was full before the scene had loaded");
					if (splash.LoadingStageText.text == "Launching training scene..." && !splash.LoadNextSceneComplete)
						loading.Add(lastFill);
					return SplashScene.IsReadyForTap();
				}, 30f, "the splash screen to be ready");
				Assert.True(loading.Count >= 3);
				for (int i = 2; i < loading.Count; i++)
					Assert.Equal(loading[1] - loading[0], loading[i] - loading[i - 1], 3);

				Assert.True(LordeNorUserAccount.Instance.IsAuthenticated());
				Assert.Equal("Ready for battle.", splash.LoadingStageText.text);
				Assert.Equal(1f, splash.LoadingProgress.fillAmount);
				Assert.Equal(GameScenes.Splash, TestGame.ActiveScene);

				// Held until the tap; the ready prompt is not started again.
				splash.TextAnimator.ResetTrigger("Play");
				Host.Step(30);
				Assert.Equal(GameScenes.Splash, TestGame.ActiveScene);
				Assert.Equal(1f, splash.LoadingProgress.fillAmount);
				Assert.False(splash.TextAnimator.GetBool("Play"));

				SplashScene.TapToContinue();
				TestGame.StepUntil(() => TestGame.ActiveScene != GameScenes.Splash, 5f, "the next scene to activate");
				Assert.Equal(GameScenes.IntroTraining, TestGame.ActiveScene);
				Host.Step(5);
				Assert.NotNull(Object.FindObjectOfType<TrainingGameController>());
				// The persistent singletons came along.
				Assert.NotNull(CharacterBuilder.instance);
				Assert.NotNull(GlobalAIHelper.Instance);
				Assert.True(PlayerPrefs.GetInt("isTutorialComplete") == 1);

				game.Relaunch();
				game.BootToSplashReady();
				SplashScene.TapToContinue();
				TestGame.StepUntil(() => TestGame.ActiveScene != GameScenes.Splash, 5f, "the next scene to activate");
				Assert.Equal(GameScenes.MainMenu, TestGame.ActiveScene);
				Host.Step(5);
				Assert.NotNull(Object.FindObjectOfType<UserAcountViewGlobalProfileMenu>());
			}
		}

		// A2: a refused PlayFab login shows the error popup and leaves the player signed out; the
		// splash screen still goes on (offline).
		[Fact]
		public void A2_FailedLoginShowsTheErrorPopup()
		{
			using (TestGame game = new TestGame())
			{
				PlayFabSettings.TitleId = "NOT-THIS-TITLE";
				game.BootToSplashReady();

				Assert.False(LordeNorUserAccount.Instance.IsAuthenticated());
				Assert.True(GenericErrorLog.Instance.Container.activeSelf);
				Assert.Contains("authentication failed", GenericErrorLog.Instance.ErrorMessage.text);
				// Signed out, the tutorial flag comes from the (empty) local preferences: training next.
				Assert.True(SplashScene.Screen.IsLaunchTrainingScene);
			}
		}

		// A3: after sign-in the profile is synced: credits, XP and level, the starter fighters unlocked
		// with their PlayFab characters, and the catalog's prices on fighters and skins.
		[Fact]
		public void A3_ProfileResyncAfterSignIn()
		{
			using (TestGame game = new TestGame())
			{
				game.BootToSplashReady();
				AssertProfileSynced();
			}
		}

		// A3 on a device whose language writes decimals with a comma: the title data's
		// "exponent_factor" is still read as 0.1.
		[Fact]
		public void A3_ProfileResyncOnACommaDecimalDevice()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
				using (TestGame game = new TestGame())
				{
					game.BootToSplashReady();
					AssertProfileSynced();
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = uiCulture;
			}
		}

		static void AssertProfileSynced()
		{
			LordeNorUserAccount account = LordeNorUserAccount.Instance;
			Assert.True(account.IsAuthenticated());
			Assert.Equal(500, account.GetPlayerCreditValue());
			Assert.Equal(0, account.GetPlayerExperienceValue());
			Assert.Equal(1, account.GetPlayerLevelValue());
			// Level 1 runs from 0 XP to ((2 - 1) / 0.1)^2 = 100 XP.
			Assert.Equal(0, account.GetCurrentXPForLevel());
			Assert.Equal(100, account.GetXPForNextLevel());
			Assert.Equal(0.1f, LordeNorUserAccount.PLAYFAB_TITLEDATA_EXPONENTFACTOR);

			foreach (string starter in new[] { "Atlas", "Prometheus" })
			{
				TaldetoCharacterInfos info = CharacterBuilder.instance.GetCharacterInfos(starter);
				Assert.False(info.IsLocked);
				Assert.False(string.IsNullOrEmpty(info.PlayfabSessionCharacterID));
			}
			TaldetoCharacterInfos kratos = CharacterBuilder.instance.GetCharacterInfos("Kratos");
			Assert.True(kratos.IsLocked);
			Assert.Equal(500f, kratos.CharacterCost);
			Assert.Equal(150UL, CharacterBuilder.instance.GetCustomWrapperFromPlayfabID("Kratos_Bronze").Cost);
			Assert.Equal(250UL, CharacterBuilder.instance.GetCustomWrapperFromPlayfabID("Triton_Abyss").Cost);
			Assert.False(account.IsAdFreeVersion);
		}
	}
}
