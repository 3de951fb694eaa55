/*
 * Prints the closing report of a cash-register session, report 164, in a tab titled "Impressão
 * Fechamento - " plus the session id. The register's company and the session id go as cEmpresa and
 * cRegistradoraAbertura to ReportUtils.PrintReportTab.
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
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using FastReport.Data;
using System.Net.Mail;
using System.Net.Mime;
using PelnoDex.Web.Recursos.Promocao;
using PelnoDex.Domain.Entities.Cadastro.Promocao;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro
{
    public static class FinanceiroReportUtils
    {
        public static void PrintEncerramentoTab(Page page, string tabId, RegistradoraAberturaVO registradoraAbertura)
        {
            IDictionary<string, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();
            // registradoraAbertura.Registradora and its Empresa must be loaded, or building this
            // parameter throws NullReferenceException.
            parameterList.Add("cEmpresa", new ParameterItem()
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(registradoraAbertura.Registradora.Empresa.Id)
            });

            parameterList.Add("cRegistradoraAbertura", new ParameterItem()
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(registradoraAbertura.Id)
            });

            // The indexer throws KeyNotFoundException if report 164 is not loaded in the
            // repository.
            var relatorio = Repository.RelatoriosById[164];

            ReportUtils.PrintReportTab(page, tabId, "Impressão Fechamento - " + registradoraAbertura.Id, relatorio, parameterList, true, false);
        }
    }
}
