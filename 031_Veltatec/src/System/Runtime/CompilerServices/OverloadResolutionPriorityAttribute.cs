namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler attribute of C# 13 that net48 does not ship. The compiler reads it by name:
    /// among the applicable overloads of one type, those with a lower priority are dropped.
    /// TaskUtils uses it so that an async lambda passed to RunContinueWith binds to the Task
    /// overloads rather than to the Func&lt;T&gt; one, instead of being ambiguous.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public OverloadResolutionPriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }
}
