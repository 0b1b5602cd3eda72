using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using GooglePlayGames;
using LordeNor.Example;
using PlayFab;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>The account's rules: XP and level (A3), achievements and leaderboards (A7), settings (A9).</summary>
	public class AccountTests
	{
		/// <summary>
		/// The end of a match as the GameController reports it for the signed-in player (30 s, one
		/// death by another), then the frames for the server's reply and the achievement push.
		/// </summary>
		static void EndMatch(string fighter, int place, int eliminations)
		{
			string characterId = CharacterBuilder.instance.GetCharacterInfos(fighter).PlayfabSessionCharacterID;
			LordeNorUserAccount.Instance.PlayFabCloudGameEndCall(30, place, characterId, eliminations, 0, 1, false,
				GlobalParameters.GameModeClassic, AIDifficultLevel.Easy);
			Host.Step(12);
		}

		/// <summary>The signed-in player's achievements on the (stand-in) Play Games service.</summary>
		static Dictionary<string, double> Achievements()
		{
			IAchievement[] loaded = null;
			PlayGamesPlatform.Instance.LoadAchievements(a => loaded = a);
			Host.Step(1);
			return loaded.ToDictionary(a => a.id, a => a.percentCompleted);
		}

		/// <summary>The player's best score on a leaderboard, or null if none was reported.</summary>
		static long? Score(string board)
		{
			IScore[] loaded = null;
			PlayGamesPlatform.Instance.LoadScores(board, s => loaded = s);
			Host.Step(1);
			IScore mine = loaded.FirstOrDefault(s => s.userID == "player-1");
			return mine == null ? (long?)null : mine.value;
		}

		static void AssertLevel(long level, long xpInLevel, long levelWidth)
		{
			LordeNorUserAccount account = LordeNorUserAccount.Instance;
			Assert.Equal(level, account.GetPlayerLevelValue());
			Assert.Equal(xpInLevel, account.GetCurrentXPForLevel());
			Assert.Equal(levelWidth, account.GetXPForNextLevel());
		}

		// A3: the level is floor(sqrt(XP) * 0.1 + 1), and the XP bar shows the XP inside the level
		// out of the level's width, across level boundaries and after a relaunch.
		[Fact]
		public void A3_XPGivesTheLevelAndTheXPBarProgress()
		{
			using (TestGame game = new TestGame())
			{
				game.BootToSplashReady();
				LordeNorUserAccount account = LordeNorUserAccount.Instance;

				// 20 a match + 10 a KO + 5 for third place: 95 XP is still level 1 (0 to 100).
				EndMatch("Atlas", 3, 7);
				Assert.Equal(95, account.GetPlayerExperienceValue());
				AssertLevel(1, 95, 100);

				// 115 XP: level 2, which runs from 100 to 400.
				EndMatch("Atlas", 4, 0);
				Assert.Equal(115, account.GetPlayerExperienceValue());
				AssertLevel(2, 15, 300);

				// Exactly 400 XP starts level 3 (400 to 900).
				EndMatch("Atlas", 3, 26);
				Assert.Equal(400, account.GetPlayerExperienceValue());
				AssertLevel(3, 0, 500);

				game.Relaunch();
				game.BootToSplashReady();
				Assert.Equal(400, LordeNorUserAccount.Instance.GetPlayerExperienceValue());
				AssertLevel(3, 0, 500);
			}
		}

		// A7: a new player's sign-in unlocks the welcome achievement; a match end reports XP,
		// matches and eliminations to the leaderboards and the level reached to the achievements.
		[Fact]
		public void A7_AchievementsAndLeaderboardsAreReportedAtSignInAndMatchEnd()
		{
			using (TestGame game = new TestGame())
			{
				game.BootToSplashReady();
				Host.Step(12);
				Dictionary<string, double> achievements = Achievements();
				Assert.Equal(100.0, achievements["achievement_welcome"]);
				Assert.Single(achievements);
				Assert.Null(Score("leaderboard_xp"));

				// 20 + 10 x 8 KOs + 30 for first place = 130 XP: level 2.
				EndMatch("Atlas", 1, 8);
				Assert.Equal(130L, Score("leaderboard_xp"));
				Assert.Equal(1L, Score("leaderboard_matches_played"));
				Assert.Equal(8L, Score("leaderboard_eliminations"));
				achievements = Achievements();
				Assert.Equal(100.0, achievements["achievement_player_level_2"]);
				Assert.Equal(2, achievements.Count);

				// The leaderboards get the totals, not the match's own numbers.
				EndMatch("Atlas", 2, 1);
				Assert.Equal(130L + 20 + 10 + 15, Score("leaderboard_xp"));
				Assert.Equal(2L, Score("leaderboard_matches_played"));
				Assert.Equal(9L, Score("leaderboard_eliminations"));
			}
		}

		// A7: a fighter's match achievement waits for its 5th match, the level achievement for
		// level 2; other fighters' achievements stay locked.
		[Fact]
		public void A7_MatchAndLevelAchievementsWaitForTheirThresholds()
		{
			using (TestGame game = new TestGame())
			{
				game.BootToSplashReady();
				// Fourth place without KOs: 20 XP a match.
				for (int match = 1; match <= 4; match++)
				{
					EndMatch("Prometheus", 4, 0);
				}
				Assert.Equal(80, LordeNorUserAccount.Instance.GetPlayerExperienceValue());
				Assert.Equal(new[] { "achievement_welcome" }, Achievements().Keys.ToArray());

				EndMatch("Prometheus", 4, 0);
				Dictionary<string, double> achievements = Achievements();
				Assert.Equal(100.0, achievements["achievement_5_matches_prometheus"]);
				Assert.Equal(100.0, achievements["achievement_player_level_2"]);
				Assert.Equal(3, achievements.Count);
				Assert.Equal(5, CharacterBuilder.instance.GetCharacterInfos("Prometheus").GetLocal_MatchesPlayed());
				Assert.Equal(0, CharacterBuilder.instance.GetCharacterInfos("Atlas").GetLocal_MatchesPlayed());
			}
		}

		// A9: offline, the tutorial flag and the music and effects switches are kept on the device
		// and come back on the next launch, with the category volumes they set.
		[Fact]
		public void A9_SettingsAreSavedAndRestoredOnRelaunch()
		{
			using (TestGame game = new TestGame())
			{
				PlayFabSettings.TitleId = "NOT-THIS-TITLE";
				game.BootToSplashReady();
				Assert.False(LordeNorUserAccount.Instance.IsAuthenticated());
				Assert.True(SplashScene.Screen.IsLaunchTrainingScene);
				Assert.True(SettingsPreferences.MusicOn);
				Assert.Equal("en", SettingsPreferences.Language);

				LordeNorUserAccount.Instance.WriteLocalTutorialCompleted(true);
				SettingsPreferences.MusicOn = false;
				SettingsPreferences.SFXOn = false;
				Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
				Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));
				LordeNorUserAccount.Instance.SaveCurrentPlayerPreferences();

				game.Relaunch();
				PlayFabSettings.TitleId = "NOT-THIS-TITLE";
				game.BootToSplashReady();
				Assert.False(SplashScene.Screen.IsLaunchTrainingScene);
				Assert.False(SettingsPreferences.MusicOn);
				Assert.False(SettingsPreferences.SFXOn);
				Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
				Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));

				SettingsPreferences.MusicOn = true;
				LordeNorUserAccount.Instance.SaveCurrentPlayerPreferences();
				game.Relaunch();
				game.BootToSplashReady();
				Assert.True(SettingsPreferences.MusicOn);
				Assert.Equal(1f, AudioController.GetCategoryVolume("Music"));
				Assert.False(SettingsPreferences.SFXOn);
			}
		}

		// A9: the device's language is applied at start when the game has it (French here): the
		// menus show their French texts.
		[Fact]
		public void A9_DeviceLanguageIsAppliedAtStart()
		{
			CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
				using (new TestGame())
				{
					GameScenes.PlayFrom(GameScenes.MainMenu);
					Host.Step(2);
					Assert.Equal("fr", SettingsPreferences.Language);
					UserAcountViewGlobalProfileMenu menu = Object.FindObjectOfType<UserAcountViewGlobalProfileMenu>();
					Assert.Equal("Crédits", menu.Text_ExpandViewCreditsLabel.text);
					Assert.Equal("Se déconnecter", menu.Text_SignOut.text);
					Assert.Equal("Apparences", Object.FindObjectOfType<CustomizeChampionsController>().TextSkinsButton.text);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = uiCulture;
			}
		}
	}
}
