/*
 * Loads the JSON configuration, configures logging and clears XSD files from the working
 * directory, then picks a mode from the command-line arguments: correction, configuration,
 * monitor, contingency generation, or generation of a single NFe through -v. With no arguments, or
 * arguments that match none of these modes, it calls ServiceUtils.ConfigureService instead. The UI
 * modes share guard helpers that end the process when another instance is running or when the
 * configuration load set its close flag. The configuration mode also exits when the process is not
 * elevated. Any exception that reaches Main is logged, InvalidOperationException as a warning and
 * the rest as errors, and the process exits with code 0.
 */
using CommandLine;
using Veltatec.Base.Utils;
using Veltatec.Common.Utils;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Forms;
using Veltatec.NFe.Monitor.Properties;
using Veltatec.NFe.Monitor.Utils;
using Veltatec.NFe.SchemaXML.Utils;
using log4net;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Theme;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using Topshelf;

namespace Veltatec.NFe.Monitor
{
    internal static class Program
    {
        /// <summary>
        /// Created by GetLogger on first use and reused for every later log call.
        /// </summary>
        private static ILog logger;

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Only the UI modes read closeApplication and exit when it is set; the service
                // path at the end never checks it.
                ConfigJson.LoadConfig(out var closeApplication);
                // The logger is configured after LoadConfig, so if LoadConfig throws, the catch
                // blocks log before log4net has read its configuration file.
                ConfigureLogger();
                ExcluirXSDs();

                if (args != null && args.Length > 0)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    VeltatecColorThemeEnviroment.SetTema(Veltatec.Win.UI.Enums.ColorThemeEnum.Light);

                    // The -p, -c, -m and -v switches only count as the first argument; "x -m", for
                    // example, opens no form and falls through to the service.
                    var pIndex = Array.IndexOf(args, "-p");
                    if (pIndex == 0)
                    {
                        CheckIfRunning();
                        ChecarSePrecisaAbrirNovamenteAplicacao(closeApplication);
                        FrmCorrecao.Corrigir();
                        return;
                    }

                    var cIndex = Array.IndexOf(args, "-c");
                    if (cIndex == 0)
                    {
                        // The service is stopped before CheckIfRunning counts processes, so a
                        // service process with the same name has been asked to stop before that
                        // check runs.
                        StopService();
                        CheckIfRunning();
                        CheckIfRunningAsAdmin();
                        ChecarSePrecisaAbrirNovamenteAplicacao(closeApplication);
                        FrmConfig.Configurar();
                        return;
                    }

                    var mIndex = Array.IndexOf(args, "-m");
                    if (mIndex == 0)
                    {
                        CheckIfRunning();
                        ChecarSePrecisaAbrirNovamenteAplicacao(closeApplication);
                        FrmMonitor.Monitorar();
                        return;
                    }

                    // -d and -n may appear anywhere, and each is followed by a ';'-separated list.
                    // For example, "-d base1;base2 -n 10;20" gives dSplit ["base1","base2"] and
                    // nSplit ["10","20"]. If either flag is the last argument, reading the value
                    // after it throws and the outer catch logs the error.
                    var dIndex = Array.IndexOf(args, "-d");
                    var nIndex = Array.IndexOf(args, "-n");
                    // The -v mode takes -d and -n as its database and number options: it is
                    // left to its own branch below.
                    if (dIndex >= 0 && nIndex >= 0 && args[0] != "-v")
                    {
                        ChecarSePrecisaAbrirNovamenteAplicacao(closeApplication);
                        var dSplit = args[dIndex + 1].Split(';');
                        var nSplit = args[nIndex + 1].Split(';');

                        FrmPipeLine.GerarNFeContigencia(dSplit, nSplit);
                        return;
                    }

                    var vIndex = Array.IndexOf(args, "-v");
                    if (vIndex == 0)
                    {
                        ChecarSePrecisaAbrirNovamenteAplicacao(closeApplication);
                        var options = new Options();
                        IList<string> erros = new List<string>();

                        Parser.Default.ParseArguments<Options>(args)
                            .MapResult(
                                o =>
                                {
                                    options = o;
                                    return 0;
                                },
                                errs =>
                                {
                                    // Each parse error's text is collected so that the joined list
                                    // goes into one log line, and no NFe is generated.
                                    erros = new List<string>(errs.Count());
                                    foreach (var e in errs)
                                    {
                                        erros.Add(e.ToString());
                                    }
                                    return -1;
                                });

                        if (erros.Count > 0)
                        {
                            LogError("Falha ao analisar parâmetros: " + string.Join(";", erros));
                            return;
                        }

                        FrmPipeLine.GerarNFe(options.ServerName, options.DatabaseName, options.Venda, options.Modelo,
                            options.Serie, options.Numero);

                        return;
                    }
                }

