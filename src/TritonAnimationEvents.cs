/*
 * Turns Triton animation events into sounds and one particle effect: each method plays a fixed
 * effort clip, a clip named by an inspector field, or the blizzard tornado system.
 */
using UnityEngine;

public class TritonAnimationEvents : MonoBehaviour {

    public TritonStateMachine stateMachine;
    /// <summary>
    /// Clip names passed to AudioController.Play when the matching swoosh or defense event fires.
    /// </summary>
    public string SoundFX_LargeSwoosh;
    public string SoundFX_SmallSwoosh;
    public string SoundFX_DefenseNeural;
    public string SoundFX_DefenseUpMove;

    public ParticleSystem blizzardTornado;
    public void PlayAudio_Jump()
    {

    }

    public void Audio_PlayEffort()
    {
        AudioController.Play("TR_EffortGrunt");
    }

    public void FX_PlayBlizzardTornado()
    {
        blizzardTornado.Play();
    }

    public void AudioFX_PlayLargeSwoosh()
    {
        AudioController.Play(SoundFX_LargeSwoosh);
    }

    public void AudioFX_PlaySmallSwoosh()
    {
        AudioController.Play(SoundFX_SmallSwoosh);
    }

    public void AudioFX_PlayDefenseNeural()
    {
        AudioController.Play(SoundFX_DefenseNeural);
    }

    public void AudioFX_PlayDefenseUpMove()
    {
        AudioController.Play(SoundFX_DefenseUpMove);
    }
}
