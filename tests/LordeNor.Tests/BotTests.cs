using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>
	/// An offline match in the example's level with bots, as the bot tests play it: the player picks
	/// Atlas and stands still, the bots run the tree of their fighter prefab (src/Resources/Fighters).
	/// Task IDs are those of that tree.
	/// </summary>
	internal static class BotMatch
	{
		public const int HuntSelector = 10, CopyTarget = 13, ClosestPlayer = 14, FindPath = 15, FindNextDestination = 16, MoveTowards = 17, TargetUnchanged = 18;
		public const int StrikeSelector = 30, HandOnMove = 32, ExecuteMove = 33, ChargeSelector = 40, ChargeGate = 42;
		public const int RetreatSelector = 50, RetreatGate = 54, SafestNode = 55, SafePlatformPoint = 56;

		/// <summary>Starts in the level with `bots` bots, up to the character selection pane: the
		/// stage and its navigation grid are built, nobody has spawned yet. `beforeFirstFrame` runs
		/// once the level's objects exist, before the grid is built.</summary>
		public static void OpenLevel(int bots, System.Action beforeFirstFrame = null)
		{
			GameController.isOnlineMultiplayer = false;
			GameController.NumAIPlayersOnSinglePlayer = bots;
			GameScenes.PlayFrom(GameScenes.LevelOlympus);
			if (beforeFirstFrame != null)
			{
				beforeFirstFrame();
			}
			TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");
		}

		/// <summary>Plays Atlas and steps until the match runs (the bots' trees start then); returns
		/// the bots in player order.</summary>
		public static List<LordeNorPlayer> Play()
		{
			Assert.True(LevelOlympusScene.ChooseFighterAndPlay("Atlas"));
			TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 15f, "the match to start");
			List<LordeNorPlayer> bots = new List<LordeNorPlayer>();
			foreach (LordeNorPlayer player in GameController.players.Values)
			{
				if (player.isAIController)
				{
					bots.Add(player);
				}
			}
			bots.Sort((a, b) => a.PlayerNum.CompareTo(b.PlayerNum));
			return bots;
		}

		public static List<LordeNorPlayer> Start(int bots)
		{
			OpenLevel(bots);
			return Play();
		}

		public static LordeNorPlayer Me
		{
			get { return GameController.localPlayer; }
		}

		public static NavMeshGrid Grid
		{
			get { return GameController.AILevelHelperInstance.NavMeshGrid; }
		}

		public static PlayerCharacterAIHelper Helper(LordeNorPlayer player)
		{
			return player.gameCharacter.GetComponent<PlayerCharacterAIHelper>();
		}

		public static LordeNorPlayerMachineWithStates Machine(LordeNorPlayer player)
		{
			return player.gameCharacterScript.playerMachine;
		}

		public static Vector2 Position(LordeNorPlayer player)
		{
			return player.gameCharacter.transform.position;
		}

		public static T Task<T>(LordeNorPlayer bot, int id) where T : Task
		{
			return (T)bot.AIBehaviorTree.Tasks.Find(t => t.ID == id);
		}

		public static T Variable<T>(LordeNorPlayer bot, string name) where T : SharedVariable
		{
			return (T)bot.AIBehaviorTree.Variables.Find(v => v.Name == name);
		}

		/// <summary>Stops the bot's tree and lets go of what it pressed, so that only the test runs
		/// its tasks.</summary>
		public static void Stop(LordeNorPlayer bot)
		{
			bot.AIBehaviorTree.DisableBehavior();
			Machine(bot).ClearInputBuffer();
			Machine(bot).ClearInputChargingBuffer();
		}

		/// <summary>Puts the fighter at `position`, in the air if there is no ground there (as a
		/// hit would send it).</summary>
		public static void Put(LordeNorPlayer player, Vector2 position)
		{
			SuperCharacterController controller = Machine(player).controller;
			controller.SetInitialPosition(position);
			controller.nextCalculatedState = position;
			controller.transform.position = position;
		}

		/// <summary>Whether `a` and `b` are linked by a usable connection from `a`.</summary>
		public static bool Linked(NavMeshNode a, NavMeshNode b)
		{
			return a.Connections.Exists(c => c.Valid && c.Node == b);
		}

		/// <summary>The platform node (standing spot) closest to `position`.</summary>
		public static NavMeshNode ClosestStandingSpot(Vector2 position)
		{
			NavMeshNode best = null;
			foreach (NavMeshNode node in Grid.Nodes)
			{
				if (node.IsPlatformNode && (best == null || Vector2.Distance(node.Position, position) < Vector2.Distance(best.Position, position)))
				{
					best = node;
				}
			}
			return best;
		}

		/// <summary>Collects the exceptions and errors the game logs while `run` runs.</summary>
		public static List<string> Errors(System.Action run)
		{
			List<string> errors = new List<string>();
			Application.LogCallback log = (message, stack, type) =>
			{
				if (type == LogType.Exception || type == LogType.Error)
				{
					errors.Add(message);
				}
			};
			Application.logMessageReceived += log;
			try
			{
				run();
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
			return errors;
		}
	}

	/// <summary>The bots' jobs B1-B10, each through an offline match in the example's level.</summary>
	public class BotTests
	{
		// B1: the difficulty chosen sets how often the bots' trees tick, how often their utility
		// nodes score again and which tree branches are open to them.
		[Fact]
		public void B1_DifficultySetsTheBotsTickRateRescoringAndBranches()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				GlobalAIHelper ai = GlobalAIHelper.Instance;
				AIDifficultySettings hard = ai.difficulties.Find(d => d.difficulty == AIDifficultLevel.Hard);
				BT_EnterOnlyWithDifficulty chargeGate = BotMatch.Task<BT_EnterOnlyWithDifficulty>(bot, BotMatch.ChargeGate);
				BT_EnterOnlyWithDifficulty retreatGate = BotMatch.Task<BT_EnterOnlyWithDifficulty>(bot, BotMatch.RetreatGate);
				// The level started Easy: slow ticks, the charged moves and the safest-node search shut.
				Assert.Equal(ai.defaultDifficultySettings.BehaviorUpdateInterval, BehaviorManager.instance.UpdateIntervalSeconds);
				Assert.Equal(TaskStatus.Failure, chargeGate.OnUpdate());

				// A utility node scores again when a roll of 0-99 is among the top percentage of
				// values: 79 rolls in 100 for Easy's 79.
				BotMatch.Stop(bot);
				BT_UtilityDecisionMoveSet strike = BotMatch.Task<BT_UtilityDecisionMoveSet>(bot, BotMatch.StrikeSelector);
				System.Func<int> rescored = () =>
				{
					int count = 0;
					for (int i = 0; i < 300; i++)
					{
						Host.Step();
						strike.GetUtility();
						if (strike.TimeForLastUtilityRecalc == Time.time)
						{
							count++;
						}
					}
					return count;
				};
				int easy = rescored();

				ai.SetDifficultyLevel(AIDifficultLevel.Hard);
				Assert.NotEqual(ai.defaultDifficultySettings.BehaviorUpdateInterval, hard.BehaviorUpdateInterval);
				Assert.Equal(hard.BehaviorUpdateInterval, BehaviorManager.instance.UpdateIntervalSeconds);
				Assert.Equal(TaskStatus.Success, chargeGate.OnUpdate());
				Assert.Equal(TaskStatus.Success, retreatGate.OnUpdate());

				// A harder bot scores again more often.
				int hardRescored = rescored();
				float expected = 3f * Mathf.Ceil(hard.PercentChanceToRecalcUtility);
				Assert.InRange(hardRescored, expected - 30f, expected + 30f);
				Assert.True(hardRescored > easy, "Hard scores again " + hardRescored + " times in 300, Easy " + easy);
			}
		}

		// B2: the grid over the level: cells inside the solid floor are bad and cut off, the spots
		// over the floor and each platform stand on that collider, the floor's sides are walls, a
		// jump goes up through a one-way platform but nothing drops through it, and the stage is
		// safe while the void around it is not.
		[Fact]
		public void B2_LevelGridMarksSolidGroundStandingSpotsWallsAndJumpLinks()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1);
				NavMeshGrid grid = BotMatch.Grid;

				NavMeshNode inFloor = grid.WorldToGrid(new Vector2(0f, -20f));
				Assert.True(inFloor.BadNode);
				Assert.DoesNotContain(inFloor.Connections, c => c.Valid);
				foreach (NavMeshNode node in grid.Nodes)
				{
					Assert.False(BotMatch.Linked(node, inFloor), "a link into the floor from " + node.X + "," + node.Y);
				}

				foreach (string surface in new[] { "MainFloor", "PlatformLeft", "PlatformRight", "PlatformTop" })
				{
					Transform collider = GameObject.Find(surface).transform;
					NavMeshNode spot = grid.WorldToGrid((Vector2)collider.position + new Vector2(7f, 0f));
					Assert.True(spot.IsPlatformNode, surface);
					Assert.Same(collider, spot.LevelPlatformElement);
					Assert.InRange(spot.Position.y - collider.position.y, 0f, 7.5f);
					Assert.InRange(spot.NodeDangerValue, 0f, GlobalAIHelper.NavMeshNode_PlatformDangerMaxValue);
					// Along the surface the bot walks both ways.
					Assert.True(BotMatch.Linked(spot, spot.Right.Node) && BotMatch.Linked(spot.Right.Node, spot), surface);
				}

				NavMeshNode byLeftSide = grid.WorldToGrid(new Vector2(-100f, -10f));
				Assert.True(byLeftSide.IsWallToRight);
				Assert.Same(GameObject.Find("MainFloorWallLeft").transform, byLeftSide.LevelWallElement);
				// Along the side the danger rises from the lowest wall cell to the highest.
				NavMeshNode lowOnSide = byLeftSide.Bottom.Node;
				Assert.True(lowOnSide.IsWallToRight && !lowOnSide.Bottom.Node.IsWallToRight && !byLeftSide.Top.Node.IsWallToRight);
				Assert.Equal(GlobalAIHelper.NavMeshNode_WallDangerMinValue, lowOnSide.NodeDangerValue, 4);
				Assert.Equal(GlobalAIHelper.NavMeshNode_WallDangerMaxValue, byLeftSide.NodeDangerValue, 4);

				// Under the left platform: up two rows through it is a jump, down is not.
				NavMeshNode underPlatform = grid.WorldToGrid(new Vector2(-60f, 0f));
				NavMeshNode onPlatform = underPlatform.Top.Node;
				Assert.True(onPlatform.Position.y > 12f && onPlatform.Position.y < 30f);
				Assert.True(underPlatform.Top.Valid);
				Assert.False(onPlatform.Bottom.Valid);

				Assert.True(grid.WorldToGrid(new Vector2(-150f, 0f)).NodeDangerValue >= GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue);
				Assert.True(grid.WorldToGrid(new Vector2(0f, -80f)).NodeDangerValue >= GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue);
			}
		}

		// B3: the bot plans a path over usable links from its cell to the player's, and walks it
		// from its platform over the top one to the player's platform.
		[Fact]
		public void B3_BotWalksAPathAcrossThePlatformsToThePlayer()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				LordeNorPlayer me = BotMatch.Me;
				Transform myPlatform = BotMatch.Machine(me).controller.currentGround.transform;
				Assert.NotSame(myPlatform, BotMatch.Machine(bot).controller.currentGround.transform);

				SharedNavMeshBreadCrumb path = BotMatch.Variable<SharedNavMeshBreadCrumb>(bot, "Path");
				TestGame.StepUntil(() => path.Value != null, 2f, "a path");
				NavMeshBreadCrumb crumb = path.Value;
				Assert.Same(BotMatch.Helper(bot).Blackboard.GetCurrentNode(), crumb.position.NavMeshNode);
				while (crumb.next != null)
				{
					Assert.True(BotMatch.Linked(crumb.position.NavMeshNode, crumb.next.position.NavMeshNode));
					crumb = crumb.next;
				}
				Assert.Same(BotMatch.Grid.WorldToGrid(BotMatch.Position(me)), crumb.position.NavMeshNode);

				TestGame.StepUntil(() => BotMatch.Machine(bot).controller.currentGround.transform == myPlatform
					&& Mathf.Abs(BotMatch.Position(bot).x - BotMatch.Position(me).x) < 15f, 8f, "the bot to reach the player");
				Assert.True(bot.isAlive);
			}
		}

		// B4: with the player knocked out, each bot turns to the other bot (once it is done with
		// what the other's hits made it do) and leaves the dead player alone until it is back.
		[Fact]
		public void B4_BotsTurnFromAKnockedOutPlayerToTheOtherBot()
		{
			using (new TestGame())
			{
				List<LordeNorPlayer> bots = BotMatch.Start(2);
				LordeNorPlayer me = BotMatch.Me;
				Host.StepSeconds(1f);

				BotMatch.Put(me, new Vector2(-400f, 0f));
				TestGame.StepUntil(() => !me.isAlive, 1f, "the player's KO");
				Host.StepSeconds(2.5f);
				// The player is back after the respawn time (5 s); watch until shortly before.
				float until = Time.time + 2f;
				bool[] turned = new bool[2];
				while (Time.time < until)
				{
					Assert.False(me.isAlive);
					for (int i = 0; i < 2; i++)
					{
						LordeNorGameCharacter target = BotMatch.Variable<SharedLordeNorGameCharacter>(bots[i], "Target").Value;
						Assert.NotSame(me.gameCharacterScript, target);
						turned[i] |= target == bots[1 - i].gameCharacterScript;
						Assert.NotSame(me.gameCharacterScript, BotMatch.Task<BT_UtilityDesicionTargetCharacter>(bots[i], BotMatch.HuntSelector).TargetCharacter);
					}
					Host.Step();
				}
				Assert.Equal(new[] { true, true }, turned);
			}
		}

		// B5: a defensive bot thrown off the stage retreats: its safe spot is the standing spot
		// nearest to it, and it plans its way there.
		[Fact]
		public void B5_BotThrownOffTheStagePicksTheNearestStandingSpot()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				PlayerCharacterAIHelper helper = BotMatch.Helper(bot);
				helper.DefenseCharacteristic = 1f;
				helper.DefenseModifier = 0.95f;
				helper.AttackModifier = 0.05f;
				BotMatch.Put(bot, new Vector2(-100f, 40f));

				SharedVector2 safePoint = BotMatch.Variable<SharedVector2>(bot, "SafePoint");
				TestGame.StepUntil(() => safePoint.Value != Vector2.zero, 2f, "a safe spot");
				NavMeshNode spot = BotMatch.Grid.WorldToGrid(safePoint.Value);
				Assert.Equal(spot.Position, safePoint.Value);
				Assert.True(spot.IsPlatformNode && !spot.BadNode);
				Vector2 from = BotMatch.Position(bot);
				Assert.True(Vector2.Distance(from, spot.Position) <= Vector2.Distance(from, BotMatch.ClosestStandingSpot(from).Position) + 3f);

				NavMeshBreadCrumb crumb = BotMatch.Variable<SharedNavMeshBreadCrumb>(bot, "Path").Value;
				Assert.NotNull(crumb);
				while (crumb.next != null)
				{
					crumb = crumb.next;
				}
				Assert.Same(spot, crumb.position.NavMeshNode);
			}
		}

		// B6: next to the player the bot picks a move of its strike set and presses that move's
		// button and direction: its fighter starts that move (one: a hit sends the player away).
		[Fact]
		public void B6_BotNextToThePlayerPerformsTheMoveItChose()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				SharedIMapCharacterMove selected = BotMatch.Variable<SharedIMapCharacterMove>(bot, "SelectedMove");
				LordeNorPlayerMachineWithStates machine = BotMatch.Machine(bot);
				int moves = 0;
				string last = machine.currentState.ToString();
				for (int i = 0; i < TestGame.Frames(12f) && moves < 1; i++)
				{
					Host.Step();
					string state = machine.currentState.ToString();
					if (state != last && !last.StartsWith("Primary") && !last.StartsWith("Alt") && (state.StartsWith("Primary") || state.StartsWith("Alt")))
					{
						IMapCharacterMove move = selected.Value;
						Assert.NotNull(move);
						Assert.Contains(move.Name, BotMatch.Helper(bot).Blackboard.IMapMovesSetsToRun.Find(s => s.MoveSetId == "Strike").MoveIds);
						string button = move.MoveController.ToString();
						Assert.StartsWith(button.Substring(0, button.Length - 3), state);
						if (move.Direction == IMapCharacterMoveDPadDirectional.Up || move.Direction == IMapCharacterMoveDPadDirectional.Down)
						{
							Assert.Contains(move.Direction.ToString(), state);
						}
						Assert.True(Vector2.Distance(BotMatch.Position(bot), BotMatch.Position(BotMatch.Me)) < 30f);
						moves++;
					}
					last = state;
				}
				Assert.Equal(1, moves);
			}
		}

		// B7: the player's blackboard follows its fighter (its position, and its cell, where it is
		// listed and nowhere else), its moves' influences lie where their hitboxes reach, and while
		// the charged slash's clip has its hitbox on they are active, with the cell's danger raised
		// to the hit's full value.
		[Fact]
		public void B7_BlackboardAndInfluencesFollowTheFighterAndItsHitbox()
		{
			using (new TestGame())
			{
				BotMatch.Stop(BotMatch.Start(1)[0]);
				LordeNorPlayer me = BotMatch.Me;
				NavMeshGrid grid = BotMatch.Grid;
				UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
				stick.StandInMove(new Vector2(1f, 0f));
				Host.StepSeconds(0.5f);
				stick.StandInRelease();
				Host.StepSeconds(1f);
				Assert.Equal(PlayerStates.Idle, BotMatch.Machine(me).currentState);

				AIBlackboard blackboard = me.gameCharacterScript.AIBlackboard;
				Assert.Equal(BotMatch.Position(me), blackboard.CharacterTransformLocation);
				NavMeshNode node = grid.WorldToGrid(BotMatch.Position(me));
				Assert.Same(node, blackboard.GetCurrentNode());
				int listed = 0;
				foreach (NavMeshNode n in grid.Nodes)
				{
					foreach (AIBlackboard b in n.CharactersAtNode)
					{
						listed += b == blackboard ? 1 : 0;
					}
				}
				Assert.Equal(1, listed);

				Assert.True(BotMatch.Machine(me).facingRight);
				IMapCharacterMove slash = blackboard.CharacterMoveOptions.Find(m => m.Name == "PrimaryNeutralHold");
				IMapVector vector = slash.MoveVectors[0];
				foreach (IMapMoveWorldInfluence influence in vector.InfluencedNodes)
				{
					Assert.Same(grid.Nodes[node.X + influence.RelativeX, node.Y + influence.RelativeY], influence.WorldNode);
					Assert.Equal(IMapMoveInfluenceType.PotentialHitbox, influence.InfluenceType);
				}
				NavMeshNode tip = vector.InfluencedNodes[vector.InfluencedNodes.Count - 1].WorldNode;
				Assert.True(tip.X > node.X);

				UltimateButton primary = UltimateButton.GetUltimateButton("PrimaryButton");
				primary.StandInPress();
				Host.StepSeconds(0.5f);
				primary.StandInRelease();
				TestGame.StepUntil(() => vector.Hitbox.gameObject.activeSelf, 0.5f, "the slash's hitbox");
				Assert.All(vector.InfluencedNodes, i => Assert.Equal(IMapMoveInfluenceType.ActiveHitbox, i.InfluenceType));
				float danger = vector.Hitbox.GetProjectedDamage() / 150f;
				TestGame.StepUntil(() => Mathf.Abs(tip.NodeDangerValueFromMoves - danger) < 1e-4f, 0.4f, "the cell's danger at the hit's value");
				TestGame.StepUntil(() => !vector.Hitbox.gameObject.activeSelf, 0.4f, "the end of the slash");
				Assert.All(vector.InfluencedNodes, i => Assert.Equal(IMapMoveInfluenceType.PotentialHitbox, i.InfluenceType));
			}
		}

		// B8: the bot rates hunting the player with its three hunt considerations, each read
		// through its curve (closeness falls linearly to 0 at 400, the target's safety and the
		// bot's temper rise linearly from their minimum), and the hunt node combines them as
		// documented: u + u(1 - u)(1 - 1/n).
		[Fact]
		public void B8_HuntIsScoredByItsConsiderationsThroughTheirCurves()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				LordeNorPlayer me = BotMatch.Me;
				BotMatch.Stop(bot);
				Host.StepSeconds(2.5f);

				PlayerCharacterAIHelper helper = BotMatch.Helper(bot);
				List<UtilityContext> hunt = helper.BehaviorDecisionData.Find(d => d.Name == "Hunt").Contexts;
				float distance = Vector2.Distance(BotMatch.Position(bot), BotMatch.Position(me));
				float targetSafety = 1f - me.gameCharacterScript.AIBlackboard.GetCurrentNode().NodeDangerValue;
				float[] expected =
				{
					1f - Mathf.Min(distance, 360f) / 400f,
					(targetSafety + 0.25f) / 1.25f,
					(helper.AttackModifier + 0.5f) / 1.5f,
				};
				float u = 1f;
				for (int i = 0; i < 3; i++)
				{
					hunt[i].TargetGameCharacter = me.gameCharacterScript;
					Assert.Equal(expected[i], hunt[i].GetUtility(), 4);
					u *= expected[i];
				}

				BT_UtilityDesicionTargetCharacter huntNode = BotMatch.Task<BT_UtilityDesicionTargetCharacter>(bot, BotMatch.HuntSelector);
				huntNode.CalculateUtility();
				Assert.Equal(u + u * (1f - u) * (2f / 3f), huntNode.CurrentUtility, 4);
				Assert.Same(me.gameCharacterScript, huntNode.TargetCharacter);
			}
		}

		// B9: once a second during the match a bot's temperament moves toward defence or attack,
		// the two always adding up to 1: a bot bent wholly on defence climbs to full defence (0.95,
		// attack 0.05) and stays there; bent on attack, it moves back.
		[Fact]
		public void B9_TemperamentDriftsBetweenAttackAndDefence()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				PlayerCharacterAIHelper helper = BotMatch.Helper(bot);
				helper.DefenseCharacteristic = 1f;
				helper.DefenseModifier = 0.5f;
				float last = helper.DefenseModifier;
				for (int i = 0; i < 6; i++)
				{
					Host.StepSeconds(1f);
					Assert.True(helper.DefenseModifier >= last + 0.1f - 1e-5f || Mathf.Approximately(helper.DefenseModifier, 0.95f), "second " + i + ": " + helper.DefenseModifier);
					Assert.Equal(1f, helper.DefenseModifier + helper.AttackModifier, 5);
					last = helper.DefenseModifier;
				}
				Assert.Equal(0.95f, helper.DefenseModifier, 5);
				Assert.Equal(0.05f, helper.AttackModifier, 5);

				helper.DefenseCharacteristic = 0f;
				Host.StepSeconds(1f);
				Assert.True(helper.DefenseModifier <= 0.85f + 1e-5f);
				Assert.Equal(1f, helper.DefenseModifier + helper.AttackModifier, 5);
			}
		}

		// B10: with the debug switches on, every grid cell gets a Node marker, every usable link a
		// Line, each cell reached by a move marked for debugging an Influence marker, and the bot's
		// path ahead is drawn on its fighter.
		[Fact]
		public void B10_DebugSwitchesDrawNodesLinksInfluencesAndThePath()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1, () =>
				{
					GlobalAIHelper.Instance.IsDebugLevelNodeMode = true;
					GlobalAIHelper.Instance.IsDebugPathFindingMode = true;
					GlobalAIHelper.Instance.IsDebugInfluencesMode = true;
					Resources.Load<GameObject>("Fighters/Atlas").GetComponent<AtlasStateMachine>().AIPrimaryNeutral.DebuggingModeOn = true;
				});
				NavMeshGrid grid = BotMatch.Grid;
				NodeDebugger[] markers = UnityEngine.Object.FindObjectsOfType<NodeDebugger>();
				Assert.Equal(grid.Width * grid.Height, markers.Length);
				int links = 0;
				foreach (NodeDebugger marker in markers)
				{
					NavMeshNode node = grid.Nodes[marker.X, marker.Y];
					Assert.Same(node, marker.navnode);
					Assert.True(Vector2.Distance(node.Position, marker.transform.position) < 0.001f);
					Assert.Equal(node.IsPlatformNode, marker.IsPlatformNode);
					Assert.Equal(node.NodeDangerValue, marker.DangerValue);
					links += node.Connections.FindAll(c => c.Valid).Count;
				}
				Assert.Equal(links, UnityEngine.Object.FindObjectsOfType<LineRenderer>().Length);

				LordeNorPlayer bot = BotMatch.Play()[0];
				List<IMapMoveWorldInfluence> jabs = new List<IMapMoveWorldInfluence>();
				foreach (LordeNorPlayer player in GameController.players.Values)
				{
					jabs.AddRange(BotMatch.Machine(player).AIPrimaryNeutral.MoveVectors[0].InfluencedNodes);
				}
				IMapMoveWorldInfluenceDebugger[] influenceMarkers = UnityEngine.Object.FindObjectsOfType<IMapMoveWorldInfluenceDebugger>();
				Assert.Equal(jabs.Count, influenceMarkers.Length);
				Assert.All(influenceMarkers, m => Assert.Contains(m.influence, jabs));

				BT_FindNextDestinationOnPath follower = BotMatch.Task<BT_FindNextDestinationOnPath>(bot, BotMatch.FindNextDestination);
				TestGame.StepUntil(() => follower.CurrentNodePath.Value != null, 2f, "a path");
				int ahead = 0;
				for (NavMeshBreadCrumb crumb = follower.CurrentNodePath.Value; crumb != null; crumb = crumb.next)
				{
					ahead++;
				}
				Assert.Equal(ahead, bot.gameCharacter.GetComponent<LineRenderer>().positionCount);
			}
		}
	}
}
