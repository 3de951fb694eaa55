/*
 * Extension helpers that read an assembly's version, file version, display names and on-disk
 * location. The version strings are built from Minor, Build and Revision, so Major never appears
 * in them. GetFormattedVersion falls back through the entry, calling and executing assemblies when
 * none is passed. The two path helpers reject null and work from the assembly's CodeBase URI.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Veltatec.Base.Utils {
    public static class AssemblyUtils {
        public static string GetVersion(this Assembly assembly, bool showV = true) {
            var version = assembly.GetName().Version;
            return showV ? $"v{version.Minor}.{version.Build}.{version.Revision}" : $"{version.Minor}.{version.Build}.{version.Revision}";
        }

        public static string GetFormattedVersion(Assembly assembly = null) {
            // The chain picks the first non-null assembly, so a null argument from a host without
            // an entry assembly still resolves.
            var version = (assembly ?? Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            return $"{version.Minor}.{version.Build:00}.{version.Revision:00}";
        }

        public static string GetFileVersion(this Assembly assembly)
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return fileVersionInfo.FileVersion;
        }

        public static string GetSingleName(this Assembly assembly)
        {
            var an = assembly.GetName();
            return $"{an.Name}{an.CodeBase.Substring(an.CodeBase.Length - 4)}";
        }

        public static string GetFriendlyName(this Assembly assembly)
        {
            var aName = assembly.GetName().Name;
            return aName.Replace('.', ' ');
        }

        public static string GetAssemblyPath(Assembly assembly) {

            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            var codeBase = assembly.CodeBase;
            var uri = new UriBuilder(codeBase);
            // Unescaping turns URI escapes such as %20 back into spaces before the directory part
            // is taken.
            var path = Uri.UnescapeDataString(uri.Path);

            return Path.GetDirectoryName(path);
        }

        public static string GetAssemblyFullPath(Assembly assembly) {

            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            var codeBase = assembly.CodeBase;
            var uri = new UriBuilder(codeBase);
            // Unlike GetAssemblyPath, the URI path is returned as is: still escaped, and including
            // the file name.
            return uri.Path;
        }
    }
}
