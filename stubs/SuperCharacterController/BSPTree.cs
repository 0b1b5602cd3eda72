// Stand-in for BSPTree (mesh collision tree of the SuperCharacterController package); only the
// triangle helper that SuperCollider's terrain path calls.
using UnityEngine;

public static class BSPTree
{
	/// <summary>The point of triangle (a, b, c) nearest to p, by the region of p around the triangle.</summary>
	public static void ClosestPointOnTriangleToPoint(ref Vector3 a, ref Vector3 b, ref Vector3 c, ref Vector3 p, out Vector3 result)
	{
		Vector3 ab = b - a;
		Vector3 ac = c - a;
		Vector3 ap = p - a;
		float d1 = Vector3.Dot(ab, ap);
		float d2 = Vector3.Dot(ac, ap);
		if (d1 <= 0f && d2 <= 0f) { result = a; return; }

		Vector3 bp = p - b;
		float d3 = Vector3.Dot(ab, bp);
		float d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0f && d4 <= d3) { result = b; return; }

		float vc = d1 * d4 - d3 * d2;
		if (vc <= 0f && d1 >= 0f && d3 <= 0f) { result = a + ab * (d1 / (d1 - d3)); return; }

		Vector3 cp = p - c;
		float d5 = Vector3.Dot(ab, cp);
		float d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0f && d5 <= d6) { result = c; return; }

		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0f && d2 >= 0f && d6 <= 0f) { result = a + ac * (d2 / (d2 - d6)); return; }

		float va = d3 * d6 - d5 * d4;
		if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f)
		{
			result = b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			return;
		}

		float denom = 1f / (va + vb + vc);
		result = a + ab * (vb * denom) + ac * (vc * denom);
	}
}
