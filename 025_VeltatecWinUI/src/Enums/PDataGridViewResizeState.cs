namespace Veltatec.Win.UI.Enums
{
    /// <summary>
    /// Step of a grid resize: the first size message after the button press, then the ones that
    /// follow while it is dragged.
    /// </summary>
    public enum PDataGridViewResizeState
    {
        MouseDown,
        Sizing
    }
}
