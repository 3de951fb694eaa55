using Veltatec.Util.Lib.Windows.Controls;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// A grid whose rows can be emptied while its columns stay.
    /// </summary>
    public class SimpleGridView : PDataGridView
    {
        /// <summary>
        /// Drops the data source and the rows; the columns stay.
        /// </summary>
        public void ClearData()
        {
            DataSource = null;
            Rows.Clear();
        }
    }
}
