/*
 * Holds one player snapshot as public fields, which Extensions writes and reads in a fixed order.
 */
using UnityEngine;

public class PlayerState
{
    public ushort stateCount;
    public PlayerStates currentState;
    public Vector2 moveDirection;
    public Vector2 result;
    public bool IsGrounded;
    public bool IsFacingRight;
    public bool IsMoveCharging;
    public float MoveChargedAmount;
    public ushort ComboCounter;
}
