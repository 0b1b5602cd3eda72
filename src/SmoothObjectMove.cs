/*
 * Slides Target toward a relative x/y offset by linear interpolation each frame; each MoveTo call
 * restarts progress, and ReturnToStart offsets back to the position recorded in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmoothObjectMove : MonoBehaviour
{
    public GameObject Target;
    private Vector3 MoveTarget;
    private Vector3 MoveStart;
    public float TransitionTime;
    private float t = 0;
    private Vector3 StartingPosition;
    public List<Vector2> Destinations = new List<Vector2>();

    // Use this for initialization
    void Awake()
    {
        StartingPosition = Target.transform.position;
        MoveStart = StartingPosition;
        MoveTarget = StartingPosition;
    }

    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Progress reaches 1 after TransitionTime seconds; Lerp clamps beyond that, so Target
        // rests at MoveTarget.
        t += Time.deltaTime / TransitionTime;
        Target.transform.position = Vector3.Lerp(MoveStart, MoveTarget, t);
    }

    public void MoveTo(float MoveX, float MoveY, float timeToReach)
    {
        t = 0;
        MoveStart = Target.transform.position;
        TransitionTime = timeToReach;
        MoveTarget = Target.transform.position + new Vector3(MoveX, MoveY, 0);
    }

    public void MoveTo(int index)
    {
        // Destinations hold offsets from the current position, not absolute points.
        MoveTo(Destinations[index].x, Destinations[index].y, TransitionTime);
    }

    public void ReturnToStart()
    {
        // Converting to Vector2 drops z, so only x and y return to start.
        Vector2 DistanceToReturn = StartingPosition - Target.transform.position;
        MoveTo(DistanceToReturn.x, DistanceToReturn.y, TransitionTime);
    }
}
