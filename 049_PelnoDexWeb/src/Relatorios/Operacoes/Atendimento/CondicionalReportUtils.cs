/*
 * Opens two printouts in a page tab: one for a condicional and one for a future-delivery pickup
 * operation (RetirarOperacaoVO). Each method builds a dictionary of string-typed parameters from
 * the entity's company id and its own id. It then resolves the report definition and passes both
 * to ReportUtils.PrintReportTab, with true as the last argument.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.RetirarItem;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Util;
using System.Collections.Generic;
using System.Web.UI;

namespace PelnoDex.Web.Relatorios.Operacoes.Atendimento
{
    public static class CondicionalReportUtils
    {
        public static void PrintCondicionalSaidaTab(Page page, string tabId, CondicionalVO condicional)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(condicional.Empresa.Id) });
            parameters.Add("cCondicional", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(condicional.Id) });

            // The condicional report comes from CondicionalBusiness rather than from a fixed id in
            // Repository.RelatoriosById, unlike the retirada print below.
            RelatorioVO report = CondicionalBusiness.GetRelatorioCondicional();
            ReportUtils.PrintReportTab(page, tabId, "Condicional - " + condicional.Id.ToString(), report, parameters, true);
        }

        public static void PrintEntregaFuturaRetiradaTab(Page page, string tabId, RetirarOperacaoVO retirarOperacao)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(retirarOperacao.Empresa.Id) });
            // Both Empresa and the operation must be non-null here, since their Id members are
            // read before the report is resolved.
            parameters.Add("cRetirarOperacao", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(retirarOperacao.Id) });

            RelatorioVO report = Repository.RelatoriosById[188]; //Entrega Futura - Operação Retirada
            ReportUtils.PrintReportTab(page, tabId, "Entrega Futura - Operação Retirada - " + retirarOperacao.Id.ToString(), report, parameters, true);
        }
    }
}
