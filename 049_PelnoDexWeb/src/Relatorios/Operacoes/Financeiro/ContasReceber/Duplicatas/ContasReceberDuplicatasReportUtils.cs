/*
 * Checks that the selected receivable installments are open duplicates and returns the parameters
 * for duplicate report 149. GetDuplicatasSelecionados loads each key's duplicate and throws if one
 * is missing. The open check then throws on the first installment in another state, so only a
 * selection that passes every check yields parameters.
 */
using System;
using System.Collections.Generic;
using Veltatec.Serialization.Serializers;
using System.Data.SqlClient;
using Veltatec.Data.Framework;
using System.Web;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Core;
using Veltatec.Base.Utils;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Recursos;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.Duplicatas
{
    public static partial class ContasReceberDuplicatasReportUtils
    {
        public static ContasReceberReportParamentros GetContasReceberDuplicatasParamentros(List<String> primaryKeyList)
        {
            JsonSerializer serializer = new JsonSerializer();
            // Keys are serialized before validation, but the JSON is returned only after every
            // duplicate passes.
            String primaryKeys = serializer.Serialize<List<String>>(primaryKeyList);

            DocumentoSituacaoVO documentoSituacaoAberto = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
            IList<DuplicataParcelaReceberVW> duplicataList = GetDuplicatasSelecionados(primaryKeyList);
            foreach (var duplicata in duplicataList)
            {
                // The comparison is by situation Id, so only an installment whose situation
                // matches the fetched open situation passes.
                if (duplicata.DocumentoParcelaReceber.Situacao.Id != documentoSituacaoAberto.Id)
                {
                    throw new Exception("Todas as duplicatas devem estar em aberto.");
                }
            }
         
            Dictionary<string, ParameterItem> parameterList = new Dictionary<String, ParameterItem>();

            // This one parameter carries every selected key as the JSON string built above.
            parameterList.Add("cDocumentoParcelaReceberPrimaryKeys", new ParameterItem() { Type = typeof(string).ToString(), Value = primaryKeys });

            return new ContasReceberReportParamentros()
            {
                ParameterList = parameterList,
                Relatorio = Repository.RelatoriosById[149]
            };
        }

        /// <summary>
        /// The duplicates of the selected installments (a duplicate's key is its installment's
        /// key), with the state of the installment. An installment with no duplicate stops the
        /// selection.
        /// </summary>
        private static IList<DuplicataParcelaReceberVW> GetDuplicatasSelecionados(List<String> primaryKeyList)
        {
            var duplicatas = new List<DuplicataParcelaReceberVW>();
            foreach (var primaryKey in primaryKeyList)
            {
                var duplicata = new DuplicataParcelaReceberVW();
                // Only the installment's situation Id is requested. The result is null when no
                // duplicate has that key.
                duplicata = EntityUtils.GetEntityByCriteria(duplicata,
                    ExpressionList.New(() => duplicata.DocumentoParcelaReceber.Situacao.Id),
                    DetachedCriteria.NewFromKeys(duplicata, primaryKey));

                if (duplicata == null)
                {
                    throw new Exception("Todas as parcelas selecionadas devem ser duplicatas.");
                }
                duplicatas.Add(duplicata);
            }
            return duplicatas;
        }
    }
}
