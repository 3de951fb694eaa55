/*
 * Loads a FastReport label template from an "Etiquetas" subfolder, points every data connection at
 * one connection string, and fills the company and user parameters. The overloads without a folder
 * resolve the web root and delegate. The dictionary overloads first run the basic load and then
 * apply extra parameters on top.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using FastReport;
using FastReport.Data;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Etiqueta;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;

namespace PelnoDex.Business.Utils
{
    public static class EtiquetaBusinessUtils
    {
        /// <summary>
        /// Same ".frx" value as ReportBusinessUtils.REPORT_EXTENSION.
        /// </summary>
        public const string ETIQUETA_EXTENSION = ".frx";
        public const string ETIQUETA_FOLDER = @"Etiquetas";

        public static Report LoadEtiqueta(
            EmpresaVO empresa,
            UsuarioVO usuario,
            EtiquetaVO relatorio,
            string connectionString = null)
        {
            // Resolves the web-app root folder. The overload below appends "/Etiquetas/"
            // and the label's Path to this folder.
            return LoadEtiqueta(
                HostingEnvironment.MapPath("~"),
                empresa,
                usuario,
                relatorio,
                connectionString);
        }

        /// <summary>
        /// Like the overload above, but also applies the extra parameters once the label is loaded.
        /// </summary>
        public static Report LoadEtiqueta(
            EmpresaVO empresa,
            UsuarioVO usuario,
            EtiquetaVO relatorio,
            Dictionary<string, object> parameters,
            string connectionString = null)
        {
            return LoadEtiqueta(
                HostingEnvironment.MapPath("~"),
                empresa,
                usuario,
                relatorio,
                parameters,
                connectionString);
        }

        public static Report LoadEtiqueta(
            string folder,
            EmpresaVO empresa,
            UsuarioVO usuario,
            EtiquetaVO relatorio,
            string connectionString = null)
        {
            // The path is built by plain concatenation. For example, folder "C:\site" with Path
            // "caixa.frx" gives "C:\site/Etiquetas/caixa.frx". The stream is read fully into the
            // report before it is closed.
            var fileStream = new FileStream(folder + @"/Etiquetas/" + relatorio.Path, FileMode.Open, FileAccess.Read);
            Report report = new Report();
            report.Load(fileStream);
            fileStream.Close();
            fileStream.Dispose();

            foreach (DataConnectionBase connection in report.Dictionary.Connections)
            {
                // An explicit connectionString wins; otherwise the current configuration's string
                // is used. Unlike ReportBusinessUtils, XML connections are overwritten too.
                connection.ConnectionString = connectionString ?? EntityManagerHelper.GetCurrentConfiguration().GetConnectionString();
            }

            // The Ids are passed through FormatInteger before being set, whereas
            // ReportBusinessUtils.LoadReport assigns the raw Ids.
            report.SetParameterValue("cEmpresa", FormaterUtils.FormatInteger(empresa.Id));
            report.SetParameterValue("cUsuario", FormaterUtils.FormatInteger(usuario.Id));

            return report;
        }

        public static Report LoadEtiqueta(
            string folder,
            EmpresaVO empresa,
            UsuarioVO usuario,
            EtiquetaVO relatorio,
            Dictionary<string, object> parameters,
            string connectionString = null)
        {
            Report report = LoadEtiqueta(folder, empresa, usuario, relatorio, connectionString);

            // Runs after cEmpresa and cUsuario are set, so a dictionary entry with either key
            // replaces the value set from the entity. A null dictionary throws here.
            foreach (var parameter in parameters)
            {
                report.SetParameterValue(parameter.Key, parameter.Value);
            }

            return report;
        }
    }
}
