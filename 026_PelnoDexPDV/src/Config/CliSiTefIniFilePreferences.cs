/*
 * Reads and writes pin-pad and transaction settings in Clisitef.ini in the current working
 * directory, and each access reaches the file by its path through IniFileUtils. PinPadPorta
 * converts between two forms: values are stored either as AUTO_USB or as a zero-padded number, and
 * are read back as "COM" plus that number, or as AUTO_USB otherwise.
 */
using Veltatec.Base.Utils;
using System.IO;

namespace PelnoDex.PDV.Config
{
    public static class CliSiTefIniFilePreferences
    {
        private static string GetCliSiTefIniFileName()
        {
            var currentDir = Directory.GetCurrentDirectory();
            return Path.Combine(currentDir, $"Clisitef.ini");
        }

        public static string PinPadPorta
        {
            get
            {
                return GetPorta();
            }
            set
            {
                SetPorta(value);
            }
        }

        public static string PinPadMensagemPadrao
        {
            get
            {
                return GetValueCliSiTefIniFile("PinPad", "MensagemPadrao");
            }
            set
            {
                SetValueCliSiTefIniFile("PinPad", "MensagemPadrao", value);
            }
        }

        public static string TransacoesDesabilitadas
        {
            get
            {
                return GetValueCliSiTefIniFile("Geral", "TransacoesDesabilitadas");
            }
            set
            {
                SetValueCliSiTefIniFile("Geral", "TransacoesDesabilitadas", value);
            }
        }

        private static string GetValueCliSiTefIniFile(string section, string name)
        {
            return GetValueCliSiTefIniFile(section, name, "");
        }

        private static string GetValueCliSiTefIniFile(string section, string name, object defaultValue)
        {
            return IniFileUtils.ReadValue(section, name, defaultValue.ToString(), GetCliSiTefIniFileName());
        }

        private static void SetValueCliSiTefIniFile(string section, string name, string value)
        {
            IniFileUtils.WriteValue(section, name, value, GetCliSiTefIniFileName());
        }

        private const string PORTA_AUTO_USB = "AUTO_USB";

        /// <summary>
        /// Any value other than AUTO_USB keeps only its digits, left-padded with zeros to two
        /// places, so "COM3" is stored as "03".
        /// </summary>
        private static void SetPorta(string porta)
        {
            if (porta != PORTA_AUTO_USB)
            {
                porta = StringUtils.PadLeftZero(StringUtils.OnlyNumericChars(porta), 2);
            }
            SetValueCliSiTefIniFile("PinPadCompartilhado", "Porta", porta);
        }

        private static string GetPorta()
        {
            var porta = GetValueCliSiTefIniFile("PinPadCompartilhado", "Porta");

            // A stored "03" parses to 3 and reads back as "COM3"; when the parsed number is not
            // positive, zero included, the port reads as AUTO_USB.
            var pNumero = ConvertibleUtils.ToTryInteger(porta);
            if (pNumero > 0)
            {
                return "COM" + pNumero;
            }

            return PORTA_AUTO_USB;
        }
    }
}
