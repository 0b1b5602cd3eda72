/*
 * Builds the tutorial scene from the shared LevelKit pieces (a 180-wide stage, camera, HUD and
 * touch controls), then puts a TrainingGameController on "SceneController" and hangs the
 * tutorial's panels, arrows and waypoints off it. The stage and HUD must exist before the
 * controller is wired, since WireGameController, the panels and the arrows take the stage and
 * hud.Canvas. Buttons call the controller's methods directly, and each waypoint holds a reference
 * back to the controller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordeNor.Example
{
	/// <summary>
	/// "IntroTrainingScene", the tutorial: a stage like the levels' with "SceneController" holding the
	/// TrainingGameController, its step panels and buttons, the arrows pointing at the controls and
	/// the three waypoints the player is sent to.
	/// </summary>
	public static class IntroTrainingScene
	{
		public static void Setup()
		{
			SceneKit.EventSystem();

			LevelKit.Stage stage = LevelKit.BuildStage("TrainingGround", 180f);
			LevelKit.CenterOfGame(new Vector2(0f, 20f));
			LevelKit.Camera(stage);
			LevelKit.Hud hud = LevelKit.BuildHud();
			LevelKit.Controls(hud.Canvas);

			GameObject sceneController = SceneKit.Object("SceneController");
			TrainingGameController controller = SceneKit.Add<TrainingGameController>(sceneController);
			controller.GAMERESPAWNTIME = 5f;
			// The navigation helper needs the controller, so it is built after it;
			// WireGameController then stores the helper as the controller's AILevelHelper.
			LevelTraversalAIHelper navigation = LevelKit.Navigation(stage, controller);
			LevelKit.WireGameController(controller, stage, hud, navigation);

			GameObject tutorial = SceneKit.Object("TutorialPanels", hud.Canvas);

			controller.GettingStartedPanel = SceneKit.Object("GettingStartedPanel", tutorial);
			SceneKit.Text("Welcome", controller.GettingStartedPanel, "Welcome to training!");
			SceneKit.Button("StartButton", controller.GettingStartedPanel, controller.StartTutoral);
			SceneKit.Button("SkipTutorialButton", controller.GettingStartedPanel, controller.SkipTutorialToMainMenu);

			controller.RegularStepPanel = SceneKit.Object("RegularStepPanel", tutorial);
			controller.DescriptionText = SceneKit.Text("DescriptionText", controller.RegularStepPanel);
			// Next gets a second listener after the one it is built with, so a tap moves to the
			// next state and then plays that step's audio.
			controller.NextStateButton = SceneKit.Button("NextButton", controller.RegularStepPanel, controller.MoveToNextState);
			controller.NextStateButton.onClick.AddListener(controller.PlayNextAudio);
			controller.LastStateButton = SceneKit.Button("BackButton", controller.RegularStepPanel, controller.PlayBackAudio);
			SceneKit.Button("LeaveButton", controller.RegularStepPanel, controller.SkipTutorialToMainMenu);

			controller.SignInRegsiterPanel = SceneKit.Object("SignInRegisterPanel", tutorial);
			SceneKit.Button("SignUpButton", controller.SignInRegsiterPanel, controller.SignUpPressed);
			SceneKit.Button("SkipSignUpButton", controller.SignInRegsiterPanel, controller.SkipSignUpPressed);

			controller.TutorialOverPanel = SceneKit.Object("TutorialOverPanel", tutorial);
			// The finished button plays its audio first and then loads the main menu, in the order
			// the listeners are added.
			Button finished = SceneKit.Button("MainMenuButton", controller.TutorialOverPanel, controller.PlayFinishedTutorialAudio);
			finished.onClick.AddListener(controller.LoadMainMenu);

			GameObject arrows = SceneKit.Object("Arrows", hud.Canvas);
			controller.Arrow_BoundsRight = SceneKit.Image("Arrow_BoundsRight", arrows, "Tutorial_Arrow").gameObject;
			controller.Arrow_BoundsLeft = SceneKit.Image("Arrow_BoundsLeft", arrows, "Tutorial_Arrow").gameObject;
			controller.Arrow_BoundsDown = SceneKit.Image("Arrow_BoundsDown", arrows, "Tutorial_Arrow").gameObject;
			controller.Arrow_Primary = SceneKit.Image("Arrow_Primary", arrows, "Tutorial_Arrow").gameObject;
			controller.Arrow_Special = SceneKit.Image("Arrow_Special", arrows, "Tutorial_Arrow").gameObject;
			controller.Arrow_Defense = SceneKit.Image("Arrow_Defense", arrows, "Tutorial_Arrow").gameObject;
			controller.Arrow_Jump = SceneKit.Image("Arrow_Jump", arrows, "Tutorial_Arrow").gameObject;

			// Waypoints: on the floor to the right, on the right platform, and on the top platform.
			controller.MoveToLocationWaypoint = Waypoint("MoveToLocationWaypoint", controller, new Vector2(stage.Floor.size.x * 0.3f, 0f));
			// x is 180 × 0.28 = 50.4, the same centre as PlatformRight, and ground is that
			// platform's height of 12, so the box stands on the platform.
			controller.JumpToWaypointLocation = Waypoint("JumpToWaypointLocation", controller, new Vector2(stage.Floor.size.x * 0.28f, LevelKit.PlatformHeight));
			// The top platform is centred at x = 0, so this waypoint stands on it at height 25.
			controller.DefenseLongJumpWaypoint = Waypoint("DefenseLongJumpWaypoint", controller, new Vector2(0f, LevelKit.TopPlatformHeight));
		}

		/// <summary>A trigger box standing on the ground at `ground`, with its two particle effects.</summary>
		static WaypointTraining Waypoint(string name, TrainingGameController controller, Vector2 ground)
		{
			// The box is raised 8 above `ground` so its 16-tall trigger reaches from the ground up
			// to 16 above it; for the first waypoint (54, 0) it spans y 0 to 16.
			GameObject waypointObject = SceneKit.Object(name, null, ground + new Vector2(0f, 8f));
			BoxCollider2D trigger = SceneKit.Add<BoxCollider2D>(waypointObject);
			trigger.isTrigger = true;
			trigger.size = new Vector2(10f, 16f);
			WaypointTraining waypoint = SceneKit.Add<WaypointTraining>(waypointObject);
			waypoint.gameController = controller;
			waypoint.WaitingOnAction = SceneKit.Add<ParticleSystem>("WaitingOnAction", waypointObject);
			waypoint.CompletedAction = SceneKit.Add<ParticleSystem>("CompletedAction", waypointObject);
			return waypoint;
		}

		public static TrainingGameController Controller
		{
			// This searches the loaded objects on every read and returns null when no
			// TrainingGameController exists, so callers in a loop should keep the result.
			get { return Object.FindObjectOfType<TrainingGameController>(); }
		}
	}
}
