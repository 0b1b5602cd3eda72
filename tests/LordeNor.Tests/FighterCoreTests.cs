using System.Collections.Generic;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>The fighter core: input, states, hits, clashes and KOs (jobs F2, F3).</summary>
	public class FighterCoreTests
	{
		/// <summary>The HUD panel that shows this player.</summary>
		static LordeNorPlayerUI Panel(LordeNorPlayer player)
		{
			foreach (LordeNorPlayerUI panel in GameController.Instance.playerUIContainer.GetComponentsInChildren<LordeNorPlayerUI>())
			{
				if (panel.player == player)
				{
					return panel;
				}
			}
			return null;
		}

		// F2: the touch controls drive the fighter through the scene's InputController. The stick
		// runs it either way (turning it), a press held past the tap time charges the primary move
		// and letting go swings it; the primary button's bar then empties for the move's downtime
		// and fills again, and the jump button's bar shows the air jump used until the fighter
		// lands.
		[Fact]
		public void F2_TouchControlsDriveTheFighterAndShowTheCharge()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				// Near the right end of the floor, with no platform above to land on.
				fight.Place(fight.Bot, -60f);
				fight.Place(fight.Me, 80f);
				LordeNorPlayerMachineWithStates me = fight.MeMachine;
				InputController input = GameObject.Find("InputController").GetComponent<InputController>();
				Transform body = fight.MeBody.transform;
				Assert.False(me.facingRight);

				float x = body.position.x;
				Fight.Stick.StandInMove(new Vector2(-1f, 0f));
				Host.StepSeconds(0.4f);
				Assert.Equal(PlayerStates.Run, me.currentState);
				Assert.Equal(-me.RunSpeed, me.moveDirection.x, 1);
				Assert.True(body.position.x < x - 8f, "the fighter did not run left");
				x = body.position.x;
				Fight.Stick.StandInMove(new Vector2(1f, 0.1f));
				Host.StepSeconds(0.6f);
				Assert.True(me.facingRight);
				Assert.True(body.position.x > x + 4f, "the fighter did not turn and run right");
				Fight.Stick.StandInRelease();
				TestGame.StepUntil(() => me.currentState == PlayerStates.Idle && me.moveDirection.x == 0f, 0.5f, "the fighter to stop");

				UltimateButton primary = Fight.Button("PrimaryButton");
				primary.StandInPress();
				Host.StepSeconds(0.5f);
				Assert.Equal(PlayerStates.PrimaryNeutralHold_StartDowntime, me.currentState);
				primary.StandInRelease();
				TestGame.StepUntil(() => me.currentState == PlayerStates.PrimaryNeutralHold, 0.1f, "the charged swing");
				Assert.Equal(1f, input.PrimaryChargeIcon.fillAmount);
				TestGame.StepUntil(() => me.currentState == PlayerStates.Idle, 1.5f, "the end of the swing");
				Host.StepSeconds(0.3f);
				Assert.Equal(0f, input.PrimaryChargeIcon.fillAmount);
				Host.StepSeconds(me.PrimaryButtonDowntime + 0.3f);
				Assert.Equal(1f, input.PrimaryChargeIcon.fillAmount);

				UltimateButton jump = Fight.Button("JumpButton");
				jump.StandInTap();
				TestGame.StepUntil(() => me.currentState == PlayerStates.JumpFrontTiltTap, 0.2f, "the jump");
				Host.StepSeconds(0.2f);
				jump.StandInTap();
				Host.StepSeconds(0.3f);
				Assert.False(me.IsCharacterGrounded());
				Assert.Equal(0f, input.JumpChargeIcon.fillAmount);
				TestGame.StepUntil(() => me.IsCharacterGrounded(), 3f, "the landing");
				Host.StepSeconds(0.3f);
				Assert.Equal(1f, input.JumpChargeIcon.fillAmount);
			}
		}

		// F2 (with F9): a move pressed in the same frame as the stick is not lost to the run: a jab
		// tapped as the stick starts Triton running from Idle, and one tapped as the stick lets go
		// of his run, both swing.
		[Fact]
		public void F2_MovePressedAsTheStickStartsOrStopsARunIsKept()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Triton", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -4f);
				LordeNorPlayerMachineWithStates me = fight.MeMachine;
				UltimateButton primary = Fight.Button("PrimaryButton");

				Fight.Stick.StandInMove(new Vector2(1f, 0f));
				primary.StandInTap();
				TestGame.StepUntil(() => me.currentState == PlayerStates.PrimaryNeutralTap, 0.2f, "the jab as the run starts");
				TestGame.StepUntil(() => me.currentState == PlayerStates.Run, 1f, "the run");
				Host.StepSeconds(0.2f);
				Fight.Stick.StandInRelease();
				primary.StandInTap();
				TestGame.StepUntil(() => me.currentState == PlayerStates.PrimaryNeutralTap, 0.2f, "the jab as the run stops");
			}
		}

		// F3: the player jabs the bot standing in reach; the jab's hitbox, switched on by the jab's
		// clip, meets the bot's hurtbox in the physics step. The bot loses the jab's damage, is
		// launched away from the attacker (harder for the health it has lost), the hit smoke turns
		// along the launch, the bot's HUD bar follows its health and the player is on record as the
		// last attacker.
		[Fact]
		public void F3_HitDealsDamageKnockbackAndTellsTheHud()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 1f);
				fight.Place(fight.Me, -4f);
				Assert.True(fight.MeMachine.facingRight);

				Fight.Button("PrimaryButton").StandInTap();
				TestGame.StepUntil(() => fight.MeMachine.currentState == PlayerStates.PrimaryFrontTiltTap, 0.2f, "the jab");
				GameObject jab = Fight.Part(fight.MeFighter, "Body/Hitbox_QuickJab");
				LordeNorHitbox hitbox = jab.GetComponent<LordeNorHitbox>();
				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 0.3f, "the bot to be launched");

				LordeNorGameCharacter bot = fight.BotFighter;
				Assert.Equal(bot.maxHealth - hitbox.Damage, bot.GetHealthValue());
				Assert.Same(fight.Me, bot.lastPlayerToDealMeDamage);

				// 5% of the health lost adds 2 x 5% to the launch speed; the direction is the
				// hitbox's, facing the way the attacker faces.
				LordeNorPlayerMachineWithStates victim = fight.BotMachine;
				Vector2 launch = new Vector2(victim.Punish_XDir, victim.Punish_YDir);
				Assert.Equal(hitbox.KnockbackSpeed * 1.1f, launch.magnitude, 2);
				Assert.Equal(Vector2.Angle(Vector2.right, hitbox.KnockbackDirection), Vector2.Angle(Vector2.right, launch), 1);
				Assert.True(victim.FX_PunishedHitSmoke.isPlaying);
				Assert.Equal(Vector2.Angle(Vector2.right, launch), victim.FX_PunishedHitSmoke.transform.eulerAngles.x, 0);

				float x = fight.BotBody.transform.position.x;
				Host.StepSeconds(0.1f);
				Assert.True(fight.BotBody.transform.position.x > x + 3f, "the bot was not knocked away");
				Assert.Equal(fight.MeFighter.maxHealth, fight.MeFighter.GetHealthValue());

				Host.StepSeconds(0.6f);
				Assert.Equal(bot.HealthPercent, Panel(fight.Bot).healthSlider.fillAmount, 3);
				Assert.Equal(1f, Panel(fight.Me).healthSlider.fillAmount);
				// The jab is over and the hitbox is off again.
				Assert.False(jab.activeSelf);
			}
		}

		// F3: the two fighters jab at each other from just too far to reach a body: the jabs'
		// hitboxes meet and each cancels its own fighter's move for the hitbox's downtime, and
		// nobody is hurt. Then both are back in control.
		[Fact]
		public void F3_ClashCancelsBothMovesWithoutDamage()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 5f);
				fight.Place(fight.Me, -4f);

				Fight.Button("PrimaryButton").StandInTap();
				fight.BotMachine.PrimaryTapped();
				TestGame.StepUntil(() => fight.MeMachine.currentState == PlayerStates.PrimaryFrontTiltTap
					&& fight.BotMachine.currentState == PlayerStates.PrimaryFrontTiltTap, 0.2f, "both jabs");
				GameObject myJab = Fight.Part(fight.MeFighter, "Body/Hitbox_QuickJab");
				GameObject botJab = Fight.Part(fight.BotFighter, "Body/Hitbox_QuickJab");
				TestGame.StepUntil(() => fight.MeMachine.currentState == PlayerStates.MoveCancelled
					&& fight.BotMachine.currentState == PlayerStates.MoveCancelled, 0.3f, "both moves to be cancelled");
				float cancelledAt = Time.time;
				float downtime = myJab.GetComponent<LordeNorHitbox>().DowntimeIfMoveCancelled;

				Assert.False(myJab.activeSelf);
				Assert.False(botJab.activeSelf);
				Assert.Equal(fight.MeFighter.maxHealth, fight.MeFighter.GetHealthValue());
				Assert.Equal(fight.BotFighter.maxHealth, fight.BotFighter.GetHealthValue());

				TestGame.StepUntil(() => fight.MeMachine.currentState == PlayerStates.Idle, downtime + 0.2f, "the player back in control");
				Assert.True(Time.time - cancelledAt >= downtime - 0.02f, "the cancel ended before its downtime");
				Assert.Equal(PlayerStates.Idle, fight.BotMachine.currentState);
			}
		}

		// F3 (with M3/M4): a bot with no health left stands near the edge; the player's jab launches
		// it three times as hard as at full health, out of the level. The GameController knocks it
		// out and counts the KO for the player, the death for the bot.
		[Fact]
		public void F3_KnockedOutOfTheLevelAtZeroHealthCountsForTheAttacker()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, -83f);
				fight.Place(fight.Me, -77f);
				// Earlier hits have taken all the bot's health.
				fight.BotFighter.TakeDamage(fight.BotFighter.maxHealth, fight.Me);
				Assert.Equal(0f, fight.BotFighter.HealthPercent);

				// Turn towards the bot (and the edge) with the stick, then jab.
				Fight.Stick.StandInMove(new Vector2(-1f, 0f));
				TestGame.StepUntil(() => !fight.MeMachine.facingRight, 0.1f, "the player to turn");
				Fight.Stick.StandInRelease();
				TestGame.StepUntil(() => fight.MeMachine.currentState == PlayerStates.Idle, 0.2f, "the player to stop");
				Fight.Button("PrimaryButton").StandInTap();
				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 0.4f, "the bot to be launched");
				Assert.True(fight.BotMachine.Punish_XDir < -200f, "a bot with no health left was not launched hard towards the edge");

				TestGame.StepUntil(() => !fight.Bot.isAlive, 4f, "the bot to be knocked out");
				Assert.Equal(1, fight.Me.GetNumberOfKOs());
				Assert.Equal(1, fight.Bot.GetDeathsFromOtherPlayer());
				Assert.Equal(0, fight.Bot.GetDeathsFromSelf());
				Assert.True(fight.Me.isAlive);
			}
		}

		// The state setter: the old state's exit runs after the new state is stored, so it can tell
		// where the fighter goes (Triton's charge effect plays on into the thrust it charged, but
		// stops at once when a hit cuts the charge), the new state's entry runs after that exit, and
		// setting the state the fighter is in leaves and enters it again (an air jump restarts the
		// jump).
		[Fact]
		public void StateChangeExitsBeforeEnteringSeesTheNextStateAndReentersTheSameState()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Triton", "Atlas");
				// The bot stands out of the thrust's reach.
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -4f);
				TritonStateMachine triton = (TritonStateMachine)fight.MeMachine;
				List<PlayerStates> steps = new List<PlayerStates>();
				triton.controller.AfterSingleUpdate += () => steps.Add((PlayerStates)triton.currentState);

				// Charge and release: the charge's exit sees the thrust coming and leaves the
				// effect playing; the thrust's exit stops it.
				UltimateButton primary = Fight.Button("PrimaryButton");
				primary.StandInPress();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.PrimaryNeutralHold_StartDowntime, 0.5f, "the charge");
				Host.StepSeconds(0.2f);
				primary.StandInRelease();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.PrimaryNeutralHold, 0.1f, "the thrust");
				Assert.True(triton.FX_ChargeMoveIsChargingFX.isPlaying);
				TestGame.StepUntil(() => triton.currentState == PlayerStates.Idle, 1f, "the end of the thrust");
				Assert.False(triton.FX_ChargeMoveIsChargingFX.isPlaying);

				// Charge again and be hit: the charge's exit sees Punished and stops the effect.
				fight.Place(fight.Bot, 1f);
				fight.Place(fight.Me, -4f);
				primary.StandInPress();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.PrimaryNeutralHold_StartDowntime, 1f, "the second charge");
				Assert.True(triton.FX_ChargeMoveIsChargingFX.isPlaying);
				fight.BotMachine.PrimaryTapped();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.Punished, 0.4f, "the bot's jab");
				Assert.False(triton.FX_ChargeMoveIsChargingFX.isPlaying);
				primary.StandInRelease();
				TestGame.StepUntil(() => triton.IsCharacterGrounded() && triton.currentState == PlayerStates.Idle, 3f, "the player back on its feet");

				// Jump, and jump again while rising: the jump state is left and entered again, which
				// restarts the rise at full jump speed, and its entry (after its exit) leaves the
				// animator's jumping flag on.
				UltimateButton jump = Fight.Button("JumpButton");
				jump.StandInTap();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.JumpFrontTiltTap, 0.2f, "the jump");
				Host.StepSeconds(0.2f);
				float risingSpeed = triton.moveDirection.y;
				steps.Clear();
				jump.StandInTap();
				Host.Step(2);
				Assert.Equal(PlayerStates.JumpFrontTiltTap, triton.currentState);
				Assert.Equal(PlayerStates.JumpFrontTiltTap, triton.lastState);
				Assert.True(triton.moveDirection.y > risingSpeed + 20f, "the air jump did not restart the rise");
				Assert.True(triton.TimeIntoState < 0.05f);
				Assert.True(triton.animator.GetBool(LordeNorPlayerMachineWithStates.IS_JUMPING));
				Assert.DoesNotContain(PlayerStates.Fall, steps);
			}
		}

		// Buffered input reaches the states: a tap on the touch button is seen by exactly one
		// fighter step (one jab, not two); a press held past the tap time is a hold on every step
		// until it is let go, and letting go ends the charge into its attack; a bot's hold (its tree
		// calls the machine directly) lasts until the bot lets go, which is a release for one step.
		[Fact]
		public void BufferedInputReachesTheStates()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 30f);
				fight.Place(fight.Me, -30f);
				LordeNorPlayerMachineWithStates me = fight.MeMachine;
				List<PlayerInput> inputs = new List<PlayerInput>();
				List<PlayerStates> states = new List<PlayerStates>();
				me.controller.AfterSingleUpdate += () =>
				{
					PlayerInput seen = new PlayerInput();
					seen.IsPrimaryTapped = me.currentInput.IsPrimaryTapped;
					seen.IsPrimaryHold = me.currentInput.IsPrimaryHold;
					inputs.Add(seen);
					states.Add((PlayerStates)me.currentState);
				};

				UltimateButton primary = Fight.Button("PrimaryButton");
				primary.StandInTap();
				Host.StepSeconds(1f);
				Assert.Equal(1, inputs.FindAll(i => i.IsPrimaryTapped).Count);
				Assert.Equal(1, CountRuns(states, PlayerStates.PrimaryFrontTiltTap));
				Assert.Equal(PlayerStates.Idle, me.currentState);

				inputs.Clear();
				states.Clear();
				primary.StandInPress();
				Host.StepSeconds(0.6f);
				int firstHold = inputs.FindIndex(i => i.IsPrimaryHold);
				Assert.InRange(firstHold, 8, 11);
				Assert.True(inputs.GetRange(firstHold, inputs.Count - firstHold).TrueForAll(i => i.IsPrimaryHold), "the hold dropped while the button was held");
				Assert.Equal(PlayerStates.PrimaryNeutralHold_StartDowntime, me.currentState);
				Assert.True(me.IsMoveCharging);
				inputs.Clear();
				primary.StandInRelease();
				Host.StepSeconds(0.2f);
				Assert.True(inputs.TrueForAll(i => !i.IsPrimaryHold && !i.IsPrimaryTapped), "the release was read as a hold or a tap");
				Assert.Equal(PlayerStates.PrimaryNeutralHold, me.currentState);
				Assert.InRange(me.MoveChargedAmount, 0.5f, 1f);

				LordeNorPlayerMachineWithStates bot = fight.BotMachine;
				bot.PrimaryChargeHeld();
				Host.StepSeconds(0.5f);
				Assert.Equal(PlayerStates.PrimaryNeutralHold_StartDowntime, bot.currentState);
				Assert.True(bot.currentInput.IsPrimaryHold);
				bot.AI_IsHoldReleased();
				Assert.True(bot.IsPrimaryRelease);
				Assert.False(bot.IsPrimaryHold);
				TestGame.StepUntil(() => bot.currentState == PlayerStates.PrimaryNeutralHold, 0.05f, "the bot's charged attack");
				Assert.False(bot.IsPrimaryRelease);
				Assert.False(bot.currentInput.IsPrimaryHold);
			}
		}

		/// <summary>How many separate stretches of `state` the list holds.</summary>
		static int CountRuns(List<PlayerStates> states, PlayerStates state)
		{
			int runs = 0;
			for (int i = 0; i < states.Count; i++)
			{
				if (states[i] == state && (i == 0 || states[i - 1] != state))
				{
					runs++;
				}
			}
			return runs;
		}
	}

	/// <summary>
	/// An offline match in the example's level against one bot, started as MatchTests do, in which
	/// the test picks both fighters and places them. The bot's behaviour tree is switched off once
	/// the match runs, so the bot stands where it is put; the test gives it input through the
	/// machine's input calls, as its tree would.
	/// </summary>
	internal sealed class Fight
	{
		public LordeNorPlayer Me;
		public LordeNorPlayer Bot;

		public LordeNorGameCharacter MeFighter { get { return Me.gameCharacterScript; } }
		public LordeNorGameCharacter BotFighter { get { return Bot.gameCharacterScript; } }
		public LordeNorPlayerMachineWithStates MeMachine { get { return MeFighter.playerMachine; } }
		public LordeNorPlayerMachineWithStates BotMachine { get { return BotFighter.playerMachine; } }
		public GameObject MeBody { get { return Me.gameCharacter; } }
		public GameObject BotBody { get { return Bot.gameCharacter; } }

		/// <summary>
		/// Starts the level with one bot, sets the bot's fighter and the player's as their selection
		/// does (the player's toggle calls ChangeCharacter; whether a fighter is locked is the menu's
		/// business, not the fight's), presses Play and steps until the match runs.
		/// </summary>
		public static Fight Start(string mine, string bots)
		{
			GameController.isOnlineMultiplayer = false;
			GameController.NumAIPlayersOnSinglePlayer = 1;
			GameScenes.PlayFrom(GameScenes.LevelOlympus);
			TestGame.StepUntil(LevelOlympusScene.IsSelectionShown, 5f, "the character selection pane");

			Fight fight = new Fight();
			fight.Me = GameController.localPlayer;
			foreach (LordeNorPlayer p in GameController.players.Values)
			{
				if (p != fight.Me)
				{
					fight.Bot = p;
				}
			}
			fight.Bot.ChangeCharacter(bots);
			fight.Me.ChangeCharacter(mine);
			LevelOlympusScene.Pane.playButton.onClick.Invoke();
			TestGame.StepUntil(() => GameController.gameControllerState == GameController.GameControllerState.InGame, 20f, "the match to start");
			fight.Bot.AIBehaviorTree.DisableBehavior();
			Assert.Equal(mine, fight.MeFighter.GameCharacterName);
			Assert.Equal(bots, fight.BotFighter.GameCharacterName);
			return fight;
		}

		/// <summary>
		/// Puts the player's fighter at x on the ground below y = 8, as a respawn does (it faces the
		/// centre of the level), and steps until the spawning state is over and it can be hit again.
		/// </summary>
		public void Place(LordeNorPlayer player, float x, float y = 8f)
		{
			player.gameCharacterScript.Spawn(new Vector2(x, y));
			Host.StepSeconds(1.1f);
		}

		public static UltimateButton Button(string name)
		{
			return UltimateButton.GetUltimateButton(name);
		}

		public static UltimateJoystick Stick
		{
			get { return UltimateJoystick.GetJoystick("LeftDPad"); }
		}

		/// <summary>A child object of the fighter by its path in the prefab.</summary>
		public static GameObject Part(LordeNorGameCharacter fighter, string path)
		{
			Transform t = fighter.transform.Find(path);
			Assert.NotNull(t);
			return t.gameObject;
		}
	}
}
