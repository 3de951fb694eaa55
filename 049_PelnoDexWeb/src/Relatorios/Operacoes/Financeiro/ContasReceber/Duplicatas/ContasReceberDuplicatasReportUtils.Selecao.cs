using System;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.Duplicatas
{
    public static partial class ContasReceberDuplicatasReportUtils
    {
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
