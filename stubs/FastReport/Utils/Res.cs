// Stand-in for FastReport's localisation: keeps the locale file it is given.
using System.IO;
using System.Xml.Linq;

namespace FastReport.Utils
{
    public static class Res
    {
        internal static XDocument Locale { get; private set; }

        public static void LoadLocale(Stream stream)
            => Locale = XDocument.Load(stream);
    }
}
