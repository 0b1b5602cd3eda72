/*
 * Static geometry helpers that find the point on a collider's surface nearest to a given point and
 * return it as a 2D world position. The two Collider2D entry points check the runtime type and
 * forward to a typed overload. Box and circle colliders are solved directly. The 3D capsule
 * overload projects onto the capsule's axis segment. The terrain overload searches heightmap
 * triangles near the point. Collider types with no matching branch return Vector2.zero.
 */
using System;
using UnityEngine;

public static class SuperCollider
{
    /// <summary>
    /// Box colliders give the point on the box top at the x of `to`. Circle colliders use their
    /// nearest surface point instead, and any other type returns Vector2.zero.
    /// </summary>
    public static Vector2 UpPointOnSurface(Collider2D collider, Vector2 to, float radius)
    {
        if (collider is BoxCollider2D)
            return UpPointOnSurface((BoxCollider2D)collider, to);
        else if (collider is CircleCollider2D)
            return ClosestPointOnSurface((CircleCollider2D)collider, to);
        else
            return Vector2.zero;
    }

    /// <summary>
    /// Only box and circle colliders reach a typed overload; every other type ends at the final
    /// return of Vector2.zero.
    /// </summary>
    public static Vector2 ClosestPointOnSurface(Collider2D collider, Vector2 to, float radius)
    {
        if (collider is BoxCollider2D)
            return ClosestPointOnSurface((BoxCollider2D)collider, to);
        else if (collider is CircleCollider2D)
            return ClosestPointOnSurface((CircleCollider2D)collider, to);
        else if (collider is EdgeCollider2D)
        {
        }
        else if (collider is PolygonCollider2D)
        {
        }
        return Vector2.zero;
    }

    public static Vector2 ClosestPointOnSurface(CircleCollider2D collider, Vector2 to)
    {
        // The offset goes through TransformPoint, so the circle's centre includes position,
        // rotation and parent scale before the direction to `to` is taken.
        Vector2 closestPoint = to - (Vector2)collider.transform.TransformPoint(collider.offset);
        closestPoint.Normalize();
        // Only the x scale is applied to the radius, so a radius of 0.5 with localScale.x 2 puts
        // the point 1 unit from the centre. If `to` is the centre, Normalize gives zero and the
        // centre itself is returned.
        closestPoint = closestPoint * (collider.radius * collider.transform.localScale.x);
        closestPoint += (Vector2)collider.transform.TransformPoint(collider.offset);
        return closestPoint;
    }

    public static Vector2 UpPointOnSurface(BoxCollider2D collider, Vector2 to)
    {
        Vector2 calPoint = to;
        // bounds.max.y is the top of the world-space bounding box. x is kept from `to` and is not
        // clamped to the box's width.
        calPoint.y = collider.bounds.max.y;
        return calPoint;
    }

    public static Vector2 ClosestPointOnSurface(BoxCollider2D collider, Vector2 to)
    {
        Transform tr = collider.transform;
        // Working in local space removes rotation and scale, so the box becomes an axis-aligned
        // rectangle of half-size `size` around the offset.
        Vector2 local = tr.InverseTransformPoint(to);

        local -= collider.offset;

        Vector2 size = collider.size * 0.5f;
        // A point outside the box is clamped onto its nearest edge or corner. A point inside stays
        // where it is until the face snap below.
        Vector2 clampedLocal = new Vector2(Mathf.Clamp(local.x, -size.x, size.x), Mathf.Clamp(local.y, -size.y, size.y));

        // These are the distances from the clamped point to the nearer vertical and horizontal
        // faces. For an outside point at least one of them is already zero.
        float xDist = Mathf.Min(Mathf.Abs(size.x - clampedLocal.x), Mathf.Abs(-size.x - clampedLocal.x));
        float yDist = Mathf.Min(Mathf.Abs(size.y - clampedLocal.y), Mathf.Abs(-size.y - clampedLocal.y));

        // The point snaps to the nearer face. For half-size (1,1) and local (0.2,0.9), xDist is
        // 0.8 and yDist is 0.1, so y becomes 1. When the two distances are equal, neither
        // coordinate moves.
        if (xDist < yDist)
            clampedLocal.x = Mathf.Sign(clampedLocal.x) * size.x;
        else if (yDist < xDist)
            clampedLocal.y = Mathf.Sign(clampedLocal.y) * size.y;

        // The offset is added back before TransformPoint, because the box was measured relative to
        // it.
        clampedLocal += collider.offset;

        return (Vector2)tr.TransformPoint(clampedLocal);
    }

