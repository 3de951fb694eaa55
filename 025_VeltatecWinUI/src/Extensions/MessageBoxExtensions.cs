/*
 * Asks a Yes/No question through PMessageBox.Confirm with no owner, using the caption "Atenção"
 * when none is given, and returns true only for Yes.
 */
using System.Windows.Forms;
using Veltatec.Win.UI.Gui.CustomMessageBox;

namespace Veltatec.Win.UI.Extensions
{
    /// <summary>
    /// Yes/No questions without an owner window.
    /// </summary>
    public static class MessageBoxExtensions
    {
        public static bool ShowQuestion(string text)
            => ShowQuestion("Atenção", text);

        public static bool ShowQuestion(string caption, string text)
            => PMessageBox.Confirm(text, caption, MessageBoxIcon.Question);
    }
}
