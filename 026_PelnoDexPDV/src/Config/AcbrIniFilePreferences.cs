/*
 * Reads the cash-drawer open command (section Impressora) and the serial number (section
 * Variaveis) from ACBrECF001.INI in the process's current working directory. Both getters go
 * through GetValue, which returns an empty string when the file is absent and otherwise passes an
 * empty default to the INI reader.
 */
using System.IO;

namespace PelnoDex.PDV.Config
{
    public static class AcbrIniFilePreferences
    {
        public static string ImpressoraComandoAbrirGaveta
        {
            get
            {
                return GetValue("Impressora", "Comando_Abrir_Gaveta");
            }
        }

        public static string NumeroSerie
        {
            get
            {
                return GetValue("Variaveis", "NumSerie");
            }
        }

        private static string GetAcbrIniFileName()
        {
            var currentDir = Directory.GetCurrentDirectory();
            return Path.Combine(currentDir, $"ACBrECF001.INI");
        }

        private static string GetValue(string section, string name)
        {
            var fileName = GetAcbrIniFileName();

            if (!File.Exists(fileName))
                return string.Empty;

            return IniFileUtils.ReadValue(section, name, string.Empty, fileName);
        }
    }
}
