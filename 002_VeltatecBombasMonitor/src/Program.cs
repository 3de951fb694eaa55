/*
 * Starts the pump monitor's Windows Forms application. It turns on visual styles, stops if another
 * process with this assembly's name is already running, applies the theme and runs the main form.
 * Every exception in Main, including the one CheckAppProcess throws for a second instance, is
 * caught and shown as an error message, and the application then ends without opening a window.
 */
using Veltatec.Base.Utils;
using Veltatec.Bombas.Monitor;
using Veltatec.Util.Lib.Data;
using Veltatec.Win.UI;
using Veltatec.Win.UI.Theme;
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Bombas.Monitor
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                CheckAppProcess(); //Avisa o usuário caso já esteja aberto uma instância do programa

                VeltatecColorThemeEnviroment.SetTema(Veltatec.Win.UI.Enums.ColorThemeEnum.AzulOpaco);

                Application.Run(new FrmMain());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowError(ex.Message);
            }
        }

        private static void CheckAppProcess()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The list includes the current process as well, so a count above one means another
            // instance is running.
            Process[] processByAppName = Process.GetProcessesByName(assembly.GetName().Name);

            if (processByAppName.Length > 1)
                throw new Exception(string.Format("O {0} encontra-se em uso.", AssemblyUtils.GetFriendlyName(assembly)));
        }
    }
}
