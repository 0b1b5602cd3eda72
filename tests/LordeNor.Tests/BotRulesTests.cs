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
	/// The rules and branches the bot jobs rest on, grouped by job: the grid, the path search and
	/// the tree's tasks, the influence map, the utility curves and considerations.
	/// </summary>
	public class BotRulesTests
	{
		const float RowHeight = 12.990381f;

		static UtilityCurveParameterData Range(float min, float max)
		{
			UtilityCurveParameterData data = new UtilityCurveParameterData();
			data.MinType = ParameterValueTypes.ConstantValue;
			data.MaxType = ParameterValueTypes.ConstantValue;
			data.MinConstant = min;
			data.MaxConstant = max;
			data.Init();
			return data;
		}

		static UtilityCurve Curve(string name)
		{
			return SceneKit.Asset<UtilityCurve>("AI/Curves/" + name);
		}

		/// <summary>`task` alone in a tree on an object at `parent`'s place, bound as a tree binds
		/// its tasks when it starts (the tree is stopped again so that only the test runs it).</summary>
		static T OwnTask<T>(GameObject parent, T task) where T : Task
		{
			GameObject holder = new GameObject(typeof(T).Name);
			holder.SetActive(false);
			if (parent != null)
			{
				holder.transform.SetParent(parent.transform, false);
			}
			BehaviorTree tree = holder.AddComponent<BehaviorTree>();
			tree.StartWhenEnabled = false;
			tree.Tasks.Add(task);
			tree.EnableBehavior();
			tree.DisableBehavior();
			return task;
		}

		// ---- B1 ----

		// B1: a game whose settings have no entry for the chosen difficulty plays it with the
		// default settings, and the tree's difficulty branches follow those settings too.
		[Fact]
		public void B1_DifficultyWithoutSettingsPlaysTheDefaultEverywhere()
		{
			using (new TestGame())
			{
				// As GameScenes.PlayFrom, with the settings' Hard entry taken out before the level.
				GameController.isOnlineMultiplayer = false;
				GameController.NumAIPlayersOnSinglePlayer = 1;
				GameController.AIDifficulty = AIDifficultLevel.Hard;
				Host.LoadScene(GameScenes.PlayModeBootstrap);
				SplashScene.SignInWithoutSplash();
				GlobalAIHelper.Instance.difficulties.RemoveAll(d => d.difficulty == AIDifficultLevel.Hard);
				Host.LoadScene(GameScenes.LevelOlympus);
				TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");
				LordeNorPlayer bot = BotMatch.Play()[0];

				Assert.Same(GlobalAIHelper.Instance.defaultDifficultySettings, GlobalAIHelper.Instance.currentDifficulty);
				Assert.Equal(GlobalAIHelper.Instance.defaultDifficultySettings.BehaviorUpdateInterval, BehaviorManager.instance.UpdateIntervalSeconds);
				Assert.Equal(TaskStatus.Failure, BotMatch.Task<BT_EnterOnlyWithDifficulty>(bot, BotMatch.ChargeGate).OnUpdate());
				Assert.Equal(TaskStatus.Failure, BotMatch.Task<BT_EnterOnlyWithDifficulty>(bot, BotMatch.RetreatGate).OnUpdate());
			}
		}

		// ---- B2 ----

		// B2: a floor running past both edges of the grid is one platform across the grid, found
		// the same way leftward and rightward: its middle cell gets a platform middle's danger, 0
		// (the comment's example: x=5 of a platform from 0 to 10).
		[Fact]
		public void B2_PlatformPastBothGridEdgesIsMeasuredAlikeFromBothSides()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1, () =>
				{
					GameController.Instance.boundsTopLeft.x = -67.5f;
					GameController.Instance.boundsWidth = 135f;
				});
				NavMeshGrid grid = BotMatch.Grid;
				int row = grid.WorldToGrid(new Vector2(0f, 0f)).Y;
				Assert.Equal(1, grid.Width % 2);
				for (int x = 0; x < grid.Width; x++)
				{
					Assert.True(grid.Nodes[x, row].IsPlatformNode);
				}
				Assert.Equal(GlobalAIHelper.NavMeshNode_PlatformDangerMinValue, grid.Nodes[grid.Width / 2, row].NodeDangerValue, 4);
			}
		}

		// ---- B3 ----

		// B3: A* from under the floor to the spot on it goes round the floor over usable links; a
		// path to where the search starts is that one cell; a cell inside the floor cannot be
		// reached.
		[Fact]
		public void B3_PathFinderGoesRoundTheFloorAndHandlesTrivialAndUnreachableGoals()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1);
				NavMeshGrid grid = BotMatch.Grid;
				NavMeshNode under = grid.WorldToGrid(new Vector2(0f, -50f));
				NavMeshNode on = grid.WorldToGrid(new Vector2(0f, 0f));
				NavMeshBreadCrumb path = PathFinder.FindPath(grid, under, on, null);
				Assert.Same(under, path.position.NavMeshNode);
				int crumbs = 1;
				for (; path.next != null; path = path.next)
				{
					Assert.True(BotMatch.Linked(path.position.NavMeshNode, path.next.position.NavMeshNode));
					crumbs++;
				}
				Assert.Same(on, path.position.NavMeshNode);
				Assert.True(crumbs > 8);

				NavMeshBreadCrumb stay = PathFinder.FindPath(grid, on, on, null);
				Assert.Same(on, stay.position.NavMeshNode);
				Assert.Null(stay.next);

				Assert.Null(PathFinder.FindPath(grid, on, grid.WorldToGrid(new Vector2(0f, -20f)), null));
			}
		}

		// B3: the search finds the cheapest path, a step costing 1 per grid axis it changes plus
		// ten times the danger of the cell it enters: no stop on the way makes it cheaper, and from
		// the void beside the stage up to the void higher up it keeps over the stage's safe cells.
		[Fact]
		public void B3_PathsAreTheCheapestAndKeepToSafeCells()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1);
				NavMeshGrid grid = BotMatch.Grid;
				System.Func<Vector2, Vector2, float> cost = (from, to) =>
				{
					float sum = 0f;
					for (NavMeshBreadCrumb p = PathFinder.FindPath(grid, grid.WorldToGrid(from), grid.WorldToGrid(to), null); p.next != null; p = p.next)
					{
						NavMeshPoint a = p.position, b = p.next.position;
						sum += (a.X != b.X ? 1 : 0) + (a.Y != b.Y ? 1 : 0) + GlobalAIHelper.NavMeshRoute_LevelDangerMultiplier * b.NavMeshNode.NodeDangerValue;
					}
					return sum;
				};
				Vector2 overFloor = new Vector2(-67.5f, 16f), onFloor = new Vector2(-75f, 3f), further = new Vector2(-45f, 3f);
				Assert.True(cost(overFloor, further) <= cost(overFloor, onFloor) + cost(onFloor, further) + 0.001f);

				bool overStage = false;
				for (NavMeshBreadCrumb p = PathFinder.FindPath(grid, grid.WorldToGrid(new Vector2(-115f, 40f)), grid.WorldToGrid(new Vector2(-115f, 145f)), null); p != null; p = p.next)
				{
					overStage |= p.position.NavMeshNode.NodeDangerValue < GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue;
				}
				Assert.True(overStage);
			}
		}

		// B3: when no path can be found the search fails and leaves no path behind: the follower
		// then fails too, rather than walking an old path or breaking.
		[Fact]
		public void B3_FailedSearchLeavesTheFollowerWithoutAPath()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				Host.StepSeconds(1f);
				BotMatch.Stop(bot);
				BT_FindPathToNode search = BotMatch.Task<BT_FindPathToNode>(bot, BotMatch.FindPath);
				BT_FindNextDestinationOnPath follower = BotMatch.Task<BT_FindNextDestinationOnPath>(bot, BotMatch.FindNextDestination);
				Assert.Equal(TaskStatus.Success, search.OnUpdate());

				search.TargetPoint.Value = new Vector2(0f, -20f);
				Assert.Equal(TaskStatus.Failure, search.OnUpdate());
				Assert.Null(search.PathToNode.Value);
				Assert.Equal(TaskStatus.Failure, follower.OnUpdate());
			}
		}

		// B3: the follower skips the crumbs of a straight run and heads for the cell where the path
		// turns; at the end of the path it has nowhere to go.
		[Fact]
		public void B3_FollowerHeadsForTheNextTurnOfThePath()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1);
				NavMeshGrid grid = BotMatch.Grid;
				NavMeshNode a = grid.WorldToGrid(new Vector2(-60f, 0f));
				NavMeshNode[] nodes = { a, grid.Nodes[a.X + 1, a.Y], grid.Nodes[a.X + 2, a.Y], a.Top.Node.Right.Node.Right.Node };
				NavMeshBreadCrumb head = new NavMeshBreadCrumb(new NavMeshPoint(a.X, a.Y, a));
				NavMeshBreadCrumb tail = head;
				for (int i = 1; i < nodes.Length; i++)
				{
					tail.next = new NavMeshBreadCrumb(new NavMeshPoint(nodes[i].X, nodes[i].Y, nodes[i]));
					tail = tail.next;
				}

				BT_FindNextDestinationOnPath follower = OwnTask(null, new BT_FindNextDestinationOnPath());
				follower.CurrentNodePath.Value = head;
				Assert.Equal(TaskStatus.Success, follower.OnUpdate());
				Assert.Equal(nodes[2].Position, follower.Target);
				Assert.Equal(TaskStatus.Success, follower.OnUpdate());
				Assert.Equal(nodes[3].Position, follower.Target);
				Assert.Equal(TaskStatus.Failure, follower.OnUpdate());
				Assert.Equal(Vector2.zero, follower.Target);

				// Far from the world's origin as well: one step right, then two straight up.
				NavMeshNode b = grid.WorldToGrid(new Vector2(-120f, 3f));
				NavMeshNode turn = grid.Nodes[b.X + 1, b.Y];
				head = new NavMeshBreadCrumb(new NavMeshPoint(b.X, b.Y, b));
				head.next = new NavMeshBreadCrumb(new NavMeshPoint(turn.X, turn.Y, turn));
				head.next.next = new NavMeshBreadCrumb(new NavMeshPoint(turn.X, turn.Y + 2, turn.Top.Node));
				head.next.next.next = new NavMeshBreadCrumb(new NavMeshPoint(turn.X, turn.Y + 4, turn.Top.Node.Top.Node));
				follower.CurrentNodePath.Value = head;
				Assert.Equal(TaskStatus.Success, follower.OnUpdate());
				Assert.Equal(turn.Position, follower.Target);
			}
		}

		// B3: the walking task presses toward its waypoint, succeeds once it is close and facing it,
		// fails without a waypoint, and gives up after MaxNumberOfDegredationIterations + 2
		// updates that bring it no closer than the one before (the first update sets the
		// distance); the closeness check waits until the fighter is near.
		[Fact]
		public void B3_WalkingTaskPressesTowardItsWaypointAndGivesUpWithoutProgress()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				Host.StepSeconds(0.5f);
				BotMatch.Stop(bot);
				LordeNorPlayerMachineWithStates machine = BotMatch.Machine(bot);
				BT_FindNextDestinationOnPath follower = BotMatch.Task<BT_FindNextDestinationOnPath>(bot, BotMatch.FindNextDestination);
				BT_ActionMoveTowards walk = BotMatch.Task<BT_ActionMoveTowards>(bot, BotMatch.MoveTowards);

				follower.Target = Vector2.zero;
				walk.OnStart();
				Assert.Equal(TaskStatus.Failure, walk.OnUpdate());

				Vector2 here = BotMatch.Helper(bot).Blackboard.GetCurrentNode().Position;
				follower.Target = here + new Vector2(-60f, 0f);
				walk.OnStart();
				for (int i = 0; i < walk.MaxNumberOfDegredationIterations + 2; i++)
				{
					Assert.Equal(TaskStatus.Running, walk.OnUpdate());
				}
				Assert.Equal(TaskStatus.Failure, walk.OnUpdate());
				walk.OnStart();
				walk.OnUpdate();
				Host.Step();
				Assert.Equal(-1f, machine.currentInput.MoveInput.x);

				machine.ClearInputBuffer();
				TestGame.StepUntil(() => machine.IsCharacterGrounded() && machine.currentState == PlayerStates.Idle, 2f, "the bot to stand");
				here = BotMatch.Helper(bot).Blackboard.GetCurrentNode().Position;
				follower.Target = here + new Vector2(machine.facingRight ? 2f : -2f, 0f);
				walk.OnStart();
				Assert.Equal(TaskStatus.Success, walk.OnUpdate());

				BT_ConditionCloseToTarget close = OwnTask(bot.gameCharacter, new BT_ConditionCloseToTarget());
				close.AcceptableDistanceToTarget.Value = 5f;
				close.Target.Value = BotMatch.Position(bot) + new Vector2(20f, 0f);
				Assert.Equal(TaskStatus.Running, close.OnUpdate());
				close.Target.Value = BotMatch.Position(bot) + new Vector2(4f, 0f);
				Assert.Equal(TaskStatus.Success, close.OnUpdate());
			}
		}

		// ---- B4 ----

		// B4: the closest-player task picks the nearest living fighter other than its own, skips
		// the knocked out, and with nobody left fails and clears its outputs; the copy of the
		// selector's choice fails and clears when the selector has none.
		[Fact]
		public void B4_TargetTasksSkipTheKnockedOutAndClearWhenNobodyIsLeft()
		{
			using (new TestGame())
			{
				List<LordeNorPlayer> bots = BotMatch.Start(2);
				LordeNorPlayer me = BotMatch.Me;
				BotMatch.Stop(bots[0]);
				BotMatch.Put(bots[0], new Vector2(-40f, 0f));
				BotMatch.Put(me, new Vector2(-60f, 0f));
				BotMatch.Put(bots[1], new Vector2(60f, 0f));
				Host.Step();
				BT_FindClosestPlayerPoint closest = BotMatch.Task<BT_FindClosestPlayerPoint>(bots[0], BotMatch.ClosestPlayer);
				Assert.Equal(TaskStatus.Success, closest.OnUpdate());
				Assert.Same(me.gameCharacterScript, closest.TargetGameCharacter.Value);

				BotMatch.Put(me, new Vector2(-400f, 0f));
				TestGame.StepUntil(() => !me.isAlive, 1f, "the player's KO");
				Assert.Equal(TaskStatus.Success, closest.OnUpdate());
				Assert.Same(bots[1].gameCharacterScript, closest.TargetGameCharacter.Value);
				Assert.Equal(BotMatch.Position(bots[1]), closest.TargetPoint.Value);
				// The closest-enemy check skips the knocked out player as well, even right beside it.
				GameObject besideMe = new GameObject("BesideTheKnockedOut");
				besideMe.transform.position = BotMatch.Position(me);
				BT_FindClosestPlayer nearest = OwnTask(besideMe, new BT_FindClosestPlayer());
				Assert.Equal(TaskStatus.Success, nearest.OnUpdate());
				Assert.NotSame(me.gameCharacter.transform, nearest.Target.Value);

				BotMatch.Put(bots[1], new Vector2(400f, 0f));
				TestGame.StepUntil(() => !bots[1].isAlive, 1f, "the other bot's KO");
				Assert.Equal(TaskStatus.Failure, closest.OnUpdate());
				Assert.Null(closest.TargetGameCharacter.Value);
				Assert.Equal(Vector2.zero, closest.TargetPoint.Value);

				BT_UtilityDesicionTargetCharacter selector = BotMatch.Task<BT_UtilityDesicionTargetCharacter>(bots[0], BotMatch.HuntSelector);
				Host.StepSeconds(2.1f);
				selector.CalculateUtility();
				Assert.Null(selector.TargetCharacter);
				BT_SetSharedPlayerTarget copy = BotMatch.Task<BT_SetSharedPlayerTarget>(bots[0], BotMatch.CopyTarget);
				copy.TargetPoint.Value = Vector2.one;
				Assert.Equal(TaskStatus.Failure, copy.OnUpdate());
				Assert.Equal(Vector2.zero, copy.TargetPoint.Value);
			}
		}

		// B4: the chase goes on while the target stays near the point the bot is heading for; once
		// it has moved away the check fails and clears the target so that a new one is chosen.
		[Fact]
		public void B4_ChaseIsDroppedWhenTheTargetMovedAway()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				BotMatch.Stop(bot);
				BT_ConditionPlayerPositionUnChanged check = BotMatch.Task<BT_ConditionPlayerPositionUnChanged>(bot, BotMatch.TargetUnchanged);
				check.TargetGameCharacter.Value = BotMatch.Me.gameCharacterScript;
				check.CurrentTarget.Value = BotMatch.Position(BotMatch.Me) + new Vector2(check.DistanceTolerance - 1f, 0f);
				Assert.Equal(TaskStatus.Success, check.OnUpdate());
				check.CurrentTarget.Value = BotMatch.Position(BotMatch.Me) + new Vector2(check.DistanceTolerance + 1f, 0f);
				Assert.Equal(TaskStatus.Failure, check.OnUpdate());
				Assert.Null(check.TargetGameCharacter.Value);
				Assert.Equal(Vector2.zero, check.CurrentTarget.Value);
				Assert.Equal(TaskStatus.Success, check.OnUpdate());
			}
		}

		// ---- B5 ----

		// B5: the safest-node search never sends a bot into a cell inside solid ground, even where
		// such cells rate as safe (inside a block floating over the stage).
		[Fact]
		public void B5_SafestNodeIsNeverInsideSolidGround()
		{
			using (new TestGame())
			{
				BotMatch.OpenLevel(1, () => SceneKit.Block("FloatingBlock", null, LevelKit.SolidLayer, new Vector2(0f, 110f), new Vector2(40f, 40f)));
				NavMeshNode inBlock = BotMatch.Grid.WorldToGrid(new Vector2(0f, 90f));
				Assert.True(inBlock.BadNode);
				Assert.True(inBlock.NodeDangerValue <= GlobalAIHelper.NavMeshNode_AbovePlatformDangerMaxValue);

				LordeNorPlayer bot = BotMatch.Play()[0];
				BotMatch.Stop(bot);
				BT_SetSharedTargetNode safest = BotMatch.Task<BT_SetSharedTargetNode>(bot, BotMatch.SafestNode);
				for (int i = 0; i < 150; i++)
				{
					NavMeshNode node = safest.ChooseLocationToMoveTo();
					Assert.False(node.BadNode, "picked the cell " + node.X + "," + node.Y + " inside the block");
				}
			}
		}

		// B5: the retreat node rates the retreat against each opponent in turn: a consideration
		// about the opponent (here how close it is) is given that opponent.
		[Fact]
		public void B5_RetreatIsRatedAgainstEachOpponent()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				BotMatch.Stop(bot);
				UtilityContext threat = new UtilityContext();
				threat.Name = "RetreatThreat";
				threat.Consideration = SceneKit.Asset<UtilityConsideration>("AI/Considerations/DistanceToTargetAttackPlayer");
				threat.Curve = Curve("LinearDescending");
				threat.CurveParameter = Range(0f, 400f);
				threat.CurveParameter.MaxClampType = ParameterValueTypes.ConstantValue;
				threat.CurveParameter.MaxClampThreshold = 400f;
				threat.CurveParameter.MaxClampConstant = 400f;
				threat.Init(bot.gameCharacterScript);
				PlayerCharacterAIHelper helper = BotMatch.Helper(bot);
				helper.BehaviorDecisionData.Find(d => d.Name == "Retreat").Contexts = new List<UtilityContext> { threat };

				Host.StepSeconds(2.5f);
				BT_UtilityDecisionDefenseLoction retreat = BotMatch.Task<BT_UtilityDecisionDefenseLoction>(bot, BotMatch.RetreatSelector);
				retreat.CalculateUtility();
				float distance = Vector2.Distance(BotMatch.Position(bot), BotMatch.Position(BotMatch.Me));
				Assert.Equal(1f - distance / 400f, retreat.CurrentUtility, 4);
			}
		}

		// ---- B6 ----

		// B6: a move set only offers moves that fit where the fighter is: air moves in the air,
		// ground moves on the ground, moves for both either way (here with the moves rated at
		// random, so that every move can come up).
		[Fact]
		public void B6_MoveSetOffersOnlyMovesForTheGroundOrTheAir()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				BotMatch.Stop(bot);
				BehaviorDecisionData strikeData = BotMatch.Helper(bot).BehaviorDecisionData.Find(d => d.Name == "Strike");
				strikeData.Contexts = strikeData.Contexts.FindAll(c => c.Name == "StrikeRandom");
				BT_UtilityDecisionMoveSet strike = BotMatch.Task<BT_UtilityDecisionMoveSet>(bot, BotMatch.StrikeSelector);
				LordeNorPlayerMachineWithStates machine = BotMatch.Machine(bot);
				HashSet<string> offered = new HashSet<string>();
				TestGame.StepUntil(machine.IsCharacterGrounded, 3f, "the bot on the ground");
				for (int i = 0; i < 20; i++)
				{
					strike.CalculateUtility();
					Assert.True(!strike.TargetMove.IsAirMove || strike.TargetMove.IsAirGroundMove, strike.TargetMove.Name);
					offered.Add(strike.TargetMove.Name);
				}
				BotMatch.Put(bot, new Vector2(0f, 120f));
				Host.Step();
				for (int i = 0; i < 20; i++)
				{
					Assert.False(machine.IsCharacterGrounded());
					strike.CalculateUtility();
					Assert.True(strike.TargetMove.IsAirMove || strike.TargetMove.IsAirGroundMove, strike.TargetMove.Name);
					offered.Add(strike.TargetMove.Name);
				}
				Assert.True(offered.Count >= 5);
			}
		}

		// B6: the move chosen by its selector is handed on (or cleared when there is none), and
		// executing it presses its direction, forward and backward taken from the way the fighter
		// faces, and its button, tapped or held.
		[Fact]
		public void B6_ExecuteMovePressesTheMovesDirectionAndButton()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				Host.StepSeconds(0.5f);
				BotMatch.Stop(bot);
				LordeNorPlayerMachineWithStates machine = BotMatch.Machine(bot);
				BT_SetSharedSelectedIMapMove handOn = BotMatch.Task<BT_SetSharedSelectedIMapMove>(bot, BotMatch.HandOnMove);
				BT_ExecuteMove execute = BotMatch.Task<BT_ExecuteMove>(bot, BotMatch.ExecuteMove);

				handOn.TargetSharedMove.Value = machine.AIPrimaryUp;
				handOn.TargetMoveSetSelector.TargetMove = null;
				Assert.Equal(TaskStatus.Failure, handOn.OnUpdate());
				Assert.Null(execute.MoveUtilSelector.Value);
				Assert.Equal(TaskStatus.Failure, execute.OnUpdate());

				TestGame.StepUntil(() => machine.IsCharacterGrounded() && machine.currentState == PlayerStates.Idle, 2f, "the bot to stand");
				handOn.TargetMoveSetSelector.TargetMove = machine.AIPrimaryUp;
				Assert.Equal(TaskStatus.Success, handOn.OnUpdate());
				Assert.Equal(TaskStatus.Success, execute.OnUpdate());
				TestGame.StepUntil(() => machine.currentState == PlayerStates.PrimaryUpTap, 0.1f, "the up attack");

				IMapCharacterMove backwardHold = new IMapCharacterMove();
				backwardHold.MoveController = IMapCharacterMoveController.AltHold;
				backwardHold.Direction = IMapCharacterMoveDPadDirectional.Backward;
				handOn.TargetMoveSetSelector.TargetMove = backwardHold;
				machine.ClearInputBuffer();
				bool facingRight = machine.facingRight;
				handOn.OnUpdate();
				execute.OnUpdate();
				Assert.True(machine.IsAltHold);
				Host.Step();
				Assert.Equal(facingRight ? -1f : 1f, machine.currentInput.MoveInput.x);
			}
		}

		// B6: a hard bot charges: it holds the button of a move from its charge set, and lets go
		// when its charge selector scores again, which releases the charged move.
		[Fact]
		public void B6_HardBotHoldsAChargeMoveAndLetsGo()
		{
			using (new TestGame())
			{
				GameController.AIDifficulty = AIDifficultLevel.Hard;
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				LordeNorPlayerMachineWithStates machine = BotMatch.Machine(bot);
				SharedIMapCharacterMove selected = BotMatch.Variable<SharedIMapCharacterMove>(bot, "SelectedMove");
				List<string> chargeSet = BotMatch.Helper(bot).Blackboard.IMapMovesSetsToRun.Find(s => s.MoveSetId == "Charge").MoveIds;
				TestGame.StepUntil(() => machine.IsPrimaryHold || machine.IsAltHold, 5f, "a held button");
				IMapCharacterMove move = selected.Value;
				Assert.Contains(move.Name, chargeSet);
				Assert.True(move.IsCharacterHoldToCharge);
				Assert.Equal(move.MoveController == IMapCharacterMoveController.AltHold, machine.IsAltHold);
				Assert.Equal(move.MoveController == IMapCharacterMoveController.PrimaryHold, machine.IsPrimaryHold);

				TestGame.StepUntil(() => !machine.IsPrimaryHold && !machine.IsAltHold, 3f, "the button let go");
				TestGame.StepUntil(() => machine.currentState.ToString().EndsWith("Hold"), 0.2f, "the charged move");
			}
		}

		// B6: from the start of a hold the charge selector keeps its move locked in, its score a
		// hundredfold, while re-scoring does not fall, for 1.5 s; then it lets go, and the next
		// hold locks in again (here with a steady score of 0.5).
		[Fact]
		public void B6_ChargeSelectorKeepsItsHoldLockedInForAWhile()
		{
			using (new TestGame())
			{
				GameController.AIDifficulty = AIDifficultLevel.Hard;
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				BotMatch.Stop(bot);
				TestGame.StepUntil(BotMatch.Machine(bot).IsCharacterGrounded, 3f, "the bot on the ground");
				UtilityContext steady = new UtilityContext();
				steady.Name = "ChargeSteady";
				steady.Consideration = SceneKit.Asset<UtilityConsideration>("AI/Considerations/Constant");
				steady.Curve = Curve("ConstantHalf");
				steady.CurveParameter = new UtilityCurveParameterData();
				steady.Init(bot.gameCharacterScript);
				BotMatch.Helper(bot).BehaviorDecisionData.Find(d => d.Name == "Charge").Contexts = new List<UtilityContext> { steady };
				BT_UtilityDecisionChargingMoveSet charge = BotMatch.Task<BT_UtilityDecisionChargingMoveSet>(bot, BotMatch.ChargeSelector);
				for (int hold = 0; hold < 2; hold++)
				{
					charge.OnChildStarted();
					for (int i = 0; i < 10; i++)
					{
						Host.StepSeconds(0.2f);
						charge.CalculateUtility();
						Assert.Equal(i < 7 ? 50.5f : 0.5f, charge.CurrentUtility, 3);
					}
				}
			}
		}

		// ---- B7 ----

		// B7: every influence of the fighter's moves lies on the row of the point of the move it
		// stands for (rows are 7.5·√3 apart; the offset is cut toward the fighter's row).
		[Fact]
		public void B7_InfluencesLieOnTheRowsTheirMovesReach()
		{
			using (new TestGame())
			{
				BotMatch.Start(1);
				Host.StepSeconds(0.6f);
				AIBlackboard blackboard = BotMatch.Me.gameCharacterScript.AIBlackboard;
				NavMeshNode node = blackboard.GetCurrentNode();
				foreach (IMapCharacterMove move in blackboard.CharacterMoveOptions)
				{
					foreach (IMapVector vector in move.MoveVectors)
					{
						Vector2 point = vector.Origin + new Vector2(0f, BotMatch.Machine(BotMatch.Me).controller.height / 2f);
						for (int i = 0; i < vector.InfluencedNodes.Count; i++)
						{
							if (i > 0)
							{
								point = Vector2.MoveTowards(point, vector.SimpleDistance, 15f);
							}
							float rise = vector.InfluencedNodes[i].WorldNode.Position.y - node.Position.y;
							Assert.True(rise * point.y >= 0f && Mathf.Abs(rise) <= Mathf.Abs(point.y) + 0.01f && Mathf.Abs(point.y) - Mathf.Abs(rise) < RowHeight,
								move.Name + " point " + point + " is placed " + rise + " up");
						}
					}
				}
			}
		}

		// B7: the influences of a running fighter are projected one cell ahead, where it is going.
		[Fact]
		public void B7_RunningFightersInfluencesLeadByACell()
		{
			using (new TestGame())
			{
				BotMatch.Start(1);
				LordeNorPlayer me = BotMatch.Me;
				AIBlackboard blackboard = me.gameCharacterScript.AIBlackboard;
				BotMatch.Put(me, new Vector2(-60f, 0f));
				Host.Step();
				UltimateJoystick.GetJoystick("LeftDPad").StandInMove(new Vector2(1f, 0f));
				Host.StepSeconds(0.75f);
				Assert.Equal(PlayerStates.Run, BotMatch.Machine(me).currentState);
				NavMeshNode node = blackboard.GetCurrentNode();
				foreach (IMapMoveWorldInfluence influence in blackboard.CharacterMoveOptions.Find(m => m.Name == "PrimaryNeutral").MoveVectors[0].InfluencedNodes)
				{
					Assert.Same(BotMatch.Grid.Nodes[node.X + influence.RelativeX + 1, node.Y + influence.RelativeY], influence.WorldNode);
				}
			}
		}

		// ---- B8 ----

		// B8: the curves give the worked examples of their comments: linear 0.25 of 0..1 is 0.25
		// (0.75 falling), quadratic with factor 2 turns 0.5 into 0.25 (0.75 inverted), the logistic
		// curve gives 0.5 for 0, the multiplier turns 0.4 into 0.6, and the gaussian curve passes
		// its input through the multiplier.
		[Fact]
		public void B8_CurvesGiveTheirWorkedExamples()
		{
			using (new TestGame())
			{
				UtilityCurveParameterData unit = Range(0f, 1f);
				Assert.Equal(0.25f, Curve("Linear").GetNormalizedValue(0.25f, unit), 5);
				Assert.Equal(0.75f, Curve("LinearDescending").GetNormalizedValue(0.25f, unit), 5);
				Assert.Equal(0.25f, Curve("QuadraticRising").GetNormalizedValue(0.5f, unit), 5);
				Assert.Equal(0.75f, Curve("QuadraticFalling").GetNormalizedValue(0.5f, unit), 5);
				Assert.Equal(0.5f, Curve("Logistic").GetNormalizedValue(0f, unit), 5);
				Assert.Equal(0.5f, Curve("SquareRoot").GetNormalizedValue(0.25f, unit), 5);
				Assert.Equal(0.25f, Curve("Linear").GetNormalizedValue(25f, Range(0f, 100f)), 5);

				UtilityCurveParameterData boosted = Range(0f, 1f);
				boosted.ConstantMultiplier = 0.5f;
				Assert.Equal(0.6f, Curve("Linear").GetNormalizedValue(0.4f, boosted), 5);
				Assert.Equal(0.6f, Curve("Gaussian").GetNormalizedValue(0.4f, boosted), 5);
				Assert.Equal(0.5f, Curve("ConstantHalf").GetNormalizedValue(7f, boosted), 5);
			}
		}

		// B8: a value outside the curve's range gives 0 or 1 where the range says so (the upper
		// bound's choice wins when both apply), and is run through the curve otherwise.
		[Fact]
		public void B8_OutOfRangeValuesFollowTheirHandling()
		{
			using (new TestGame())
			{
				UtilityCurve linear = Curve("Linear");
				UtilityCurveParameterData data = Range(0f, 1f);
				Assert.Equal(1.5f, linear.GetNormalizedValue(1.5f, data), 5);
				data.MaxOutOfRangeHandling = ParamterOutOfRangeHandling.AlwaysOne;
				data.MinOutOfRangeHandling = ParamterOutOfRangeHandling.AlwaysZero;
				Assert.Equal(1f, linear.GetNormalizedValue(1.5f, data), 5);
				Assert.Equal(0f, linear.GetNormalizedValue(-0.5f, data), 5);

				UtilityCurveParameterData upsideDown = Range(1f, 0f);
				upsideDown.MinOutOfRangeHandling = ParamterOutOfRangeHandling.AlwaysZero;
				upsideDown.MaxOutOfRangeHandling = ParamterOutOfRangeHandling.AlwaysOne;
				Assert.Equal(1f, linear.GetNormalizedValue(0.5f, upsideDown), 5);

				UtilityContext empty = new UtilityContext();
				empty.CurveParameter = new UtilityCurveParameterData();
				Assert.Equal(0f, empty.GetUtility());
			}
		}

		// B8: the evasion consideration rates a move by the most dangerous cell its movement could
		// end on, whatever the order of its movement vectors.
		[Fact]
		public void B8_EvasionRatesTheMostDangerousLanding()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				BotMatch.Stop(bot);
				BotMatch.Put(bot, new Vector2(-150f, 100f));
				Host.StepSeconds(0.6f);
				NavMeshGrid grid = BotMatch.Grid;
				NavMeshNode voidCell = grid.WorldToGrid(new Vector2(-150f, 0f));
				NavMeshNode floorCell = grid.WorldToGrid(new Vector2(0f, 0f));

				IMapCharacterMove move = new IMapCharacterMove();
				foreach (NavMeshNode landing in new[] { voidCell, floorCell })
				{
					IMapVector vector = new IMapVector();
					vector.IsCharacterMoveVector = true;
					IMapMoveWorldInfluence end = new IMapMoveWorldInfluence();
					end.WorldNode = landing;
					vector.InfluencedNodes.Add(end);
					move.MoveVectors.Add(vector);
				}
				UtilityContext evasion = new UtilityContext();
				evasion.Consideration = SceneKit.Asset<UtilityConsideration>("AI/Considerations/IMapDefenseAvaisive");
				evasion.Curve = Curve("Linear");
				evasion.CurveParameter = new UtilityCurveParameterData();
				evasion.Init(bot.gameCharacterScript);
				evasion.ChoosenCharacterMove = move;
				Assert.Equal(voidCell.NodeDangerValue, evasion.GetUtility(), 4);

				move.MoveVectors.RemoveAt(0);
				Assert.Equal(floorCell.NodeDangerValue, evasion.GetUtility(), 4);
			}
		}

		// ---- B9 ----

		// B9: each re-evaluation moves the temperament by 0.1 to 0.6 toward defence or attack, never
		// past 0.05 or 0.95; a bot with no defensive bent ends at full attack.
		[Fact]
		public void B9_TemperamentMovesInBoundedSteps()
		{
			using (new TestGame())
			{
				GameObject owner = new GameObject("Fighter");
				PlayerCharacterAIHelper helper = owner.AddComponent<PlayerCharacterAIHelper>();
				for (int i = 0; i < 40; i++)
				{
					float before = helper.DefenseModifier;
					helper.ReevaulateCharacteristics();
					float step = Mathf.Abs(helper.DefenseModifier - before);
					bool atBound = Mathf.Approximately(helper.DefenseModifier, 0.05f) || Mathf.Approximately(helper.DefenseModifier, 0.95f);
					Assert.True(atBound || (step >= 0.1f - 1e-5f && step <= 0.6f + 1e-5f), "step " + step);
					Assert.Equal(1f, helper.DefenseModifier + helper.AttackModifier, 5);
				}
				helper.DefenseCharacteristic = 0f;
				for (int i = 0; i < 10; i++)
				{
					helper.ReevaulateCharacteristics();
				}
				Assert.Equal(0.05f, helper.DefenseModifier, 5);
				Assert.Equal(0.95f, helper.AttackModifier, 5);
			}
		}

		// ---- B10 ----

		// B10: switching the path drawing on during a match (it draws only for trees started with
		// it on) leaves the bot walking to the player, with nothing going wrong.
		[Fact]
		public void B10_PathDrawingSwitchedOnDuringAMatchKeepsTheBotGoing()
		{
			using (new TestGame())
			{
				LordeNorPlayer bot = BotMatch.Start(1)[0];
				LordeNorPlayer me = BotMatch.Me;
				GlobalAIHelper.Instance.IsDebugPathFindingMode = true;
				List<string> errors = BotMatch.Errors(() =>
					TestGame.StepUntil(() => Mathf.Abs(BotMatch.Position(bot).x - BotMatch.Position(me).x) < 15f
						&& BotMatch.Machine(bot).IsCharacterGrounded(), 8f, "the bot to reach the player"));
				Assert.Empty(errors);
			}
		}
	}
}
