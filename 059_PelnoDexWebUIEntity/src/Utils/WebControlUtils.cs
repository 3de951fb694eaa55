/*
 * Web Forms helpers: a blank-text check for Ext.NET text fields and a recursive lookup of a
 * control by id.
 */
using System.Web.UI;

using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Utils
{
    public static class WebControlUtils
    {
        public static bool IsControlEmpty(this TextFieldBase control)
        {
            // The text is trimmed first, so whitespace alone counts as empty.
            return string.IsNullOrEmpty(control.Text.Trim());
        }

        public static Control GetControlInContainer(Control container, string controlId)
        {
            Control control = container.FindControl(controlId);

            if (control == null)
            {
                // When FindControl misses, the search goes depth-first into each child that has
                // children and returns the first match. Null means the id was found nowhere below
                // the container.
                foreach (Control containerControl in container.Controls)
                    if (containerControl.Controls.Count > 0)
                    {
                        Control found = GetControlInContainer(containerControl, controlId);
                        if (found != null)
                            return found;
                    }

                return null;
            }
            else
                return control;
        }
    }
}
