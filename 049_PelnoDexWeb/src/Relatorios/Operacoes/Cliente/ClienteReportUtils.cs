/*
 * Opens a client's report in a tab. The client id goes under the parameter "cCliente" to report
 * 189 of Repository.RelatoriosById, and ReportUtils.PrintReportTab shows it titled "Cliente - "
 * plus the id.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using System.Xml.Xsl;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Core;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Enums;
using FastReport;
using PelnoDex.Web.Util;
using Ext.Net;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using FastReport.Data;


namespace PelnoDex.Web.Relatorios.Operacoes.Cliente
{
    public static class ClienteReportUtils
    {
        public static void PrintClienteTab(Page page, string tabId, ClienteVO cliente)
        {
            #region Parametros
            IDictionary<string, PelnoDex.Business.Reports.ParameterItem> parameterList = new Dictionary<String, PelnoDex.Business.Reports.ParameterItem>();
            // The id travels as a string-typed parameter holding the text from
            // FormaterUtils.FormatInteger.
            parameterList.Add("cCliente", new PelnoDex.Business.Reports.ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(cliente.Id) });
            #endregion

            // The indexer throws KeyNotFoundException if report 189 is not loaded in the
            // repository.
            var relatorio = Repository.RelatoriosById[189];

            PelnoDex.Web.Util.ReportUtils.PrintReportTab(page, tabId, "Cliente - " + cliente.Id, relatorio, parameterList, true, false);
        }
    }
}
