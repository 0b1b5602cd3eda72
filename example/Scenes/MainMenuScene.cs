/*
 * Builds the main menu in code, as its scene file would hold it. Setup makes an event system and
 * one canvas, then each private builder hangs a screen under that canvas, fills its component's
 * fields with the child objects it creates and binds each button's OnClick to one of that
 * component's methods. Setup ignores the builders' return values. The multiplayer builder, the
 * matchmaking widget, the preview spot and its plinth sit at the scene root instead of under the
 * canvas. Tap and IsInvitationShown work on the built scene at run time, finding objects by type
 * rather than keeping references.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordeNor.Example
{
	/// <summary>
	/// "MainMenu": the profile menu at the top right, the customise-champions screen (fighter list,
	/// skins, preview spot) and the customise-player-cards screen, and the reward video button.
	/// </summary>
	public static class MainMenuScene
	{
		public static void Setup()
		{
			SceneKit.EventSystem();

			GameObject canvas = SceneKit.Object("MainMenuCanvas");
			SceneKit.Add<Canvas>(canvas);

			ProfileMenu(canvas);
			ChampionsScreen(canvas);
			PlayerCardsScreen(canvas);
			OnlinePlay(canvas);

			// The widget gets a child label, and the Button is added to the widget's own object
			// rather than to a child as SceneKit.Button would do, so tapping the widget calls
			// PlayRewardAddPressed directly.
			TaldetoAdWidget adWidget = SceneKit.Add<TaldetoAdWidget>("RewardVideoButton", canvas);
			adWidget.Text_OpenRewardVideo = SceneKit.Text("RewardVideoLabel", adWidget.gameObject);
			SceneKit.Add<Button>(adWidget.gameObject).onClick.AddListener(adWidget.PlayRewardAddPressed);
		}

		/// <summary>
		/// The menu has three layers: a compact bar with the name, the card icon and ProfileButton;
		/// playerProfilePanel, expanded by ProfileButton, with credits, level and the invite badge;
		/// and GooglePlayFullProfilePanel, a sibling of that panel, holding the platform buttons.
		/// </summary>
		static UserAcountViewGlobalProfileMenu ProfileMenu(GameObject canvas)
		{
			GameObject menuObject = SceneKit.Object("GlobalProfileMenu", canvas);
			UserAcountViewGlobalProfileMenu menu = SceneKit.Add<UserAcountViewGlobalProfileMenu>(menuObject);
			menu.playerProfilePanel = SceneKit.Object("PlayerProfilePanel", menuObject);
			// Both name labels, the compact one and the expanded one, go into profileNameUpdates,
			// so the menu holds every place the player's name appears.
			menu.profileNameUpdates.Add(SceneKit.Add<TextMeshProUGUI>("PlayerName", menuObject));
			menu.profileNameUpdates.Add(SceneKit.Add<TextMeshProUGUI>("PlayerNameExpanded", menu.playerProfilePanel));
			menu.ProfileViewAnimator = SceneKit.Tween("ProfileViewTween", menuObject, menu.playerProfilePanel);
			menu.ExpandViewCreditsText = SceneKit.Text("Credits", menu.playerProfilePanel);
			menu.ExpandViewLevelText = SceneKit.Text("Level", menu.playerProfilePanel);
			menu.Text_ExpandViewCreditsLabel = SceneKit.Text("CreditsLabel", menu.playerProfilePanel);
			menu.Text_ExpandViewLevelLabel = SceneKit.Text("LevelLabel", menu.playerProfilePanel);
			menu.GameInviteCountImage = SceneKit.Image("GameInviteCountImage", menu.playerProfilePanel, "Profile_InviteBadge").gameObject;
			// This text sits under the badge image and starts empty, which is what
			// IsInvitationShown reads.
			menu.gameInviteCount = SceneKit.Text("GameInviteCount", menu.GameInviteCountImage);
			menu.PlayerCardIcon = SceneKit.Image("PlayerCardIcon", menuObject, "Card_Default");
			SceneKit.Button("ProfileButton", menuObject, menu.GlobalPlayerProfileClicked);
			SceneKit.Button("CloseButton", menu.playerProfilePanel, menu.CloseExtendPanelClicked);

			menu.GooglePlayFullProfilePanel = SceneKit.Object("FullProfilePanel", menuObject);
			GameObject full = menu.GooglePlayFullProfilePanel;
			// GetComponentInChildren finds the label that SceneKit.Button made under the button,
			// since it is the only Text there. Unlike the other two, MyProfileButton sits on the
			// expanded panel and not on the full panel.
			menu.Text_MyProfile = SceneKit.Button("MyProfileButton", menu.playerProfilePanel, menu.MyProfileClicked).GetComponentInChildren<Text>();
			menu.Text_GameInvitations = SceneKit.Button("GameInvitationsButton", full, menu.GameInvitationsClicked).GetComponentInChildren<Text>();
			menu.Text_SignOut = SceneKit.Button("SignOutButton", full, menu.OnSignOutClicked).GetComponentInChildren<Text>();
			GameObject leaderboards = SceneKit.Button("LeaderboardsButton", full, menu.ShowLeaderboards).gameObject;
			GameObject achievements = SceneKit.Button("AchievementsButton", full, menu.ShowAchievementsPressed).gameObject;
			SceneKit.Button("CloseFullButton", full, menu.CloseFullPanelClicked);
			// Leaderboards and achievements are listed as Google Play specific, and the Game
			// Center button as Game Center specific. The Game Center button gets null, so
			// SceneKit.Button adds no listener and its OnClick stays empty.
			menu.GooglePlayGamesSpecific.Add(leaderboards);
			menu.GooglePlayGamesSpecific.Add(achievements);
			menu.GameCenterSpecific.Add(SceneKit.Button("GameCenterButton", full, null).gameObject);

			GameObject loadingIconObject = SceneKit.Object("ProfileLoadingIcon", menuObject);
			menu.LoadingIcon = SceneKit.Add<LoadingIcon>(loadingIconObject);
			// The LoadingIcon and its Animator share one object, and the spinner is a child of
			// that object.
			menu.LoadingIcon.animator = SceneKit.Add<Animator>(loadingIconObject);
			// The spinner that the icon's tween opens while loading and closes after.
			GameObject spinner = SceneKit.Image("Spinner", loadingIconObject, "UI_Spinner").gameObject;
			// The spinner starts inactive, so nothing spins until the tween opens it.
			spinner.SetActive(false);
			menu.LoadingIcon.TweenEffector = SceneKit.Tween("SpinnerTween", loadingIconObject, spinner);
			return menu;
		}

		/// <summary>
		/// The champions screen has a header, a footer and a dimmer, the scrollable fighter list
		/// with its toggle group, and an extended panel per fighter. That panel has an overview of
		/// four options (skins, taunts, intros, victory poses) and an options panel with one
		/// toggle-group holder per option.
		/// </summary>
		static CustomizeChampionsController ChampionsScreen(GameObject canvas)
		{
			GameObject screen = SceneKit.Object("CustomizeChampions", canvas);
			CustomizeChampionsController champions = SceneKit.Add<CustomizeChampionsController>(screen);
			champions.TotalUserCredits = SceneKit.Text("TotalUserCredits", screen);
			champions.UserPlayerName = SceneKit.Add<TextMeshProUGUI>("UserPlayerName", screen);
			champions.HeaderContainer = SceneKit.Object("Header", screen);
			champions.FooterContainer = SceneKit.Object("Footer", screen);
			champions.Dimmer = SceneKit.Image("Dimmer", screen, "UI_Dimmer");
			SceneKit.Button("BackButton", champions.HeaderContainer, champions.GoBackPressed);

			champions.CharacterSelectionScrollable = SceneKit.Object("CharacterSelectionScrollable", screen);
			champions.CharacterCustomToggleGroup = SceneKit.Add<ToggleGroup>("CharacterToggleGroup", champions.CharacterSelectionScrollable).gameObject;
			champions.ScrollablePrefab = SceneKit.Asset<GameObject>("UI/CharacterSelectCell");
			champions.moveListDisplay = LevelKit.MoveList(screen);
			// The null parent puts the preview spot at the scene root at the world origin. Block
			// sets the plinth's transform at its top centre (0, 0) with offset (0, -2), so its 20
			// by 4 collider spans x -10 to 10 and y -4 to 0, and the spot stands on its top edge.
			champions.SpawnLocationForCharacterPreview = SceneKit.Object("CharacterPreviewSpot", null, new Vector2(0f, 0f));
			// The preview fighter stands on a plinth and turns towards the centre of the view.
			SceneKit.Block("PreviewPlinth", null, LevelKit.SolidLayer, new Vector2(0f, 0f), new Vector2(20f, 4f));
			LevelKit.CenterOfGame(new Vector2(-20f, 0f));

			GameObject extended = SceneKit.Object("CharacterCustomizeExtendedPanel", screen);
			champions.CharacterCustomizeExtendedPanel = extended;
			champions.CharacterCustomize_CharacterName = SceneKit.Text("CharacterName", extended);
			champions.OptionsPanelHeader = SceneKit.Text("OptionsPanelHeader", extended);
			// The fighter's panel always opens on its options; closing it closes them, which clears
			// the generated option toggles and ends with CloseCharacterCustomizeExtendPanel.
			SceneKit.Button("CloseButton", extended, champions.CustomizeOptionsClosed);

			champions.OptionsOverviewPanel = SceneKit.Object("OptionsOverviewPanel", extended);
			// Each overview button opens its own option panel; its label Text is kept in a field,
			// and the Pref text beside it belongs to the same option.
			champions.TextSkinsButton = SceneKit.Button("SkinsButton", champions.OptionsOverviewPanel, champions.SkinsOpened).GetComponentInChildren<Text>();
			champions.TextTauntsButton = SceneKit.Button("TauntsButton", champions.OptionsOverviewPanel, champions.TauntsOpened).GetComponentInChildren<Text>();
			champions.TextIntrosButton = SceneKit.Button("IntrosButton", champions.OptionsOverviewPanel, champions.IntroOpened).GetComponentInChildren<Text>();
			champions.TextVictoryPoseButton = SceneKit.Button("VictoryButton", champions.OptionsOverviewPanel, champions.VictoryOpened).GetComponentInChildren<Text>();
			champions.SkinsPrefText = SceneKit.Text("SkinsPref", champions.OptionsOverviewPanel);
			champions.TauntsPrefText = SceneKit.Text("TauntsPref", champions.OptionsOverviewPanel);
			champions.IntrosPrefText = SceneKit.Text("IntrosPref", champions.OptionsOverviewPanel);
			champions.VictoryPrefText = SceneKit.Text("VictoryPref", champions.OptionsOverviewPanel);

			champions.OptionsPanel = SceneKit.Object("OptionsPanel", extended);
			champions.SkinsOptionPanel = SceneKit.Object("SkinsOptionPanel", champions.OptionsPanel);
			// Each content holder is a ToggleGroup's object, so the option toggles created under
			// it are grouped together. There are four such holders.
			champions.SkinsOptionContentHolder = SceneKit.Add<ToggleGroup>("SkinsContent", champions.SkinsOptionPanel).gameObject;
			champions.TauntsOptionPanel = SceneKit.Object("TauntsOptionPanel", champions.OptionsPanel);
			champions.TauntsOptionContentHolder = SceneKit.Add<ToggleGroup>("TauntsContent", champions.TauntsOptionPanel).gameObject;
			champions.IntroOptionPanel = SceneKit.Object("IntroOptionPanel", champions.OptionsPanel);
			champions.IntroOptionContentHolder = SceneKit.Add<ToggleGroup>("IntroContent", champions.IntroOptionPanel).gameObject;
			champions.VictoryOptionPanel = SceneKit.Object("VictoryOptionPanel", champions.OptionsPanel);
			champions.VictoryOptionContentHolder = SceneKit.Add<ToggleGroup>("VictoryContent", champions.VictoryOptionPanel).gameObject;
			// This toggle prefab is the same asset that PlayerCardsScreen uses.
			champions.CustomizeContentButton = SceneKit.Asset<GameObject>("UI/CustomAssetToggle");
			// This button and the extended panel's CloseButton both call CustomizeOptionsClosed.
			SceneKit.Button("OptionsCloseButton", champions.OptionsPanel, champions.CustomizeOptionsClosed);

			champions.PurchaseIcon = SceneKit.Image("PurchaseIcon", champions.OptionsPanel, "UI_Purchase").gameObject;
			// The cost text is a child of the purchase icon, so it shows and hides with the icon.
			champions.CostOnIcon = SceneKit.Text("CostOnIcon", champions.PurchaseIcon);
			champions.SavePreferenceIcon = SceneKit.Image("SavePreferenceIcon", champions.OptionsPanel, "UI_Save").gameObject;
			champions.PurchaseOKButton = SceneKit.Button("PurchaseOKButton", champions.OptionsPanel, champions.OptionsAcceptButtonPressed);
			return champions;
		}

		/// <summary>
		/// Online play: the builder of the multiplayer controller, the quick match and invite
		/// buttons, and the searching widget (a small "searching" badge that opens a panel with
		/// Cancel). The buttons call the controller, as the scene's OnClick lists do.
		/// </summary>
		static AsyncMatchmakingDisplay OnlinePlay(GameObject canvas)
		{
			// The builder sits on its own root object, outside the canvas.
			SceneKit.Add<MultiplayerControllerBuilder>(SceneKit.Object("MultiplayerControllerBuilder"));
			// The lambdas read MultiplayerController.Instance when tapped, not here, so the
			// controller only has to exist by the first tap. Quick match passes true and invite
			// passes false.
			SceneKit.Button("QuickMatchButton", canvas, () => MultiplayerController.Instance.SignInAndStartMPGame(true));
			SceneKit.Button("InviteFriendsButton", canvas, () => MultiplayerController.Instance.SignInAndStartMPGame(false));

			// The widget gets its own root object and Canvas, separate from MainMenuCanvas.
			GameObject displayObject = SceneKit.Object("MatchmakingDisplay");
			SceneKit.Add<Canvas>(displayObject);
			AsyncMatchmakingDisplay display = SceneKit.Add<AsyncMatchmakingDisplay>(displayObject);
			display.MainContainerDisplay = SceneKit.Object("MatchmakingContainer", displayObject);
			display.MiniIsWaitingWidget = SceneKit.Button("SearchingBadge", display.MainContainerDisplay, display.ShowExtendPanel).gameObject;
			display.ExtendOptionsWidget = SceneKit.Object("SearchingOptions", display.MainContainerDisplay);
			SceneKit.Button("CancelSearchButton", display.ExtendOptionsWidget, display.CancelMatchmaking);
			SceneKit.Button("CloseOptionsButton", display.ExtendOptionsWidget, display.HideExtendPanel);
			// The container is deactivated only after its children are built, so the whole widget
			// is hidden until something shows it.
			display.MainContainerDisplay.SetActive(false);
			return display;
		}

		/// <summary>Taps a button of the main menu or of the searching widget by its name.</summary>
		public static bool Tap(string button)
		{
			// This overload of FindObjectsOfType skips inactive objects. Names repeat in this
			// scene ("BackButton" on both customise screens, "CloseButton" twice,
			// "PurchaseOKButton" twice), and the first match in the returned order is the one
			// tapped.
			foreach (Button b in Object.FindObjectsOfType<Button>())
			{
				if (b.name == button && b.gameObject.activeInHierarchy && b.interactable)
				{
					b.onClick.Invoke();
					return true;
				}
			}
			// Returns false when no active, interactable button has that name.
			return false;
		}

		/// <summary>The profile menu's badge counts an invitation.</summary>
		public static bool IsInvitationShown()
		{
			UserAcountViewGlobalProfileMenu menu = Object.FindObjectOfType<UserAcountViewGlobalProfileMenu>();
			// Returns false when no menu exists, when the count is still "" as Text created it, or
			// when the count is "0"; a count such as "2" returns true.
			return menu != null && menu.gameInviteCount.text != "" && menu.gameInviteCount.text != "0";
		}

		/// <summary>
		/// The player-cards screen is flat: the content holder, purchase and save icons, OK button,
		/// preview image, header, credits and back button all sit directly under the screen, and
		/// the cost text sits under the purchase icon.
		/// </summary>
		static CustomizePlayerCardsController PlayerCardsScreen(GameObject canvas)
		{
			GameObject screen = SceneKit.Object("CustomizePlayerCards", canvas);
			CustomizePlayerCardsController cards = SceneKit.Add<CustomizePlayerCardsController>(screen);
			// The holder is a ToggleGroup's object, as on the champions screen, so the card
			// toggles created in it are grouped.
			cards.PlayerCardsContentHolder = SceneKit.Add<ToggleGroup>("PlayerCardsContent", screen).gameObject;
			cards.CustomizeContentButton = SceneKit.Asset<GameObject>("UI/CustomAssetToggle");
			cards.PurchaseIcon = SceneKit.Image("PurchaseIcon", screen, "UI_Purchase").gameObject;
			cards.PurchaseCost = SceneKit.Text("PurchaseCost", cards.PurchaseIcon);
			cards.SavePreferenceIcon = SceneKit.Image("SavePreferenceIcon", screen, "UI_Save").gameObject;
			cards.PurchaseOKButton = SceneKit.Button("PurchaseOKButton", screen, cards.OptionsAcceptButtonPressed);
			cards.PreviewContent = SceneKit.Image("PreviewContent", screen, "Card_Default");
			cards.Text_PlayerCardsHeader = SceneKit.Text("PlayerCardsHeader", screen);
			cards.TotalUserCredits = SceneKit.Text("TotalUserCredits", screen);
			SceneKit.Button("BackButton", screen, cards.GoBackPressed);
			return cards;
		}
	}
}
