// Stand-in for SuperMath (maths helpers of the SuperCharacterController package, with the game's
// Rect addition).
using UnityEngine;

public static class SuperMath
{
	/// <summary>The point of the rect (edges included) nearest to point: point clamped into it.</summary>
	public static Vector2 ClosestPointOnSurface(Rect rect, Vector2 point)
	{
		return new Vector2(Mathf.Clamp(point.x, rect.xMin, rect.xMax), Mathf.Clamp(point.y, rect.yMin, rect.yMax));
	}
}
