using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.UI;

namespace LordeNor.Example
{
	/// <summary>
	/// The pieces every fighting scene has (the level scenes and the training scene): the stage
	/// geometry, the navigation helpers of the bots, the touch controls, the camera, the spawn
	/// points and the HUD. Each is built as the scene file holds it and wired to the scene's
	/// GameController.
	/// </summary>
	public static class LevelKit
	{
		// Layers of the level geometry (the fighters' ground, wall and collision masks name them).
		public const string SolidLayer = "Level";
		public const string PlatformLayer = "Platform";
		public const string WallLayer = "Wall";

		// Heights of the one-way platforms above the floor: a fighter's jump rises about 13 units
		// (80 units/s against 240 units/s² of gravity), a jump and an air jump about 26. Their tops
		// (13 and 26) sit 3 below rows of the bots' navigation grid, whose rows are 12.99 apart and
		// start at the bottom of the bounds, so the node over each surface is a standing spot.
		public const float PlatformHeight = 12f;
		public const float TopPlatformHeight = 25f;

		/// <summary>The built stage.</summary>
		public sealed class Stage
		{
			public GameObject Root;
			public BoxCollider2D Floor;
			public List<LevelPlatformInfo> Platforms = new List<LevelPlatformInfo>();
			public List<GameObject> SpawnPoints = new List<GameObject>();
			public Vector2 BoundsMin;
			public float BoundsWidth;
			public float BoundsHeight;
		}

		/// <summary>
		/// A floating-island stage: a solid main floor (top at y = 0) with grabbable walls on both
		/// sides, two one-way platforms above it and one higher up in the middle. Sizes are in the
		/// fighters' units (a fighter is about 8 tall); the navigation grid spaces its nodes 15
		/// apart, so the platforms span several nodes.
		/// </summary>
		public static Stage BuildStage(string name, float floorWidth)
		{
			Stage stage = new Stage();
			stage.Root = SceneKit.Object(name);
			float half = floorWidth / 2f;
			const float floorDepth = 40f;
			const float wallDepth = 4f;

			stage.Floor = SceneKit.Block("MainFloor", stage.Root, SolidLayer, new Vector2(0f, 0f), new Vector2(floorWidth, floorDepth));
			BoxCollider2D leftWall = SceneKit.Block("MainFloorWallLeft", stage.Root, WallLayer, new Vector2(-half - wallDepth / 2f, -1f), new Vector2(wallDepth, floorDepth - 2f));
			BoxCollider2D rightWall = SceneKit.Block("MainFloorWallRight", stage.Root, WallLayer, new Vector2(half + wallDepth / 2f, -1f), new Vector2(wallDepth, floorDepth - 2f));
			stage.Platforms.Add(PlatformInfo(stage.Floor, false, leftWall, rightWall));

			float platformWidth = Mathf.Max(30f, floorWidth * 0.25f);
			BoxCollider2D left = SceneKit.Block("PlatformLeft", stage.Root, PlatformLayer, new Vector2(-floorWidth * 0.28f, PlatformHeight), new Vector2(platformWidth, 2f));
			BoxCollider2D right = SceneKit.Block("PlatformRight", stage.Root, PlatformLayer, new Vector2(floorWidth * 0.28f, PlatformHeight), new Vector2(platformWidth, 2f));
			BoxCollider2D top = SceneKit.Block("PlatformTop", stage.Root, PlatformLayer, new Vector2(0f, TopPlatformHeight), new Vector2(platformWidth, 2f));
			stage.Platforms.Add(PlatformInfo(left, true));
			stage.Platforms.Add(PlatformInfo(right, true));
			stage.Platforms.Add(PlatformInfo(top, true));

			// Unique names: players are sent to a spawn point by looking its name up. A fighter spawns
			// on the first ground below its point: 1 and 2 on the side platforms, 3 and 4 on the
			// floor between them.
			stage.SpawnPoints.Add(SceneKit.Object("SpawnPoint1", stage.Root, new Vector2(-half * 0.6f, PlatformHeight + 8f)));
			stage.SpawnPoints.Add(SceneKit.Object("SpawnPoint2", stage.Root, new Vector2(half * 0.6f, PlatformHeight + 8f)));
			stage.SpawnPoints.Add(SceneKit.Object("SpawnPoint3", stage.Root, new Vector2(-half * 0.25f, 8f)));
			stage.SpawnPoints.Add(SceneKit.Object("SpawnPoint4", stage.Root, new Vector2(half * 0.25f, 8f)));

			// Leaving this box is a KO: well beyond the floor's sides, below it and above the top.
			stage.BoundsMin = new Vector2(-half - 90f, 3f - 9f * 7.5f * Mathf.Sqrt(3f));
			stage.BoundsWidth = floorWidth + 180f;
			stage.BoundsHeight = 260f;

			return stage;
		}

