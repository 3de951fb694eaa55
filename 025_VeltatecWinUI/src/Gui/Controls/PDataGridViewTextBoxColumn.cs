using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// A text column whose header, when none is given, is its name.
    /// </summary>
    public class PDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            if (string.IsNullOrEmpty(HeaderText))
            {
                HeaderText = Name;
            }
        }
    }
}