    /// <summary>
    /// The local Y axis is used as the capsule axis. The 3D result is cut down to x and y only
    /// after it is transformed to world space.
    /// </summary>
    public static Vector2 ClosestPointOnSurface(CapsuleCollider collider, Vector3 to)
    {
        Transform tr = collider.transform;
        // This is the length of the straight part between the two hemisphere centres. For example,
        // height 2 and radius 0.5 give 1, so c1 and c2 sit 0.5 above and below the centre.
        float height = collider.height - collider.radius * 2;
        Vector3 dir = Vector3.up;
        Vector3 c1 = dir * (height * 0.5f) + collider.center;
        Vector3 c2 = -dir * (height * 0.5f) + collider.center;

        Vector3 local = tr.InverseTransformPoint(to);
        Vector3 closestPoint = Vector3.zero;
        Vector3 normal = Vector3.zero;

        // The point is clamped onto the axis segment: within the straight part it keeps its own
        // height, and above or below that part it snaps to c1 or c2.
        if (local.y - collider.center.y < height * 0.5f && local.y - collider.center.y > -height * 0.5f)
            closestPoint = dir * (local.y - collider.center.y) + collider.center;
        else if (local.y - collider.center.y > height * 0.5f)
            closestPoint = c1;
        else if (local.y - collider.center.y < -height * 0.5f)
            closestPoint = c2;

        normal = local - closestPoint;
        normal.Normalize();
        // The point moves one radius from the axis point toward `to` in local units.
        // TransformPoint then applies the object's scale.
        normal = normal * collider.radius + closestPoint;

        return (Vector2)tr.TransformPoint(normal);
    }

