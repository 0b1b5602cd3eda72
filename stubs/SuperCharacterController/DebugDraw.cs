// Stand-in for DebugDraw (editor gizmo drawing of the SuperCharacterController package).
// Nothing is drawn here, so every call does nothing.
using UnityEngine;

public static class DebugDraw
{
	public static void DrawMarker(Vector3 position, float size, Color color)
	{
	}

	public static void DrawVector(Vector3 position, Vector3 direction, float raySize, float markerSize, Color color, float duration, bool depthTest)
	{
	}

	public static void DrawTriangle(Vector3 a, Vector3 b, Vector3 c, Color color)
	{
	}
}
