/*
 * Converts a PlayerState to and from bytes through UnitySerializer, and decides which player
 * states count as lag-enabled. The writer emits nine fields in a fixed order, and the reader must
 * consume them in that same order with matching types. The state enum is sent as an int.
 */
using UnityEngine;

public static class Extensions
{
    #region Serialization
    public static byte[] SerializePlayerState(this UnitySerializer serializer, PlayerState state)
    {
        serializer.Serialize(state.stateCount);
        // The enum goes out as an int and is cast back on read, so both ends need the same
        // PlayerStates numbering.
        serializer.Serialize((int)state.currentState);
        serializer.Serialize(state.moveDirection);
        serializer.Serialize(state.IsGrounded);
        serializer.Serialize(state.result);
        serializer.Serialize(state.IsFacingRight);
        serializer.Serialize(state.IsMoveCharging);
        serializer.Serialize(state.MoveChargedAmount);
        serializer.Serialize(state.ComboCounter);
        return serializer.ByteArray;
    }

    public static PlayerState DeserializePlayerState(this UnitySerializer deserializer)
    {
        // Object initializers run in textual order, so these reads follow the write order above;
        // reordering either side shifts every later field.
        return new PlayerState
        {
            stateCount = deserializer.DeserializeUInt16(),
            currentState = (PlayerStates)deserializer.DeserializeInt(),
            moveDirection = deserializer.DeserializeVector2(),
            IsGrounded = deserializer.DeserializeBool(),
            result = deserializer.DeserializeVector2(),
            IsFacingRight = deserializer.DeserializeBool(),
            IsMoveCharging = deserializer.DeserializeBool(),
            MoveChargedAmount = deserializer.DeserializeFloat(),
            ComboCounter = deserializer.DeserializeUInt16(),
        };
    }
    #endregion

    #region Extension Methods
    public static bool IsLagEnabledState(PlayerStates state)
    {
        bool lagEnabled = true;
        // Returns false for the fourteen states listed here, and true for any other value.
        if(state == PlayerStates.Idle || state == PlayerStates.Run || state == PlayerStates.Punished || state == PlayerStates.WallHang || state == PlayerStates.Spawning || state == PlayerStates.MoveCancelled || state == PlayerStates.None || state == PlayerStates.Fall || state == PlayerStates.FallTilt_EndDowntime || state == PlayerStates.FallNeutral_EndDowntime || state == PlayerStates.JumpNeutralTap || state == PlayerStates.JumpFrontTiltTap || state == PlayerStates.JumpFrontTiltTap_StartDowntime || state == PlayerStates.ServerLag)
        {
            lagEnabled = false;
        }
        return lagEnabled;
    }
    #endregion
}
