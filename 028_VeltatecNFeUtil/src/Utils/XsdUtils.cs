/*
 * Resolves the file path of an NFe XML schema for a given schema version and, when that file is
 * missing on disk, extracts the .xsd files embedded in the SchemaXML assembly. Each public getter
 * builds a path under an optional server folder. The subfolder comes either from the PL_ part of a
 * type's name or from a fixed folder name. The getter then passes the path to ValidarXsdFileName,
 * which calls SaveXsdFromResource only if the file does not yet exist. The path is returned
 * whether or not extraction produced the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Veltatec.Base.Utils;
using Veltatec.NFe.SchemaXML;

namespace Veltatec.NFe.Util.Utils
{
    public static class XsdUtils
    {

        /// <summary>
        /// Writes every embedded .xsd resource that is not yet on disk, not only the requested one,
        /// so one missing schema fills in all missing ones.
        /// </summary>
        private static void SaveXsdFromResource(string path, String serverPath)
        {
            // Main is used only to locate the SchemaXML assembly whose manifest resources hold the
            // schemas.
            var assembly = typeof(Main).Assembly;
            var resources = from r in assembly.GetManifestResourceNames() where Path.GetExtension(r) == ".xsd" select r;

            foreach (var r in resources)
            {
                // The file name is rebuilt from the last three dot segments, e.g. a resource
                // ending in XSDs.PL_009.nfe_v4.00.xsd yields nfe_v4.00.xsd, which fits names whose
                // version has a single dot.
                String[] words = r.Split('.');

                String resourceName = words[words.Length - 3];
                resourceName += "." + words[words.Length - 2];
                resourceName += "." + words[words.Length - 1];
                // The public getters always pass a non-null serverPath, empty when none was given,
                // so the folder comes from the fifth and fourth segments from the end (XSDs and
                // PL_009 in the example) rather than from path; a resource with fewer than five
                // segments throws IndexOutOfRangeException here.
                if (serverPath != null)
                {
                    path = Path.Combine(serverPath, words[words.Length - 5], words[words.Length - 4]);
                }

                resourceName = Path.Combine(path, resourceName);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Existing files are left untouched, so local copies are not overwritten and later
                // calls do not extract again.
                if (File.Exists(resourceName))
                {
                    continue;
                }

                using (var stream = assembly.GetManifestResourceStream(r))
                {
                    if (stream == null)
                    {
                        continue;
                    }

                    using (BinaryWriter Writer = new BinaryWriter(File.Create(resourceName)))
                    {
                        byte[] byteArray = new byte[stream.Length];
                        stream.Read(byteArray, 0, byteArray.Length);
                        Writer.Write(byteArray);
                    }
                }

            }
        }

        /// <summary>
        /// Returns fileName unchanged; its only effect is the extraction when the file is absent,
        /// and the ?? turns a null directory into an empty one.
        /// </summary>
        private static string ValidarXsdFileName(string fileName, String serverPath)
        {
            if (!File.Exists(fileName))
            {
                SaveXsdFromResource(Path.GetDirectoryName(fileName) ?? "", serverPath);
            }

            return fileName;
        }

        /// <summary>
        /// Takes the last dot segment of the type's full name and returns it from the first PL_
        /// onward, e.g. Namespace.Nfe_PL_009 gives PL_009; a name without PL_ throws, and a type
        /// with no full name gives an empty string, leaving an empty folder segment in the path.
        /// </summary>
        private static string GetPlName(Type classType)
        {
            if (string.IsNullOrEmpty(classType.FullName))
            {
                return string.Empty;
            }

            string[] x = classType.FullName.Split('.');
            String plName = x[x.Length - 1];

            if (!plName.Contains("PL_"))
            {
                throw new InvalidOperationException("Classe de implementação de PL " + classType.FullName + " inválida.");
            }

            int iPl = plName.IndexOf("PL_", StringComparison.Ordinal);
            return plName.Substring(iPl);
        }

        #region Validação POR SEFAZ

        public static string GetXsdConsStatServ(Type classType, string versaoXsd, string serverPath)
        {
            // A non-empty server folder gets a trailing backslash so it can be prefixed directly;
            // separators are hard-coded backslashes, and with no folder the path is relative.
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\consStatServ_v{versaoXsd}.xsd";
            // Extracts the embedded schemas if this file is missing; the same path comes back
            // either way.
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdNFe(Type classType, string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\nfe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdEnviarLoteNFe(Type classType, string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\enviNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdConsReciNFe(Type classType, string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\consReciNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdConsSitNFe(Type classType, string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\consSitNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdInutNFe(Type classType, string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\inutNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdProcNFe(Type classType, string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\{GetPlName(classType)}\\procNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        /// <summary>
        /// Event and query schemas live in a fixed folder instead of a PL_ folder taken from a
        /// type, so these getters take no Type.
        /// </summary>
        public static string GetXsdEnvEventoCancNFe(string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\Evento_Canc_PL\\envEventoCancNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdEnvCCe(string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\Evento_CCe_PL\\envCCe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdEnvConfRecebto(string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\Evento_ManifestaDest_PL\\envConfRecebto_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdDownloadNFe(string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\DownloadNFe_PL\\downloadNFe_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        public static string GetXsdConsNFeDest(string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\ConsultaNFDest_PL\\consNFeDest_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        /// <summary>
        /// Built like the other getters; a versaoXsd with no matching embedded file leaves a path
        /// to a file that extraction cannot create.
        /// </summary>
        public static string GetXsdDistDFeInt(string versaoXsd, string serverPath)
        {
            serverPath = (StringUtils.IsEmpty(serverPath) ? string.Empty : serverPath + "\\");

            String fileName = serverPath + $"XSDs\\NFeDistDFe_PL\\distDFeInt_v{versaoXsd}.xsd";
            fileName = ValidarXsdFileName(fileName, serverPath);
            return (fileName);
        }

        #endregion
    }
}
