using System.Windows.Forms;

namespace Veltatec.Win.UI.Extensions
{
    public static class FormExtension
    {
        /// <summary>
        /// Shows the form as a dialog and disposes it when it closes.
        /// </summary>
        public static DialogResult ShowAndDisposeDialog(this Form form)
        {
            using (form)
            {
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// Enter moves the focus to the next control, as Tab does.
        /// </summary>
        public static void SendTabWhenEnterKeyPress(this Form form, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                e.Handled = true;
                form.SelectNextControl(form.ActiveControl, true, true, true, true);
            }
        }
    }
}
