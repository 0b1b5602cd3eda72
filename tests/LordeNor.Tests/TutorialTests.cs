using System;
using System.Collections.Generic;
using System.Reflection;
using LordeNor.Example;
using PlayFab;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>The tutorial in "IntroTrainingScene" (job T1) and the rules it rests on.</summary>
	public class TutorialTests
	{
		static TrainingGameController StartTraining()
		{
			GameScenes.PlayFrom(GameScenes.IntroTraining);
			Host.Step(2);
			return IntroTrainingScene.Controller;
		}

		/// <summary>The tutorial's current step (its state machine is private).</summary>
		static StateID Step(TrainingGameController tutorial)
		{
			FieldInfo field = typeof(TrainingGameController).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance);
			return ((FSMSystem)field.GetValue(tutorial)).CurrentStateID;
		}

		static void StepUntilStep(TrainingGameController tutorial, StateID step, float seconds)
		{
			TestGame.StepUntil(() => Step(tutorial) == step, seconds, "the step " + step);
		}

		/// <summary>The player taps a button on a panel on screen.</summary>
		static void Click(GameObject panel, string button)
		{
			Assert.True(panel.activeInHierarchy, panel.name + " is not on screen");
			panel.transform.Find(button).GetComponent<Button>().onClick.Invoke();
		}

		/// <summary>The analytics events sent while `action` runs.</summary>
		static List<string> AnalyticsDuring(Action action)
		{
			List<string> events = new List<string>();
			Application.LogCallback listen = (text, trace, type) =>
			{
				if (text.StartsWith("[Analytics] "))
				{
					events.Add(text.Substring("[Analytics] ".Length));
				}
			};
			Application.logMessageReceived += listen;
			try
			{
				action();
			}
			finally
			{
				Application.logMessageReceived -= listen;
			}
			return events;
		}

		static Vector2 Position(LordeNorPlayer player)
		{
			return player.gameCharacter.transform.position;
		}

		static LordeNorPlayerMachineWithStates Machine(LordeNorPlayer player)
		{
			return player.gameCharacterScript.playerMachine;
		}

		/// <summary>Waits until the fighter has come to rest (not moving for a frame).</summary>
		static void WaitUntilStill(LordeNorPlayer player)
		{
			Vector2 last = new Vector2(float.NaN, 0f);
			TestGame.StepUntil(() =>
			{
				bool still = Position(player) == last;
				last = Position(player);
				return still;
			}, 5f, player.UserAccount_NetworkName + " to come to rest");
		}

		/// <summary>The left joystick walks the local fighter to within a unit of x: held while far,
		/// nudged one frame at a time when close, so it stops there.</summary>
		static void WalkTo(float x)
		{
			UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
			Vector2 last = new Vector2(float.NaN, 0f);
			TestGame.StepUntil(() =>
			{
				Vector2 position = Position(GameController.localPlayer);
				bool still = position == last;
				last = position;
				float dx = x - position.x;
				if (Mathf.Abs(dx) < 1f)
				{
					stick.StandInRelease();
					return still;
				}
				if (Mathf.Abs(dx) > 12f || still)
				{
					stick.StandInMove(new Vector2(Mathf.Sign(dx), 0f));
				}
				else
				{
					stick.StandInRelease();
				}
				return false;
			}, 10f, "the fighter to walk to x = " + x);
		}

		/// <summary>A one-frame push of the joystick turns the fighter to face `direction`.</summary>
		static void Face(float direction)
		{
			UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
			stick.StandInMove(new Vector2(direction, 0f));
			Host.Step(1);
			stick.StandInRelease();
			WaitUntilStill(GameController.localPlayer);
		}

		/// <summary>Steps while the fighter is in `state` (its clip swings the hitbox).</summary>
		static void Swing(LordeNorPlayer player, PlayerStates state)
		{
			TestGame.StepUntil(() => Machine(player).currentState == state, 2f, "the move " + state);
			TestGame.StepUntil(() => Machine(player).currentState != state, 3f, "the end of " + state);
		}

		// T1: from the start panel the player walks to the waypoints, is knocked out and respawns,
		// hits the rival with a jab, an arrow and a charged slash that knocks it out; the rival
		// comes back under its AI and attacks; Next (signed in) brings the end panel, whose button
		// leads to the main menu.
		[Fact]
		public void T1_TutorialStepsFromStartPanelToMainMenu()
		{
			using (new TestGame())
			{
				TrainingGameController tutorial = StartTraining();
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorPlayer rival = tutorial.otherEnemyPlayer;
				Assert.Equal(StateID.Start, Step(tutorial));
				Assert.False(me.isAlive);
				Click(tutorial.GettingStartedPanel, "StartButton");

				// Move: the player spawns and walks to the waypoint on the floor.
				Assert.Equal(StateID.BasicMoveToLocation, Step(tutorial));
				Assert.True(tutorial.RegularStepPanel.activeSelf);
				Assert.True(me.isAlive && me.ControlEnabled);
				WalkTo(tutorial.MoveToLocationWaypoint.transform.position.x);
				StepUntilStep(tutorial, StateID.BasicJumpToLocation, 1f);
				Assert.True(tutorial.MoveToLocationWaypoint.IsFinished);

				// Jump: up onto the right platform, where the next waypoint stands.
				Assert.True(tutorial.Arrow_Jump.activeSelf);
				WalkTo(tutorial.JumpToWaypointLocation.transform.position.x);
				UltimateButton.GetUltimateButton("JumpButton").StandInTap();
				StepUntilStep(tutorial, StateID.SpawnAtlas, 2f);

				// Respawn: off the stage to the right; the step ends once the player is back, as
				// long after the KO as the step's text says.
				string respawnText = tutorial.DescriptionText.text;
				UltimateJoystick stick = UltimateJoystick.GetJoystick("LeftDPad");
				stick.StandInMove(new Vector2(1f, 0f));
				TestGame.StepUntil(() => !me.isAlive, 8f, "the KO");
				stick.StandInRelease();
				float knockedOutAt = Time.time;
				StepUntilStep(tutorial, StateID.DefenseMove, 10f);
				Assert.True(me.isAlive);
				Assert.Contains("respawn after " + Mathf.RoundToInt(Time.time - knockedOutAt) + " seconds", respawnText);

				// Defense: the held defense move lifts the player through the waypoint over the top
				// platform (it drifts the way the fighter faces, so it starts just left of it).
				WaitUntilStill(me);
				WalkTo(tutorial.DefenseLongJumpWaypoint.transform.position.x - 3f);
				Face(1f);
				UltimateButton defense = UltimateButton.GetUltimateButton("DefenseButton");
				defense.StandInPress();
				StepUntilStep(tutorial, StateID.SimplePrimary, 2f);
				defense.StandInRelease();

				// Primary: the rival appears (no AI yet); a jab from its right changes its health.
				Assert.True(rival.isAlive);
				float fullHealth = rival.gameCharacterScript.GetHealthValue();
				WaitUntilStill(me);
				WaitUntilStill(rival);
				WalkTo(Position(rival).x + 5f);
				Face(-1f);
				UltimateButton.GetUltimateButton("PrimaryButton").StandInTap();
				Swing(me, PlayerStates.PrimaryFrontTiltTap);
				Assert.Equal(StateID.SpecialAttack, Step(tutorial));
				Assert.True(rival.gameCharacterScript.GetHealthValue() < fullHealth);

				// Special: Atlas's bow; the state code fires the arrow.
				WaitUntilStill(rival);
				WalkTo(Position(rival).x + 12f * Mathf.Sign(Position(me).x - Position(rival).x));
				WaitUntilStill(me);
				float healthBeforeArrow = rival.gameCharacterScript.GetHealthValue();
				Face(Mathf.Sign(Position(rival).x - Position(me).x));
				UltimateButton.GetUltimateButton("AltButton").StandInTap();
				StepUntilStep(tutorial, StateID.ChargePrimary, 3f);
				Assert.True(rival.gameCharacterScript.GetHealthValue() < healthBeforeArrow);

				// Charged primary: held, then let go next to the rival, towards the nearer edge,
				// until it is knocked out of the stage.
				UltimateButton primary = UltimateButton.GetUltimateButton("PrimaryButton");
				for (int swing = 0; swing < 3 && rival.isAlive; swing++)
				{
					WaitUntilStill(rival);
					float towardsEdge = Mathf.Sign(Position(rival).x);
					WalkTo(Position(rival).x - 5f * towardsEdge);
					Face(towardsEdge);
					primary.StandInPress();
					Host.Step(TestGame.Frames(0.75f));
					primary.StandInRelease();
					Swing(me, PlayerStates.PrimaryNeutralHold);
					Host.StepUntil(() => !rival.isAlive || Machine(rival).currentState == PlayerStates.Idle, TestGame.Frames(5f));
				}
				Assert.False(rival.isAlive);
				StepUntilStep(tutorial, StateID.HitEnemyOffLedge, 0.1f);

				// The practice fight: the rival comes back under its AI, comes at the player and attacks.
				Assert.True(rival.isAIController);
				TestGame.StepUntil(() => rival.isAlive, 6f, "the rival's respawn");
				Assert.True(rival.ControlEnabled);
				Vector2 rivalSpawn = Position(rival);
				TestGame.StepUntil(() => Machine(rival).currentState.ToString().StartsWith("Primary") || Machine(rival).currentState.ToString().StartsWith("Alt"), 10f, "the rival's attack");
				Assert.True(Vector2.Distance(Position(rival), Position(me)) < Vector2.Distance(rivalSpawn, Position(me)), "the rival did not come at the player");

				// Next: signed in, there is no sign-up step; the end panel's button leads to the menu.
				Click(tutorial.RegularStepPanel, "NextButton");
				Assert.Equal(StateID.End, Step(tutorial));
				Assert.True(tutorial.TutorialOverPanel.activeSelf);
				Assert.False(tutorial.RegularStepPanel.activeSelf);
				Assert.False(me.ControlEnabled || rival.ControlEnabled);
				Click(tutorial.TutorialOverPanel, "MainMenuButton");
				TestGame.StepUntil(() => TestGame.ActiveScene == GameScenes.MainMenu, 2f, "the main menu");
			}
		}

		// T1: Skip on the start panel goes to the main menu, recorded as a skip; the tutorial's
		// players are not left behind in the match registry.
		[Fact]
		public void T1_SkipGoesToTheMainMenu()
		{
			using (new TestGame())
			{
				TrainingGameController tutorial = StartTraining();
				List<string> events = AnalyticsDuring(() =>
				{
					Click(tutorial.GettingStartedPanel, "SkipTutorialButton");
					TestGame.StepUntil(() => TestGame.ActiveScene == GameScenes.MainMenu, 2f, "the main menu");
				});
				Assert.Contains(events, e => e.StartsWith("tutorial_skip"));
				Assert.Empty(GameController.players);
			}
		}

		// T1: a player who is not signed in gets the sign-up step after the practice fight, with
		// both fighters stopped. Signing up there moves on to the end at once, and once the sign-in
		// succeeds the tutorial is recorded as done, on the device and on the account (a new
		// device then starts in the main menu). A stray Next at the end is refused and logs no step.
		[Fact]
		public void T1_SignedOutPlayerSignsUpAndTheTutorialIsSavedAsDone()
		{
			using (TestGame game = new TestGame())
			{
				PlayFabSettings.TitleId = "NOT-THIS-TITLE";
				TrainingGameController tutorial = StartTraining();
				LordeNorUserAccount account = LordeNorUserAccount.Instance;
				Assert.False(account.IsAuthenticated());
				Click(tutorial.GettingStartedPanel, "StartButton");
				while (Step(tutorial) != StateID.HitEnemyOffLedge)
				{
					Click(tutorial.RegularStepPanel, "NextButton");
					Host.Step(1);
				}
				Click(tutorial.RegularStepPanel, "NextButton");
				Assert.Equal(StateID.SignUp, Step(tutorial));
				Assert.True(tutorial.SignInRegsiterPanel.activeSelf);
				Assert.False(tutorial.RegularStepPanel.activeSelf);
				Assert.False(GameController.localPlayer.ControlEnabled || tutorial.otherEnemyPlayer.ControlEnabled);

				PlayFabSettings.TitleId = "LORDENOR";
				Click(tutorial.SignInRegsiterPanel, "SignUpButton");
				Assert.Equal(StateID.End, Step(tutorial));
				Assert.True(tutorial.TutorialOverPanel.activeSelf);
				TestGame.StepUntil(account.IsAuthenticated, 10f, "the sign-in");
				Host.Step(5);
				Assert.Equal(1, PlayerPrefs.GetInt("isTutorialComplete"));

				// A waypoint or a Next reported now is refused: the end stays, and no step is logged.
				List<string> events = AnalyticsDuring(tutorial.StateFinished);
				Assert.Equal(StateID.End, Step(tutorial));
				Assert.DoesNotContain(events, e => e.StartsWith("tutorial_step"));

				game.Relaunch();
				PlayerPrefs.DeleteAll();
				game.BootToSplashReady();
				Assert.True(LordeNorUserAccount.Instance.IsAuthenticated());
				Assert.False(SplashScene.Screen.IsLaunchTrainingScene);
			}
		}

		// The tutorial's state machine: the first state added is current without being entered; a
		// transition the current state lacks, or one to a state never added, is refused and the
		// state kept; a known one leaves the old state, then enters the new one.
		[Fact]
		public void T1_Rule_StateMachineStartsInTheFirstStateAndMovesOnlyOnItsTransitions()
		{
			List<string> calls = new List<string>();
			FSMSystem fsm = new FSMSystem();
			ProbeState first = new ProbeState(StateID.Start, calls);
			first.AddTransition(Transition.NextState, StateID.SignUp);
			ProbeState signUp = new ProbeState(StateID.SignUp, calls);
			signUp.AddTransition(Transition.NextState, StateID.End);
			fsm.AddState(first);
			fsm.AddState(signUp);
			Assert.Same(first, fsm.CurrentState);
			Assert.Empty(calls);

			fsm.PerformTransition(Transition.NullTransition, null);
			Assert.Same(first, fsm.CurrentState);
			fsm.PerformTransition(Transition.NextState, null);
			Assert.Equal(new[] { "leave Start", "enter SignUp" }, calls);
			Assert.Equal(StateID.SignUp, fsm.CurrentStateID);

			// SignUp leads to End, which was never added.
			calls.Clear();
			fsm.PerformTransition(Transition.NextState, null);
			Assert.Same(signUp, fsm.CurrentState);
			Assert.Empty(calls);
		}

		sealed class ProbeState : FSMState
		{
			readonly List<string> calls;

			public ProbeState(StateID id, List<string> calls)
			{
				stateID = id;
				this.calls = calls;
			}

			public override void DoBeforeEntering(TrainingGameController controller)
			{
				calls.Add("enter " + ID);
			}

			public override void DoBeforeLeaving(TrainingGameController controller)
			{
				calls.Add("leave " + ID);
			}
		}

		// The old tutorial handler: the flag is saved on the device and, signed in, on the account,
		// so a new device (no local preferences) starts in the main menu.
		[Fact]
		public void T1_Rule_OldTutorialHandlerSavesTheFlagOnTheDeviceAndTheAccount()
		{
			using (TestGame game = new TestGame())
			{
				GameScenes.PlayFrom(GameScenes.MainMenu);
				Assert.False(LordeNorUserAccount.Instance.IsTutorialComplete);
				new GameObject("Tutorial").AddComponent<TutorialGameController>().TutorialComplete();
				Host.Step(5);
				Assert.Equal(1, PlayerPrefs.GetInt("isTutorialComplete"));

				game.Relaunch();
				PlayerPrefs.DeleteAll();
				game.BootToSplashReady();
				Assert.False(SplashScene.Screen.IsLaunchTrainingScene);
			}
		}
	}
}
