/*
 * Handles ACBr ECF leftovers and opening the cash drawer. At startup,
 * VerificarNumeroSerieEComandoAbrirGaveta fills in the serial number and drawer command
 * preferences, reading the ACBr INI if one exists, and then deletes the INI, BUF and ECF.TXT
 * files. EnviarComandoAbrirGaveta turns the configured comma-separated command into characters and
 * sends them either as a raw printer job or over a serial port. The serial port object is created
 * once in the static _serialPort field and reused, opened and closed around each write.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static class AcbrEcfHelper
    {
        /// <summary>
        /// Created lazily by GetSerialPort and never reset, so a port name changed in configuration
        /// after the first use is not picked up.
        /// </summary>
        private static SerialPort _serialPort;

        public static void VerificarNumeroSerieEComandoAbrirGaveta()
        {
            // Tratar arquivo de ACBrECF001.INI
            var assemblyPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            var ininPathAndFile = Path.Combine(assemblyPath, @"ACBrECF001.INI");
            var bufPathAndFile = Path.Combine(assemblyPath, @"ACBrECF001.BUF");
            var tcpPathAndFile = Path.Combine(assemblyPath, @"ECF.TXT");

            // Both checks must run before the deletions below, because they read values from the
            // INI file that is about to be removed.
            VerificarNumeroSerie(ininPathAndFile);
            VerificarComandoAberturaGaveta(ininPathAndFile);

            // Each file is deleted independently and failures are ignored, so a locked file does
            // not stop the other deletions or startup.
            if (File.Exists(ininPathAndFile))
            {
                try
                {
                    File.Delete(ininPathAndFile);
                }
                catch
                {
                }
            }

            if (File.Exists(bufPathAndFile))
            {
                try
                {
                    File.Delete(bufPathAndFile);
                }
                catch
                {
                }
            }

            if (File.Exists(tcpPathAndFile))
            {
                try
                {
                    File.Delete(tcpPathAndFile);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Does nothing when a serial number is already stored. Without an INI file it stores a
        /// random number. With one, it reuses the INI value unless that value is empty or contains
        /// "ACBR", in which case a random number replaces it.
        /// </summary>
        private static void VerificarNumeroSerie(string acbrIniFile)
        {
            if (!string.IsNullOrEmpty(AppConfig.FormPreferences.GetNumeroSerie()))
                return;

            if (!File.Exists(acbrIniFile))
            {
                AppConfig.FormPreferences.SetNumeroSerie(GetRandomNumeroSerie());
            }
            else
            {
                var numeroSerieExistente = AcbrIniFilePreferences.NumeroSerie;
                if (string.IsNullOrEmpty(numeroSerieExistente) || numeroSerieExistente.Contains("ACBR"))
                {
                    numeroSerieExistente = GetRandomNumeroSerie();
                }

                AppConfig.FormPreferences.SetNumeroSerie(numeroSerieExistente);
            }
        }

        /// <summary>
        /// Random.Next(999999999) returns 0 to 999999998. The number is passed to PadLeftZero with
        /// width 18 and prefixed with "NF".
        /// </summary>
        internal static string GetRandomNumeroSerie()
        {
            var rnd = new Random();
            var randomNumber = rnd.Next(999999999);
            return "NF" + StringUtils.PadLeftZero(Convert.ToString(randomNumber), 18);
        }

        /// <summary>
        /// A non-blank stored command is kept as is. Otherwise the INI value is used when the file
        /// exists, then a built-in default if the value is still empty, and the preferences are
        /// saved.
        /// </summary>
        private static void VerificarComandoAberturaGaveta(string acbrIniFile)
        {
            var preferences = PreferencesHelper.GetGlobalPreferences();

            if (!string.IsNullOrEmpty(FormaterUtils.FormatString(preferences.GavetaDinheiroComando).Trim()))
                return;

            if (File.Exists(acbrIniFile))
            {
                preferences.GavetaDinheiroComando = AcbrIniFilePreferences.ImpressoraComandoAbrirGaveta;
            }

            if (string.IsNullOrEmpty(preferences.GavetaDinheiroComando))
            {
                preferences.GavetaDinheiroComando = "27,118,140";
            }

            PreferencesHelper.SavePreferences(preferences);
        }

        /// <summary>
        /// Throws when no port is configured. The port is 19200 baud, 8 data bits, no parity, one
        /// stop bit, no handshake, with a 500 ms write timeout.
        /// </summary>
        private static SerialPort GetSerialPort()
        {
            if (_serialPort == null)
            {
                var porta = AppConfig.GavetaDinheiro.Porta;
                if (string.IsNullOrEmpty(porta))
                {
                    throw new InvalidOperationException("Não foi definida nenhuma porta serial ou paralela para a gaveta de dinheiro.");
                }

                _serialPort = new SerialPort(porta, 19200, Parity.None, 8, StopBits.One)
                {
                    Handshake = Handshake.None,
                    WriteTimeout = 500
                };
            }

            return _serialPort;
        }

        /// <summary>
        /// Closes only a non-null, open port and swallows any close error.
        /// </summary>
        private static void TryClose(this SerialPort serialPort)
        {
            if (serialPort?.IsOpen == true)
            {
                try
                {
                    serialPort.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds the command before showing the wait cursor. The finally block restores the
        /// default cursor whether the printer or the serial path fails.
        /// </summary>
        public static void EnviarComandoAbrirGaveta(this Control control)
        {
            var pComando = GetComandoAbrirGaveta();
            try
            {
                SetCursor(Cursors.WaitCursor);

                var isSerialPort = AppConfig.GavetaDinheiro.TipoComunicacao == GavetaDinheiroTipoComunicacaoEnum.SerialParalela;
                if (!isSerialPort)
                {
                    InternalEnviarComandoAbrirGavetaPrinter(pComando);
                }
                else
                {
                    InternalEnviarComandoAbrirGavetaSerialPort(pComando);
                }
            }
            finally
            {
                SetCursor(Cursors.Default);
            }

            // Sets the cursor through InvokeIfRequired so it can be called from a non-UI thread;
            // errors are ignored.
            void SetCursor(Cursor cursor)
            {
                try
                {
                    control.InvokeIfRequired(c => c.Cursor = cursor);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each comma-separated item, with any "#" removed, becomes one character. Digits are kept
        /// as digits and any other character is replaced by its numeric code before the whole text
        /// is read as one integer. Example: "#12,3" gives characters 12 and 3, and "A" becomes 65.
        /// Any failure, including a null Comando setting, is logged and yields an empty string.
        /// </summary>
        private static string GetComandoAbrirGaveta()
        {
            try
            {
                var command = string.Empty;
                var commands = AppConfig.GavetaDinheiro.Comando;
                foreach (var c in commands.Split(','))
                {
                    var c1 = c.Replace("#", "");
                    var chars = c1.ToCharArray();

                    var cPos = string.Empty;
                    foreach (var c2 in chars)
                    {
                        int ord;
                        if (int.TryParse(c2 + "", out ord))
                        {
                            cPos += ord;
                        }
                        else
                        {
                            cPos += (int)c2;
                        }
                    }

                    command += Convert.ToChar(Convert.ToInt32(cPos));
                }

                return command;
            }
            catch (Exception e)
            {
                LogHelper.GravarLogTask(e, "Falha ao gerar comando de abertura de gaveta de dinheiro.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the command text as a raw job to the printer named by PrintEngineHelper; errors
        /// are logged, not thrown.
        /// </summary>
        internal static void InternalEnviarComandoAbrirGavetaPrinter(string pCmdText)
        {
            try
            {
                var printerName = PrintEngineHelper.GetPrinterName();
                RawPrinterHelper.SendStringToPrinter(printerName, pCmdText, "EnviarComandoAbrirGaveta");
            }
            catch (Exception e)
            {
                LogHelper.GravarLogTask(e, "Falha ao tentar abrir gaveta de dinheiro (Driver).");
            }
        }

        internal static void InternalEnviarComandoAbrirGavetaSerialPort(string pCmdText)
        {
            SerialPort serialPort = null;
            try
            {
                serialPort = GetSerialPort();

                // Closes the cached port first in case an earlier call left it open, since Open
                // fails on a port that is already open.
                TryClose(serialPort);

                serialPort.Open();

                // Each character is cast to one byte, keeping its low 8 bits, so codes 0 to 255
                // from GetComandoAbrirGaveta go out unchanged.
                var bytes = Array.ConvertAll(pCmdText.ToCharArray(), ch => (byte)ch);
                serialPort.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                LogHelper.GravarLogTask(e, "Falha ao tentar abrir gaveta de dinheiro (Porta Serial).");
            }
            finally
            {
                // Closes the port after both success and failure; the SerialPort object itself
                // stays cached for the next call.
                TryClose(serialPort);
            }
        }
    }
}
