using System.Linq;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>What a match shows besides the fight: the move list (M6), the off-screen arrow (M7)
	/// and the level catalogue (M8).</summary>
	public class MatchViewsTests
	{
		static string[] MoveList(MoveListWidget list)
		{
			return new[]
			{
				list.CharacterName.text,
				list.PrimaryTapMoveDesc.text, list.PrimaryHoldMoveDesc.text, list.PrimaryTapAirMoveDesc.text, list.PrimaryHoldAirMoveDesc.text,
				list.AltTapMoveDesc.text, list.AltHoldMoveDesc.text, list.AltTapAirMoveDesc.text, list.AltHoldAirMoveDesc.text,
				list.DefenseTapMoveDesc.text, list.DefenseHoldMoveDesc.text, list.DefenseTapAirMoveDesc.text, list.DefenseHoldAirMoveDesc.text,
			};
		}

		static string[] MoveList(TaldetoCharacterInfos c)
		{
			return new[]
			{
				c.CharacterName,
				c.PrimaryTapMoveDesc, c.PrimaryHoldMoveDesc, c.PrimaryTapAirMoveDesc, c.PrimaryHoldAirMoveDesc,
				c.AltTapMoveDesc, c.AltHoldMoveDesc, c.AltTapAirMoveDesc, c.AltHoldAirMoveDesc,
				c.DefenseTapMoveDesc, c.DefenseHoldMoveDesc, c.DefenseTapAirMoveDesc, c.DefenseHoldAirMoveDesc,
			};
		}

		// M6: the move list shows the moves of the fighter picked in the selection pane, from the
		// default one on, and still those of the player's fighter when the match starts.
		[Fact]
		public void M6_MoveListShowsTheMovesOfTheChosenFighter()
		{
			using (new TestGame())
			{
				GameController.isOnlineMultiplayer = false;
				GameController.NumAIPlayersOnSinglePlayer = 1;
				GameScenes.PlayFrom(GameScenes.LevelOlympus);
				TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");
				MoveListWidget list = GameController.Instance.moveListDisplay;
				Assert.Equal(MoveList(CharacterBuilder.instance.GetCharacterInfos("Atlas")), MoveList(list));

				Toggle prometheus = LevelOlympusScene.Pane.ToggleForCharacterSelection.Find(t => t.name == "Prometheus");
				prometheus.Select();
				prometheus.isOn = true;
				string[] expected = MoveList(CharacterBuilder.instance.GetCharacterInfos("Prometheus"));
				Assert.NotEqual(MoveList(CharacterBuilder.instance.GetCharacterInfos("Atlas")), expected);
				Assert.Equal(expected, MoveList(list));

				LevelOlympusScene.Pane.playButton.onClick.Invoke();
				TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.PreGameCountdown, 3f, "the countdown");
				Assert.Equal(expected, MoveList(list));
			}
		}

		// M7: a fighter outside the view gets an arrow at the edge of the view nearest to it,
		// turned in the screen's plane to point at it; back in view, the arrow goes.
		[Fact]
		public void M7_ArrowAtTheViewEdgePointsAtAFighterOutsideIt()
		{
			using (new TestGame())
			{
				MatchRulesTests.StartMatch(1);
				LordeNorPlayer me = GameController.localPlayer;
				LordeNorOffscreenCamera offscreen = me.offscreenCamera;
				GameObject arrow = offscreen.arrowPointer;
				Host.Step(2);
				Assert.False(arrow.activeSelf);

				Vector2 seenAt = Vector2.zero, fighterAt = Vector2.zero;
				int framesOut = 0;
				MatchRulesTests.RunOffTheLeftEdge(() =>
				{
					if (me.isAlive && arrow.activeSelf && ++framesOut == 10)
					{
						seenAt = arrow.transform.position;
						fighterAt = me.gameCharacter.transform.position;
						Vector2 toFighter = (fighterAt - seenAt).normalized;
						Assert.True(Vector3.Dot(arrow.transform.forward, Vector3.forward) > 0.999f, "the arrow is turned out of the screen");
						Assert.True(Vector2.Dot(arrow.transform.right, toFighter) > 0.95f, "the arrow does not point at the fighter");
					}
					return !me.isAlive;
				});
				Assert.True(framesOut >= 10, "the arrow never showed");
				// The nearest point of the edge lines up with the fighter and lies between it and the
				// middle of the level, inside the bounds.
				Vector2 center = GameObject.Find("CenterOfGame").transform.position;
				Assert.True(Mathf.Abs(seenAt.x - fighterAt.x) < 0.5f || Mathf.Abs(seenAt.y - fighterAt.y) < 0.5f);
				Assert.True(Vector2.Distance(seenAt, center) < Vector2.Distance(fighterAt, center));
				GameController controller = GameController.Instance;
				Assert.True(new Rect(controller.boundsTopLeft, new Vector2(controller.boundsWidth, controller.boundsHeight)).Contains(seenAt));

				TestGame.StepUntil(() => me.isAlive, controller.GAMERESPAWNTIME + 2f, "the respawn");
				Host.StepSeconds(0.5f);
				Assert.False(arrow.activeSelf);
			}
		}

		// M8: the catalogue built at start lists the levels and finds one by its scene and by its
		// display name; a random pick is one of them and its scene loads as the level played.
		[Fact]
		public void M8_LevelCatalogueFindsLevelsBySceneAndDisplayNameAndPicksOne()
		{
			using (new TestGame())
			{
				Host.LoadScene(GameScenes.PlayModeBootstrap);
				Host.Step(1);
				LordeNorLevelBuilder catalogue = LordeNorLevelBuilder.instance;
				Assert.NotEmpty(catalogue.GetLevels());
				TaldetoLevel olympus = catalogue.GetLevelByUnityName(GameScenes.LevelOlympus);
				Assert.Equal("Olympus", olympus.Name);
				Assert.Same(olympus, catalogue.GetLevelByFriendlyName("Olympus"));
				Assert.Null(catalogue.GetLevelByUnityName("Olympus"));
				Assert.Null(catalogue.GetLevelByFriendlyName(GameScenes.LevelOlympus));

				TaldetoLevel picked = catalogue.GetRandomLevel();
				Assert.Contains(picked, catalogue.GetLevels());
				bl_SceneLoaderUtils.GetLoader.LoadLevel(picked.SceneUnityName);
				TestGame.StepUntil(() => GameController.Instance != null, 5f, "the level to load");
				Assert.Equal(picked.SceneUnityName, GameController.CurrentLevelPlayed);

				// The first scene's objects come again with a new copy: the catalogue stays one.
				Host.LoadScene(GameScenes.PlayModeBootstrap);
				Host.Step(2);
				Assert.Same(catalogue, LordeNorLevelBuilder.instance);
				Assert.Single(Object.FindObjectsOfType<LordeNorLevelBuilder>());
			}
		}
	}
}
