/*
 * Lists text alignments; Default is zero, so an unset value means Default.
 */
namespace Veltatec.Base.Enums
{
    public enum TextAlignment
    {
        Default,
        Left,
        Right,
        Center
    }
}
