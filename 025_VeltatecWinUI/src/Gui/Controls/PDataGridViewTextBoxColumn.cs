using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// Text column of the library's grids.
    /// </summary>
    public class PDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
    }
}
