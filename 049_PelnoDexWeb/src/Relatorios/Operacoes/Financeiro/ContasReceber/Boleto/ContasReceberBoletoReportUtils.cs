/*
 * Validates receivable installments chosen for boleto printing. It either opens the bank-layout
 * print page in a tab or returns parameters for a cedente's own report. Both entry points load the
 * boletos through GetBoletosSelecionados and reject a boleto whose installment is not open.
 * OpenContasReceberBoletos also requires a Nosso Número and sends the keys encrypted in the query
 * string, while GetContasReceberBoletosParamentros sends them as JSON in a report parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Veltatec.Base.Utils;
using System.Web.UI;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.UI.Entity.Controls.Utils;


using FastReport;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Web.Util;
using PelnoDex.Web.Recursos;


using Veltatec.Serialization;
using Veltatec.Serialization.Serializers;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework;
using PelnoDex.Business.Enums;
using FastReport.Data;
using Veltatec.Data.SqlBuilder;
using System.Data.SqlClient;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.Boleto
{
    public static partial class ContasReceberBoletoReportUtils
    {
        /// <summary>
        /// The first failing boleto throws and nothing is opened; otherwise a tab keyed by the
        /// first boleto's client loads the print page.
        /// </summary>
        public static void OpenContasReceberBoletos(Page page, List<String> primaryKeyList, string tabId)
        {
            IList<BoletoParcelaReceberVW> boletoParcelaReceberList = GetBoletosSelecionados(primaryKeyList);
            
            // The open situation is fetched once, outside the loop, and compared by Id.
            DocumentoSituacaoVO documentoSituacaoAberto = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
            foreach (var boletoParcelaReceber in boletoParcelaReceberList)
            {
                if (boletoParcelaReceber.DocumentoParcelaReceber.Situacao.Id != documentoSituacaoAberto.Id)
                {
                    throw new Exception("Todos os boletos devem estar em aberto.");
                }

                // Verificar se o NN foi preenchido
                if (String.IsNullOrEmpty(boletoParcelaReceber.NossoNumero))
                {
                    throw new Exception("Todos os boletos devem conter o Nosso Número informado.");
                }
            }

            // A ";" is appended after each key; for example, "10" and "11" give "10;11;", and the
            // trailing separator is removed afterwards to leave "10;11".
            StringBuilder ids = new StringBuilder();
            foreach (var boletoParcelaReceber in boletoParcelaReceberList)
            {
                ids.Append(boletoParcelaReceber.PrimaryKey).Append(";");
            }

            // With an empty selection ids is empty, and Remove(-1, 1) throws
            // ArgumentOutOfRangeException.
            ids.Remove(ids.Length - 1, 1);

            // The joined keys pass through EncryptUtils.Encrypt and travel as the single Boletos
            // query value.
            var queryString = String.Format("?Boletos={0}", EncryptUtils.Encrypt(ids.ToString()));
            var url = ControlUtils.ResolveUrl(page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmLoadPrintBoleto.aspx", queryString);

            // Adds a tab to the parent frame's tabId under the id "Cliente" plus the first
            // boleto's client id, so boletos of other clients in the same selection open in that
            // one tab.
            ControlUtils.Call(ControlUtils.AddTab("parent." + tabId, "Cliente" + FormaterUtils.FormatString(boletoParcelaReceberList[0].DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id), "Impressão Boleto", url));
        }

        /// <summary>
        /// The boletos of the selected installments (a boleto's key is its installment's key), with
        /// the state of the installment, the Nosso Número, the client and the report of the
        /// cedente. An installment with no boleto stops the selection.
        /// </summary>
        private static IList<BoletoParcelaReceberVW> GetBoletosSelecionados(List<String> primaryKeyList)
        {
            var boletos = new List<BoletoParcelaReceberVW>();
            foreach (var primaryKey in primaryKeyList)
            {
                // A new entity per key serves both as the fetch template and as the source of the
                // key criteria; the variable is reassigned to the fetched result, or to null when
                // no boleto has that key.
                var boleto = new BoletoParcelaReceberVW();
                boleto = EntityUtils.GetEntityByCriteria(boleto,
                    ExpressionList.New(
                        () => boleto.NossoNumero,
                        () => boleto.DocumentoParcelaReceber.Situacao.Id,
                        () => boleto.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                        () => boleto.Cedente.Relatorio.Id),
                    DetachedCriteria.NewFromKeys(boleto, primaryKey));

                if (boleto == null)
                {
                    throw new Exception("Todas as parcelas selecionadas devem ser boletos.");
                }
                boletos.Add(boleto);
            }
            return boletos;
        }

        /// <summary>
        /// The report parameters of the selected boletos when their cedente prints them through
        /// a report of its own (the cedente's Relatorio, e.g. 62 carnê or 150 manual); null when
        /// the cedente has none, and the boletos are then printed by the bank's layout
        /// (OpenContasReceberBoletos). Every boleto must still be open.
        /// </summary>
        public static ContasReceberReportParamentros GetContasReceberBoletosParamentros(List<String> primaryKeyList)
        {
            IList<BoletoParcelaReceberVW> boletos = GetBoletosSelecionados(primaryKeyList);

            // This path checks only the open state; unlike OpenContasReceberBoletos, it does not
            // require a Nosso Número.
            DocumentoSituacaoVO documentoSituacaoAberto = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
            foreach (var boleto in boletos)
            {
                if (boleto.DocumentoParcelaReceber.Situacao.Id != documentoSituacaoAberto.Id)
                {
                    throw new Exception("Todos os boletos devem estar em aberto.");
                }
            }

            // Takes the report of the first boleto whose cedente has one with an Id; for example,
            // with cedente A having none and cedente B having report 62, the whole selection uses
            // 62.
            var relatorio = boletos.Select(b => b.Cedente == null ? null : b.Cedente.Relatorio).FirstOrDefault(r => r != null && r.Id != null);
            // The repository is keyed by double, hence the cast. A report Id missing from the
            // repository also yields null.
            if (relatorio == null || !Repository.RelatoriosById.ContainsKey((double)relatorio.Id))
            {
                return null;
            }

            // Every selected key goes into one JSON string, not only the keys of the cedente whose
            // report was chosen.
            String primaryKeys = new JsonSerializer().Serialize<List<String>>(primaryKeyList);
            var parameterList = new Dictionary<string, ParameterItem>();
            parameterList.Add("cDocumentoParcelaReceberPrimaryKeys", new ParameterItem() { Type = typeof(string).ToString(), Value = primaryKeys });

            return new ContasReceberReportParamentros()
            {
                ParameterList = parameterList,
                Relatorio = Repository.RelatoriosById[(double)relatorio.Id]
            };
        }
    }
}
