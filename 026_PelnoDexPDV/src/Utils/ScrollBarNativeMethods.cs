using System;
using System.Runtime.InteropServices;

namespace PelnoDex.PDV.Utils
{
    /// <summary>
    /// The Windows scroll bar query of the screens: the vertical bar of a list.
    /// </summary>
    internal static class ScrollBarNativeMethods
    {
        private const int OBJID_VSCROLL = unchecked((int)0xFFFFFFFB);

        [StructLayout(LayoutKind.Sequential)]
        internal struct SCROLLBARINFO
        {
            public int cbSize;
            public int left, top, right, bottom;
            public int dxyLineButton;
            public int xyThumbTop;
            public int xyThumbBottom;
            public int reserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public int[] rgstate;
        }

        [DllImport("user32.dll", EntryPoint = "GetScrollBarInfo")]
        private static extern bool GetScrollBarInfo(IntPtr hWnd, int idObject, ref SCROLLBARINFO psbi);

        /// <summary>
        /// The vertical scroll bar of the window; with none, its sizes are zero.
        /// </summary>
        internal static SCROLLBARINFO GetScrollBarInfo(IntPtr hWnd)
        {
            var info = new SCROLLBARINFO { rgstate = new int[6] };
            info.cbSize = Marshal.SizeOf(info);
            GetScrollBarInfo(hWnd, OBJID_VSCROLL, ref info);
            return info;
        }
    }
}
