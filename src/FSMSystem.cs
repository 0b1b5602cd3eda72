using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's finite state machine: a list of states, one of them current. The first state
/// added becomes the current one without DoBeforeEntering; PerformTransition moves between them.
/// </summary>
public class FSMSystem
{
	private List<FSMState> states;

	private StateID currentStateID;
	public StateID CurrentStateID { get { return currentStateID; } }

	private FSMState currentState;
	public FSMState CurrentState { get { return currentState; } }

	public FSMSystem()
	{
		states = new List<FSMState>();
	}

	/// <summary>
	/// A null state or a second state with the same ID is refused with an error.
	/// </summary>
	public void AddState(FSMState s)
	{
		if (s == null)
		{
			Debug.LogError("[FSMSystem] A null state cannot be added.");
			return;
		}

		if (states.Count == 0)
		{
			states.Add(s);
			currentState = s;
			currentStateID = s.ID;
			return;
		}

		foreach (FSMState state in states)
		{
			if (state.ID == s.ID)
			{
				Debug.LogError("[FSMSystem] State " + s.ID + " is already in the machine; the second one is ignored.");
				return;
			}
		}

		states.Add(s);
	}

	/// <summary>
	/// Moves to the state the current state maps this transition to: the current state's
	/// DoBeforeLeaving runs, then the new state's DoBeforeEntering. A transition the current
	/// state does not have, or one leading to a state that was never added, is logged and the
	/// machine stays where it is.
	/// </summary>
	public void PerformTransition(Transition trans, TrainingGameController controller)
	{
		if (trans == Transition.NullTransition)
		{
			Debug.LogError("[FSMSystem] The null transition cannot be performed.");
			return;
		}

		StateID id = currentState.GetOutputState(trans);
		if (id == StateID.NullStateID)
		{
			Debug.LogError("[FSMSystem] State " + currentStateID + " has no transition " + trans + "; staying in it.");
			return;
		}

		foreach (FSMState state in states)
		{
			if (state.ID == id)
			{
				currentState.DoBeforeLeaving(controller);

				currentStateID = id;
				currentState = state;

				currentState.DoBeforeEntering(controller);
				return;
			}
		}

		Debug.LogError("[FSMSystem] State " + id + " was never added; staying in " + currentStateID + ".");
	}
}