		static LevelPlatformInfo PlatformInfo(BoxCollider2D platform, bool canPassThrough, params BoxCollider2D[] walls)
		{
			LevelPlatformInfo info = new LevelPlatformInfo();
			info.CanPassThrough = canPassThrough;
			info.Platform = platform;
			info.ScalableWalls = new List<BoxCollider2D>(walls);
			return info;
		}

		/// <summary>The object named CenterOfGame, which fighters turn towards and arrows point at.</summary>
		public static GameObject CenterOfGame(Vector2 position)
		{
			return SceneKit.Object("CenterOfGame", null, position);
		}

		/// <summary>
		/// The follow camera with its limits (offsets from the camera's position), somewhat inside
		/// the KO bounds: a fighter beyond them gets an off-screen arrow.
		/// </summary>
		public static ProCamera2D Camera(Stage stage)
		{
			Vector2 position = new Vector2(0f, 20f);
			GameObject cameraObject = SceneKit.Object("Main Camera", null, position);
			cameraObject.tag = "MainCamera";
			SceneKit.Add<Camera>(cameraObject);
			ProCamera2D camera = SceneKit.Add<ProCamera2D>(cameraObject);
			ProCamera2DNumericBoundaries limits = SceneKit.Add<ProCamera2DNumericBoundaries>(cameraObject);
			limits.LeftBoundary = stage.BoundsMin.x + 30f - position.x;
			limits.RightBoundary = stage.BoundsMin.x + stage.BoundsWidth - 30f - position.x;
			limits.BottomBoundary = stage.BoundsMin.y + 40f - position.y;
			limits.TopBoundary = stage.BoundsMin.y + stage.BoundsHeight - 60f - position.y;
			return camera;
		}

		/// <summary>
		/// The bots' view of the level: which colliders are platforms and walls, the layer masks that
		/// classify them and the navigation grid built over the GameController's bounds.
		/// </summary>
		public static LevelTraversalAIHelper Navigation(Stage stage, GameController gameController)
		{
			GameObject helperObject = SceneKit.Object("LevelTraversalAIHelper");
			LevelTraversalAIHelper helper = SceneKit.Add<LevelTraversalAIHelper>(helperObject);
			helper.PlatformInformation = stage.Platforms;
			helper.BottomFloor = stage.Floor;
			helper.GameController = gameController;
			helper.LayerMaskForLevelObjects = LayerMask.GetMask(SolidLayer, PlatformLayer, WallLayer);
			helper.LayerMaskForDirectionalLevelObjects = LayerMask.GetMask(PlatformLayer);
			helper.LayerMaskForBiDirectionalLevelObject = LayerMask.GetMask(SolidLayer, WallLayer);
			helper.LayerMaskForClimbable = LayerMask.GetMask(WallLayer);

			GameObject gridObject = SceneKit.Object("NavMeshGrid");
			NavMeshGrid grid = SceneKit.Add<NavMeshGrid>(gridObject);
			grid.gameController = gameController;
			grid.NodesParentContainer = SceneKit.Object("Nodes", gridObject).transform;
			grid.LevelTraversalHelper = helper;
			helper.NavMeshGrid = grid;
			return helper;
		}

		/// <summary>
		/// The object named InputController and the touch widgets it finds by their registered
		/// names: the left joystick and the jump, primary, defense and alt buttons (each with its
		/// charge indicator).
		/// </summary>
		public static InputController Controls(GameObject hudCanvas)
		{
			InputController input = SceneKit.Add<InputController>(SceneKit.Object("InputController"));

			GameObject touch = SceneKit.Object("TouchControls", hudCanvas);
			UltimateJoystick joystick = SceneKit.Add<UltimateJoystick>("LeftDPad", touch);
			joystick.joystickName = "LeftDPad";

			input.jumpButton = TouchButton("JumpButton", touch, out input.JumpChargeController);
			input.primaryButton = TouchButton("PrimaryButton", touch, out input.PrimaryChargeController);
			input.defenseButton = TouchButton("DefenseButton", touch, out input.DefenseChargeController);
			input.altButton = TouchButton("AltButton", touch, out input.AltChargeController);
			input.leftJoystick = joystick;
			input.JumpChargeIcon = input.JumpChargeController.ChargeFillImage;
			input.PrimaryChargeIcon = input.PrimaryChargeController.ChargeFillImage;
			input.DefenseChargeIcon = input.DefenseChargeController.ChargeFillImage;
			input.AltChargeIcon = input.AltChargeController.ChargeFillImage;
			return input;
		}

