/*
 * Lists the alignments the print engine uses to pad fixed-width text.
 */
namespace Veltatec.Util.Lib.Enuns
{
    public enum TextAlignment
    {
        Default,
        Right,
        Left,
        Center
    }
}
