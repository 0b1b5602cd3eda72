using UnityEngine;

public class LordeNorParticleHitbox : LordeNorHitbox {
    void Start() {
    }

    void Update() {
    }

    /// <summary>
    /// Another hitbox hit by the same character is ignored; an opposing hitbox cancels this move
    /// when a downtime is set; an opposing hurtbox is hit.
    /// </summary>
    void OnParticleCollision(GameObject other) {
        LordeNorHitbox playerHitBox = other.gameObject.GetComponent<LordeNorHitbox>();
        if (playerHitBox != null)
        {
            if (playerHitBox.ThisGameCharacter == this.ThisGameCharacter) {
                return;
            }
            // Downtimes at or below 0.01 never cancel the move.
            if (DowntimeIfMoveCancelled > 0.01f) {
                IsMoveCancelled = true;
                ThisGameCharacter.playerMachine.SetCancelledMove(DowntimeIfMoveCancelled);
            }
        }
        else if (!IsMoveCancelled && other.gameObject.tag == "PlayerHurtBox") {
            LordeNorHurtbox playerHurtBox = other.gameObject.GetComponent<LordeNorHurtbox>();
            if (playerHurtBox == null)
            {
                Debug.Log("LordeNorHitBox::OnCollision2D(), Could not find hurtbox.");
                return;
            }
            if (playerHurtBox.ThisGameCharacter == this.ThisGameCharacter) {
                return;
            }
            HitGameCharacter(playerHurtBox.ThisGameCharacter);
        }
    }
}
