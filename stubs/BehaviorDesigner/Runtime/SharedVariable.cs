// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.SharedVariable and SharedVariable<T>: a value that
// tasks share through their tree, found by Name.
using System;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public abstract class SharedVariable
    {
        /// <summary>
        /// The tree variable this refers to. A task field whose Name matches one of the tree's Variables is
        /// bound to that variable when the tree starts; an empty or unknown name keeps a value of its own.
        /// </summary>
        public string Name;
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        public T Value;
    }
}
