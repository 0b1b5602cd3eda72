// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.SharedVector2.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class SharedVector2 : SharedVariable<Vector2>
    {
    }
}
