using System.Collections.Generic;
using Belranix.SceneLoader;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>
	/// The small handlers of job X1. BG_InfiniteScroller has no test: its Update computes an offset
	/// and discards it, so it has no effect to check.
	/// </summary>
	public class HandlerTests
	{
		// X1: the menu object slides by a destination's offset over the transition time, offsets
		// add up, and ReturnToStart slides it back to where it woke.
		[Fact]
		public void X1_SmoothObjectMoveSlidesByEachOffsetAndBackToStart()
		{
			using (new TestGame())
			{
				// As the scene holds it: the fields are set before the object wakes.
				GameObject panel = new GameObject("Panel");
				panel.SetActive(false);
				panel.transform.position = new Vector3(2f, 1f, 0f);
				SmoothObjectMove slide = panel.AddComponent<SmoothObjectMove>();
				slide.Target = panel;
				slide.TransitionTime = 0.5f;
				slide.Destinations = new List<Vector2> { new Vector2(10f, 0f), new Vector2(0f, -4f) };
				panel.SetActive(true);
				Host.Step(1);

				slide.MoveTo(0);
				Host.StepSeconds(0.25f);
				Assert.InRange(panel.transform.position.x, 6.5f, 7.5f);
				Host.StepSeconds(0.3f);
				Assert.Equal(new Vector3(12f, 1f, 0f), panel.transform.position);

				slide.MoveTo(1);
				Host.StepSeconds(0.55f);
				Assert.Equal(new Vector3(12f, -3f, 0f), panel.transform.position);

				slide.ReturnToStart();
				Host.StepSeconds(0.55f);
				Assert.Equal(new Vector3(2f, 1f, 0f), panel.transform.position);
			}
		}

		// X1: when the animated state is left, the parent takes the position the animation reached
		// and the animated child goes back to its parent's origin, so the object stays where it is.
		[Fact]
		public void X1_RelativeAnimationControllerKeepsTheAnimatedMoveOnExit()
		{
			using (new TestGame())
			{
				GameObject parent = new GameObject("Parent");
				parent.transform.position = new Vector3(1f, 1f, 0f);
				GameObject body = new GameObject("Body");
				body.transform.SetParent(parent.transform, false);
				Animator animator = body.AddComponent<Animator>();
				RelativeAnimationController behaviour = ScriptableObject.CreateInstance<RelativeAnimationController>();

				// The clip moves the body 4 to the right.
				body.transform.localPosition = new Vector3(4f, 0f, 0f);
				behaviour.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
				behaviour.OnStateExit(animator, new AnimatorStateInfo(), 0);

				Assert.Equal(new Vector3(5f, 1f, 0f), parent.transform.position);
				Assert.Equal(Vector3.zero, body.transform.localPosition);
			}
		}

		// X1: entering the state clears its trigger and leaves the others set.
		[Fact]
		public void X1_AnimationStateBehaviorResetTriggersClearsItsTriggerOnEnter()
		{
			using (new TestGame())
			{
				Animator animator = new GameObject("Body").AddComponent<Animator>();
				animator.SetTrigger("ActionJump");
				animator.SetTrigger("ActionQuickJab");
				AnimationStateBehaviorResetTriggers behaviour = ScriptableObject.CreateInstance<AnimationStateBehaviorResetTriggers>();
				behaviour.TriggerName = "ActionJump";

				behaviour.OnStateEnter(animator, new AnimatorStateInfo(), 0);

				Assert.False(animator.GetBool("ActionJump"));
				Assert.True(animator.GetBool("ActionQuickJab"));
			}
		}

		// X1: entering the state machine sets RandomInt to a value from MinInt to MaxInt, both ends
		// included.
		[Fact]
		public void X1_AnimationControllerRandomVarSelectionPicksFromTheInclusiveRange()
		{
			using (new TestGame())
			{
				Animator animator = new GameObject("Body").AddComponent<Animator>();
				AnimationControllerRandomVarSelection behaviour = ScriptableObject.CreateInstance<AnimationControllerRandomVarSelection>();
				behaviour.MinInt = 2;
				behaviour.MaxInt = 4;

				HashSet<int> picked = new HashSet<int>();
				for (int i = 0; i < 200; i++)
				{
					behaviour.OnStateMachineEnter(animator, 0);
					picked.Add(animator.GetInteger("RandomInt"));
				}
				Assert.Equal(new HashSet<int> { 2, 3, 4 }, picked);
			}
		}

		// X1: LoadOnClick loads the scene at that index of the build order.
		[Fact]
		public void X1_LoadOnClickLoadsTheSceneAtItsBuildIndex()
		{
			using (new TestGame())
			{
				GameScenes.PlayFrom(GameScenes.MainMenu);
				Host.Step(2);
				// Build order: splash screen, main menu, training scene, level.
				new GameObject("Loader").AddComponent<LoadOnClick>().LoadScene(2);
				TestGame.StepUntil(() => TestGame.ActiveScene == GameScenes.IntroTraining, 1f, "the scene at build index 2");
			}
		}

		// X1: bl_TriggerLoad loads the scene named in its inspector when something enters its
		// trigger.
		[Fact]
		public void X1_TriggerLoadLoadsTheSceneNamedInTheInspector()
		{
			using (new TestGame())
			{
				GameScenes.PlayFrom(GameScenes.MainMenu);
				Host.Step(2);
				GameObject zone = new GameObject("LoadZone");
				zone.AddComponent<bl_TriggerLoad>().SceneName = GameScenes.IntroTraining;
				Collider visitor = new GameObject("Visitor").AddComponent<CapsuleCollider>();
				// What the physics engine sends when the visitor enters the zone's trigger.
				zone.SendMessage("OnTriggerEnter", visitor);
				TestGame.StepUntil(() => TestGame.ActiveScene == GameScenes.IntroTraining, 1f, "the named scene");
			}
		}
	}
}
