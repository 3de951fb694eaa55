using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.Boleto
{
    public static partial class ContasReceberBoletoReportUtils
    {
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

            DocumentoSituacaoVO documentoSituacaoAberto = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
            foreach (var boleto in boletos)
            {
                if (boleto.DocumentoParcelaReceber.Situacao.Id != documentoSituacaoAberto.Id)
                {
                    throw new Exception("Todos os boletos devem estar em aberto.");
                }
            }

            var relatorio = boletos.Select(b => b.Cedente == null ? null : b.Cedente.Relatorio).FirstOrDefault(r => r != null && r.Id != null);
            if (relatorio == null || !Repository.RelatoriosById.ContainsKey((double)relatorio.Id))
            {
                return null;
            }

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
