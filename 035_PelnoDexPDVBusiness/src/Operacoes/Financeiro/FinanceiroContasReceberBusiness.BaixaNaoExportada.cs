using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;

namespace PelnoDex.PDV.Business.Operacoes.Financeiro
{
    public static partial class FinanceiroContasReceberBusiness
    {
        /// <summary>
        /// Whether a title was settled here and the settlement has not reached the back office yet
        /// (no IdGestor); only the customer's titles when one is given.
        /// </summary>
        public static Boolean ContemTituloBaixadoNaoExportado(IEntityManager em, double? clienteId)
        {
            FinanceiroContasReceberBaixaVO contasReceberBaixa = new FinanceiroContasReceberBaixaVO();
            DetachedCriteria criteria = DetachedCriteria.New(() => contasReceberBaixa.IdGestor == null);
            if (clienteId.HasValue)
            {
                criteria.Add(() => contasReceberBaixa.ClienteId == clienteId.Value);
            }

            return DataUtils.Any(em, em.Query(contasReceberBaixa, ExpressionList.New(() => contasReceberBaixa.Id), criteria, 0, 1));
        }
    }
}
