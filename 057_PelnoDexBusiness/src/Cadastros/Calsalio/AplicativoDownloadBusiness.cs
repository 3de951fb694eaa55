/*
 * Reads an application file from the web application's Aplicativos folder into a byte array, and
 * builds the download name from the record's title plus the stored file's extension.
 */
using System;
using System.Web;

using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;

using PelnoDex.Domain.Entities.Cadastro.Calsalio;

using System.IO;
using System.Linq.Expressions;

namespace PelnoDex.Business.Cadastros.Calsalio
{
    public static class AplicativoDownloadBusiness
    {
        #region Fields

        /// <summary>
        /// This folder sits under the application root and is prefixed with "~/" so that
        /// HttpServerUtility.MapPath in GetFile can resolve it.
        /// </summary>
        public const string APLICATIVOS_FOLDER = "Aplicativos";

        #endregion

        #region Methods

        public static Byte[] GetFile(HttpServerUtility server, AplicativoDownloadVO aplicativo)
        {
            using (FileStream stream = new FileStream(server.MapPath($"~/{APLICATIVOS_FOLDER}/{aplicativo.Path}"), FileMode.Open, FileAccess.Read))
            {
                // The buffer is sized from the stream length, so the whole file is loaded into a
                // single array.
                var file = new Byte[stream.Length];

                stream.Read(file, 0, file.Length);

                return file;
            }
        }

        public static string GetFileName(AplicativoDownloadVO aplicativo)
        {
            // Example: Titulo "Leitor" with Path "setup/leitor.exe" gives "Leitor.exe", because
            // Path.GetExtension keeps the leading dot.
            return $"{aplicativo.Titulo}{Path.GetExtension(aplicativo.Path)}";
        }

        #endregion
    }
}
