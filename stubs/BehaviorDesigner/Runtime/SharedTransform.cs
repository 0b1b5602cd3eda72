// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.SharedTransform.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
    }
}
