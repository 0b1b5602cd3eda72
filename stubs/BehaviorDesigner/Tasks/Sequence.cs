// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Sequence.
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Runs its children in order until one fails (Failure); Success when all succeed. This is the flow
    /// every Composite has by default.
    /// </summary>
    public class Sequence : Composite
    {
    }
}
