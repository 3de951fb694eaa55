/*
 * Maps NFe schema requests to local .xsd file paths and unpacks the bundled schemas from this
 * assembly's embedded resources when a file is missing. Each public Get method builds
 * serverPath\XSDs\<folder>\<name>_v<version>.xsd. The folder is either the "PL_" suffix of a type
 * name or a fixed event folder. The method then hands the path to ValidarXsdFileName, which
 * extracts that whole folder if the file is absent. Files already on disk are never overwritten,
 * so ExcluirXSDs must run before stale schemas can be replaced. The only shared state is the file
 * system.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Veltatec.Base.Utils;

namespace Veltatec.NFe.SchemaXML.Utils
{
    public static class XsdUtils
    {
        /// <summary>
        /// Expects path to be the folder part of a requested schema path. Every .xsd resource name
        /// must have at least five dot-separated segments, or the index lookups throw.
        /// </summary>
        private static void SaveXsdFromResource(string path, string serverPath)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            var assembly = typeof(Main).Assembly;

            var manifestRecursos = assembly.GetManifestResourceNames();

            var xmlRecurso = manifestRecursos.Where(r => Path.GetExtension(r) == ".xsd");

            foreach (var recurso in xmlRecurso)
            {
                // For a resource such as "A.B.XSDs.PL_009.nfe_v4.00.xsd", the segments end with
                // "XSDs", "PL_009", "nfe_v4", "00" and "xsd".
                var namePart = recurso.Split('.');
                // The file name keeps the version's dot, giving "nfe_v4.00.xsd" in the example
                // above; a version without a dot would shift every segment by one.
                var fileName = namePart[namePart.Length - 3] + "." + namePart[namePart.Length - 2] + "." + namePart[namePart.Length - 1];

                // Only resources whose fourth-from-last segment names the last folder of the
                // requested directory are extracted, so one call unpacks one schema folder rather
                // than every bundled schema.
                var pasta = namePart[namePart.Length - 4];
                // Both separators are accepted. After the first match, path ends in "\PL_009", so
                // the other resources of that folder keep matching.
                if (path != pasta && !path.EndsWith("\\" + pasta, StringComparison.Ordinal) && !path.EndsWith("/" + pasta, StringComparison.Ordinal))
                    continue;

                // The path parameter is reassigned here, so later iterations match against the
                // rebuilt folder path and not the caller's original directory.
                path = Path.Combine(serverPath, namePart[namePart.Length - 5], namePart[namePart.Length - 4]);
                // With serverPath "C:\app\", this yields "C:\app\XSDs\PL_009\nfe_v4.00.xsd".
                fileName = Path.Combine(path, fileName);

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // Existing files are left untouched, so a changed embedded schema reaches disk
                // only after the folder is emptied.
                if (File.Exists(fileName))
                    continue;
                using (var stream = assembly.GetManifestResourceStream(recurso))
                {
                    if (stream == null) continue;
                    // The buffer and file are sized to the full resource length, and the resource
                    // is written in one block.
                    using (var fileStream = File.Create(fileName, (int) stream.Length))
                    {
                        var bytesInStream = new byte[stream.Length];
                        if (stream.Read(bytesInStream, 0, bytesInStream.Length) > 0)
                        {
                            fileStream.Write(bytesInStream, 0, bytesInStream.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns fileName unchanged whether or not extraction produced that file, so callers
        /// receive the expected path even when no resource matched.
        /// </summary>
        private static string ValidarXsdFileName(string fileName, string serverPath)
        {
            // A fileName with no directory part yields "", which makes SaveXsdFromResource throw
            // ArgumentNullException.
            if (!File.Exists(fileName)) SaveXsdFromResource(Path.GetDirectoryName(fileName) ?? "", serverPath);
            return fileName;
        }

        /// <summary>
        /// Takes the simple type name after the last '.' and returns it from the first "PL_"
        /// onward. For example, "X.Y.Impl_PL_009" gives "PL_009".
        /// </summary>
        private static string GetPlName(Type classType)
        {
            // FullName can be null, for example for generic parameters; the empty result then
            // produces a path with an empty folder segment.
            if (string.IsNullOrEmpty(classType.FullName))
            {
                return string.Empty;
            }

            var nameParts = classType.FullName.Split(new[] { '.' });
            var name = nameParts[nameParts.Length - 1];

            if (!name.Contains("PL_"))
            {
                throw new InvalidOperationException("Classe de implementação de PL " + classType.FullName + " inválida.");
            }

            var index = name.IndexOf("PL_", StringComparison.Ordinal);
            return name.Substring(index);
        }

        /// <summary>
        /// Removes every file and subfolder under serverPath\XSDs but keeps the XSDs folder itself,
        /// so the next Get call re-extracts fresh copies.
        /// </summary>
        public static void ExcluirXSDs(string serverPath)
        {
            // An empty serverPath makes the path relative to the process's current directory.
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            // Any I/O failure is swallowed, which can leave a partial deletion behind with no
            // indication to the caller.
            try
            {
                var dirXsd = Path.Combine(serverPath, "XSDs");

                var di = new DirectoryInfo(dirXsd);

                if (!di.Exists)
                {
                    return;
                }

                var fi = di.GetFiles();

                foreach (var f in fi)
                {
                    f.Delete();
                }

                var dis = di.GetDirectories();

                foreach (var d in dis)
                {
                    // Deletes recursively, so subfolders are removed together with their contents.
                    d.Delete(true);
                }
            }
            catch
            {
                // ignored
            }
        }

        public static string GetXsdConsStatServ(System.Type classType, string versaoXsd, string serverPath)
        {
            // Appending "\" lets the format string below start directly with "XSDs". For example,
            // serverPath "C:\app", a type ending in "PL_009" and versaoXsd "4.00" give
            // "C:\app\XSDs\PL_009\consStatServ_v4.00.xsd".
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            // GetPlName runs before any file access, so a type without "PL_" throws
            // InvalidOperationException here.
            var fileName = serverPath + string.Format(@"XSDs\{0}\consStatServ_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdNFe(System.Type classType, string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\{0}\nfe_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdEnviarLoteNFe(System.Type classType, string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\{0}\enviNFe_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdConsReciNFe(System.Type classType, string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\{0}\consReciNFe_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdConsSitNFe(System.Type classType, string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\{0}\consSitNFe_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdInutNFe(System.Type classType, string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\{0}\inutNFe_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdProcNFe(System.Type classType, string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\{0}\procNFe_v{1}.xsd", GetPlName(classType), versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        /// <summary>
        /// Event and distribution schemas use a fixed folder instead of a type-derived one.
        /// Extraction still depends on that folder name appearing as the fourth-from-last resource
        /// segment.
        /// </summary>
        public static string GetXsdEnvEventoCancNFe(string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\Evento_Canc_PL\envEventoCancNFe_v{0}.xsd", versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdEnvCCe(string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\Evento_CCe_PL\envCCe_v{0}.xsd", versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdEnvConfRecebto(string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\Evento_ManifestaDest_PL\envConfRecebto_v{0}.xsd", versaoXsd);
            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdDownloadNFe(string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\DownloadNFe_PL\downloadNFe_v{0}.xsd", versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdConsNFeDest(string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\ConsultaNFDest_PL\consNFeDest_v{0}.xsd", versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }

        public static string GetXsdDistDFeInt(string versaoXsd, string serverPath)
        {
            serverPath = StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\";
            var fileName = serverPath + string.Format(@"XSDs\NFeDistDFe_PL\distDFeInt_v{0}.xsd", versaoXsd);

            return ValidarXsdFileName(fileName, serverPath);
        }
    }
}
