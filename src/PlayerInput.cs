/*
 * Holds one frame of player input: the movement vector, which buttons were tapped or held, a count
 * and a delta time.
 */
using UnityEngine;

public class PlayerInput
{

    public uint inputCount;
    public float deltaTime;
    public Vector2 MoveInput;
    public bool IsJumpTapped;
    public bool IsPrimaryTapped;
    public bool IsAltTapped;
    public bool IsDefenseTapped;
    public bool IsUltimateTapped;

    public bool IsJumpHold;
    public bool IsPrimaryHold;
    public bool IsAltHold;
    public bool IsDefenseHold;
    public bool IsUltimateHold;

    public PlayerInput()
    {

    }
}
