// Stand-in for FastReport's localisation: keeps the locale file it is given.
using System.IO;
using System.Xml.Linq;

namespace FastReport.Utils
{
    public static class Res
    {
        internal static XDocument Locale { get; private set; }

        /// <summary>
        /// The folder of the locale files.
        /// </summary>
        public static string LocaleFolder { get; set; }

        public static void LoadLocale(Stream stream)
            => Locale = XDocument.Load(stream);

        public static void LoadLocale(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                LoadLocale(stream);
        }
    }
}
