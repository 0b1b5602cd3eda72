using System.Collections.Generic;
using System.Linq;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>Moving about the level: the fighter controller and the movement states (jobs F1, F10).</summary>
	public class MovementTests
	{
		// F1: with the touch controls the fighter runs under the low left platform, jumps up through
		// it (platforms are one-way) and lands on top, jumps again with an air jump on top of the
		// jump to rise higher than one jump could, falls and lands on the platform again.
		[Fact]
		public void F1_RunJumpUpThroughAPlatformAirJumpAndLand()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -20f);
				LordeNorPlayerMachineWithStates me = fight.MeMachine;
				Transform body = fight.MeBody.transform;
				List<PlayerStates> states = new List<PlayerStates>();
				me.controller.AfterSingleUpdate += () =>
				{
					if (states.Count == 0 || states[states.Count - 1] != me.currentState)
					{
						states.Add((PlayerStates)me.currentState);
					}
				};
				Assert.Equal(0f, body.position.y, 1);

				Fight.Stick.StandInMove(new Vector2(-1f, 0f));
				TestGame.StepUntil(() => body.position.x < -36f, 1f, "the run under the platform");
				Fight.Stick.StandInRelease();
				TestGame.StepUntil(() => me.currentState == PlayerStates.Idle, 0.5f, "the fighter to stop");
				Assert.False(me.facingRight);

				UltimateButton jump = Fight.Button("JumpButton");
				states.Clear();
				jump.StandInTap();
				// Once the jump's first step has lifted it off the floor, it no longer reads grounded.
				TestGame.StepUntil(() => me.currentState == PlayerStates.JumpFrontTiltTap, 0.2f, "the jump");
				Assert.True(me.controller.nextCalculatedState.y > 1f);
				Assert.False(me.IsCharacterGrounded());
				TestGame.StepUntil(() => states.Contains(PlayerStates.Fall) && me.IsCharacterGrounded(), 2f, "the landing");
				Host.StepSeconds(0.1f);
				Assert.Equal(new[] { PlayerStates.JumpFrontTiltTap_StartDowntime, PlayerStates.JumpFrontTiltTap, PlayerStates.Fall }, states.GetRange(0, 3));
				Assert.Equal(PlayerStates.Idle, me.currentState);
				Assert.Equal(LevelKit.PlatformHeight, body.position.y, 1);
				Assert.Equal("PlatformLeft", me.controller.currentGround.transform.name);

				float top = body.position.y;
				jump.StandInTap();
				TestGame.StepUntil(() => me.currentState == PlayerStates.JumpFrontTiltTap, 0.2f, "the second jump");
				Host.StepSeconds(0.25f);
				jump.StandInTap();
				float highest = top;
				TestGame.StepUntil(() =>
				{
					highest = Mathf.Max(highest, body.position.y);
					return me.currentState == PlayerStates.Idle;
				}, 3f, "the landing after the air jump");
				// One jump rises about 13 units (80 units/s against 240 units/s² of gravity).
				Assert.True(highest > top + 20f, "the air jump did not add to the jump: " + (highest - top));
				Assert.Equal(LevelKit.PlatformHeight, body.position.y, 1);
				Assert.True(me.IsCharacterGrounded());

				// Running off the platform's right end (x = -27.9), it stops reading grounded as soon
				// as its middle is past the end, and falls.
				Fight.Stick.StandInMove(new Vector2(1f, 0f));
				TestGame.StepUntil(() =>
				{
					Assert.False(me.IsCharacterGrounded() && me.controller.nextCalculatedState.x > -27.5f, "grounded past the platform's end");
					return me.controller.nextCalculatedState.y < 6f;
				}, 2f, "the fall off the platform");
			}
		}

		// F1 (with M4): the bot, hit by the player, is launched up and away from under the low left
		// platform, as a full-charge arrow does; it rises into the one-way platform without being
		// held by it, falls past the floor's edge, and the KO counts for the player.
		[Fact]
		public void F1_LaunchedUpIntoAPlatformFromBelowIsNotHeldByIt()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Me, 60f);
				fight.Place(fight.Bot, -30f, 1f);
				LordeNorPlayerMachineWithStates bot = fight.BotMachine;
				// What the arrow's hitbox leaves on the machine it hits.
				fight.BotFighter.TakeDamage(1f, fight.Me);
				bot.Punish_XDir = -200f;
				bot.Punish_YDir = 80f;
				bot.Punish_TotalDisance = 26f;
				bot.PunishAcceleration = 150f;
				bot.Min_StunTime = 0.3f;
				bot.IsPunishedThisUpdate = true;

				TestGame.StepUntil(() => bot.currentState == PlayerStates.Fall, 0.5f, "the end of the launch");
				// Its body (8 tall) is up in the platform (10 to 12), its feet below the top.
				Assert.InRange(fight.BotBody.transform.position.y, LevelKit.PlatformHeight - 10f, LevelKit.PlatformHeight);
				Assert.False(bot.IsCharacterGrounded());
				TestGame.StepUntil(() => !fight.Bot.isAlive, 4f, "the bot's KO");
				Assert.Equal(1, fight.Me.GetNumberOfKOs());
				Assert.Equal(0, fight.Bot.GetDeathsFromSelf());
			}
		}

		// F1: knocked beside the stage (with no ground below), the fighter steers back to the side of
		// the floor and hangs on its wall, sliding slowly; a jump pushes it off the wall and up, away
		// from the wall.
		[Fact]
		public void F1_WallHangAndWallJump()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, -60f);
				LordeNorPlayerMachineWithStates me = fight.MeMachine;
				Transform body = fight.MeBody.transform;

				// Out beyond the right edge of the floor (whose wall is x 90..94, below the top),
				// facing the stage.
				fight.MeFighter.Spawn(new Vector2(LevelOlympusScene.FloorWidth / 2f + 7f, 10f));
				Assert.False(me.facingRight);
				Fight.Stick.StandInMove(new Vector2(-1f, 0f));
				TestGame.StepUntil(() => me.currentState == PlayerStates.WallHang, 2f, "the wall hang");
				Fight.Stick.StandInRelease();
				Assert.Equal("MainFloorWallRight", me.controller.WallGrabbableInRange.name);
				// Beside the stage there is no ground below the fighter.
				Assert.Null(me.controller.currentGround.transform);
				Assert.False(me.IsCharacterGrounded());

				float y = body.position.y;
				Host.StepSeconds(0.5f);
				Assert.Equal(PlayerStates.WallHang, me.currentState);
				Assert.InRange(y - body.position.y, 1f, 8f);

				float x = body.position.x;
				Fight.Button("JumpButton").StandInTap();
				TestGame.StepUntil(() => me.currentState != PlayerStates.WallHang, 0.1f, "the wall jump");
				Assert.Equal(PlayerStates.Fall, me.currentState);
				Assert.True(me.moveDirection.x > 0f && me.moveDirection.y > 0f, "the wall jump did not push off and up: " + me.moveDirection);
				y = body.position.y;
				Host.StepSeconds(0.1f);
				Assert.True(body.position.x > x + 1f && body.position.y > y, "the fighter did not leave the wall");
				Assert.False(me.controller.isClampToGrappleWall);
			}
		}

		// F1: a round rock on the floor (a circle collider of the level, centred by its offset above
		// its pivot) stops the fighter running into it at its surface.
		[Fact]
		public void F1_RoundRockStopsTheFighterAtItsSurface()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -10f);
				GameObject rock = SceneKit.Object("Rock", null, new Vector2(10f, 0f));
				rock.layer = LayerMask.NameToLayer(LevelKit.SolidLayer);
				CircleCollider2D round = SceneKit.Add<CircleCollider2D>(rock);
				round.radius = 3f;
				round.offset = new Vector2(0f, 3f);

				Fight.Stick.StandInMove(new Vector2(1f, 0f));
				Host.StepSeconds(1.2f);
				// The fighter's wall sphere (radius 2, 4 above its feet) touches the rock at x = 5.1.
				Assert.InRange(fight.MeMachine.controller.nextCalculatedState.x, 4.5f, 5.5f);
			}
		}

		// F10: a platform moving back and forth (LordeNorWalkableMover, driven by this device
		// offline) carries the fighter standing on it, and keeps its drawing depth.
		[Fact]
		public void F10_MovingPlatformCarriesTheFighterStandingOnIt()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, -60f);

				// A platform of the level, as a scene would hold it: one-way, drawn at depth 1, with
				// its network identity for online play. It moves over the 12 units to the right of
				// where it starts, near the right end of the floor and clear of the platform above.
				BoxCollider2D platform = SceneKit.Block("MovingPlatform", null, LevelKit.PlatformLayer, new Vector2(75f, 6f), new Vector2(8f, 2f));
				platform.transform.position = new Vector3(75f, 6f, 1f);
				SceneKit.Add<LordeNorNetworkIdentity>(platform.gameObject);
				SceneKit.Add<LordeNorWalkableMover>(platform.gameObject);
				Host.Step(2);

				fight.Place(fight.Me, platform.transform.position.x, 9f);
				LordeNorPlayerMachineWithStates me = fight.MeMachine;
				Transform body = fight.MeBody.transform;
				Assert.Same(platform.transform, me.controller.currentGround.transform);

				float meX = body.position.x;
				float platformX = platform.transform.position.x;
				List<float> platformXs = new List<float>();
				for (int i = 0; i < TestGame.Frames(2f); i++)
				{
					Host.Step();
					platformXs.Add(platform.transform.position.x);
				}
				// The platform moves 2 units a second over 12 units from where it started.
				Assert.InRange(platformXs.Max() - platformXs.Min(), 1f, 4.1f);
				Assert.True(platformXs.TrueForAll(px => px >= 75f && px <= 87f));
				Assert.Equal(1f, platform.transform.position.z);

				Assert.Equal(platform.transform.position.x - platformX, body.position.x - meX, 1);
				Assert.Equal(PlayerStates.Idle, me.currentState);
				Assert.True(me.IsCharacterGrounded());
				Assert.Equal(6f, body.position.y, 1);
			}
		}
	}
}
