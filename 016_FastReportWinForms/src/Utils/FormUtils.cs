/*
 * Helpers that find an owner form for dialogs and copy that form's icon onto another form.
 * Forms.GetOwnerForm uses the given window when it is a Form and otherwise falls back to the first
 * entry in Application.OpenForms. Any exception while resolving the owner or reading the icon
 * yields null instead of propagating.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FastReport.WinForms.Utils
{
    internal static class FormUtils
    {
        /// <summary>
        /// With no owner given, the icon comes from the first open form, if there is one.
        /// </summary>
        public static void SetIcon(this Form form)
        {
            form.SetIcon(null);
        }

        public static void SetIcon(this Form form, IWin32Window owner)
        {
            var ownerForm = GetOwnerForm(owner);
            if (ownerForm == null)
                return;

            form.Icon = GetIconFromForm(ownerForm);
        }

        /// <summary>
        /// Reads the designer-stored "$this.Icon" resource of the form's concrete type, so it finds
        /// an icon only if that form's resources contain one.
        /// </summary>
        private static Icon GetIconFromForm(Form form)
        {
            try
            {
                var rm = new System.ComponentModel.ComponentResourceManager(form.GetType());
                Icon icon = (Icon)rm.GetObject("$this.Icon");
                return icon;
            }
            catch
            {
                return null;
            }
        }

        public static Form GetActiveForm()
        {
            try
            {
                // Index 0 is the first form opened that is still open, which is not necessarily
                // the focused one.
                return Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            }
            catch
            {
                return null;
            }
        }

        public static Form GetOwnerForm(IWin32Window owner)
        {
            try
            {
                return owner as Form ?? GetActiveForm();
            }
            catch
            {
                return null;
            }
        }
    }
}
