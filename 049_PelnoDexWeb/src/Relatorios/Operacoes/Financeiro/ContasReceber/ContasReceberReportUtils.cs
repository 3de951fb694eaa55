/*
 * Builds parameter sets for receivable reports without printing them. Each method returns a
 * ContasReceberReportParamentros that pairs the chosen report from Repository.RelatoriosById with
 * the parameters the caller passes on. The receipt variant loads the report file first, to learn
 * which key parameter the report declares.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using System.Xml.Xsl;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Core;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Enums;
using FastReport;
using PelnoDex.Web.Util;
using Ext.Net;
using System.Web.UI;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using FastReport.Data;
using Parameter = FastReport.Data.Parameter;


namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber
{
    /// <summary>
    /// Carrier returned by the ContasReceber report helpers; the keys of ParameterList are the
    /// parameter names sent to the Relatorio.
    /// </summary>
    public class ContasReceberReportParamentros
    {
        public Dictionary<string, ParameterItem> ParameterList { get; set; }
        public RelatorioVO Relatorio { get; set; }
    }

    public static class ContasReceberReportUtils
    {
        /// <summary>
        /// Report 176 is chosen when IsBaixaPessoasDiferentes is true, otherwise report 78. Both
        /// receive the receipt operation id as Recebimento and its company as cEmpresa.
        /// </summary>
        public static ContasReceberReportParamentros GetContasReceberRecebimentoPosBaixaParamentros(DocumentoRecebimentoVO recebimento, Boolean IsBaixaPessoasDiferentes)
        {
            ContasReceberReportParamentros reportParamentros = new ContasReceberReportParamentros();
            #region Parametros
            Dictionary<string, ParameterItem> parameterList = new Dictionary<String, ParameterItem>();
            parameterList.Add("Recebimento", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(recebimento.Operacao.Id) }); 
            parameterList.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(recebimento.Operacao.Empresa.Id) });
            reportParamentros.ParameterList = parameterList;
            #endregion
            if (IsBaixaPessoasDiferentes)
            {
                reportParamentros.Relatorio = Repository.RelatoriosById[176];
            }
            else {
                reportParamentros.Relatorio = Repository.RelatoriosById[78];
            }

            return reportParamentros;
        }

        public static ContasReceberReportParamentros GetContasReceberReciboParamentros(DocumentoParcelaReceberVO documentoParcelaReceber) {

            #region Relatorio
            PelnoDex.Domain.Entities.Sistema.Relatorio.RelatorioVO relatorio = Repository.RelatoriosById[175];
            // The report file is loaded here only to inspect the parameters it declares.
            FastReport.Report report = PelnoDex.Web.Util.ReportUtils.GetReportFile(relatorio);
            #endregion
            #region Parametros
            Dictionary<string, ParameterItem> parameterList = new Dictionary<String, ParameterItem>();
            // If report 175 declares cDocumentoParcelaReceber, it receives the installment id;
            // otherwise it receives the receipt operation id under Recebimento. For example,
            // installment 5 of receipt operation 40 sends 5 in the first case and 40 in the
            // second.
            Parameter parameter = report.Parameters.FindByName("cDocumentoParcelaReceber");
            if (parameter != null)
            {
                parameterList.Add("cDocumentoParcelaReceber", new ParameterItem()
                {
                    Type = typeof(string).ToString(),
                    Value = FormaterUtils.FormatInteger(documentoParcelaReceber.Id)
                });
            }
            else 
            {
                parameterList.Add("Recebimento", new ParameterItem()
                {
                    Type = typeof(string).ToString(),
                    Value = FormaterUtils.FormatInteger(documentoParcelaReceber.DocumentoRecebimento.Operacao.Id)
                });
            }
            // cEmpresa always reads DocumentoRecebimento.Operacao.Empresa, so the installment
            // needs a loaded receipt even when the report keys on the installment id.
            parameterList.Add("cEmpresa", new ParameterItem() {Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(documentoParcelaReceber.DocumentoRecebimento.Operacao.Empresa.Id)});
            #endregion

            return new ContasReceberReportParamentros()
            {
                ParameterList = parameterList,
                Relatorio = relatorio
            };
            
        }
    }
}
