using System.Collections.Generic;
using LordeNor.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>
	/// One move of each fighter, from the touch controls through its state machine to its effect on
	/// the bot (jobs F5-F9). Melee hitboxes are switched on and off by the moves' clips; projectiles
	/// are fired by the state code itself.
	/// </summary>
	public class HeroMoveTests
	{
		/// <summary>The states the fighter went through, each once per stretch, while stepping.</summary>
		static List<PlayerStates> RecordStates(LordeNorPlayerMachine machine)
		{
			List<PlayerStates> states = new List<PlayerStates>();
			machine.controller.AfterSingleUpdate += () =>
			{
				if (states.Count == 0 || states[states.Count - 1] != machine.currentState)
				{
					states.Add((PlayerStates)machine.currentState);
				}
			};
			return states;
		}

		// F5: Atlas taps Alt: the bow is pulled for its minimum time and shot; the arrow comes out of
		// Atlas's pool, flies at the bot and hits it with the damage of its charge.
		[Fact]
		public void F5_AtlasBowShotHitsTheBot()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 10f);
				fight.Place(fight.Me, -10f);
				AtlasStateMachine atlas = (AtlasStateMachine)fight.MeMachine;
				List<PlayerStates> states = RecordStates(atlas);

				Fight.Button("AltButton").StandInTap();
				TestGame.StepUntil(() => atlas.currentState == PlayerStates.AltNeutralHold, 0.3f, "the shot");
				Assert.Equal(new[] { PlayerStates.AltNeutralHold_StartDowntime, PlayerStates.AltNeutralHold }, states);
				LordeNorProjectile arrow = null;
				foreach (LordeNorProjectile p in Object.FindObjectsOfType<LordeNorProjectile>())
				{
					if (p.name == "AtlasArrowProjectile" && p.ProjectileHitBox.gameObject.activeSelf)
					{
						arrow = p;
					}
				}
				Assert.NotNull(arrow);
				Assert.NotNull(arrow.GetComponent<ObjectPoolPoolableObject>());
				float damage = arrow.ProjectileHitBox.GetProjectedDamage();
				Assert.True(damage > arrow.ProjectileHitBox.Damage, "the arrow carries no charge");

				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 1f, "the arrow to hit the bot");
				Assert.Equal(fight.BotFighter.maxHealth - damage, fight.BotFighter.GetHealthValue(), 3);
				Assert.Same(fight.Me, fight.BotFighter.lastPlayerToDealMeDamage);
				Assert.True(fight.BotMachine.Punish_XDir > 0f);
				Assert.False(arrow.ProjectileHitBox.gameObject.activeSelf);
				TestGame.StepUntil(() => atlas.currentState == PlayerStates.Idle, 1f, "the end of the shot");
			}
		}

		// F5: a bow pull begun on the ground is dropped when Atlas slides off a ledge while drawing
		// (running on the low platform he draws near its end and the draw's braking does not stop
		// him in time): no arrow comes of it, and the animator is told the move was cancelled.
		[Fact]
		public void F5_AtlasBowPullBegunOnTheGroundIsDroppedOffALedge()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 60f);
				// On the low left platform, whose right end is at x = -27.9.
				fight.Place(fight.Me, -50f);
				AtlasStateMachine atlas = (AtlasStateMachine)fight.MeMachine;
				Transform body = fight.MeBody.transform;
				Assert.Equal(LevelKit.PlatformHeight, body.position.y, 1);
				List<PlayerStates> states = RecordStates(atlas);

				Fight.Stick.StandInMove(new Vector2(1f, 0f));
				TestGame.StepUntil(() => body.position.x > -35.5f, 1f, "the run to the platform's end");
				UltimateButton alt = Fight.Button("AltButton");
				alt.StandInPress();
				TestGame.StepUntil(() => atlas.currentState == PlayerStates.AltNeutralHold_StartDowntime, 0.3f, "the draw");
				Assert.True(atlas.IsCharacterGrounded());
				TestGame.StepUntil(() => !atlas.IsCharacterGrounded(), 0.3f, "the slide off the ledge");
				Host.Step(2);
				alt.StandInRelease();
				Fight.Stick.StandInRelease();
				Host.StepSeconds(0.5f);

				Assert.DoesNotContain(PlayerStates.AltNeutralHold, states);
				Assert.True(atlas.animator.GetBool(LordeNorPlayerMachineWithStates.ACTION_MOVECANCELLED));
				Assert.Equal(1f, atlas.GravityModifier);
			}
		}

		// F6: Prometheus holds Primary to charge the rising slash and lets go; the slash's hitbox,
		// switched on by its clip once the button is let go, hits the bot, and the move's end starts
		// the primary downtime.
		[Fact]
		public void F6_PrometheusChargedSlashHitsTheBot()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Prometheus", "Atlas");
				fight.Place(fight.Bot, 1f);
				fight.Place(fight.Me, -4f);
				LordeNorPlayerMachineWithStates prometheus = fight.MeMachine;
				List<PlayerStates> states = RecordStates(prometheus);

				UltimateButton primary = Fight.Button("PrimaryButton");
				primary.StandInPress();
				Host.StepSeconds(0.8f);
				Assert.Equal(PlayerStates.PrimaryNeutralHold_StartDowntime, prometheus.currentState);
				Assert.True(prometheus.IsMoveCharging);
				Assert.Equal(1f, prometheus.MoveChargedAmount);
				primary.StandInRelease();
				TestGame.StepUntil(() => prometheus.currentState == PlayerStates.PrimaryNeutralHold, 0.1f, "the slash");
				Assert.False(prometheus.IsMoveCharging);

				GameObject slash = Fight.Part(fight.MeFighter, "Body/Hitbox_ChargeSlashUp");
				Assert.False(slash.activeSelf);
				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 0.4f, "the slash to hit");
				Assert.Equal(fight.BotFighter.maxHealth - slash.GetComponent<LordeNorHitbox>().Damage, fight.BotFighter.GetHealthValue());
				Assert.True(fight.BotMachine.Punish_YDir > fight.BotMachine.Punish_XDir && fight.BotMachine.Punish_XDir > 0f, "the rising slash did not launch the bot up and away");

				TestGame.StepUntil(() => prometheus.currentState == PlayerStates.Idle, 1f, "the end of the slash");
				Assert.Equal(new[] { PlayerStates.Idle, PlayerStates.PrimaryNeutralHold_StartDowntime, PlayerStates.PrimaryNeutralHold, PlayerStates.Idle }, states);
				Assert.False(slash.activeSelf);
				Assert.True(Time.time - prometheus.LastPrimaryButtonDownTime < 0.1f);
			}
		}

		// F7: Kratos holds Alt and breathes fire; the flames reach the bot's hurtbox in front of him
		// (the engine reports the colliders his particles reach to the fire's particle hitbox) and
		// burn it, again each frame it stays in them. Letting go stops the fire.
		[Fact]
		public void F7_KratosFireBreathBurnsTheBot()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Kratos", "Atlas");
				fight.Place(fight.Bot, 3f);
				fight.Place(fight.Me, -4f);
				KratosCharacterController kratos = (KratosCharacterController)fight.MeMachine;

				UltimateButton alt = Fight.Button("AltButton");
				alt.StandInPress();
				TestGame.StepUntil(() => kratos.currentState == PlayerStates.AltNeutralHold, 0.5f, "the fire breath");
				ParticleSystem fire = kratos.FX_SpitFire[0];
				Assert.True(fire.isPlaying);

				float damage = fire.GetComponent<LordeNorParticleHitbox>().Damage;
				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 0.1f, "the bot to be burnt");
				float burnt = fight.BotFighter.maxHealth - fight.BotFighter.GetHealthValue();
				Assert.True(burnt >= damage && burnt % damage == 0f, "burnt " + burnt);
				Assert.Same(fight.Me, fight.BotFighter.lastPlayerToDealMeDamage);
				Host.StepSeconds(0.1f);
				Assert.True(fight.BotFighter.maxHealth - fight.BotFighter.GetHealthValue() > burnt, "the flames burnt only once");
				Assert.Equal(kratos.gameCharacterScript.maxHealth, kratos.gameCharacterScript.GetHealthValue());

				alt.StandInRelease();
				TestGame.StepUntil(() => kratos.currentState == PlayerStates.Idle, 0.1f, "the end of the fire");
				Assert.False(fire.isPlaying);
			}
		}

		// F7: Kratos's charged punch charges from 0 to full over its full charge time and no
		// further, however long the button is held.
		[Fact]
		public void F7_KratosChargedPunchChargesUpToFull()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Kratos", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -20f);
				LordeNorPlayerMachineWithStates kratos = fight.MeMachine;

				UltimateButton primary = Fight.Button("PrimaryButton");
				primary.StandInPress();
				TestGame.StepUntil(() => kratos.currentState == PlayerStates.PrimaryNeutralHold_StartDowntime, 0.5f, "the charge");
				Host.StepSeconds(0.75f);
				Assert.InRange(kratos.MoveChargedAmount, 0.45f, 0.55f);
				Host.StepSeconds(1.5f);
				Assert.Equal(1f, kratos.MoveChargedAmount);
				primary.StandInRelease();
				TestGame.StepUntil(() => kratos.currentState == PlayerStates.PrimaryNeutralHold, 0.1f, "the punch");
				Assert.Equal(1f, kratos.MoveChargedAmount);
			}
		}

		// F8: Theia holds Alt: three orbs light up over her head while she charges; when she lets go
		// she throws them one after another, each carrying the charge, and the first hits the bot
		// harder than an uncharged orb.
		[Fact]
		public void F8_TheiaChargedOrbsHitTheBot()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Theia", "Atlas");
				fight.Place(fight.Bot, 12f);
				fight.Place(fight.Me, -12f);
				TheiaStateMachine theia = (TheiaStateMachine)fight.MeMachine;

				UltimateButton alt = Fight.Button("AltButton");
				alt.StandInPress();
				TestGame.StepUntil(() => theia.currentState == PlayerStates.PrimaryFrontTiltHold_StartDowntime, 0.5f, "the orb charge");
				Host.StepSeconds(1f);
				Assert.Equal(3, theia.ComboCounter);
				Assert.True(theia.FX_OrbsBeingChargedUp.TrueForAll(orb => orb.isPlaying));
				alt.StandInRelease();
				TestGame.StepUntil(() => theia.currentState == PlayerStates.PrimaryFrontTiltHold, 0.1f, "the throw");
				float charge = theia.MoveChargedAmount;
				Assert.InRange(charge, 0.6f, 0.8f);

				HashSet<LordeNorProjectile> thrown = new HashSet<LordeNorProjectile>();
				System.Action noteThrownOrbs = () =>
				{
					foreach (LordeNorProjectile p in Object.FindObjectsOfType<LordeNorProjectile>())
					{
						if (p.name == "TheiaOrbChargeThrow" && p.ProjectileHitBox.gameObject.activeSelf)
						{
							thrown.Add(p);
						}
					}
				};
				float healthBefore = fight.BotFighter.GetHealthValue();
				TestGame.StepUntil(() =>
				{
					noteThrownOrbs();
					return fight.BotMachine.currentState == PlayerStates.Punished;
				}, 1f, "an orb to hit the bot");
				float orbDamage = healthBefore - fight.BotFighter.GetHealthValue();

				TestGame.StepUntil(() =>
				{
					noteThrownOrbs();
					return theia.currentState == PlayerStates.Idle;
				}, 1.5f, "the end of the throw");
				Assert.Equal(3, thrown.Count);
				foreach (LordeNorProjectile orb in thrown)
				{
					Assert.Equal(charge, orb.ProjectileHitBox.ChargeAtTimeOfActiveHitBox, 3);
					Assert.Equal(orb.ProjectileHitBox.Damage * (1f + charge), orbDamage, 2);
				}
				Assert.Equal(0f, theia.MoveChargedAmount);
			}
		}

		// F9: Triton holds Primary to charge the pike and lets go: the thrust lunges at the bot and
		// its hitbox, switched on by its clip, runs it through; the charge effect plays until the
		// thrust is over.
		[Fact]
		public void F9_TritonPikeThrustHitsTheBot()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Triton", "Atlas");
				fight.Place(fight.Bot, 4f);
				fight.Place(fight.Me, -6f);
				TritonStateMachine triton = (TritonStateMachine)fight.MeMachine;
				List<PlayerStates> states = RecordStates(triton);
				float x = fight.MeBody.transform.position.x;

				UltimateButton primary = Fight.Button("PrimaryButton");
				primary.StandInPress();
				Host.StepSeconds(0.6f);
				Assert.Equal(PlayerStates.PrimaryNeutralHold_StartDowntime, triton.currentState);
				Assert.Equal(1f, triton.MoveChargedAmount);
				primary.StandInRelease();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.PrimaryNeutralHold, 0.1f, "the thrust");
				GameObject pike = Fight.Part(fight.MeFighter, "Body/Hitbox_PikeThrust");
				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 0.4f, "the thrust to hit");
				Assert.Equal(fight.BotFighter.maxHealth - pike.GetComponent<LordeNorHitbox>().Damage, fight.BotFighter.GetHealthValue());
				Assert.True(fight.MeBody.transform.position.x > x + 1f, "the thrust did not lunge forward");

				TestGame.StepUntil(() => triton.currentState == PlayerStates.Idle, 1.5f, "the end of the thrust");
				Assert.Equal(new[] { PlayerStates.Idle, PlayerStates.PrimaryNeutralHold_StartDowntime, PlayerStates.PrimaryNeutralHold, PlayerStates.Idle }, states);
				Assert.False(pike.activeSelf);
			}
		}
	}
}
