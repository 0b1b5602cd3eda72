using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LordeNor.Example
{
	/// <summary>
	/// The level "Level_Olympus" (the SceneUnityName of the level settings' Olympus entry): the
	/// stage, "SceneController" with the GameController, the touch controls, the camera, the HUD,
	/// the character selection pane shown before the match and the game over panel.
	/// </summary>
	public static class LevelOlympusScene
	{
		/// <summary>Length of a match (the GameController's GAMEEND_COUNTDOWNTIME in this scene).</summary>
		public const float MatchSeconds = 30f;

		/// <summary>Width of the main floor.</summary>
		public const float FloorWidth = 180f;

		public static void Setup()
		{
			SceneKit.EventSystem();

			LevelKit.Stage stage = LevelKit.BuildStage("Olympus", FloorWidth);
			LevelKit.CenterOfGame(new Vector2(0f, 20f));
			LevelKit.Camera(stage);
			LevelKit.Hud hud = LevelKit.BuildHud();
			LevelKit.Controls(hud.Canvas);

			GameObject sceneController = SceneKit.Object("SceneController");
			GameController controller = SceneKit.Add<GameController>(sceneController);
			controller.GAMESTART_COUNTDOWNTIME = 15f;
			controller.GAMERESPAWNTIME = 5f;
			controller.GAMEEND_COUNTDOWNTIME = MatchSeconds;
			controller.AmbientAudioIDForLevel = "Ambience_Olympus";
			LevelTraversalAIHelper navigation = LevelKit.Navigation(stage, controller);
			LevelKit.WireGameController(controller, stage, hud, navigation);
			controller.staticNetworkedObjects.Add(MovingPlatform(stage));

			controller.LeftGameEarlyMessage = SceneKit.Text("LeftGameEarlyMessage", hud.Canvas, "You left the game.").gameObject;

			MoveListWidget moveList = LevelKit.MoveList(hud.Canvas);
			controller.moveListDisplay = moveList;

			controller.localSelectPane = SelectionPane(hud.Canvas, moveList);
			controller.gameOverPanel = GameOverPanel(hud.Canvas, controller);
		}

		/// <summary>
		/// The platform that drifts across the sky above the top platform, a static networked
		/// object: online, the host moves it and the others follow. It sits above any jump and has
		/// no collider, so the fighters' stage and the bots' grid are those of the fixed stage.
		/// </summary>
		static LordeNorNetworkIdentity MovingPlatform(LevelKit.Stage stage)
		{
			GameObject platform = SceneKit.Object("SkyPlatform", stage.Root, new Vector2(-6f, 60f));
			LordeNorNetworkIdentity identity = SceneKit.Add<LordeNorNetworkIdentity>(platform);
			identity.IsAssetStatic = true;
			identity.StaticAssetID = "Olympus_MovingPlatform";
			SceneKit.Add<LordeNorWalkableMover>(platform);
			return identity;
		}

		/// <summary>
		/// The pane before the match: a name toggle per player, a toggle per fighter and Play.
		/// </summary>
		static CharacterSelectionPane SelectionPane(GameObject canvas, MoveListWidget moveList)
		{
			GameObject paneObject = SceneKit.Object("CharacterSelectionPane", canvas);
			CharacterSelectionPane pane = SceneKit.Add<CharacterSelectionPane>(paneObject);
			pane.CharacterSelectView = paneObject;
			pane.CharacterCustomToggleGroup = SceneKit.Add<ToggleGroup>("CharacterToggleGroup", paneObject).gameObject;
			pane.CharacterSelectionContentContainer = SceneKit.Object("CharacterSelectionContent", paneObject);
			pane.PlayerNameSelectionGroup = SceneKit.Add<ToggleGroup>("PlayerNameToggleGroup", paneObject);
			pane.PlayerNameSelectionContainer = SceneKit.Object("PlayerNameSelectionContainer", paneObject);
			pane.PlayerNamePrefab = SceneKit.Asset<GameObject>("UI/PlayerNameToggle");
			pane.ScrollablePrefab = SceneKit.Asset<GameObject>("UI/CharacterSelectCell");
			pane.PreGameStateInformationText = SceneKit.Text("PreGameStateInformation", paneObject);
			pane.playButton = SceneKit.Button("PlayButton", paneObject, pane.OnCharacterSelected);
			pane.moveListDisplay = moveList;
			return pane;
		}

		/// <summary>The results panel: one row per player, this player's XP and credits, buttons.</summary>
		static GameObject GameOverPanel(GameObject canvas, GameController controller)
		{
			GameObject panelObject = SceneKit.Object("GameOverPanel", canvas);
			GameOverPanel panel = SceneKit.Add<GameOverPanel>(panelObject);
			panel.gameController = controller;
			panel.GameStatsPanel = SceneKit.Object("GameStatsPanel", panelObject);
			panel.PlayerStatPanel = SceneKit.Object("PlayerStatPanel", panelObject);
			panel.PlayerGameStatPrefab = SceneKit.Asset<GameObject>("UI/PlayerGameStat");
			panel.PlayerOverviewContainer = SceneKit.Object("PlayerOverviewContainer", panel.PlayerStatPanel);
			panel.PlayerOverviewPrefab = SceneKit.Asset<GameObject>("UI/PostGameStatCell");
			// The panel appears when this effect opens it.
			panel.FXGameOverTween = SceneKit.Tween("GameOverFX", canvas, panelObject);
			panel.TweenToggleGameOverviewPanel = SceneKit.Tween("GameOverviewToggle", panelObject, panel.GameStatsPanel);
			panel.experienceScroller = SceneKit.Add<EnhancedUI.EnhancedScroller.EnhancedScroller>("ExperienceScroller", panel.PlayerStatPanel);
			panel.experienceCellViewPrefab = SceneKit.Asset<PlayerPostGameExperienceCellView>("UI/PostGameStatCell");
			panel.CreditEarned = SceneKit.Text("CreditEarned", panel.PlayerStatPanel);
			panel.XPEarned = SceneKit.Text("XPEarned", panel.PlayerStatPanel);
			panel.CurrentTotalXP = SceneKit.Text("CurrentTotalXP", panel.PlayerStatPanel);
			panel.NextLevelXP = SceneKit.Text("NextLevelXP", panel.PlayerStatPanel);
			panel.NextLevelNumber = SceneKit.Text("NextLevelNumber", panel.PlayerStatPanel);
			panel.XPSlider = SceneKit.Image("XPSlider", panel.PlayerStatPanel, "GameOver_XPBar");
			panel.RightArrow = SceneKit.Image("RightArrow", panelObject, "GameOver_RightArrow").gameObject;
			panel.GameOverAnimator = SceneKit.Add<Animator>(panelObject);
			SceneKit.Button("PlayAgainButton", panelObject, panel.PlayAgainPressed);
			SceneKit.Button("MainMenuButton", panelObject, panel.MainMenuPressed);
			SceneKit.Button("GameOverviewButton", panelObject, panel.OpenGameOverview);
			SceneKit.Button("PlayerOverviewButton", panelObject, panel.OpenPlayerOverview);
			return panelObject;
		}

		// What the player does on this scene.

		public static CharacterSelectionPane Pane
		{
			get { return GameController.Instance != null ? GameController.Instance.localSelectPane : null; }
		}

		/// <summary>The selection pane is up and lists the fighters.</summary>
		public static bool IsSelectionShown()
		{
			CharacterSelectionPane pane = Pane;
			return pane != null && pane.gameObject.activeInHierarchy && pane.ToggleForCharacterSelection != null
				&& pane.ToggleForCharacterSelection.Count > 0;
		}

		/// <summary>
		/// Taps the fighter's toggle in the pane (if it can be tapped) and then Play. False if the
		/// fighter's toggle is missing or locked.
		/// </summary>
		public static bool ChooseFighterAndPlay(string fighter)
		{
			CharacterSelectionPane pane = Pane;
			Toggle toggle = pane.ToggleForCharacterSelection.Find(t => t.name == fighter);
			if (toggle == null || !toggle.interactable)
			{
				return false;
			}
			toggle.Select();
			toggle.isOn = true;
			pane.playButton.onClick.Invoke();
			return true;
		}

		/// <summary>The game over panel is showing (ShowGameOverPanel has run).</summary>
		public static bool IsGameOverShown()
		{
			GameOverPanel panel = Object.FindObjectOfType<GameOverPanel>();
			return panel != null && panel.gameObject.activeInHierarchy && panel.GameStatsPanel.activeInHierarchy;
		}
	}
}
