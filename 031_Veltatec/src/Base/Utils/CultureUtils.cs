/*
 * Provides shared pt-BR and en-US culture instances, created once and reused by the conversion
 * helpers.
 */
using System.Globalization;

namespace Veltatec.Base.Utils {
    public static class CultureUtils {
        public static readonly CultureInfo PT_BR = new CultureInfo("pt-BR");
        public static readonly CultureInfo EN_US = new CultureInfo("en-US");
    }
}