                // Reached with no arguments, or with arguments that matched none of the modes
                // above.
                ConfigureService();
            }
            catch (InvalidOperationException ioex)
            {
                LogWarn(ioex.Message);
                // Both handlers exit with code 0, so a caller can't tell a failed run from a
                // successful one by the exit code.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
                Environment.Exit(0);
            }
        }

        private static void ShowWarningAndExit(string msg)
        {
            PMessageBox.ShowWarning(msg);
            Environment.Exit(0);
        }

        private static bool IsRunning()
        {
            return IsRunning(out _);
        }

        /// <summary>
        /// The current process is one of those carrying the assembly's name, so a count above one
        /// means another instance exists.
        /// </summary>
        private static bool IsRunning(out Assembly assembly)
        {
            assembly = Assembly.GetExecutingAssembly();
            var appProcesses = Process.GetProcessesByName(assembly.GetName().Name);
            return appProcesses.Length > 1;
        }

        private static string GetAppName(Assembly? assembly = null)
        {
            return AssemblyUtils.GetFriendlyName(assembly ?? Assembly.GetExecutingAssembly());
        }

        private static void CheckIfRunning()
        {
            if (IsRunning(out var assembly))
            {
                ShowWarningAndExit($"O {GetAppName(assembly)} encontra-se em uso.");
            }
        }

        private static void ChecarSePrecisaAbrirNovamenteAplicacao(bool closeApplication)
        {
            if (closeApplication)
            {
                PMessageBox.ShowInformation("Configurações legadas removidas com sucesso." +
                    $"{StringUtils.NewLine()}" +
                    $"Favor abra novamente o {GetAppName()}.");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Returns at once when no other process shares the name. Otherwise it runs NET STOP with
        /// the assembly name through a hidden cmd window, echoes its output and error lines to the
        /// console, and blocks until the command ends.
        /// </summary>
        private static void StopService()
        {
            if (!IsRunning())
            {
                return;
            }

            // NET STOP Veltatec.NFe.Monitor
            var command = "NET STOP " + Assembly.GetExecutingAssembly().GetName().Name;
            using var process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.Arguments = "/c " + command;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.OutputDataReceived += OutputHandler;
            process.ErrorDataReceived += OutputHandler;
            process.Start();
            // The asynchronous reads must start after Start. Draining both redirected streams
            // keeps WaitForExit from hanging on a full pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();
        }

        private static void CheckIfRunningAsAdmin()
        {
            using var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            var isElevated = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if (!isElevated)
            {
                PMessageBox.ShowWarning($"O {GetAppName()} não está sendo executado como Administrador.");
                Environment.Exit(0);
            }
        }

        private static ILog GetLogger()
        {
            // GetCurrentMethod returns GetLogger itself here, so the logger is named after its
            // declaring type, Program.
            return logger ??= LoggerUtils.GetLogger(MethodInfo.GetCurrentMethod());
        }

        private static void ConfigureLogger()
        {
            LoggerUtils.ConfigureLogger();
        }

        private static void ConfigureService()
        {
            ServiceUtils.ConfigureService();
        }

        private static void LogWarn(string message)
        {
            GetLogger().Warn(message);
        }

        private static void LogError(string message)
        {
            GetLogger().Error(message);
        }
        private static void ExcluirXSDs()
        {
            XsdUtils.ExcluirXSDs(Directory.GetCurrentDirectory());
        }

        internal static void OutputHandler(object sender, DataReceivedEventArgs e)
        {
            // Null Data marks the end of a redirected stream, so it is not printed.
            if (e.Data != null)
            {
                Console.WriteLine(e.Data);
            }
        }

        /// <summary>
        /// Target of the CommandLine parser in -v mode. Every property is nullable, so options left
        /// out of the command line stay null when passed to GerarNFe.
        /// </summary>
        private sealed class Options
        {
            [Option('h', "servername")]
            public string? ServerName { get; set; }

            [Option('d', "databasename")]
            public string? DatabaseName { get; set; }

            /// <summary>
            /// The short name 'v' is the mode switch itself, so "-v 5" both selects the mode and
            /// sets Venda to 5.
            /// </summary>
            [Option('v', "venda")]
            public double? Venda { get; set; }

            [Option('m', "modelo")]
            public string? Modelo { get; set; }

            [Option('s', "serie")]
            public string? Serie { get; set; }

            [Option('n', "numero")]
            public string? Numero { get; set; }
        }
    }
}
