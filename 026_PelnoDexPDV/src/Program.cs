/*
 * Starts the point-of-sale desktop application. Main loads the JSON configuration, rejects screens
 * narrower than 1024 pixels, then picks a startup mode from the command-line switches. Most modes
 * start logging, load configuration through FrmLoadConfig for a profile and entry parameter,
 * record the mode in Global, and run Global.FrmMain as the message loop. The monitor and
 * single-configuration switches instead run a standalone form and then exit. Several paths call
 * ValidarProcessoDuplicado first. ShowWarning and several other paths end the process through
 * Environment.Exit, so no code after them runs.
 */
using System;
using System.Windows.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Forms.Config;
using System.Reflection;
using PelnoDex.PDV.Forms.Data;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Enums;
using log4net;
using System.IO;

namespace PelnoDex.PDV
{
    static class Program
    {
        #region Metodos de apoio

        /// <summary>
        /// Looks up processes by the executing assembly's name. The current process is always one
        /// of them, so a count above one means another instance is running. The assembly is handed
        /// back so the caller can build its message.
        /// </summary>
        private static bool IsRunning(out Assembly assembly)
        {
            assembly = Assembly.GetExecutingAssembly();
            var process = System.Diagnostics.Process.GetProcessesByName(assembly.GetName().Name);
            return (process.Length > 1);
        }

        /// <summary>
        /// Falls back to the executing assembly when no assembly is passed.
        /// </summary>
        private static String GetAppName(Assembly assembly = null) => AssemblyUtils.GetFriendlyName(assembly ?? Assembly.GetExecutingAssembly());

        /// <summary>
        /// Configures log4net from log4net.config in the current working directory, and only when
        /// the GravarLog setting is on; otherwise log4net is left unconfigured. It reads
        /// ConfigJson, so Main must have loaded it first.
        /// </summary>
        internal static void StartLog()
        {
            if (ConfigJson.GetInstance().GravarLog)
            {
                //Pega os parâmetros do arquivo log4net.config
                //para definir o nome do arquivo de log e configuração
                log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(
                    Assembly.GetAssembly(typeof(LogManager))),
                    new FileInfo("log4net.config"));
            }
        }
        #endregion

        #region Métodos para controle de execuçăo

        /// <summary>
        /// Terminates the process with exit code 0 once the warning is closed. Callers rely on this
        /// call never returning.
        /// </summary>
        internal static void ShowWarning(string msg)
        {
            PMessageBox.ShowWarning(msg);
            Environment.Exit(0);
        }

        internal static void ValidarProcessoDuplicado()
        {
            if (IsRunning(out Assembly assembly))
            {
                ShowWarning($"O {GetAppName(assembly)} encontra-se em uso.");
            }
        }

        /// <summary>
        /// Runs a form that skips FrmLoadConfig. Only logging and the database settings are
        /// started, the form is created from its type, and the process exits when the form's
        /// message loop ends.
        /// </summary>
        internal static void ExecutarFormularioSemConfig(Type tipoFormulario)
        {
            StartLog();
            DatabaseHelper.StartDatabase(); //Inicializa a leitura das configuraçőes do banco de dados
            Application.Run(TypeUtils.New<Form>(tipoFormulario));
            Environment.Exit(0);
        }

        /// <summary>
        /// When CarregarConfig returns false, nothing is run and control returns to Main, so the
        /// application ends. The entry parameter is stored in Global before FrmMain starts.
        /// </summary>
        internal static void LoadConfigFromParam(PessoaEnum pPessoa, ParametroEntrada pParametroEntrada)
        {
            StartLog();
            if (FrmLoadConfig.CarregarConfig(pPessoa, pParametroEntrada, null))
            {
                Global.ParametroEntrada = pParametroEntrada;
                //Inicia a aplicaçăo
                Application.Run(Global.FrmMain);
            }
        }

        internal static void LoadGourmetPedidoFromParam(PessoaEnum pPessoa)
        {
            StartLog();
            ParametroEntrada parametro = ParametroEntrada.GourmetPedido;
            if (FrmLoadConfig.CarregarConfig(pPessoa, parametro, null))
            {
                // The gourmet order mode is switched on before the entry parameter is recorded and
                // before FrmMain runs.
                Global.IniciarModoGourmetPedido();
                Global.ParametroEntrada = parametro;
                //Inicia a aplicaçăo
                Application.Run(Global.FrmMain);
            }
        }

        internal static void LoadGourmetAtendimentoExpressFromParam(PessoaEnum pPessoa)
        {
            StartLog();
            ParametroEntrada parametro = ParametroEntrada.GourmetAtendimentoExpress;
            if (FrmLoadConfig.CarregarConfig(pPessoa, parametro, null))
            {
                // This follows the same order as the gourmet order path, but switches on express
                // service mode instead.
                Global.IniciarModoGourmetAtendimentoExpress();
                Global.ParametroEntrada = parametro;
                //Inicia a aplicaçăo
                Application.Run(Global.FrmMain);
            }
        }

