using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A damaging area of a move, on a child of a fighter or on a projectile, with a trigger collider
/// on the same GameObject. Moves switch it on and off with SetActive. When it enters another
/// fighter's hurtbox it deals damage and knockback; when it meets another fighter's hitbox the
/// move it belongs to can be cancelled.
/// </summary>
public class LordeNorHitbox : MonoBehaviour
{
	/// <summary>
	/// Health taken from the fighter that is hit, before charge. The bots rate moves on a 0..150
	/// scale of this value.
	/// </summary>
	public float Damage = 40f;

	/// <summary>
	/// Extra damage at full charge, as a share of Damage: with 1, a fully charged hit deals twice
	/// Damage and a half charged one 1.5 times.
	/// </summary>
	public float DamageChargeMultiplier = 1f;

	/// <summary>
	/// Launch speed in units per second given to a fighter at full health, before charge. The
	/// punished state lasts at least until the speed drops under 80, so weaker hits only stun.
	/// </summary>
	public float KnockbackSpeed = 100f;

	/// <summary>
	/// Extra knockback at full charge, as a share of the base knockback.
	/// </summary>
	public float KnockbackChargeMultiplier = 0.5f;

	/// <summary>
	/// Launch direction for an attack facing right; positive x sends the victim the way the attack
	/// faces. It is mirrored when the attack faces left. Only the direction counts, not the length.
	/// </summary>
	public Vector2 KnockbackDirection = new Vector2(1f, 0.6f);

	/// <summary>
	/// Distance after which the punished state ends at full health. It grows with knockback.
	/// </summary>
	public float KnockbackDistance = 12f;

	/// <summary>
	/// How much lost health adds to knockback: with 2, a fighter with no health left flies three
	/// times as fast and as far as one at full health, and one at half health twice.
	/// </summary>
	public float KnockbackHealthGrowth = 2f;

	/// <summary>
	/// Horizontal slowdown of the launched fighter, in units per second squared.
	/// </summary>
	public float KnockbackDeceleration = 150f;

	/// <summary>
	/// Minimum time the hit fighter stays punished.
	/// </summary>
	public float StunTime = 0.25f;

	/// <summary>
	/// Time the owner is stopped when this hitbox clashes with another fighter's hitbox. At 0.01 or
	/// less a clash never cancels the move.
	/// </summary>
	public float DowntimeIfMoveCancelled = 0f;

	/// <summary>
	/// Set when this hitbox clashed and its move was cancelled; a cancelled hitbox deals no damage
	/// until it is switched on again.
	/// </summary>
	protected bool IsMoveCancelled;

	/// <summary>
	/// Charge (0..1) of the move that switched the hitbox on. Projectiles set it when launched; it
	/// scales damage and knockback.
	/// </summary>
	public float ChargeAtTimeOfActiveHitBox
	{
		get;
		set;
	}

	private LordeNorGameCharacter internalGameCharacter;

	/// <summary>
	/// The fighter this hitbox attacks for. Projectiles set it when they are registered or
	/// launched; a hitbox on a fighter finds it in Awake.
	/// </summary>
	public LordeNorGameCharacter ThisGameCharacter
	{
		get
		{
			return internalGameCharacter;
		}

		set
		{
			internalGameCharacter = value;
		}
	}

	/// <summary>
	/// Told each time the hitbox is switched on or off (the bots' influence vectors).
	/// </summary>
	public List<HitboxOnObserver> HiboxActiveObservers = new List<HitboxOnObserver>();

	private List<HitBoxOnCollisionObserver> CollisionObservers = new List<HitBoxOnCollisionObserver>();

	private const string HURTBOX_TAG = "PlayerHurtBox";

	/// <summary>
	/// A subclass may declare its own Start and Update, so the owner is found here. An owner
	/// already handed over (a pooled projectile is registered before it wakes) is kept.
	/// </summary>
	void Awake()
	{
		if (ThisGameCharacter == null)
		{
			ThisGameCharacter = GetComponentInParent<LordeNorGameCharacter>();
		}
	}

	/// <summary>
	/// Each activation is a new attack, so a clash from an earlier swing no longer blocks damage.
	/// </summary>
	void OnEnable()
	{
		IsMoveCancelled = false;
		NotifyHitboxActiveObservers(true);
	}

	void OnDisable()
	{
		NotifyHitboxActiveObservers(false);
	}

	public void AddCollisionObserver(HitBoxOnCollisionObserver observer)
	{
		if (!CollisionObservers.Contains(observer))
		{
			CollisionObservers.Add(observer);
		}
	}

	public void RemoveCollisionObserver(HitBoxOnCollisionObserver observer)
	{
		CollisionObservers.Remove(observer);
	}

