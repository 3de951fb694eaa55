namespace Veltatec.Base.Utils
{
    using System.IO;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Universal file methods
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Write a new file, from a string
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <param name="content">Contents</param>
        public static void WriteFileFromString(string filePath, string content)
        {
            var file = new FileInfo(filePath);
            // Create truncates an existing file; FileShare.None throws IOException while another
            // handle has it open. The folder must exist.
            using (var outStream = file.Open(FileMode.Create, FileAccess.Write, FileShare.None))
            using (var sw = new StreamWriter(outStream))
            {
                sw.Write(content);
                sw.Flush();
            }
        }

        /// <summary>
        /// Get a file data
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>File data</returns>
        public static byte[] GetDataFile(string fileName)
        {
            // This overload requests read/write access, so a read-only file fails; a missing one
            // throws FileNotFoundException.
            using (var inFile = new FileStream(fileName, FileMode.Open))
            {
                return StreamUtils.GetBytes(inFile);
            }
        }

        /// <summary>
        /// Saves a file
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="data">File data</param>
        /// <returns>File name</returns>
        public static string SaveFile(string fileName, byte[] data)
        {
            // Create truncates an existing file; ReadWrite sharing lets others read and write it
            // meanwhile.
            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            using (var binaryWriter = new BinaryWriter(fileStream))
            {
                binaryWriter.Write(data);

                return fileName;
            }
        }

        /// <summary>
        /// Get file from <see cref="T:System.IO.Stream"/>.
        /// </summary>
        /// <param name="resourceName">Name of resource to find.</param>
        /// <param name="assembly">Assembly of resource.</param>
        /// <returns>File contents.</returns>
        public static string GetFileOnManifestResourceStream(string resourceName, Assembly assembly)
        {
            // Get embedded resource the SAFE WAY
            var sb = new StringBuilder();
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                // An unknown name yields null rather than an exception, hence the explicit throw.
                if (stream == null)
                {
                    throw (new IOException(string.Format("Resource '{0}' não encontrado.", resourceName)));
                }
                // Read as UTF-8 unless a byte order mark names another encoding.
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    string s;
                    // Lines are rewritten with Environment.NewLine, normalizing endings and adding
                    // a final newline.
                    while ((s = sr.ReadLine()) != null)
                    {
                        sb.AppendLine(s);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gera um diretório no caminho específicado.
        /// </summary>
        /// <param name="path">O caminho a ser criado.</param>
        public static void CreateDirectoryIfNotExists(string path)
        {
            // Checa se o diretório existe
            if (!Directory.Exists(path))
            {
                // Cria o diretório
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Remove um diretório do caminho específicado, e seus arquivos e sub-diretórios.
        /// </summary>
        /// <param name="path">Diretório a ser removido.</param>
        public static void DeleteDirectoryIfExists(string path)
        {
            // Checa se o diretório existe e remove-o
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Ckecks if file is in use.
        /// </summary>
        /// <param name="filePath">File name.</param>
        /// <returns>True if file is locked.</returns>
        public static bool IsFileLocked(string filePath)
        {
            FileStream stream = null;
            var file = new FileInfo(filePath);

            try
            {
                // Fails while any other handle is open. A missing file throws
                // FileNotFoundException, an IOException, so it also reports true.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                // Closing keeps the probe from holding the file.
                if (stream != null)
                    stream.Close();
            }

            // The answer may be stale as soon as it returns.
            return false;
        }

        /// <summary>
        /// Deletes a directory contents
        /// </summary>
        /// <param name="path">Path to delete</param>
        public static void DeleteDirectoryContents(string path)
        {
            // A missing directory is a no-op; the directory itself stays, only its contents go.
            var di = new DirectoryInfo(path);
            if (!di.Exists)
                return;
            
            // Deleta os arquivos do 1º nível
            foreach (var fi in di.GetFiles())
                fi.Delete();

            // Deleta os diretórios de 1º nível, e recursivamente seus arquivos e sub-diretórios
            foreach (var diSub in di.GetDirectories())
                diSub.Delete(true);
        }  
    }
}
