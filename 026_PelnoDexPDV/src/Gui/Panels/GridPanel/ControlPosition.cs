/*
 * Two-way placement choice for a control: Left or Right.
 */
namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public enum ControlPosition
    {
        Left,
        Right
    }
}
