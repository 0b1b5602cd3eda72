/*
 * Component whose Start and Update are both empty, so it does nothing.
 */
using UnityEngine;

public class MoveListBuilder : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
