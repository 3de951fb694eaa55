using System.IO;

namespace Veltatec.NFe.Impressao.Utils
{
    /// <summary>
    /// Métodos utilitários para o caminho dos arquivos relacionados ao DANFE.
    /// </summary>
    public static class DanfePathUtils
    {
        /// <summary>
        /// Retorna o caminho padrão do DANFE.
        /// </summary>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        public static string GetDanfePath(string serverPath = "")
        {
            // A null or empty serverPath falls back to the process working directory, which can
            // differ between a service, IIS and a console host.
            if (string.IsNullOrEmpty(serverPath))
            {
                serverPath = Directory.GetCurrentDirectory();
            }

            // The "Danfe" subfolder is always appended, so the result is never serverPath itself.
            serverPath = Path.Combine(serverPath, "Danfe");

            // Creating the folder here means callers can write into the returned path without
            // checking it first.
            if (!Directory.Exists(serverPath))
            {
                Directory.CreateDirectory(serverPath);
            }

            return serverPath;
        }

        /// <summary>
        /// Retorna o caminho do DANFE consulta do destinatário.
        /// </summary>
        /// <param name="cnpj">CNPJ do destinatário.</param>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        public static string GetDanfeDestinatarioPath(string cnpj, string serverPath = "")
        {
            if (string.IsNullOrEmpty(serverPath))
            {
                serverPath = Directory.GetCurrentDirectory();
            }

            serverPath = Path.Combine(serverPath, "DanfeDestinatario");

            if (!Directory.Exists(serverPath))
            {
                Directory.CreateDirectory(serverPath);
            }

            // The CNPJ becomes a folder name as given, so formatted and unformatted forms of the
            // same CNPJ land in different folders.
            serverPath = Path.Combine(serverPath, cnpj);

            if (!Directory.Exists(serverPath))
            {
                Directory.CreateDirectory(serverPath);
            }

            return serverPath;
        }

        /// <summary>
        /// Retorna o caminho do XML do destinatário.
        /// </summary>
        /// <param name="cnpj">CNPJ do destinatário.</param>
        /// <param name="serverPath">Caminho do projeto, recurso ou pasta no servidor que contém o modelo FastReport (*.frx).</param>
        public static string GetXmlDestinatarioPath(string cnpj, string serverPath = "")
        {
            if (string.IsNullOrEmpty(serverPath))
            {
                serverPath = Directory.GetCurrentDirectory();
            }

            // Same layout as the DANFE destinatário path, but under "XmlDestinatario", so XML
            // files and PDFs stay in separate trees per CNPJ.
            serverPath = Path.Combine(serverPath, "XmlDestinatario");

            if (!Directory.Exists(serverPath))
            {
                Directory.CreateDirectory(serverPath);
            }

            serverPath = Path.Combine(serverPath, cnpj);

            if (!Directory.Exists(serverPath))
            {
                Directory.CreateDirectory(serverPath);
            }

            return serverPath;
        }
    }
}
