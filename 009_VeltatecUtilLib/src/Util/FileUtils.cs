/*
 * Static helpers for file work on Windows: reading and writing INI values through the kernel32
 * profile functions, reading and writing whole files as bytes or text, reading text embedded as an
 * assembly manifest resource, creating, deleting or emptying directories, and testing whether a
 * file can be opened exclusively. Each method stands alone and opens and closes its own handles,
 * with no state shared between calls, so they may be called in any order. Failures such as a
 * missing file, a denied path or a locked handle surface as the usual System.IO exceptions, except
 * in IsFileLocked, which turns an IOException into a true result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

namespace Veltatec.Util.Lib.Util
{
    public class FileUtils
    {
        /// <summary>
        /// Passes straight through to the Win32 profile API, which creates the file, section or key
        /// as needed; a null value removes the key and a null key removes the whole section, and a
        /// path without a directory resolves against the Windows directory.
        /// </summary>
        public static void IniWriteValue(string section, string key, string value, string path)
        {
            WritePrivateProfileString(section, key, value, path);
        }

        public static void WriteFileFromString(string filePath, string content)
        {
            var file = new FileInfo(filePath);
            // FileMode.Create truncates an existing file or creates a new one, and FileShare.None
            // keeps other handles out until the writer is disposed; StreamWriter encodes the text
            // as UTF-8 without a byte order mark.
            using (var fs = file.Open(FileMode.Create, FileAccess.Write, FileShare.None))
            using (var st = new StreamWriter(fs))
            {
                st.Write(content);
                st.Flush();
                st.Close();
            }
        }

        /// <summary>
        /// With the default DllImport CharSet these bind to the ANSI entry points, so section, key,
        /// value and path strings are marshalled as ANSI text.
        /// </summary>
        [DllImport("kernel32")] 
        private static extern long WritePrivateProfileString(string section,
                                                             string key,
                                                             string val,
                                                             string filePath);

        [DllImport("kernel32")] 
        private static extern int GetPrivateProfileString(string section,
                                                          string key,
                                                          string def,
                                                          StringBuilder retVal,
                                                          int size, string filePath);

        public static string IniReadValue(string section, string key, string path)
        {
            // The buffer holds 255 characters including the terminator, so longer values come back
            // truncated; a missing key or section yields the empty default passed below.
            var temp = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", temp, 255, path);
            return temp.ToString();
        }

        public static byte[] GetDataFile(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // Sizes the buffer from the stream length, so the whole file is read in a single
                // Read call.
                var data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
                return data;
            }
        }

        public static string SaveFile(string fileName, byte[] data)
        {
            // Creates or overwrites the file and returns the same name that was passed in, letting
            // callers chain the path.
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (var br = new BinaryWriter(fs))
                {
                    br.Write(data);
                    return fileName;
                }
            }
        }

        /// <summary>
        /// Extrai um arquivo que foi incluido como recurso
        /// </summary>
        /// <param name="resourceName">Nome com caminho completo do arquivo no projeto. Ex: MeuProjeto.Recursos.Layout.xsd</param>
        /// <param name="assembly">Assembly do objeto que esta incluido o arquivo,</br>Ex: Assembly.GetExecutingAssembly()</param>
        /// <returns>Conteúdo do recurso</returns>
        public static string GetFileOnManifestResourceStream(string resourceName, Assembly assembly)
        {
            var content = new StringBuilder();
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new Exception(string.Format("Resource '{0}' não encontrado", resourceName));
                // The resource is decoded as ASCII, and each line is appended followed by a single
                // carriage return, so the original line breaks come back as '\r' only, with one
                // after the last line too.
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        content.Append(line + "\r");
                    }
                    reader.Close();
                }
            }
            return content.ToString();
        }

        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static void DeleteDirectoryIfExists(string path)
        {
            // The recursive flag deletes all files and subdirectories along with the directory.
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Método para verificar se um arquivo está sendo usado por outro processo.
        /// </summary>
        /// <param name="filePath">Caminho completo do arquivo</param>
        /// <returns>Se o arquivo está em uso</returns>
        public static bool IsFileLocked(string filePath)
        {
            FileStream stream = null;
            var file = new FileInfo(filePath);

            try
            {
                // Opening with FileShare.None fails with an IOException whenever another handle is
                // open on the file, which is read as locked; any other exception, such as for a
                // missing file, propagates to the caller.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //O arquivo esta sendo utilizado por outro processo
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            /*
             * O arquivo não esta sendo utilizado e pode ser aberto somente para
             * leitura ou escrita
             */
            return false;
        }

        public static void DeleteDirectoryContents(string path)
        {
            var di = new DirectoryInfo(path);

            // The directory itself is kept: only its files, then its subdirectories with all their
            // contents, are deleted, and a missing path is a silent no-op.
            if (di.Exists == false)
            {
                return;
            }

            // deletar todos os arquivos
            foreach (var fi in di.GetFiles())
                fi.Delete();
            // deletar todos os subdiretórios
            foreach (var subDir in di.GetDirectories())
                subDir.Delete(true);
        }
    }

}
