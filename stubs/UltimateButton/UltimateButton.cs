// Stand-in for Ultimate Button: an on-screen button found by its name, reporting presses through
// UnityEvents. No touch screen: a host or test presses it with the stand-in's own StandInPress,
// StandInRelease and StandInTap (not in the asset); an inactive or disabled button takes no press and drops a
// held one without reporting it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;

public class UltimateButton : MonoBehaviour
{
	static readonly List<UltimateButton> buttons = new List<UltimateButton>();

	public string buttonName;
	public UnityEvent onButtonDown = new UnityEvent();
	public UnityEvent onButtonUp = new UnityEvent();

	static UltimateButton()
	{
		Host.Resetting += () => buttons.Clear();
	}

	void Awake()
	{
		buttons.Add(this);
	}

	void OnDestroy()
	{
		buttons.Remove(this);
	}

	/// <summary>The live button with that name, or null.</summary>
	public static UltimateButton GetUltimateButton(string buttonName)
	{
		foreach (UltimateButton button in buttons)
		{
			if (button != null && button.buttonName == buttonName)
			{
				return button;
			}
		}
		Debug.LogWarning("[UltimateButton] No button named " + buttonName);
		return null;
	}

	/// <summary>Stand-in's own: true while the button is held down.</summary>
	public bool StandInIsHeld { get; private set; }

	/// <summary>Stand-in's own: puts a finger on the button (onButtonDown), if not already held.</summary>
	public void StandInPress()
	{
		if (StandInIsHeld || !isActiveAndEnabled)
		{
			return;
		}
		StandInIsHeld = true;
		onButtonDown.Invoke();
	}

	/// <summary>Stand-in's own: lifts the finger (onButtonUp), if held.</summary>
	public void StandInRelease()
	{
		if (!StandInIsHeld)
		{
			return;
		}
		StandInIsHeld = false;
		onButtonUp.Invoke();
	}

	/// <summary>Stand-in's own: a press and release within the same frame.</summary>
	public void StandInTap()
	{
		StandInPress();
		StandInRelease();
	}

	void OnDisable()
	{
		StandInIsHeld = false;
	}
}
