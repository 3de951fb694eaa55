using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// Titles of the top windows on the X display (DISPLAY) the monitor's desktop modes draw on.
    /// </summary>
    public static class Janelas
    {
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);

        [DllImport("libX11.so.6")]
        private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);

        public static IList<string> Titulos()
        {
            var titulos = new List<string>();
            var display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
                return titulos;
            try
            {
                Coletar(display, XDefaultRootWindow(display), titulos, 0);
            }
            finally
            {
                XCloseDisplay(display);
            }
            return titulos;
        }

        private static void Coletar(IntPtr display, IntPtr window, List<string> titulos, int nivel)
        {
            if (XFetchName(display, window, out var nome) != 0 && nome != IntPtr.Zero)
            {
                titulos.Add(Marshal.PtrToStringAnsi(nome));
                XFree(nome);
            }
            if (nivel > 2 || XQueryTree(display, window, out _, out _, out var filhos, out var total) == 0)
                return;
            for (var i = 0; i < total; i++)
                Coletar(display, Marshal.ReadIntPtr(filhos, i * IntPtr.Size), titulos, nivel + 1);
            if (filhos != IntPtr.Zero)
                XFree(filhos);
        }
    }
}