    /// <summary>
    /// The search covers heightmap cells within `radius` of the point's horizontal position, splits
    /// each cell into two triangles and keeps the nearest triangle point.
    /// </summary>
    public static Vector2 ClosestPointOnSurface(TerrainCollider collider, Vector3 to, float radius, bool debug = false)
    {
        TerrainData data = collider.terrainData;
        Vector3 originalTerrainSpaceToPoint = collider.transform.InverseTransformPoint(to);

        // This is the terrain-space size of one heightmap cell; size.x 100 at resolution 101 gives
        // width 1.
        float width = data.size.x / (data.heightmapResolution - 1);
        float height = data.size.z / (data.heightmapResolution - 1);

        // The ratios are clamped to 0..1, so a point beyond the terrain edge searches from the
        // border cell.
        float zRatio = Mathf.Clamp01(originalTerrainSpaceToPoint.z / data.size.z);
        float xRatio = Mathf.Clamp01(originalTerrainSpaceToPoint.x / data.size.x);

        float xValue = xRatio * (data.heightmapResolution - 1);
        float zValue = zRatio * (data.heightmapResolution - 1);

        int xIndexStart = Mathf.FloorToInt(xValue);
        int zIndexStart = Mathf.FloorToInt(zValue);

        // This is the distance from the cell's lower x edge to the point, in terrain units.
        float xDiff = (xValue - xIndexStart) * width;
        float zDiff = (zValue - zIndexStart) * height;

        // Each positive overshoot of the radius past a cell edge adds floor(overshoot/width)+1
        // cells. With width 1, xDiff 0.3 and radius 1.5, xNegDist 1.2 adds 2 cells and xPosDist
        // 0.8 adds 1, so xSize is 4.
        float xNegDist = radius - xDiff;
        float xPosDist = radius - (width - xDiff);

        int xOffsetStart = xNegDist > 0 ? Mathf.FloorToInt(xNegDist / (width)) + 1 : 0;
        int xOffsetEnd = xPosDist > 0 ? Mathf.FloorToInt(xPosDist / (width)) + 1 : 0;

        float zNegDist = radius - zDiff;
        float zPosDist = radius - (height - zDiff);

        int zOffsetStart = zNegDist > 0 ? Mathf.FloorToInt(zNegDist / (height)) + 1 : 0;
        int zOffsetEnd = zPosDist > 0 ? Mathf.FloorToInt(zPosDist / (height)) + 1 : 0;

        int xStart = xIndexStart - xOffsetStart;
        int zStart = zIndexStart - zOffsetStart;

        int xSize = xOffsetEnd + xOffsetStart + 1;
        int zSize = zOffsetEnd + zOffsetStart + 1;

        // Cells before index 0 are removed, so GetHeights never starts at a negative sample.
        if (xStart < 0)
        {
            xSize -= Mathf.Abs(xStart);
            xStart = 0;
        }

        if (zStart < 0)
        {
            zSize -= Mathf.Abs(zStart);
            zStart = 0;
        }

        // The window holds xSize+1 vertices, so xStart+xSize is capped at resolution-1 to stay
        // inside the heightmap.
        if (xStart + xSize + 1 > data.heightmapResolution)
        {
            xSize = data.heightmapResolution - xStart - 1;
        }

        if (zStart + zSize + 1 > data.heightmapResolution)
        {
            zSize = data.heightmapResolution - zStart - 1;
        }

        // GetHeights indexes as [z,x] with heights normalized to 0..1. Multiplying by size.y turns
        // them into terrain-local heights.
        float[,] heights = data.GetHeights(xStart, zStart, xSize + 1, zSize + 1);

        for (int x = 0; x < xSize + 1; x++)
        {
            for (int z = 0; z < zSize + 1; z++)
            {
                heights[z, x] *= data.size.y;
            }
        }

        float closestDist = float.MaxValue;
        Vector3 closestPoint = Vector3.zero;

        for (int x = 0; x < xSize; x++)
        {
            for (int z = 0; z < zSize; z++)
            {
                // These are the four corners of the current cell in terrain-local space.
                Vector3 callPoint1 = new Vector3((xStart + x) * width, heights[z, x], (zStart + z) * height);
                Vector3 callPoint2 = new Vector3((xStart + x + 1) * width, heights[z, x + 1], (zStart + z) * height);
                Vector3 callPoint3 = new Vector3((xStart + x) * width, heights[z + 1, x], (zStart + z + 1) * height);
                Vector3 callPoint4 = new Vector3((xStart + x + 1) * width, heights[z + 1, x + 1], (zStart + z + 1) * height);

                Vector3 cp;
                // The cell is split along the corner-1-to-corner-4 diagonal into triangles 1-4-3
                // and 1-2-4. The <= test lets the later triangle win ties.
                BSPTree.ClosestPointOnTriangleToPoint(ref callPoint1, ref callPoint4, ref callPoint3, ref originalTerrainSpaceToPoint, out cp);

                Vector3 dif = originalTerrainSpaceToPoint - cp;
                float dist = dif.sqrMagnitude;

                if (dist <= closestDist)
                {
                    closestDist = dist;
                    closestPoint = cp;
                }

                BSPTree.ClosestPointOnTriangleToPoint(ref callPoint1, ref callPoint2, ref callPoint4, ref originalTerrainSpaceToPoint, out cp);

                dif = originalTerrainSpaceToPoint - cp;
                dist = dif.sqrMagnitude;

                if (dist <= closestDist)
                {
                    closestDist = dist;
                    closestPoint = cp;
                }

                if (debug)
                {
                    DebugDraw.DrawTriangle(callPoint1, callPoint4, callPoint3, Color.cyan);
                    DebugDraw.DrawTriangle(callPoint1, callPoint2, callPoint4, Color.red);
                }
            }
        }

        // The point is converted back to world space and its z component is dropped.
        return (Vector2)collider.transform.TransformPoint(closestPoint);
    }
}
