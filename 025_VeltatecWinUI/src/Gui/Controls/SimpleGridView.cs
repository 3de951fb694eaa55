using Veltatec.Util.Lib.Windows.Controls;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// Read-only list grid of the library's look whose rows come from its DataSource.
    /// </summary>
    public class SimpleGridView : PDataGridView
    {
        /// <summary>
        /// Drops the rows shown, keeping the columns.
        /// </summary>
        public void ClearData()
        {
            DataSource = null;
            Rows.Clear();
        }
    }
}
