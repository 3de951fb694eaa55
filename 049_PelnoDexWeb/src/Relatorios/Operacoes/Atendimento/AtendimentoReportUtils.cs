/*
 * Builds the parameters for two printouts of one atendimento and hands each to
 * ReportUtils.PrintReportTab, which opens the report in the page tab named by tabId. Both methods
 * identify the record to the report by company id and atendimento id, formatted as strings. They
 * differ only in the report looked up by fixed id, the tab title and one extra flag.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Util;
using System.Collections.Generic;
using System.Web.UI;

namespace PelnoDex.Web.Relatorios.Operacoes.Atendimento
{
    public static class AtendimentoReportUtils
    {
        public static void PrintAtendimentoTab(Page page, string tabId, AtendimentoVO atendimento)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(atendimento.Empresa.Id) });
            parameters.Add("cAtendimento", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(atendimento.Id) });
            // Only the atendimento print sets IsHideFormaPagamento, always to the literal string
            // "true"; the ordem de serviço print leaves it out.
            parameters.Add("IsHideFormaPagamento", new ParameterItem() { Type = typeof(string).ToString(), Value = "true" });

            RelatorioVO report = Repository.RelatoriosById[161]; // Impressão Atendimento
            // The title appends the raw Id.ToString(), so atendimento 42 yields "Impressão
            // Atendimento - 42".
            ReportUtils.PrintReportTab(page, tabId, "Impressão Atendimento - " + atendimento.Id.ToString(), report, parameters, true);
        }

        public static void PrintOrdemServicoAberturaTab(Page page, string tabId, AtendimentoVO atendimento)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(atendimento.Empresa.Id) });
            parameters.Add("cAtendimento", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(atendimento.Id) });

            RelatorioVO report = Repository.RelatoriosById[257]; // Impressão Ordem Serviço Abertura
            ReportUtils.PrintReportTab(page, tabId, "Impressão Ordem Serviço Abertura - " + atendimento.Id.ToString(), report, parameters, true);
        }
    }
}
