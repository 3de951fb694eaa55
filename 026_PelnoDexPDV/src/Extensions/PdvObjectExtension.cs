using System;
using System.Reflection;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Extensions
{
    /// <summary>
    /// Null checks, error logging and focus lookup of the menus.
    /// </summary>
    public static class PdvObjectExtension
    {
        public static bool IsNotNull(this object value) => value != null;

        /// <summary>
        /// Writes the error to the system log under the class and method it happened in.
        /// </summary>
        public static void Log(this Exception ex, Type type, MethodBase method)
        {
            LogHelper.GravarLogTask(ex, $"{type.Name}.{method.Name}", ex.Message, SistemaLogTipoEnum.Erro);
        }

        /// <summary>
        /// The control inside the container that holds the focus, or null.
        /// </summary>
        public static Control FindFocusedControl(this Control container)
        {
            foreach (Control control in container.Controls)
            {
                if (control.Focused)
                    return control;
                if (control.ContainsFocus)
                    return control.FindFocusedControl() ?? control;
            }
            return null;
        }
    }
}
