/*
 * Parameterless methods that start or stop the particle systems assigned in the inspector, plus
 * one that plays the quick primary hit sound by name. The up-air method plays every emitter in
 * FX_PrimaryUpAttacks, and does nothing when the list is empty. The charge-hit method reads
 * MoveChargedAmount from the linked TheiaStateMachine to decide whether to repeat the effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class TheiaAnimationEvents : MonoBehaviour
{
    public TheiaStateMachine stateMachine;

    public ParticleSystem FX_PrimaryFinaleOrb;

    public ParticleSystem FX_PrimaryDownTap;
    public ParticleSystem FX_PrimaryChargeFistAttack;

    public ParticleSystem FX_PrimaryNeutralAttack;
    public ParticleSystem FX_PrimaryUpTap;

    public List<ParticleSystem> FX_PrimaryUpAttacks = new List<ParticleSystem>(0);

    public void PlayPrimaryFinaleOrb()
    {
        FX_PrimaryFinaleOrb.Play();
    }

    public void StopPrimaryFinaleOrb()
    {
        FX_PrimaryFinaleOrb.Stop();
    }

    public void FX_PlayUpAirAttack()
    {
        foreach(ParticleSystem emitter in FX_PrimaryUpAttacks)
        {
            emitter.Play();
        }
    }

    public void FX_PlayPrimaryNeutralAttack()
    {
        FX_PrimaryNeutralAttack.Play();
    }

    public void PlayPrimaryChargeHitAttack()
    {
        FX_PrimaryChargeFistAttack.Play();

        // Above 0.9 charge, the fist effect plays twice more, at 0.05 and 0.1 seconds. Invoke
        // calls the method by its name string, so renaming PlayPrimaryChargeHitAttackOnce stops
        // these extra plays without any error at compile time.
        if (stateMachine.MoveChargedAmount > 0.9f)
        {
            Invoke("PlayPrimaryChargeHitAttackOnce", 0.05f);
            Invoke("PlayPrimaryChargeHitAttackOnce", 0.1f);
        }
    }

    private void PlayPrimaryChargeHitAttackOnce()
    {
        FX_PrimaryChargeFistAttack.Play();    
    }
   
    public void PlayPrimaryDownTap()
    {
        FX_PrimaryDownTap.Play();
    }

    public void PlayPrimaryUpTap()
    {
        FX_PrimaryUpTap.Play();        
    }

    public void Audio_PlayQuickPrimaryHit()
    {
        AudioController.Play("TH_QuickPrimaryHit");
    }
}
