/*
 * A const is copied into callers at compile time, so dependent code must be rebuilt to see a
 * change.
 */
namespace PelnoDex.Core
{
    public static class VeltatecVersion
    {
        public const string VERSION = "1.2026.2.12";
    }
}
