/*
 * Prints the credit authorization, report 145, in a tab, passing the authorization's company and
 * operation as cEmpresa and cOperacao. Unlike the other print helpers in these report utilities,
 * it passes false as the first flag of PrintReportTab.
 */
using System;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Core;
using FastReport;
using System.Web.UI;
using PelnoDex.Domain.Entities.Operacao.CentralCredito;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber
{
    public static class AutorizacaoCreditoReportUtils
    {
        public static void PrintAutorizacaoCreditoTab(Page page, string tabId, AutorizacaoCreditoVO autorizacao)
        {
            #region Parametros

            // Both values come through autorizacao.Operacao, which must be loaded together with
            // its Empresa.
            IDictionary<string, PelnoDex.Business.Reports.ParameterItem> parameterList = new Dictionary<String, PelnoDex.Business.Reports.ParameterItem>();
            parameterList.Add("cEmpresa", new PelnoDex.Business.Reports.ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(autorizacao.Operacao.Empresa.Id) });
            parameterList.Add("cOperacao", new PelnoDex.Business.Reports.ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(autorizacao.Operacao.Id) });
            

            #endregion

            var relatorio = Repository.RelatoriosById[145];

            // The tab is titled "Autorização - " plus the operation id.
            PelnoDex.Web.Util.ReportUtils.PrintReportTab(page, tabId, "Autorização - " + autorizacao.Operacao.Id, relatorio, parameterList, false, false);
        }
        
    }
}
