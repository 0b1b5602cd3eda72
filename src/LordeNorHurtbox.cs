using UnityEngine;

/// <summary>
/// The area of a fighter that can be hit. It sits on a child GameObject tagged "PlayerHurtBox"
/// with one or more trigger colliders; a hitbox that enters it damages ThisGameCharacter.
/// </summary>
public class LordeNorHurtbox : MonoBehaviour
{
	public LordeNorGameCharacter ThisGameCharacter;

	private Collider2D[] HurtColliders;

	/// <summary>
	/// The owner is the fighter above this object, unless the prefab names one.
	/// </summary>
	void Awake()
	{
		if (ThisGameCharacter == null)
		{
			ThisGameCharacter = GetComponentInParent<LordeNorGameCharacter>();
		}

		HurtColliders = GetComponents<Collider2D>();
	}

	/// <summary>
	/// The colliders take part in the physics step again. A hitbox still overlapping the fighter
	/// at that moment counts as a new contact and hits.
	/// </summary>
	public void TurnOnHurtbox()
	{
		SetCollidersEnabled(true);
	}

	/// <summary>
	/// The fighter cannot be hit until TurnOnHurtbox is called; spawning and dodges use it.
	/// </summary>
	public void TurnOffHurtbox()
	{
		SetCollidersEnabled(false);
	}

	private void SetCollidersEnabled(bool isEnabled)
	{
		// The machine may switch the hurtbox before this object's Awake has run.
		if (HurtColliders == null)
		{
			HurtColliders = GetComponents<Collider2D>();
		}

		foreach (Collider2D hurtCollider in HurtColliders)
		{
			hurtCollider.enabled = isEnabled;
		}
	}
}
