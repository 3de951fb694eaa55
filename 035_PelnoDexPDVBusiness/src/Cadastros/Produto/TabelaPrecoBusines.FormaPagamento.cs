using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.PDV.Business.Cadastros.Produto
{
    public static partial class TabelaPrecoBusines
    {
        /// <summary>
        /// Whether a price table tied to a payment form (PlanoId) exists, among the given tables
        /// when ids are given; the out values are the first such table and its payment form.
        /// </summary>
        public static bool ContemTabelaPrecoPorFormaPagamento(IEntityManager em, IList<double> ids, out TabelaPrecoVO tabelaPrecoOut, out FinanceiroFormaPagamentoVO formaPagamentoOut)
        {
            tabelaPrecoOut = null;
            formaPagamentoOut = null;

            var tabelaPreco = new TabelaPrecoVO();
            var tabelas = em.GetAllArray<TabelaPrecoVO>(tabelaPreco,
                ExpressionList.New<TabelaPrecoVO>(() => tabelaPreco.Id, () => tabelaPreco.Descricao, () => tabelaPreco.PlanoId),
                DetachedCriteria.New<TabelaPrecoVO>(() => tabelaPreco.PlanoId != null));

            tabelaPrecoOut = tabelas.FirstOrDefault(t => ids == null || ids.Contains(t.Id));
            if (tabelaPrecoOut == null)
            {
                return false;
            }

            var planoId = tabelaPrecoOut.PlanoId;
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            formaPagamentoOut = em.GetEntityByCriteria(formaPagamento, ExpressionList.New(() => formaPagamento.Descricao), DetachedCriteria.New(() => formaPagamento.Id == planoId));
            return true;
        }
    }
}
