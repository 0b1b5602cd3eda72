using System.Collections.Generic;
using LordeNor.Example;
using PlayFab;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>
	/// The main menu (jobs A4-A6, A8, A10): the profile menu, the customise screens, the reward video
	/// and the popups, driven through the MainMenu scene's buttons and toggles as a player would.
	/// </summary>
	public class MenuTests
	{
		/// <summary>Starts in the main menu as pressing Play on it does (signed in first).</summary>
		static void StartInMainMenu()
		{
			GameScenes.PlayFrom(GameScenes.MainMenu);
			Host.Step(2);
		}

		static Button ButtonNamed(string name, GameObject under = null)
		{
			foreach (Button b in under != null ? under.GetComponentsInChildren<Button>() : Object.FindObjectsOfType<Button>())
			{
				if (b.name == name)
				{
					return b;
				}
			}
			Assert.Fail("no button " + name);
			return null;
		}

		// A4: the profile menu shows the player's name, credits, level and invitations; the buttons
		// open the panels, show leaderboards and achievements, and sign the player out.
		[Fact]
		public void A4_ProfileMenuShowsTheProfileAndSignsOut()
		{
			using (new TestGame())
			{
				StartInMainMenu();
				UserAcountViewGlobalProfileMenu menu = Object.FindObjectOfType<UserAcountViewGlobalProfileMenu>();
				Assert.Equal("player-1", menu.profileNameUpdates[0].text);
				Assert.Equal("500", menu.ExpandViewCreditsText.text);
				Assert.Equal("1", menu.ExpandViewLevelText.text);
				Assert.Equal("Credits", menu.Text_ExpandViewCreditsLabel.text);
				Assert.False(menu.playerProfilePanel.activeSelf);

				ButtonNamed("ProfileButton").onClick.Invoke();
				Host.Step(2);
				Assert.True(menu.playerProfilePanel.activeSelf);
				Assert.Equal("0", menu.gameInviteCount.text);

				ButtonNamed("MyProfileButton").onClick.Invoke();
				Assert.True(menu.GooglePlayFullProfilePanel.activeSelf);

				List<string> log = new List<string>();
				Application.LogCallback listen = (message, stack, type) => log.Add(message);
				Application.logMessageReceived += listen;
				ButtonNamed("LeaderboardsButton").onClick.Invoke();
				ButtonNamed("AchievementsButton").onClick.Invoke();
				Application.logMessageReceived -= listen;
				Assert.Contains(log, l => l.StartsWith("[PlayGames] leaderboards of player-1"));
				Assert.Contains(log, l => l.StartsWith("[PlayGames] achievements of player-1") && l.Contains("achievement_welcome 100%"));

				ButtonNamed("SignOutButton").onClick.Invoke();
				Host.Step(2);
				Assert.False(LordeNorUserAccount.Instance.IsAuthenticated());
				Assert.False(PlayFabClientAPI.IsClientLoggedIn());
				Assert.Equal("Guest", menu.profileNameUpdates[0].text);
				Assert.False(menu.playerProfilePanel.activeSelf);
				// The signed-out player's data is dropped: the credits read as before any sign-in.
				CustomizeChampionsController champions = Object.FindObjectOfType<CustomizeChampionsController>();
				Assert.Equal("-1", champions.TotalUserCredits.text);

				// Signed out, the profile button signs in again.
				ButtonNamed("ProfileButton").onClick.Invoke();
				TestGame.StepUntil(() => LordeNorUserAccount.Instance.IsAuthenticated(), 5f, "the sign-in");
				Host.Step(2);
				Assert.Equal("player-1", menu.profileNameUpdates[0].text);
				Assert.Equal("500", champions.TotalUserCredits.text);
				Assert.False(menu.playerProfilePanel.activeSelf);
			}
		}
			static Toggle ToggleNamed(GameObject holder, string name)
		{
			foreach (Toggle t in holder.GetComponentsInChildren<Toggle>())
			{
				if (t.name == name)
				{
					return t;
				}
			}
			Assert.Fail("no toggle " + name + " in " + holder.name);
			return null;
		}

		/// <summary>The player taps a toggle: it becomes the selected object and turns on.</summary>
		static void Tap(Toggle toggle)
		{
			toggle.Select();
			toggle.isOn = true;
		}

		// A5: the player opens a fighter, previews a skin, buys it, saves it as the fighter's skin;
		// on the next launch the skin is still owned and chosen.
		[Fact]
		public void A5_SkinIsPreviewedBoughtSavedAndRestoredOnRelaunch()
		{
			using (TestGame game = new TestGame())
			{
				StartInMainMenu();
				CustomizeChampionsController champions = Object.FindObjectOfType<CustomizeChampionsController>();
				Assert.Equal("500", champions.TotalUserCredits.text);

				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Atlas"));
				Host.Step(1);
				Assert.True(champions.CharacterCustomizeExtendedPanel.activeSelf);
				Assert.False(champions.CharacterSelectionScrollable.activeSelf);
				Assert.Equal("Atlas", champions.CharacterCustomize_CharacterName.text);
				Assert.Equal("Skins", champions.OptionsPanelHeader.text);
				// The default skin (no item id) is on, with the fighter standing in it on the spot.
				Assert.True(ToggleNamed(champions.SkinsOptionContentHolder, "").isOn);
				AssertPreview("Atlas", champions);
				Assert.True(champions.SavePreferenceIcon.activeSelf);

				Tap(ToggleNamed(champions.SkinsOptionContentHolder, "Atlas_Gold"));
				Host.Step(1);
				Assert.Equal("Atlas_Gold", champions.CurrentSkinSelected);
				AssertPreview("Atlas", champions);
				Assert.True(champions.PurchaseIcon.activeSelf);
				Assert.False(champions.SavePreferenceIcon.activeSelf);
				Assert.Equal("150", champions.CostOnIcon.text);
				Assert.True(champions.PurchaseOKButton.interactable);

				champions.PurchaseOKButton.onClick.Invoke();
				TestGame.StepUntil(() => LordeNorUserAccount.Instance.GetPlayerCreditValue() == 350, 2f, "the skin to be bought");
				Assert.Equal("350", champions.TotalUserCredits.text);
				Assert.True(CharacterBuilder.instance.GetCustomWrapperFromPlayfabID("Atlas_Gold").IsUnlocked);

				// Owned, OK now saves it as Atlas's skin and closes the fighter's panel.
				champions.PurchaseOKButton.onClick.Invoke();
				Assert.Equal("Atlas_Gold", CharacterBuilder.instance.GetCharacterInfos("Atlas").Preference_SkinName);
				Assert.False(champions.CharacterCustomizeExtendedPanel.activeSelf);
				Assert.True(champions.CharacterSelectionScrollable.activeSelf);
				Host.Step(3);
				Assert.False(GenericErrorLog.Instance.Container.activeSelf);

				game.Relaunch();
				StartInMainMenu();
				champions = Object.FindObjectOfType<CustomizeChampionsController>();
				Assert.Equal("Atlas_Gold", CharacterBuilder.instance.GetCharacterInfos("Atlas").Preference_SkinName);
				Assert.Equal("350", champions.TotalUserCredits.text);
				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Atlas"));
				Assert.Equal("Atlas_Gold", champions.SkinsPrefText.text);
				Assert.True(ToggleNamed(champions.SkinsOptionContentHolder, "Atlas_Gold").isOn);
				Assert.Equal("Atlas_Gold", champions.CurrentSkinSelected);
				Assert.True(champions.SavePreferenceIcon.activeSelf);
			}
		}

		// A5: a fighter's panel closed with its close button leaves none of its skins behind: the
		// next fighter opened lists only its own. Its saved skin no longer among them, it opens in
		// the default skin, which OK saves.
		[Fact]
		public void A5_NextFighterOpenedListsOnlyItsOwnSkins()
		{
			using (new TestGame())
			{
				StartInMainMenu();
				CustomizeChampionsController champions = Object.FindObjectOfType<CustomizeChampionsController>();
				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Atlas"));
				ButtonNamed("CloseButton", champions.CharacterCustomizeExtendedPanel).onClick.Invoke();
				Host.Step(1);
				TaldetoCharacterInfos prometheus = CharacterBuilder.instance.GetCharacterInfos("Prometheus");
				CharacterBuilder.instance.SavePreferences(prometheus, "Prometheus_Retired", null, null, null);
				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Prometheus"));
				Host.Step(1);
				Toggle[] skins = champions.SkinsOptionContentHolder.GetComponentsInChildren<Toggle>();
				Assert.Equal(new[] { "", "Prometheus_Ember", "Prometheus_Frost" }, System.Array.ConvertAll(skins, t => t.name));
				Assert.True(skins[0].isOn);
				AssertPreview("Prometheus", champions);
				champions.PurchaseOKButton.onClick.Invoke();
				Assert.Equal("", prometheus.Preference_SkinName);
			}
		}

		/// <summary>One fighter stands on the preview spot: the one being customised.</summary>
		static void AssertPreview(string fighter, CustomizeChampionsController champions)
		{
			LordeNorGameCharacter[] shown = Object.FindObjectsOfType<LordeNorGameCharacter>();
			Assert.Single(shown);
			Assert.Equal(fighter, shown[0].GameCharacterName);
			Vector2 spot = champions.SpawnLocationForCharacterPreview.transform.position;
			Assert.InRange(shown[0].transform.position.x, spot.x - 1f, spot.x + 1f);
		}

		// A5: a locked fighter is bought with credits and granted as a PlayFab character; the list
		// shows it unlocked and it opens for customising, also on the next launch. With the credits
		// spent, another fighter and a skin cannot be bought.
		[Fact]
		public void A5_LockedFighterIsBoughtAndGrantedThenPurchasesAreRefusedWhenShort()
		{
			using (TestGame game = new TestGame())
			{
				StartInMainMenu();
				CustomizeChampionsController champions = Object.FindObjectOfType<CustomizeChampionsController>();
				EnhancedCharacterSelectCell cell = ToggleNamed(champions.CharacterCustomToggleGroup, "Kratos").GetComponent<EnhancedCharacterSelectCell>();
				Assert.True(cell.LockedIndicator.activeSelf);
				Assert.Equal("500", cell.CostText.text);

				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Kratos"));
				TaldetoCharacterInfos kratos = CharacterBuilder.instance.GetCharacterInfos("Kratos");
				TestGame.StepUntil(() => !kratos.IsLocked, 2f, "Kratos to be granted");
				Host.Step(1);
				Assert.False(string.IsNullOrEmpty(kratos.PlayfabSessionCharacterID));
				Assert.Equal(0, LordeNorUserAccount.Instance.GetPlayerCreditValue());
				Assert.Equal("0", champions.TotalUserCredits.text);
				Assert.False(GenericErrorLog.Instance.Container.activeSelf);
				// The list now shows Kratos unlocked, and he opens for customising.
				cell = ToggleNamed(champions.CharacterCustomToggleGroup, "Kratos").GetComponent<EnhancedCharacterSelectCell>();
				Assert.False(cell.LockedIndicator.activeSelf);
				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Kratos"));
				Assert.True(champions.CharacterCustomizeExtendedPanel.activeSelf);
				Assert.Equal("Kratos", champions.CharacterCustomize_CharacterName.text);

				// No credits left: a skin's OK cannot be pressed, and Triton stays locked.
				Tap(ToggleNamed(champions.SkinsOptionContentHolder, "Kratos_Bronze"));
				Assert.True(champions.PurchaseIcon.activeSelf);
				Assert.False(champions.PurchaseOKButton.interactable);
				ButtonNamed("CloseButton", champions.CharacterCustomizeExtendedPanel).onClick.Invoke();
				Tap(ToggleNamed(champions.CharacterCustomToggleGroup, "Triton"));
				Assert.Equal(AudioHelper.Error, AudioController.LastPlayed);
				Host.Step(3);
				Assert.True(CharacterBuilder.instance.GetCharacterInfos("Triton").IsLocked);
				Assert.Equal(0, LordeNorUserAccount.Instance.GetPlayerCreditValue());

				game.Relaunch();
				StartInMainMenu();
				kratos = CharacterBuilder.instance.GetCharacterInfos("Kratos");
				Assert.False(kratos.IsLocked);
				Assert.True(CharacterBuilder.instance.GetCharacterInfos("Triton").IsLocked);
				Assert.Equal(0, LordeNorUserAccount.Instance.GetPlayerCreditValue());
			}
		}

		// A6: the player's card is on; another card is previewed, bought with credits and saved; on
		// the next launch it is owned and chosen.
		[Fact]
		public void A6_PlayerCardIsBoughtSavedAndRestoredOnRelaunch()
		{
			using (TestGame game = new TestGame())
			{
				StartInMainMenu();
				CustomizePlayerCardsController cards = Object.FindObjectOfType<CustomizePlayerCardsController>();
				Assert.Equal("Player Cards", cards.Text_PlayerCardsHeader.text);
				Assert.Equal("500", cards.TotalUserCredits.text);
				Assert.Equal(5, cards.PlayerCardsContentHolder.GetComponentsInChildren<Toggle>().Length);
				Assert.True(ToggleNamed(cards.PlayerCardsContentHolder, "Card_Default").isOn);
				Assert.Equal("Card_Default", cards.PreviewContent.sprite.name);
				Assert.True(cards.SavePreferenceIcon.activeSelf);

				Tap(ToggleNamed(cards.PlayerCardsContentHolder, "Card_Olympus"));
				Assert.Equal("Card_Olympus", cards.PreviewContent.sprite.name);
				Assert.True(cards.PurchaseIcon.activeSelf);
				Assert.Equal("100", cards.PurchaseCost.text);
				Assert.True(cards.PurchaseOKButton.interactable);

				cards.PurchaseOKButton.onClick.Invoke();
				TestGame.StepUntil(() => LordeNorUserAccount.Instance.GetPlayerCreditValue() == 400, 2f, "the card to be bought");
				Assert.Equal("400", cards.TotalUserCredits.text);
				Assert.True(cards.currentAssetSelected.assetRef.IsUnlocked);

				// Owned, OK now saves it as the player's card.
				cards.PurchaseOKButton.onClick.Invoke();
				Assert.Equal("Card_Olympus", PlayerCardBuilder.instance.preference.PlayFab_ItemID);
				Host.Step(3);
				Assert.False(GenericErrorLog.Instance.Container.activeSelf);

				game.Relaunch();
				StartInMainMenu();
				cards = Object.FindObjectOfType<CustomizePlayerCardsController>();
				Assert.Equal("Card_Olympus", PlayerCardBuilder.instance.preference.PlayFab_ItemID);
				Assert.True(ToggleNamed(cards.PlayerCardsContentHolder, "Card_Olympus").isOn);
				Assert.Equal("Card_Olympus", cards.PreviewContent.sprite.name);
				Assert.True(cards.SavePreferenceIcon.activeSelf);
				Assert.Equal("400", cards.TotalUserCredits.text);
			}
		}

		// A6 signed out: after a failed login the menu opens offline, with no cards synced for the
		// cards screen; it starts all the same, and shows the credits once the player signs in
		// from the profile button.
		[Fact]
		public void A6_CardsScreenOpenedSignedOutShowsTheCreditsAfterSignIn()
		{
			using (new TestGame())
			{
				string title = PlayFabSettings.TitleId;
				PlayFabSettings.TitleId = "NOT-THIS-TITLE";
				StartInMainMenu();
				Assert.False(LordeNorUserAccount.Instance.IsAuthenticated());
				CustomizePlayerCardsController cards = Object.FindObjectOfType<CustomizePlayerCardsController>();
				Assert.Empty(cards.PlayerCardsContentHolder.GetComponentsInChildren<Toggle>());

				PlayFabSettings.TitleId = title;
				ButtonNamed("ProfileButton").onClick.Invoke();
				TestGame.StepUntil(() => LordeNorUserAccount.Instance.IsAuthenticated(), 5f, "the sign-in");
				Host.Step(2);
				Assert.Equal("500", cards.TotalUserCredits.text);
			}
		}

			// A8: the reward video button plays the rewarded video; watched to the end it grants 15
		// credits, shown at once; a video left early grants nothing.
		[Fact]
		public void A8_RewardVideoGrantsCredits()
		{
			using (new TestGame())
			{
				StartInMainMenu();
				LordeNorUserAccount account = LordeNorUserAccount.Instance;
				CustomizeChampionsController champions = Object.FindObjectOfType<CustomizeChampionsController>();
				TaldetoAdWidget widget = Object.FindObjectOfType<TaldetoAdWidget>();
				Assert.Equal("Watch a video for a reward", widget.Text_OpenRewardVideo.text);

				widget.GetComponent<Button>().onClick.Invoke();
				Assert.Equal(1, SA.UltimateAds.RewardedVideo.StandInShowCount);
				Assert.True(AudioController.IsPausedAll);
				TestGame.StepUntil(() => account.GetPlayerCreditValue() == 515, 2f, "the reward");
				Assert.False(AudioController.IsPausedAll);
				Assert.Equal("515", champions.TotalUserCredits.text);

				SA.UltimateAds.RewardedVideo.StandInWatchedToEnd = false;
				widget.GetComponent<Button>().onClick.Invoke();
				Host.Step(5);
				Assert.Equal(2, SA.UltimateAds.RewardedVideo.StandInShowCount);
				Assert.False(AudioController.IsPausedAll);
				Assert.Equal(515, account.GetPlayerCreditValue());
				Assert.False(GenericErrorLog.Instance.Container.activeSelf);
			}
		}

		// A8: the game over panel's call plays an interstitial now and then (chosen at random), and
		// never for an ad-free player.
		[Fact]
		public void A8_InterstitialPlaysUnlessAdFree()
		{
			using (new TestGame())
			{
				StartInMainMenu();
				GlobalSceneGameObject ads = GlobalSceneGameObject.instance;
				for (int i = 0; i < 40 && SA.UltimateAds.Video.StandInShowCount == 0; i++)
				{
					ads.PlayAdNetworkVideo();
					Host.Step(1);
				}
				Assert.Equal(1, SA.UltimateAds.Video.StandInShowCount);
				Assert.False(AudioController.IsPausedAll);

				// What an "ad free" item in the inventory turns on at sign-in.
				LordeNorUserAccount.Instance.IsAdFreeVersion = true;
				for (int i = 0; i < 40; i++)
				{
					ads.PlayAdNetworkVideo();
					Host.Step(1);
				}
				Assert.Equal(1, SA.UltimateAds.Video.StandInShowCount);
			}
		}

		// A10: the error popup and the notification show their message until OK; the loading icon
		// opens its spinner while loading and closes it after.
		[Fact]
		public void A10_PopupsAndLoadingIcon()
		{
			using (new TestGame())
			{
				StartInMainMenu();
				GenericErrorLog errors = GenericErrorLog.Instance;
				Assert.False(errors.Container.activeSelf);
				List<string> log = new List<string>();
				Application.LogCallback listen = (message, stack, type) => { if (type == LogType.Error) log.Add(message); };
				Application.logMessageReceived += listen;
				errors.LogErrorToDisplay("Something failed.", new string('x', 150));
				Application.logMessageReceived -= listen;
				Assert.True(errors.Container.activeSelf);
				Assert.Equal("Something failed.", errors.ErrorMessage.text);
				// The report is cut to its first 100 characters.
				Assert.Equal(new string('x', 100), Assert.Single(log));
				ButtonNamed("OK", errors.Container).onClick.Invoke();
				Assert.False(errors.Container.activeSelf);

				GenericNotification notification = GenericNotification.Instance;
				Assert.False(notification.Container.activeSelf);
				notification.LogNotificationToDisplay("First");
				notification.LogNotificationToDisplay("Second");
				Assert.True(notification.Container.activeSelf);
				Assert.Equal("Second", notification.Message.text);
				ButtonNamed("OK", notification.Container).onClick.Invoke();
				Assert.False(notification.Container.activeSelf);
				Assert.Equal(AudioHelper.Confirm, AudioController.LastPlayed);

				LoadingIcon icon = Object.FindObjectOfType<UserAcountViewGlobalProfileMenu>().LoadingIcon;
				Assert.False(icon.TweenEffector.IsObjectOpened());
				icon.IsLoading();
				Assert.True(icon.GetIsLoading());
				Assert.True(icon.animator.GetBool(LoadingIcon.IS_LOADING));
				Assert.True(icon.TweenEffector.IsObjectOpened());
				icon.PlayBeatingAnimation();
				Assert.True(icon.animator.GetBool(LoadingIcon.IS_BEATINGANIM));
				Assert.False(icon.animator.GetBool(LoadingIcon.IS_LOADING));
				Assert.True(icon.TweenEffector.IsObjectOpened());
				icon.StopLoading();
				Assert.False(icon.GetIsLoading());
				Assert.False(icon.TweenEffector.IsObjectOpened());
				icon.StopLoading();
				Assert.False(icon.TweenEffector.IsObjectOpened());
			}
		}
	}
}