		static UltimateButton TouchButton(string name, GameObject parent, out UltimateButtonChargeController charge)
		{
			GameObject buttonObject = SceneKit.Object(name, parent);
			UltimateButton button = SceneKit.Add<UltimateButton>(buttonObject);
			button.buttonName = name;
			charge = SceneKit.Add<UltimateButtonChargeController>(buttonObject);
			charge.ChargeFillImage = SceneKit.Image(name + "Charge", buttonObject, "TouchButton_Charge");
			return button;
		}

		/// <summary>The HUD canvas: the players' panels, the match timer and the start countdown.</summary>
		public sealed class Hud
		{
			public GameObject Canvas;
			public GameObject PlayerUIContainer;
			public GameObject RuntimeAdditions;
			public Text StartValue;
			public Text EndMinutes;
			public Text EndSeconds;
			public Animator Countdown;
		}

		public static Hud BuildHud()
		{
			Hud hud = new Hud();
			hud.Canvas = SceneKit.Object("HUDCanvas");
			SceneKit.Add<Canvas>(hud.Canvas);
			hud.PlayerUIContainer = SceneKit.Object("PlayerUIContainer", hud.Canvas);
			// Name tags above the fighters are moved under here while the fighters live.
			hud.RuntimeAdditions = SceneKit.Object("RuntimeAdditions", hud.Canvas);
			hud.StartValue = SceneKit.Text("GameStartValue", hud.Canvas, "00");
			hud.EndMinutes = SceneKit.Text("GameEndMinutes", hud.Canvas, "00");
			hud.EndSeconds = SceneKit.Text("GameEndSeconds", hud.Canvas, "00");
			hud.Countdown = SceneKit.Add<Animator>("Countdown", hud.Canvas);
			return hud;
		}

		/// <summary>The move list of the chosen fighter: a name and one line per move.</summary>
		public static MoveListWidget MoveList(GameObject parent)
		{
			MoveListWidget moveList = SceneKit.Add<MoveListWidget>("MoveList", parent);
			GameObject root = moveList.gameObject;
			moveList.CharacterName = SceneKit.Text("CharacterName", root);
			moveList.PrimaryTapMoveDesc = SceneKit.Text("PrimaryTap", root);
			moveList.PrimaryHoldMoveDesc = SceneKit.Text("PrimaryHold", root);
			moveList.PrimaryTapAirMoveDesc = SceneKit.Text("PrimaryTapAir", root);
			moveList.PrimaryHoldAirMoveDesc = SceneKit.Text("PrimaryHoldAir", root);
			moveList.AltTapMoveDesc = SceneKit.Text("AltTap", root);
			moveList.AltHoldMoveDesc = SceneKit.Text("AltHold", root);
			moveList.AltTapAirMoveDesc = SceneKit.Text("AltTapAir", root);
			moveList.AltHoldAirMoveDesc = SceneKit.Text("AltHoldAir", root);
			moveList.DefenseTapMoveDesc = SceneKit.Text("DefenseTap", root);
			moveList.DefenseHoldMoveDesc = SceneKit.Text("DefenseHold", root);
			moveList.DefenseTapAirMoveDesc = SceneKit.Text("DefenseTapAir", root);
			moveList.DefenseHoldAirMoveDesc = SceneKit.Text("DefenseHoldAir", root);
			return moveList;
		}

		/// <summary>The level fields every GameController (and TrainingGameController) has.</summary>
		public static void WireGameController(GameController controller, Stage stage, Hud hud, LevelTraversalAIHelper navigation)
		{
			controller.spawnLocations = stage.SpawnPoints;
			controller.boundsTopLeft = stage.BoundsMin;
			controller.boundsWidth = stage.BoundsWidth;
			controller.boundsHeight = stage.BoundsHeight;
			controller.playerUIContainer = hud.PlayerUIContainer;
			controller.playerUIPrefab = SceneKit.Asset<GameObject>("UI/PlayerUI");
			controller.CanvasRuntimeAdditionsLocal = hud.RuntimeAdditions;
			controller.AudioControllerSceneAdditionsLocal = SceneKit.Object("AudioControllerSceneAdditions");
			controller.GameStartValueText = hud.StartValue;
			controller.GameEndCountMinutes = hud.EndMinutes;
			controller.GameEndCountSeconds = hud.EndSeconds;
			controller.GameCountDownAnimator = hud.Countdown;
			controller.AILevelHelper = navigation;
		}
	}
}
