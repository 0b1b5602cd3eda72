/*
 * Public handlers play named sword swish sounds and switch the state machine's front and rear
 * sword trails on or off, skipping any trail that is unset.
 */
using UnityEngine;


public class AtlasAnimatedEvents : MonoBehaviour
{
	/// <summary>
	/// Must be assigned, because the trail methods dereference it without a null check.
	/// </summary>
	public AtlasStateMachine stateMachine; // Set by inspector
	public ParticleSystem FX_DefenseDistort; // Set by inspector
	public RFX4_CameraShake FX_DefenseCamShake; // Set by inspector


	public void Audio_SwordSwishLight()
	{
		AudioController.Play("AT_SwordSwishLight");
	}


	public void Audio_SwordSwishHeavy()
	{
		// The heavy swish plays the medium clip name.
		AudioController.Play("AT_SwordSwishMed");
	}


	/// <summary>
	/// If one trail is unset, the other still turns on.
	/// </summary>
	public void TurnOnBothSwords()
	{
		TurnOnSwordTrailFront();
		TurnOnSwordTrailRear();
	}


	public void TurnOffBothSwords()
	{
		TurnOffSwordTrailFront();
		TurnOffSwordTrailRear();
	}


	public void TurnOnSwordTrailFront()
	{
		if (stateMachine.xft_TrailFrontSword != null)
		{
			stateMachine.xft_TrailFrontSword.Activate();
		}
	}


	public void TurnOnSwordTrailRear()
	{
		if (stateMachine.xft_TrailRearSword != null)
		{
			stateMachine.xft_TrailRearSword.Activate();
		}
	}


	public void TurnOffSwordTrailFront()
	{
		if (stateMachine.xft_TrailFrontSword != null)
		{
			// Stops the trail smoothly rather than cutting it off, passing 0.2 as the stop
			// argument.
			stateMachine.xft_TrailFrontSword.StopSmoothly(0.2f);
		}
	}


	public void TurnOffSwordTrailRear()
	{
		if (stateMachine.xft_TrailRearSword != null)
		{
			stateMachine.xft_TrailRearSword.StopSmoothly(0.2f);
		}
	}


	public void PlayDefensePushbackDistort()
	{
	}
}
