/*
 * Prints a project's release in a page tab, sending only the project id as a string parameter.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Release;
using PelnoDex.Web.Util;
using System.Collections.Generic;

namespace PelnoDex.Web.Relatorios.Operacoes.Release
{
    public static class ReleaseReportUtils
    {
        public static void PrintPedidoReleaseTab(System.Web.UI.Page page, string tabId, ReleaseVO release)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();

            parameters.Add("cProjeto", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(release.Projeto.Id) });


            // No RelatorioVO is passed; instead, the report is named by an embedded resource path
            // encrypted with EncryptUtils.Encrypt. The title uses the release id, while the only
            // parameter carries the project id.
            ReportUtils.PrintReportTab(page, tabId, "Release - " + release.Id.ToString(), null, parameters, false, false, null, EncryptUtils.Encrypt("PelnoDex.Resources.Resources.PelnoDex.Relatorios.Calsalio - ChangeLog.frx"), null);
        }
    }
}
