/*
 * Extension methods on a Configuration object. One reads an appSettings entry as a typed value and
 * falls back to a default. The others remove one entry or all entries. Removal saves the file
 * after each key, so RemoveAllSettings saves once per entry.
 */
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Veltatec.Util.Lib.Windows.Extensions
{
    public static class ConfigurationExtension
    {
        /// <summary>
        /// Obtiene un elemento del archivo de configuración
        /// </summary>
        /// <param name="key">Valor del key</param>
        /// <param name="defaltValue">Valor default en caso de que el key no exista</param>
        public static T GetValue<T>(this Configuration config, string key, T defaltValue)
        {
            // A missing key and an empty value are treated alike, and both return the caller's
            // default without any conversion.
            if (config.AppSettings.Settings[key] == null
                || string.IsNullOrEmpty(config.AppSettings.Settings[key].Value))
                return defaltValue;

            var value = config.AppSettings.Settings[key].Value;
            Type nullableType = TypeUtils.GetPureType(typeof(T));

            switch (Type.GetTypeCode(nullableType))
            {
                case TypeCode.Boolean:
                    short bit;
                    // Accepts "0" or "1" as well as any text Convert.ToBoolean understands. For
                    // example, "1" gives true, while "2" parses as a short but falls through to
                    // Convert.ToBoolean and throws FormatException.
                    if (short.TryParse(value, out bit) && (bit == (short)0 || bit == (short)1))
                        return (T)(object)Convert.ToBoolean(bit);
                    else  
                        return (T)(object)Convert.ToBoolean(value);
                // The numeric conversions throw FormatException or OverflowException on bad or
                // out-of-range text instead of returning the default.
                case TypeCode.Int16:
                    return (T)(object)Convert.ToInt16(value);
                case TypeCode.Int32:
                    return (T)(object)Convert.ToInt32(value);
                case TypeCode.Int64:
                    return (T)(object)Convert.ToInt64(value);
                case TypeCode.Decimal:
                    return (T)(object)Convert.ToDecimal(value);
                case TypeCode.Double:
                    return (T)(object)Convert.ToDouble(value);
                case TypeCode.String:
                    return (T)(object)Convert.ToString(value);
                // Other type codes cast the raw string to T, which throws InvalidCastException
                // unless T accepts a string.
                default:
                    return (T)(object)value;
            }
        }

        /// <summary>
        /// Remove a setting from the configuration file
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveSetting(this Configuration config, string key)
        {
            config.AppSettings.Settings.Remove(key);
            // ConfigurationSaveMode.Modified writes only the settings that changed, and the save
            // runs right after each single removal.
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Remove all settings from the configuration file
        /// </summary>
        public static void RemoveAllSettings(this Configuration config)
        {
            foreach (var key in config.AppSettings.Settings.AllKeys.ToList())
            {
                config.RemoveSetting(key);
            }
        }
    }
}
