using System;

namespace PelnoDex.Annotations
{
    /// <summary>
    /// Marks a parameter, field or return value that must not be null (a code-analysis hint only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue | AttributeTargets.Method)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
