// Stand-in for SuperCollisionType (per-surface settings component of the SuperCharacterController
// package).
using UnityEngine;

public class SuperCollisionType : MonoBehaviour
{
	public float StandAngle = 80f;
	public float SlopeLimit = 80f;
}
