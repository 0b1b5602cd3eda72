using UnityEngine;
using PathologicalGames;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GenericBlackboard;

/// <summary>
/// Start is empty, so this component has no behavior of its own.
/// </summary>
public class AchievementLevelManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
}
