/*
 * Converts the text to one byte per character, opens the named printer, copies the bytes into
 * unmanaged memory and writes them as a single one-page RAW document. The two nested try/finally
 * blocks work as a pair. If a started document hits any failure, it is still ended. The buffer is
 * always freed and the printer handle closed, whichever step throws.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace PelnoDex.PDV.Helpers
{
    /// <summary>
    /// Sends text to a printer as it is (raw data, such as the cash drawer's kick command), through
    /// the print spooler's own document calls; a spooler failure is thrown as a Win32 error.
    /// </summary>
    internal static class RawPrinterHelper
    {
        /// <summary>
        /// The sequential Unicode layout matches the level-1 document info that the wide
        /// StartDocPrinterW reads: document name, output file, data type, in that order. The field
        /// order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo
        {
            public string DocName;
            public string OutputFile;
            public string DataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, IntPtr bytes, int count, out int written);

        public static void SendStringToPrinter(string printerName, string text, string docName)
        {
            // The text goes byte for byte (one byte per character, as escape commands are written).
            var bytes = new byte[text.Length];
            for (var i = 0; i < text.Length; i++)
                bytes[i] = unchecked((byte)text[i]);

            // A failed open throws before any buffer is allocated, so nothing needs to be
            // released.
            if (!OpenPrinter(printerName, out var printer, IntPtr.Zero))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            var buffer = Marshal.AllocCoTaskMem(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                // Level 1 tells the spooler to read a DocInfo. The RAW data type passes the bytes
                // to the printer without driver rendering, and the null OutputFile sends them to
                // the printer itself.
                if (!StartDocPrinter(printer, 1, new DocInfo { DocName = docName, DataType = "RAW" }))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                try
                {
                    StartPagePrinter(printer);
                    if (!WritePrinter(printer, buffer, bytes.Length, out _))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    EndPagePrinter(printer);
                }
                finally
                {
                    // Runs whenever StartDocPrinter succeeded, even when the write throws, so the
                    // spooler job is never left open.
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
                ClosePrinter(printer);
            }
        }
    }
}
