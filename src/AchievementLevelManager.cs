using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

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
