// Stand-in for Ultimate Joystick: an on-screen joystick found by its name. No touch screen: a host
// or test moves it with the stand-in's own StandInMove/StandInRelease (not in the asset).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class UltimateJoystick : MonoBehaviour
{
	static readonly List<UltimateJoystick> joysticks = new List<UltimateJoystick>();

	public string joystickName;

	Vector2 position;

	static UltimateJoystick()
	{
		Host.Resetting += () => joysticks.Clear();
	}

	void Awake()
	{
		joysticks.Add(this);
	}

	void OnDestroy()
	{
		joysticks.Remove(this);
	}

	/// <summary>The live joystick with that name, or null.</summary>
	public static UltimateJoystick GetUltimateJoystick(string joystickName)
	{
		foreach (UltimateJoystick joystick in joysticks)
		{
			if (joystick != null && joystick.joystickName == joystickName)
			{
				return joystick;
			}
		}
		Debug.LogWarning("[UltimateJoystick] No joystick named " + joystickName);
		return null;
	}

	public static UltimateJoystick GetJoystick(string joystickName)
	{
		return GetUltimateJoystick(joystickName);
	}

	/// <summary>The stick's offset from its centre, each axis in -1..1 (length at most 1).</summary>
	public Vector2 GetPosition()
	{
		return position;
	}

	public void ResetJoystick()
	{
		position = Vector2.zero;
	}

	/// <summary>Stand-in's own: pushes the stick; the offset is cut to length 1.</summary>
	public void StandInMove(Vector2 offset)
	{
		float length = offset.magnitude;
		position = length > 1f ? offset / length : offset;
	}

	/// <summary>Stand-in's own: lets go of the stick, which springs back to the centre.</summary>
	public void StandInRelease()
	{
		ResetJoystick();
	}
}
