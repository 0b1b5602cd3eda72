using UnityEngine;

/// <summary>
/// Told what a hitbox touched, after the hitbox has dealt its damage. Projectiles use it to
/// explode, bounce or stick.
/// </summary>
public interface HitBoxOnCollisionObserver
{
	/// <summary>
	/// The hitbox hit another fighter's hurtbox; damage and knockback have already been applied.
	/// </summary>
	void HitboxCollisionEnterPlayer(Collider2D other, LordeNorHurtbox hurtbox);

	/// <summary>
	/// The hitbox touched something that is not part of a fighter, such as the level.
	/// </summary>
	void HitboxCollisionEnterOther(Collider2D other);
}
