/*
 * Event data with four settable values (a search-only flag, a flag for moving focus on close, a
 * width and a height) handed to a WinConsultaBeforeShowEventHandler.
 */
namespace PelnoDex.Web.UI.Entity.Controls.Delegates.Args
{
    public class WinConsultaBeforeShowEventArgs : System.EventArgs
    {
        public bool IsSearchOnly { get; set; }
        public bool IsMoveNextFocusOnCloseWindow { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
