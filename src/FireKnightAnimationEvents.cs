/*
 * Gives animation clips named hooks for sword-trail, particle and audio feedback, each method
 * starting or stopping an effect or playing a named sound through AudioController. Single effects
 * are this component's fields, while the trail and effect groups are read from stateMachine, which
 * must be assigned first.
 */
using UnityEngine;

public class FireKnightAnimationEvents : MonoBehaviour
{
    public FireKnightStateMachine stateMachine;

    public ParticleSystem LargeSwooshUp;
    public ParticleSystem LargeSwooshDown;
    public ParticleSystem FireBurst;
    public ParticleSystem SwordSmoke;

    public void TurnOnSwordTrail()
    {
        // A missing trail is skipped quietly, so the event can fire without one.
        if (stateMachine.xft_Trail != null)
        {
            stateMachine.xft_Trail.Activate();
        }
    }

    public void PlayFireBurstFromSword()
    {
        if (FireBurst != null)
        {
            FireBurst.Play();
        }
    }

    public void TurnOffSwordTrail()
    {
        if (stateMachine.xft_Trail != null)
        {
            // Stops through StopSmoothly rather than instantly.
            stateMachine.xft_Trail.StopSmoothly(0.05f);
        }
    }

    public void PlayAudio_Jump()
    {
        AudioController.Play("PR_Jump");
    }

    public void PlayAudio_SwordSwooshMedium()
    {
        AudioController.Play("PR_SwooshMed");
    }

    public void PlayAudio_SwordSwooshLarge()
    {
        AudioController.Play("PR_SwooshLarge");
    }

    public void FX_PlayLargeSwooshUp()
    {
        if (LargeSwooshUp != null)
        {
            LargeSwooshUp.Play();
        }
    }

    public void FX_PlayLargeSwooshDown()
    {
        if (LargeSwooshDown != null)
        {
            LargeSwooshDown.Play();
        }
    }

    public void FX_TurnOnChargeFireSword()
    {
        // Every system in the group starts together.
        foreach (ParticleSystem ps in stateMachine.FX_QuickSwordFinaleFire)
        {
            ps.Play();
        }
    }

    public void FX_TurnOffChargeFireSword()
    {
        foreach (ParticleSystem ps in stateMachine.FX_QuickSwordFinaleFire)
        {
            ps.Stop();
        }
    }

    public void FX_EmitGroundFireHit()
    {
        foreach (ParticleSystem ps in stateMachine.FX_ChargeMoveIsChargingFX)
        {
            // Emit spawns 30 particles at once from each system, whether or not it is playing.
            ps.Emit(30);
        }
    }

    public void Audio_PlayEffort()
    {
        AudioController.Play("PR_EffortGrunt");
    }
}
