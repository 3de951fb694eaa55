/*
 * Two enums: one lists gauge needle colors and one lists needle drawing styles.
 */
namespace Veltatec.Util.Lib.Windows.Controls
{
    public enum AGaugeNeedleColor
    {
        Gray,
        Red,
        Green,
        Blue,
        Yellow,
        Violet,
        Magenta
    }

    public enum NeedleType
    {
        Advance,
        Simple
    }
}