	/// <summary>
	/// Damage this hitbox would deal now, with its current charge.
	/// </summary>
	public float GetProjectedDamage()
	{
		return Damage * (1f + DamageChargeMultiplier * ChargeAtTimeOfActiveHitBox);
	}

	/// <summary>
	/// Launch speed this hitbox would give a fighter at full health, with its current charge.
	/// </summary>
	public float GetProjectedKnockback()
	{
		return KnockbackSpeed * (1f + KnockbackChargeMultiplier * ChargeAtTimeOfActiveHitBox);
	}

	/// <summary>
	/// Boxes of the same fighter never interact. An opposing hitbox cancels this move when a
	/// downtime is set; an opposing hurtbox is hit; anything that is not part of a fighter is
	/// passed on to the observers.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		LordeNorHitbox playerHitBox = other.gameObject.GetComponent<LordeNorHitbox>();
		if (playerHitBox != null)
		{
			if (playerHitBox.ThisGameCharacter == ThisGameCharacter)
			{
				return;
			}

			// Downtimes at or below 0.01 never cancel the move.
			if (DowntimeIfMoveCancelled > 0.01f)
			{
				IsMoveCancelled = true;
				ThisGameCharacter.playerMachine.SetCancelledMove(DowntimeIfMoveCancelled);
			}
		}
		else if (other.gameObject.tag == HURTBOX_TAG)
		{
			// A cancelled swing passes through fighters without hurting them.
			if (IsMoveCancelled)
			{
				return;
			}

			LordeNorHurtbox playerHurtBox = other.gameObject.GetComponent<LordeNorHurtbox>();
			if (playerHurtBox == null)
			{
				Debug.Log("LordeNorHitBox::OnCollision2D(), Could not find hurtbox.");
				return;
			}

			if (playerHurtBox.ThisGameCharacter == ThisGameCharacter)
			{
				return;
			}

			HitGameCharacter(playerHurtBox.ThisGameCharacter);

			// Observers may switch this hitbox off (a projectile is spent), so they are told last
			// and from a copy of the list.
			foreach (HitBoxOnCollisionObserver observer in CollisionObservers.ToArray())
			{
				observer.HitboxCollisionEnterPlayer(other, playerHurtBox);
			}
		}
		else
		{
			// A fighter's other colliders (its body, or its own projectiles while pooled under it)
			// are neither level nor target.
			if (other.gameObject.GetComponentInParent<LordeNorGameCharacter>() != null)
			{
				return;
			}

			foreach (HitBoxOnCollisionObserver observer in CollisionObservers.ToArray())
			{
				observer.HitboxCollisionEnterOther(other);
			}
		}
	}

	/// <summary>
	/// Deals the damage, credits the owner's player with it and launches the victim. The launch is
	/// stored on the victim's machine, which enters Punished on its next update.
	/// </summary>
	protected void HitGameCharacter(LordeNorGameCharacter victim)
	{
		LordeNorPlayerMachineWithStates victimMachine = victim.playerMachine;
		LordeNorPlayerMachineWithStates attackerMachine = ThisGameCharacter.playerMachine;

		victim.TakeDamage(GetProjectedDamage(), ThisGameCharacter.MyPlayer);

		// Lost health is taken after this hit, so the hit that empties the bar launches hardest.
		// With growth 2 and charge 0: full health gives 1, half health 2, no health 3.
		float knockbackScale = (1f + KnockbackChargeMultiplier * ChargeAtTimeOfActiveHitBox) * (1f + KnockbackHealthGrowth * (1f - victim.HealthPercent));

		if (attackerMachine.IsKnockbackPowerupOn)
		{
			knockbackScale *= attackerMachine.KnockbackPowerupMultiplier;
		}

		if (victimMachine.IsHighweightPowerupOn)
		{
			knockbackScale *= victimMachine.HeavyweightPowerupMultiplier;
		}

		// The direction is relative to the way the attack faces: fighters and projectiles face left
		// by mirroring their x scale, and this hitbox inherits it.
		Vector2 direction = KnockbackDirection.normalized;
		if (transform.lossyScale.x < 0f)
		{
			direction.x = -direction.x;
		}

		Vector2 knockback = direction * (KnockbackSpeed * knockbackScale);

		victimMachine.Punish_XDir = knockback.x;
		victimMachine.Punish_YDir = knockback.y;
		victimMachine.Punish_TotalDisance = KnockbackDistance * knockbackScale;
		victimMachine.PunishAcceleration = KnockbackDeceleration;
		victimMachine.Min_StunTime = StunTime;
		victimMachine.IsPunishedThisUpdate = true;
	}

	private void NotifyHitboxActiveObservers(bool isOn)
	{
		foreach (HitboxOnObserver observer in HiboxActiveObservers)
		{
			observer.HitboxIsActive(isOn);
		}
	}
}
