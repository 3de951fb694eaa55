/*
 * Entry point: it enables visual styles and runs FrmPrincipal as the main window, with its
 * IsEscClose flag set to false.
 */
using System;
using System.Windows.Forms;
using PelnoDex.Update.Database.Forms.ZenteBex;

namespace PelnoDex.Update.Database
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmPrincipal { IsEscClose = false });
        }
    }
}