        /// <summary>
        /// The ConsultaPreco profile is always used, whatever the -v switch says. The password is
        /// passed to CarregarConfig and may be an empty string.
        /// </summary>
        internal static void LoadConsultaPrecoFromParam(string senhaConsultaPreco)
        {
            StartLog();
            var parametro = ParametroEntrada.ConsultaPreco;
            if (FrmLoadConfig.CarregarConfig(PessoaEnum.ConsultaPreco, ParametroEntrada.ConsultaPreco, senhaConsultaPreco))
            {
                Global.IniciarModoConsultaPreco();
                Global.ParametroEntrada = parametro;
                //Inicia a aplicaçăo
                Application.Run(Global.FrmMain);
            }
        }
        #endregion

        /// <summary>
        /// Evento inicial
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // configBancoTrocado reports that legacy settings were removed during loading. The
                // user is then asked to reopen the application and the process exits instead of
                // continuing.
                ConfigJson.LoadInstance(out bool configBancoTrocado);
                if (configBancoTrocado)
                {
                    PMessageBox.ShowInformation($"Configurações legadas removidas com sucesso.{StringUtils.NewLine(1)}Favor abra novamente o {GetAppName()}.");
                    Environment.Exit(0);
                }

                // Only the width is checked. For example, 800 x 600 is rejected and 1024 x 600
                // passes.
                if (Screen.PrimaryScreen.Bounds.Width < 1024)
                {
                    ShowWarning($"Resolução de tela '{Screen.PrimaryScreen.Bounds.Width} x {Screen.PrimaryScreen.Bounds.Height}' não suportada.");
                }

                // With no arguments, the operator profile starts in fiscal mode and no
                // duplicate-process check is made.
                if (args == null || args.Length == 0)
                {
                    LoadConfigFromParam(PessoaEnum.Operador, ParametroEntrada.Fiscal);
                }
                else
                {
                    // Each index is -1 when its switch is absent. Only presence matters, except
                    // for -s, whose following argument is read as a value.
                    int frmMonitorDownloadData = Array.IndexOf(args, "-f");
                    int configFiscalIndex = Array.IndexOf(args, "-n");
                    int confighIndex = Array.IndexOf(args, "-i");
                    int monitorIndex = Array.IndexOf(args, "-m");
                    int vendedorIndex = Array.IndexOf(args, "-v");
                    int consultaPreco = Array.IndexOf(args, "-g");
                    int configGourmetPedido = Array.IndexOf(args, "-h");
                    int configGourmetAtendimentoExpress = Array.IndexOf(args, "-e");
                    int configAutoAtendimento = Array.IndexOf(args, "-c");
                    int senhaConsultaPrecoIndex = Array.IndexOf(args, "-s");

                    // The -v switch selects the seller profile for every branch that uses perfil.
                    // For example, "-n -v" loads non-fiscal mode with the seller profile.
                    PessoaEnum perfil = vendedorIndex >= 0 ? PessoaEnum.Vendedor : PessoaEnum.Operador;
                    // The branches are tested in this order and the first match wins. For example,
                    // "-m -f" runs the monitor and ignores -f.
                    if (monitorIndex >= 0)
                    {
                        ValidarProcessoDuplicado();
                        ExecutarFormularioSemConfig(typeof(FrmDataSyncMonitor));
                    }
                    else if (frmMonitorDownloadData >= 0)
                    {
                        // When -g is also given, the duplicate-process check is skipped, so this
                        // instance may start while another is running.
                        if (consultaPreco < 0)
                        {
                            ValidarProcessoDuplicado();
                        }
                        LoadConfigFromParam(perfil, ParametroEntrada.Fiscal);
                    }
                    else if (configFiscalIndex >= 0)
                    {
                        if (consultaPreco < 0)
                        {
                            ValidarProcessoDuplicado();
                        }
                        LoadConfigFromParam(perfil, ParametroEntrada.NaoFiscal);
                    }
                    else if (confighIndex >= 0)
                    {
                        ValidarProcessoDuplicado();
                        ExecutarFormularioSemConfig(typeof(FrmSingleConfig));
                    }
                    else if (vendedorIndex >= 0)
                    {
                        // Reached only when -v is present and none of -m, -f, -n or -i is.
                        ValidarProcessoDuplicado();
                        LoadConfigFromParam(perfil, ParametroEntrada.Vendedor);
                    }
                    else if (configGourmetPedido >= 0)
                    {
                        LoadGourmetPedidoFromParam(perfil);
                    }
                    else if (configGourmetAtendimentoExpress >= 0)
                    {
                        LoadGourmetAtendimentoExpressFromParam(perfil);
                    }
                    else if (configAutoAtendimento >= 0)
                    {
                        string senhaConsultaPreco = string.Empty;
                        // The password is the argument right after -s, when one exists. For
                        // example, "-c -s abc" yields "abc", while "-c -s" leaves it empty.
                        if (senhaConsultaPrecoIndex >= 0 && (senhaConsultaPrecoIndex + 1) < args.Length)
                        {
                            senhaConsultaPreco = args[senhaConsultaPrecoIndex + 1];
                        }
                        LoadConsultaPrecoFromParam(senhaConsultaPreco);
                    }
                    else
                    {
                        // The message always quotes the first argument, whichever switch was not
                        // recognised.
                        ShowWarning($"Parâmetro de entrada '{args[0]}' inválido.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the startup flow is shown in an error dialog, and
                // Main then returns.
                PMessageBox.ShowError(ex);
            }
        }
    }
}
