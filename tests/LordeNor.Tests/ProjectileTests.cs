using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace LordeNor.Tests
{
	/// <summary>Projectiles and the fighters' object pools (jobs F4, F11).</summary>
	public class ProjectileTests
	{
		/// <summary>Takes a projectile from the fighter's pool, as the moves do.</summary>
		static LordeNorProjectile Take(LordeNorGameCharacter fighter, string type)
		{
			GameObject taken = fighter.ObjectPool.GetObjectForType(type, false);
			Assert.NotNull(taken);
			return taken.GetComponent<LordeNorProjectile>();
		}

		static bool IsPooled(LordeNorProjectile projectile, LordeNorGameCharacter fighter)
		{
			return !projectile.gameObject.activeSelf && projectile.transform.parent != null
				&& projectile.transform.parent.name == "PoolingResources" && projectile.transform.parent.parent == fighter.ObjectPool.transform;
		}

		// F4: an arrow shot level with the downward arc Atlas gives it (as his bow shot launches it)
		// bends down under its gravity, faces the way it flies, sticks where it meets the floor,
		// harmless, and after its destroy lag goes back into Atlas's pool.
		[Fact]
		public void F4_ArrowFallsUnderItsGravitySticksInTheFloorAndGoesBackToThePool()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -60f);
				LordeNorProjectile arrow = Take(fight.MeFighter, "AtlasArrowProjectile");
				Vector2 start = new Vector2(-57f, 4.5f);
				arrow.LaunchProjectile(fight.MeFighter, start, Vector2.right, 0.5f, 0.5f, 1f, 0.2f);
				Assert.True(arrow.ProjectileHitBox.gameObject.activeSelf);

				List<Vector2> path = new List<Vector2>();
				TestGame.StepUntil(() =>
				{
					path.Add(arrow.transform.position);
					return !arrow.ProjectileHitBox.gameObject.activeSelf;
				}, 3f, "the arrow to land");
				Vector2 landed = arrow.transform.position;
				Assert.InRange(landed.y, -1.5f, 1.5f);
				Assert.True(landed.x > start.x + 20f, "the arrow did not fly");
				// The drop grows from step to step: the path bends down.
				float firstDrop = path[5].y - path[10].y;
				float lastDrop = path[path.Count - 6].y - path[path.Count - 1].y;
				Assert.True(lastDrop > firstDrop * 2f, "the arrow did not fall faster and faster");
				float heading = arrow.transform.eulerAngles.z;
				Assert.InRange(heading, 270f, 359f);

				Host.StepSeconds(0.3f);
				Assert.True(Vector2.Distance(landed, arrow.transform.position) < 0.01f, "the arrow did not stick");
				Assert.True(arrow.gameObject.activeSelf);
				Host.StepSeconds(arrow.DestroyTimeLag);
				Assert.True(IsPooled(arrow, fight.MeFighter), "the arrow is not back in the pool");
			}
		}

		// F4: an arrow shot at the bot hits it (damage by its charge, knockback the way it flies)
		// and stops there; one shot into the empty sky flies its full distance and expires. Both
		// go back into the pool after their destroy lag.
		[Fact]
		public void F4_ArrowHitsTheFighterInItsWayOrExpiresAfterItsDistance()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 10f);
				fight.Place(fight.Me, -10f);
				LordeNorGameCharacter me = fight.MeFighter;

				LordeNorProjectile hitting = Take(me, "AtlasArrowProjectile");
				hitting.LaunchProjectile(me, new Vector2(-7.5f, 4.5f), Vector2.right, 0.5f);
				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 1f, "the arrow to hit the bot");
				Assert.Equal(fight.BotFighter.maxHealth - hitting.ProjectileHitBox.Damage * 1.5f, fight.BotFighter.GetHealthValue(), 3);
				Assert.True(fight.BotMachine.Punish_XDir > 0f);
				Assert.False(hitting.ProjectileHitBox.gameObject.activeSelf);
				Vector2 stoppedAt = hitting.transform.position;
				Assert.InRange(stoppedAt.x, 6f, 12f);

				Vector2 start = new Vector2(-12.5f, 4.5f);
				LordeNorProjectile missing = Take(me, "AtlasArrowProjectile");
				missing.LaunchProjectile(me, start, new Vector2(-1f, 1f).normalized, 0f);
				Host.StepSeconds(hitting.DestroyTimeLag + 0.1f);
				Assert.True(missing.ProjectileHitBox.gameObject.activeSelf);
				Assert.True(Vector2.Distance(stoppedAt, hitting.transform.position) < 0.01f, "the arrow flew on after the hit");
				Assert.True(IsPooled(hitting, me), "the arrow that hit is not back in the pool");

				TestGame.StepUntil(() => !missing.ProjectileHitBox.gameObject.activeSelf, 3f, "the arrow to expire");
				Assert.InRange(Vector2.Distance(start, missing.transform.position), missing.DistanceToDestroyAfter, missing.DistanceToDestroyAfter + 2f);
				Host.StepSeconds(missing.DestroyTimeLag + 0.05f);
				Assert.True(IsPooled(missing, me), "the expired arrow is not back in the pool");
			}
		}

		// F4 (with B7): an arrow in level flight high up on the left of the level marks the cells
		// ahead of it on its own row as danger for the bots.
		[Fact]
		public void F4_FlyingArrowMarksTheCellsAheadOnItsRow()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -20f);
				LordeNorProjectile arrow = Take(fight.MeFighter, "AtlasArrowProjectile");
				arrow.LaunchProjectile(fight.MeFighter, new Vector2(-60f, 40f), Vector2.left, 0.5f);
				Host.StepSeconds(0.6f);
				NavMeshNode at = arrow.ownerBlackboard.NavGrid.WorldToGrid(arrow.transform.position);
				Assert.All(arrow.WorldInfluenceNodes, node =>
				{
					Assert.Equal(at.Y, node.WorldNode.Y);
					Assert.True(node.WorldNode.X <= at.X, "a cell behind the arrow is marked");
				});
			}
		}

		// F4: Triton's snow bomb (TritonSnowBomb), dropped by his defense move in the air, lies
		// harmless until its timer runs out, then explodes: the blast hits the bot beside it and
		// is over a quarter of a second later; after its lag the bomb is back in Triton's pool.
		[Fact]
		public void F4_TritonSnowBombExplodesOnItsTimerAndHits()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Triton", "Atlas");
				fight.Place(fight.Bot, 1f);
				fight.Place(fight.Me, -4f);
				LordeNorPlayerMachineWithStates triton = fight.MeMachine;

				Fight.Button("JumpButton").StandInTap();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.JumpFrontTiltTap, 0.2f, "the jump");
				Fight.Button("DefenseButton").StandInTap();
				TestGame.StepUntil(() => triton.currentState == PlayerStates.DefenseNeutralTap || triton.lastState == PlayerStates.DefenseNeutralTap, 0.2f, "the snow bomb");
				TritonSnowBomb bomb = null;
				foreach (TritonSnowBomb b in Object.FindObjectsOfType<TritonSnowBomb>())
				{
					bomb = b;
				}
				Assert.NotNull(bomb);
				float launched = Time.time;
				Vector2 at = bomb.transform.position;

				Host.StepSeconds(bomb.TimeToDestroyAfter - 0.1f);
				LordeNorHitbox blast = bomb.ProjectileHitBox;
				Assert.False(blast.gameObject.activeSelf);
				Assert.Equal(fight.BotFighter.maxHealth, fight.BotFighter.GetHealthValue());
				Assert.True(Vector2.Distance(at, bomb.transform.position) < 0.01f, "the bomb moved");

				TestGame.StepUntil(() => fight.BotMachine.currentState == PlayerStates.Punished, 0.3f, "the blast to hit the bot");
				Assert.True(Time.time - launched >= bomb.TimeToDestroyAfter);
				Assert.True(bomb.ExpoosionFX.isPlaying);
				Assert.Equal(fight.BotFighter.maxHealth - blast.Damage, fight.BotFighter.GetHealthValue());
				Assert.True(fight.BotMachine.Punish_YDir > 0f);
				Assert.Equal(fight.MeFighter.maxHealth, fight.MeFighter.GetHealthValue());

				Host.StepSeconds(0.3f);
				Assert.False(blast.gameObject.activeSelf);
				TestGame.StepUntil(() => IsPooled(bomb, fight.MeFighter), bomb.DestroyTimeLag, "the bomb back in the pool");
			}
		}

		// F11: each fighter's pool has its clones ready (inactive, named after their prefab, owned
		// by the fighter) before any is needed. Taking hands out the pooled ones, active and out of
		// the pool; when they run out a new one is made (or none, if only pooled ones are asked
		// for); an unknown name gets nothing. A pooled one given back is handed out again, while a
		// made one is destroyed at the end of its life.
		[Fact]
		public void F11_PoolHandsOutItsClonesMakesMoreWhenEmptyAndTakesThemBack()
		{
			using (new TestGame())
			{
				Fight fight = Fight.Start("Atlas", "Atlas");
				fight.Place(fight.Bot, 60f);
				fight.Place(fight.Me, -60f);
				ObjectPool pool = fight.MeFighter.ObjectPool;
				Transform container = pool.transform.Find("PoolingResources");
				Assert.NotNull(container);

				int buffered = 0;
				for (int i = 0; i < pool.objectPrefabs.Length; i++)
				{
					buffered += pool.amountToBuffer[i];
				}
				Assert.Equal(buffered, container.childCount);
				List<LordeNorProjectile> arrows = new List<LordeNorProjectile>();
				foreach (Transform clone in container)
				{
					Assert.False(clone.gameObject.activeSelf);
					LordeNorProjectile projectile = clone.GetComponent<LordeNorProjectile>();
					if (clone.name == "AtlasArrowProjectile")
					{
						arrows.Add(projectile);
						Assert.Same(pool, clone.GetComponent<ObjectPoolPoolableObject>().pool);
						Assert.Same(fight.MeFighter, projectile.ProjectileHitBox.ThisGameCharacter);
					}
				}
				Assert.Equal(3, arrows.Count);

				List<GameObject> taken = new List<GameObject>();
				for (int i = 0; i < 3; i++)
				{
					taken.Add(pool.GetObjectForType("AtlasArrowProjectile", true));
				}
				foreach (GameObject arrow in taken)
				{
					Assert.Contains(arrow.GetComponent<LordeNorProjectile>(), arrows);
					Assert.True(arrow.activeSelf);
					Assert.Null(arrow.transform.parent);
				}
				Assert.Null(pool.GetObjectForType("AtlasArrowProjectile", true));
				Assert.Null(pool.GetObjectForType("NoSuchProjectile", false));

				GameObject extra = pool.GetObjectForType("AtlasArrowProjectile", false);
				Assert.DoesNotContain(extra.GetComponent<LordeNorProjectile>(), arrows);
				Assert.True(extra.activeSelf);
				Assert.Null(extra.GetComponent<ObjectPoolPoolableObject>());
				Assert.Same(fight.MeFighter, extra.GetComponent<LordeNorProjectile>().ProjectileHitBox.ThisGameCharacter);

				pool.PoolObject(taken[1]);
				Assert.False(taken[1].activeSelf);
				Assert.Same(container, taken[1].transform.parent);
				Assert.Same(taken[1], pool.GetObjectForType("AtlasArrowProjectile", true));

				LordeNorProjectile made = extra.GetComponent<LordeNorProjectile>();
				made.LaunchProjectile(fight.MeFighter, new Vector2(-57.5f, 4.5f), new Vector2(-1f, 1f).normalized, 0f);
				TestGame.StepUntil(() => made == null, 3f, "the made arrow to be destroyed at the end of its life");
				Assert.Equal(buffered - 3, container.childCount);
			}
		}
	}
}
