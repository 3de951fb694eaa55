using System;
using System.Runtime.InteropServices;

namespace Veltatec.Win.UI.Utils
{
    /// <summary>
    /// Windows calls of the screens: dragging a borderless window and the connection state.
    /// </summary>
    public static class SafeNativeMethods
    {
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(out int flags, int reserved);
    }
}
