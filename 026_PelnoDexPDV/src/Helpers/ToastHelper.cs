/*
 * Extension methods on any IWin32Window that show a success, info, warning or error toast through
 * Toast, each passing the same fixed arguments 5000, 10 and 10.
 */
using Veltatec.Win.UI.Gui.Forms;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static class ToastHelper
    {
        /// <summary>
        /// The owner window is passed straight to Toast together with the message.
        /// </summary>
        public static void ShowToastSucess(this IWin32Window owner, string msg) => Toast.ShowSucess(owner, msg, 5000, 10, 10);

        public static void ShowToastInfo(this IWin32Window owner, string msg) => Toast.ShowInfo(owner, msg, 5000, 10, 10);

        public static void ShowToastWarning(this IWin32Window owner, string msg) => Toast.ShowWarning(owner, msg, 5000, 10, 10);

        public static void ShowToastError(this IWin32Window owner, string msg) => Toast.ShowError(owner, msg, 5000, 10, 10);
    }
}
