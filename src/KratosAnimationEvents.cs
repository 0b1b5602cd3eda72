/*
 * Receives animation events for a character and turns them into effects. Two methods play assigned
 * particle systems, and three play fixed named clips through AudioController.Play.
 * ResetAnimationEvents has an empty body.
 */
using UnityEngine;

public class KratosAnimationEvents : MonoBehaviour {

    public KratosCharacterController stateMachine;
    public ParticleSystem FX_GroundHitAnimation;
    public ParticleSystem FX_DownHitPunch;

    public void ResetAnimationEvents()
    {

    }

    public void PlayGroundHitAnimation()
    {
        FX_GroundHitAnimation.Play();
    }

    public void DoDownPunch()
    {
        FX_DownHitPunch.Play();
    }


    public void Audio_PlayGroundPound()
    {
        AudioController.Play("KR_GroundPound");
    }

    public void Audio_PlayHardHit()
    {
        AudioController.Play("KR_PunchHard");
    }


    public void Audio_PlayMedHit()
    {
        AudioController.Play("KR_PunchLight");
    }
}
