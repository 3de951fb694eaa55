/*
 * Wraps MessageBox.Show so every screen can pass a null owner, choosing the owner-less MessageBox
 * overload in that case. Confirm turns a Yes/No box into a bool, and ShowError, ShowWarning and
 * ShowInformation fix the caption, OK button and icon, each with and without an owner; every path
 * ends in one of the two Show overloads that take an owner.
 */
using System;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.CustomMessageBox
{
    /// <summary>
    /// Message boxes of the screens, with the captions they use: "Erro", "Atenção" and
    /// "Informação".
    /// </summary>
    public static class PMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => owner == null
                ? MessageBox.Show(text, caption, buttons, icon)
                : MessageBox.Show(owner, text, caption, buttons, icon);

        /// <summary>
        /// Same null-owner choice, also passing which button starts focused.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
            => owner == null
                ? MessageBox.Show(text, caption, buttons, icon, defaultButton)
                : MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);

        /// <summary>
        /// Passes no default button, so MessageBox focuses the first one.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => Show(null, text, caption, buttons, icon);

        /// <summary>
        /// Yes/No question; true for Yes.
        /// </summary>
        public static bool Confirm(IWin32Window owner, string text, string caption, MessageBoxIcon icon)
            => Show(owner, text, caption, MessageBoxButtons.YesNo, icon) == DialogResult.Yes;

        public static bool Confirm(string text, string caption, MessageBoxIcon icon)
            => Confirm(null, text, caption, icon);

        public static void ShowError(IWin32Window owner, string text)
            => Show(owner, text, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);

        public static void ShowError(IWin32Window owner, Exception ex)
            => ShowError(owner, ex.Message);

        public static void ShowError(string text)
            => ShowError(null, text);

        public static void ShowError(Exception ex)
            => ShowError(null, ex);

        public static void ShowWarning(IWin32Window owner, string text)
            => Show(owner, text, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);

        public static void ShowWarning(string text)
            => ShowWarning(null, text);

        public static void ShowInformation(IWin32Window owner, string text)
            => Show(owner, text, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);

        public static void ShowInformation(string text)
            => ShowInformation(null, text);
    }
}
