/*
 * Reads and rewrites keys in an ini file by scanning its lines in the system default encoding
 * while tracking the current [section] header. ReadValue returns the trimmed text after the first
 * '=' of the first matching key; WriteValue replaces that line or inserts a new one, then rewrites
 * the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PelnoDex.PDV.Config
{
    /// <summary>
    /// Reads and writes keys of an ini file ([section] and name=value lines). Section and key names
    /// match without regard to case; a missing file, section or key reads as the default.
    /// </summary>
    public static class IniFileUtils
    {
        public static string ReadValue(string section, string name, string defaultValue, string fileName)
        {
            if (!File.Exists(fileName))
                return defaultValue;

            string current = null;
            foreach (string raw in File.ReadAllLines(fileName, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int igual = line.IndexOf('=');
                // igual > 0 skips lines without '=' and lines that start with it; keys above any
                // header match only a null section.
                if (igual > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, igual).Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(igual + 1).Trim();
            }
            return defaultValue;
        }

        public static void WriteValue(string section, string name, string value, string fileName)
        {
            List<string> lines = File.Exists(fileName) ? File.ReadAllLines(fileName, Encoding.Default).ToList() : new List<string>();
            string current = null;
            int fimSecao = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Ends as the index of the last line seen in the section, blank lines included.
                // For [A], x=1, [B], y=2 and key z in A, it is 1, so z=3 is inserted at index 2,
                // before [B].
                fimSecao = i;
                int igual = line.IndexOf('=');
                if (igual > 0 && string.Equals(line.Substring(0, igual).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    // Rewritten as name=value with no spaces, so the original spacing and key case
                    // are lost.
                    lines[i] = name + "=" + value;
                    File.WriteAllLines(fileName, lines, Encoding.Default);
                    return;
                }
            }
            // The section is absent, or its header is followed straight by another header or the
            // end of the file; the key goes right after the header, which is appended first when
            // missing.
            if (fimSecao < 0)
            {
                int secao = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
                if (secao < 0)
                {
                    lines.Add("[" + section + "]");
                    secao = lines.Count - 1;
                }
                fimSecao = secao;
            }
            lines.Insert(fimSecao + 1, name + "=" + value);
            File.WriteAllLines(fileName, lines, Encoding.Default);
        }
    }
}
