/*
 * Keeps product records in step with changes to a tax rule, and declares an argument class holding
 * a company, a state, a client and a product. AtualizarDataAlteracaoProdutos finds the packagings
 * that reference the rule, collects their distinct product ids, and stamps DataAlteracao on those
 * products with one bulk update.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Arguments.EFD;

using System;
using System.Linq;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Business.Cadastros.EFD
{
    public static class RegraTributariaBusiness
    {
        #region Members

        public static bool ExistsRegraTributaria(IEntityManager em, RegraTributariaVO regraTributaria)
        {
            return false;
        }

        /// <summary>
        /// Marks as changed now the products whose packagings use the tax rule.
        /// </summary>
        public static void AtualizarDataAlteracaoProdutos(IEntityManager em, RegraTributariaVO regraTributaria)
        {
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Only the packaging Id and Produto.Id are loaded, since nothing else is read from the
            // packagings.
            var embalagens = em.GetAll(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Produto.Id),
                DetachedCriteria.New(() => produtoEmbalagem.RegraTributaria.Id == regraTributaria.Id));

            // Several packagings of one product collapse to one id through Distinct, and the ids
            // are boxed to object to fill the object array passed to the In restriction.
            object[] produtoIds = embalagens.Cast<ProdutoEmbalagemVO>().Select(x => x.Produto.Id).Distinct().Cast<object>().ToArray();
            // When no packaging uses the rule, the method returns without running any update.
            if (produtoIds.Length == 0)
            {
                return;
            }

            // A single DateTime.Now value, in local time, is written to every matched product.
            ProdutoVO produto = new ProdutoVO { DataAlteracao = DateTime.Now };
            // Only DataAlteracao is listed in Set, so the update touches no other product column.
            UpdateCommand.Update(em, produto, true)
                .Set(() => produto.DataAlteracao)
                .Where(DetachedCriteria.New(() => RestrictionExtensions.In(produto.Id, produtoIds)))
                .Execute();
        }

        #endregion
    }

    public class RegraTributariaArgs
    {
        #region Properties

        public EmpresaVO Empresa { get; set; }

        public UnidadeFederativaVO UF { get; set; }

        public ClienteVO Cliente { get; set; }

        public ProdutoVO Produto { get; set; }

        #endregion
    }
}
