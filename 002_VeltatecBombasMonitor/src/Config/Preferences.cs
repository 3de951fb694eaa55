/*
 * Keeps the monitor's settings as string entries in appSettings: database connection, company,
 * application type, pump technology, serial and TCP endpoints, and per-technology options. Each
 * public property converts between its typed value and text through the private GetValue and
 * SetValue pair. Enums are stored by member name, and ints and bools go through Convert. Nothing
 * is cached, so every read reopens and parses the config file and every write saves it, which lets
 * a value written by one property be seen by the next read.
 */
using Veltatec.Base.Utils;
using Veltatec.Bombas.Monitor.Enums;
using Veltatec.Integrator.Lib.Enums;
using System;
using System.Configuration;

namespace Veltatec.Bombas.Monitor.Config
{
    /// <summary>
    /// Every setting lives in appSettings of the executable's config file; reads and writes go to
    /// the file on disk.
    /// </summary>
    public static class Preferences
    {
        public static string ServerName
        {
            get
            {
                return GetValue("ServerName");
            }

            set
            {
                SetValue("ServerName", value);
            }
        }

        public static string DataBaseName
        {
            get
            {
                return GetValue("DataBaseName");
            }

            set
            {
                SetValue("DataBaseName", value);
            }
        }

        /// <summary>
        /// Database user; absent, the user written in DatabaseHelper is taken.
        /// </summary>
        public static string DataBaseUser
        {
            get
            {
                return GetValue("DataBaseUser");
            }

            set
            {
                SetValue("DataBaseUser", value);
            }
        }

        public static string DataBasePassword
        {
            get
            {
                return GetValue("DataBasePassword");
            }

            set
            {
                SetValue("DataBasePassword", value);
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a missing key (null) into 0, so an absent Empresa reads as company
        /// 0. Text that is not a whole number, such as "1a", throws FormatException.
        /// </summary>
        public static Int32 Empresa
        {
            get
            {
                return Convert.ToInt32(GetValue("Empresa"));
            }

            set
            {
                SetValue("Empresa", Convert.ToString(value));
            }
        }

        public static ApplicationType Aplicacao
        {
            get
            {
                return GetAplicacao();
            }

            set
            {
                SetAplicacao(value);
            }
        }

        /// <summary>
        /// The setting holds the member's name, so renaming a TipoTecnologiaEnum member leaves
        /// values already saved under the old name unmatched.
        /// </summary>
        public static TipoTecnologiaEnum Tecnologia
        {
            get
            {
                return GetTecnologia();
            }

            set
            {
                SetTecnologia(value);
            }
        }

        public static string PortaSerial
        {
            get
            {
                return GetValue("PortaSerial");
            }

            set
            {
                SetValue("PortaSerial", value);
            }
        }

        public static string SocketTCP
        {
            get
            {
                return GetValue("SocketTCP");
            }

            set
            {
                SetValue("SocketTCP", value);
            }
        }

        /// <summary>
        /// Read like Empresa: an absent entry gives port 0, and non-numeric text throws.
        /// </summary>
        public static Int32 PortaSocketTCP
        {
            get
            {
                return Convert.ToInt32(GetValue("PortaSocketTCP"));
            }

            set
            {
                SetValue("PortaSocketTCP", Convert.ToString(value));
            }
        }

        public static string EZTechServer
        {
            get
            {
                return GetValue("EZTechServer");
            }

            set
            {
                SetValue("EZTechServer", value);
            }
        }

        public static Int32 EZTechCallPort
        {
            get
            {
                return Convert.ToInt32(GetValue("EZTechCallPort"));
            }

            set
            {
                SetValue("EZTechCallPort", Convert.ToString(value));
            }
        }

        public static Int32 EZTechEventsPort
        {
            get
            {
                return Convert.ToInt32(GetValue("EZTechEventsPort"));
            }

            set
            {
                SetValue("EZTechEventsPort", Convert.ToString(value));
            }
        }

        /// <summary>
        /// Convert.ToBoolean maps a missing key to false and accepts "True" or "false" in any
        /// letter case. Any other text, such as "1" or "sim", throws FormatException.
        /// </summary>
        public static bool CompanytecUsaIdentFid
        {
            get
            {
                return Convert.ToBoolean(GetValue("CompanytecUsaIdentFid"));
            }

            set
            {
                // Convert.ToString(bool) writes "True" or "False", which the getter reads back
                // unchanged.
                SetValue("CompanytecUsaIdentFid", Convert.ToString(value));
            }
        }

        public static bool CompanytecCalculaVolume
        {
            get
            {
                return Convert.ToBoolean(GetValue("CompanytecCalculaVolume"));
            }

            set
            {
                SetValue("CompanytecCalculaVolume", Convert.ToString(value));
            }
        }

        private static TipoTecnologiaEnum GetTecnologia()
        {
            return EnumUtils.GetEnumByName<TipoTecnologiaEnum>(GetValue("Tecnologia"));
        }

        private static void SetTecnologia(TipoTecnologiaEnum tecnologiaType)
        {
            SetValue("Tecnologia", tecnologiaType.ToString());
        }

        private static ApplicationType GetAplicacao()
        {
            return EnumUtils.GetEnumByName<ApplicationType>(GetValue("Aplicacao"));
        }

        private static void SetAplicacao(ApplicationType applicationType)
        {
            SetValue("Aplicacao", applicationType.ToString());
        }

        /// <summary>
        /// Only changes an entry that already exists: the Settings indexer gives null for an
        /// unknown name, so every key written here must already be present in the config file.
        /// </summary>
        private static void SetValue(string name, string value)
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings[name].Value = value;
            // Writes the change back to the executable's .config file, so the process needs write
            // access to that file.
            config.Save(ConfigurationSaveMode.Modified);
            // The refresh keeps ConfigurationManager.AppSettings in step for other readers.
            ConfigurationManager.RefreshSection("appSettings");
        }

        private static string GetValue(string name)
        {
            // Read from the file: under Mono, RefreshSection leaves the cached appSettings as they
            // were, so a saved value would not be seen until the next start.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[name]?.Value;
        }
    }
}
