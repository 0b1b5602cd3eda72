using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One state of the tutorial's finite state machine. Each state holds its own transitions: a
/// Transition maps to the StateID the machine moves to. Reason checks whether the state should
/// move on and Act does the state's work; both run every FixedUpdate and do nothing unless
/// overridden.
/// </summary>
public abstract class FSMState
{
	private Dictionary<Transition, StateID> map = new Dictionary<Transition, StateID>();
	protected StateID stateID;

	public StateID ID
	{
		get { return stateID; }
	}

	/// <summary>
	/// The null transition, the null state and a second entry for the same transition are refused
	/// with an error.
	/// </summary>
	public void AddTransition(Transition trans, StateID id)
	{
		if (trans == Transition.NullTransition)
		{
			Debug.LogError("[FSMState] " + stateID + ": the null transition cannot be added.");
			return;
		}

		if (id == StateID.NullStateID)
		{
			Debug.LogError("[FSMState] " + stateID + ": a transition cannot lead to the null state.");
			return;
		}

		if (map.ContainsKey(trans))
		{
			Debug.LogError("[FSMState] " + stateID + " already has transition " + trans + "; the second one is ignored.");
			return;
		}

		map.Add(trans, id);
	}

	/// <summary>
	/// Returns the state this transition leads to, or NullStateID if this state does not have it.
	/// </summary>
	public StateID GetOutputState(Transition trans)
	{
		StateID output;
		if (map.TryGetValue(trans, out output))
		{
			return output;
		}
		return StateID.NullStateID;
	}

	/// <summary>
	/// Runs when the machine moves into this state, after the previous state's DoBeforeLeaving.
	/// </summary>
	public virtual void DoBeforeEntering(TrainingGameController controller) { }

	/// <summary>
	/// Runs when the machine leaves this state, before the next state is entered.
	/// </summary>
	public virtual void DoBeforeLeaving(TrainingGameController controller) { }

	public virtual void Reason(TrainingGameController controller) { }

	public virtual void Act(TrainingGameController controller) { }
}
