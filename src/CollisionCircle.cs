/*
 * Serializable data for one collision circle: an offset plus flags marking it as feet, head or
 * wall-grabbable, set through the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class CollisionCircle
{
    public CollisionCircle(float offset, bool isFeet, bool isHead, bool isWallGrab)
    {
        this.offset = offset;
        this.isFeet = isFeet;
        this.isHead = isHead;
        this.isWallGrabbable = isWallGrab;
    }
    public float offset;
    public bool isFeet;
    public bool isHead;
    public bool isWallGrabbable;
}
