/*
 * Prints the payment receipt, report 177, in a tab for a paid payable. Both methods send the
 * payment operation id under "Pagamento" and call ReportUtils.PrintReportTab with the same flags.
 * They differ only in where the operation comes from (the payment document itself, or an
 * installment's payment document) and in the tab title.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using System.Xml.Xsl;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Core;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Enums;
using FastReport;
using PelnoDex.Web.Util;
using Ext.Net;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using FastReport.Data;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasPagar
{
    public static class ContasPagarReportUtils
    {
        /// <summary>
        /// The title is "Pago - " plus the operation id; pagamento.Operacao must be loaded or
        /// building the parameter throws NullReferenceException.
        /// </summary>
        public static void PrintContasPagarReciboTab(Page page, string tabId, DocumentoPagamentoVO pagamento)
        {
            IDictionary<string, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();
            parameterList.Add("Pagamento", new ParameterItem()
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(pagamento.Operacao.Id)
            });

            var relatorio = Repository.RelatoriosById[177];

            ReportUtils.PrintReportTab(page, tabId, "Pago - " + pagamento.Operacao.Id, relatorio, parameterList, true, false);
        }

        /// <summary>
        /// Reaches the same operation through the installment's DocumentoPagamento, so an
        /// installment with no DocumentoPagamento fails with NullReferenceException. The title is
        /// "Recibo - ".
        /// </summary>
        public static void PrintContasPagarReciboUnicoTab(Page page, string tabId, DocumentoParcelaPagarVW documentoParcelaPagar)
        {
            #region Parametros

            IDictionary<string, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();

            parameterList.Add("Pagamento", new ParameterItem()
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(documentoParcelaPagar.DocumentoPagamento.Operacao.Id)
            });
            
            #endregion

            // This is the same report as PrintContasPagarReciboTab, and it receives only the
            // operation id, not the installment.
            var relatorio = Repository.RelatoriosById[177];

            ReportUtils.PrintReportTab(page, tabId, "Recibo - " + documentoParcelaPagar.DocumentoPagamento.Operacao.Id, relatorio, parameterList, true, false);
        }
    }
}
