// Stand-in for Math3d (vector helpers of the SuperCharacterController package, with the game's
// 2D addition). Real formulas: every projection removes the component along the plane normal,
// which is expected to be of unit length.
using UnityEngine;

public static class Math3d
{
	/// <summary>The point on the plane through planePoint with normal planeNormal nearest to point.</summary>
	public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
	{
		return point - planeNormal * Vector3.Dot(planeNormal, point - planePoint);
	}

	/// <summary>The part of vector lying in the plane with normal planeNormal.</summary>
	public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
	{
		return vector - planeNormal * Vector3.Dot(planeNormal, vector);
	}

	/// <summary>The 2D form: the part of vector along the line perpendicular to planeNormal.</summary>
	public static Vector2 ProjectVectorOnPlane2D(Vector2 planeNormal, Vector2 vector)
	{
		return vector - planeNormal * Vector2.Dot(planeNormal, vector);
	}
}
