/*
 * Builds lists of member-access expressions over the price-formation entities, and builds a
 * history record from a price-formation object. Each list property creates a throwaway entity
 * instance, wraps one lambda per member in a call to ExpressionList.New and returns the resulting
 * collection. Callers therefore receive expression trees that describe member accesses, and
 * nothing is read from the entities here. Two lists name the same 77 members, one on
 * FormacaoPrecoVO and one on FormacaoPrecoVW, and a third names 36 FormacaoPrecoVO members that
 * end with the two equilibrium prices. GerarFormacaoPrecoHistorico does not use the lists: it
 * copies a FormacaoPrecoVO into a new FormacaoPrecoHistoricoVO and stamps it with the current time
 * and a user. The class has no fields, so its members can be called in any order with no setup.
 */
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Collections.Generic;
using System.Linq.Expressions;
using System;

namespace PelnoDex.Business.Cadastros.Produto
{
    /// <summary>
    /// Static and without fields, so it keeps nothing between calls. Each property getter creates
    /// its own entity instance on every access, so no instance is shared between two reads or two
    /// callers.
    /// </summary>
    public static class FormacaoPrecoBusiness
    {
        #region Methods

        #region Expression List

        /// <summary>
        /// Names 77 FormacaoPrecoVO members in alphabetical order, from
        /// AliquotaCofinsEntradaPercentual to UsuarioUltimaAlteracao.Id. The related objects
        /// ProdutoEmbalagem, ReajustePreco, TabelaPreco and UsuarioUltimaAlteracao are reached
        /// through their Id, so the list names each key and not the whole object. The list is
        /// written out by hand, so a property added to the entity is not included until another
        /// lambda is appended here.
        /// </summary>
        public static ICollection<Expression<Func<object>>> FormacaoPrecoExpressionList
        {
            // The body runs on every read. Each read creates a new FormacaoPrecoVO and calls
            // ExpressionList.New again, and C# builds a fresh tree for each of the 77 lambdas, so
            // the whole cost is paid each time the property is read.
            get
            {
                // The instance only gives the lambdas something to close over, and none of its
                // values are read in this getter, so a default-constructed object is enough.
                // Turning a lambda into an expression tree does not run it, so a chain such as
                // formacaoPreco.TabelaPreco.Id is only described while the tree is built, and a
                // null TabelaPreco on this object causes no error at that point.
                FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();

                // Each lambda returns object. In the expression tree, the access to any
                // value-typed member is therefore wrapped in a Convert node that boxes it, while a
                // reference-typed member is not wrapped, and code that walks these trees to find
                // the member has to look through that conversion.
                return ExpressionList.New(() => formacaoPreco.AliquotaCofinsEntradaPercentual,
                                          () => formacaoPreco.AliquotaCofinsEntradaValor,
                                          () => formacaoPreco.AliquotaCofinsSaidaPercentual,
                                          () => formacaoPreco.AliquotaCofinsSaidaValor,
                                          () => formacaoPreco.AliquotaCppSaidaPercentual,
                                          () => formacaoPreco.AliquotaCppSaidaValor,
                                          () => formacaoPreco.AliquotaCsllSaidaPercentual,
                                          () => formacaoPreco.AliquotaCsllSaidaValor,
                                          () => formacaoPreco.AliquotaIcmsEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsEntradaValor,
                                          () => formacaoPreco.AliquotaIcmsSaidaPercentual,
                                          () => formacaoPreco.AliquotaIcmsSaidaValor,
                                          () => formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStCreditoEntradaValor,
                                          () => formacaoPreco.AliquotaIcmsStEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStEntradaValor,
                                          () => formacaoPreco.AliquotaIcmsStSaidaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStSaidaValor,
                                          () => formacaoPreco.AliquotaImpostoRendaSaidaPercentual,
                                          () => formacaoPreco.AliquotaImpostoRendaSaidaValor,
                                          () => formacaoPreco.AliquotaIpiEntradaPercentual,
                                          () => formacaoPreco.AliquotaIpiEntradaValor,
                                          () => formacaoPreco.AliquotaIpiSaidaPercentual,
                                          () => formacaoPreco.AliquotaIpiSaidaValor,
                                          () => formacaoPreco.AliquotaPisEntradaPercentual,
                                          () => formacaoPreco.AliquotaPisEntradaValor,
                                          () => formacaoPreco.AliquotaPisSaidaPercentual,
                                          () => formacaoPreco.AliquotaPisSaidaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsEntradaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsEntradaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsSaidaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsSaidaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsStEntradaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsStSaidaValor,
                                          () => formacaoPreco.AliquotaSimplesSaidaPercentual,
                                          () => formacaoPreco.AliquotaSimplesSaidaValor,
                                          () => formacaoPreco.ComissaoSaidaPercentual,
                                          () => formacaoPreco.ComissaoSaidaValor,
                                          () => formacaoPreco.CustoFuncionalPercentual,
                                          () => formacaoPreco.CustoFuncionalValor,
                                          () => formacaoPreco.DataAlteracao,
                                          () => formacaoPreco.DataUltimaAlteracao,
                                          () => formacaoPreco.DescontoValorEntradaPercentual,
                                          () => formacaoPreco.DescontoValorEntradaValor,
                                          () => formacaoPreco.FreteFaturamentoEntradaValor,
                                          () => formacaoPreco.FreteValorEntradaPercentual,
                                          () => formacaoPreco.FreteValorEntradaValor,
                                          () => formacaoPreco.ImpostoRendaSaidaPercentual,
                                          () => formacaoPreco.ImpostoRendaSaidaValor,
                                          () => formacaoPreco.ImpostosFaturamentoEntradaValor,
                                          () => formacaoPreco.LucroAtacadoPercentual,
                                          () => formacaoPreco.LucroAtacadoValor,
                                          () => formacaoPreco.LucroPercentual,
                                          () => formacaoPreco.LucroValor,
                                          () => formacaoPreco.MarkUpPercentual,
                                          () => formacaoPreco.MvaEntradaPercentual,
                                          () => formacaoPreco.MvaEntradaValor,
                                          () => formacaoPreco.MvaSaidaPercentual,
                                          () => formacaoPreco.MvaSaidaValor,
                                          () => formacaoPreco.OutrasDespesasEntradaPercentual,
                                          () => formacaoPreco.OutrasDespesasEntradaValor,
                                          () => formacaoPreco.OutrosFaturamentoEntradaValor,
                                          () => formacaoPreco.PautaEntradaValor,
                                          () => formacaoPreco.PautaSaidaValor,
                                          () => formacaoPreco.PrecoAtacado,
                                          () => formacaoPreco.PrecoCompra,
                                          () => formacaoPreco.PrecoCusto,
                                          () => formacaoPreco.PrecoEquilibrio,
                                          () => formacaoPreco.PrecoEquilibrioFiscal,
                                          () => formacaoPreco.PrecoVenda,
                                          () => formacaoPreco.ProdutoEmbalagem.Id,
                                          () => formacaoPreco.QtdeMinimaPrecoAtacado,
                                          () => formacaoPreco.ReajustePreco.Id,
                                          () => formacaoPreco.TabelaPreco.Id,
                                          () => formacaoPreco.UsuarioUltimaAlteracao.Id);
            }
        }

        /// <summary>
        /// Names the same 77 members in the same order as FormacaoPrecoExpressionList, bound to
        /// FormacaoPrecoVW instead of FormacaoPrecoVO, so the two lists differ only in the
        /// declaring type inside the expressions. Nothing ties the two lists together: adding,
        /// removing or reordering a member in one leaves the other unchanged, so they stay aligned
        /// only if both are edited.
        /// </summary>
        public static ICollection<Expression<Func<object>>> FormacaoPrecoVWExpressionList
        {
            // Like the FormacaoPrecoVO list, this is rebuilt on every read, with a new instance
            // and new expression trees each time.
            get
            {
                // Used only as the target the lambdas close over. For the file to compile,
                // FormacaoPrecoVW must have an accessible parameterless constructor and expose
                // every member named below, including the four related objects that carry an Id.
                FormacaoPrecoVW formacaoPreco = new FormacaoPrecoVW();

                // The entries match the FormacaoPrecoVO list one for one. For example, the first
                // is AliquotaCofinsEntradaPercentual and the 73rd is ProdutoEmbalagem.Id in both,
                // so a given position names the same-named member in either list.
                return ExpressionList.New(() => formacaoPreco.AliquotaCofinsEntradaPercentual,
                                          () => formacaoPreco.AliquotaCofinsEntradaValor,
                                          () => formacaoPreco.AliquotaCofinsSaidaPercentual,
                                          () => formacaoPreco.AliquotaCofinsSaidaValor,
                                          () => formacaoPreco.AliquotaCppSaidaPercentual,
                                          () => formacaoPreco.AliquotaCppSaidaValor,
                                          () => formacaoPreco.AliquotaCsllSaidaPercentual,
                                          () => formacaoPreco.AliquotaCsllSaidaValor,
                                          () => formacaoPreco.AliquotaIcmsEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsEntradaValor,
                                          () => formacaoPreco.AliquotaIcmsSaidaPercentual,
                                          () => formacaoPreco.AliquotaIcmsSaidaValor,
                                          () => formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStCreditoEntradaValor,
                                          () => formacaoPreco.AliquotaIcmsStEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStEntradaValor,
                                          () => formacaoPreco.AliquotaIcmsStSaidaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStSaidaValor,
                                          () => formacaoPreco.AliquotaImpostoRendaSaidaPercentual,
                                          () => formacaoPreco.AliquotaImpostoRendaSaidaValor,
                                          () => formacaoPreco.AliquotaIpiEntradaPercentual,
                                          () => formacaoPreco.AliquotaIpiEntradaValor,
                                          () => formacaoPreco.AliquotaIpiSaidaPercentual,
                                          () => formacaoPreco.AliquotaIpiSaidaValor,
                                          () => formacaoPreco.AliquotaPisEntradaPercentual,
                                          () => formacaoPreco.AliquotaPisEntradaValor,
                                          () => formacaoPreco.AliquotaPisSaidaPercentual,
                                          () => formacaoPreco.AliquotaPisSaidaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsEntradaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsEntradaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsSaidaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsSaidaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsStEntradaValor,
                                          () => formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsStSaidaValor,
                                          () => formacaoPreco.AliquotaSimplesSaidaPercentual,
                                          () => formacaoPreco.AliquotaSimplesSaidaValor,
                                          () => formacaoPreco.ComissaoSaidaPercentual,
                                          () => formacaoPreco.ComissaoSaidaValor,
                                          () => formacaoPreco.CustoFuncionalPercentual,
                                          () => formacaoPreco.CustoFuncionalValor,
                                          () => formacaoPreco.DataAlteracao,
                                          () => formacaoPreco.DataUltimaAlteracao,
                                          () => formacaoPreco.DescontoValorEntradaPercentual,
                                          () => formacaoPreco.DescontoValorEntradaValor,
                                          () => formacaoPreco.FreteFaturamentoEntradaValor,
                                          () => formacaoPreco.FreteValorEntradaPercentual,
                                          () => formacaoPreco.FreteValorEntradaValor,
                                          () => formacaoPreco.ImpostoRendaSaidaPercentual,
                                          () => formacaoPreco.ImpostoRendaSaidaValor,
                                          () => formacaoPreco.ImpostosFaturamentoEntradaValor,
                                          () => formacaoPreco.LucroAtacadoPercentual,
                                          () => formacaoPreco.LucroAtacadoValor,
                                          () => formacaoPreco.LucroPercentual,
                                          () => formacaoPreco.LucroValor,
                                          () => formacaoPreco.MarkUpPercentual,
                                          () => formacaoPreco.MvaEntradaPercentual,
                                          () => formacaoPreco.MvaEntradaValor,
                                          () => formacaoPreco.MvaSaidaPercentual,
                                          () => formacaoPreco.MvaSaidaValor,
                                          () => formacaoPreco.OutrasDespesasEntradaPercentual,
                                          () => formacaoPreco.OutrasDespesasEntradaValor,
                                          () => formacaoPreco.OutrosFaturamentoEntradaValor,
                                          () => formacaoPreco.PautaEntradaValor,
                                          () => formacaoPreco.PautaSaidaValor,
                                          () => formacaoPreco.PrecoAtacado,
                                          () => formacaoPreco.PrecoCompra,
                                          () => formacaoPreco.PrecoCusto,
                                          () => formacaoPreco.PrecoEquilibrio,
                                          () => formacaoPreco.PrecoEquilibrioFiscal,
                                          () => formacaoPreco.PrecoVenda,
                                          () => formacaoPreco.ProdutoEmbalagem.Id,
                                          () => formacaoPreco.QtdeMinimaPrecoAtacado,
                                          () => formacaoPreco.ReajustePreco.Id,
                                          () => formacaoPreco.TabelaPreco.Id,
                                          () => formacaoPreco.UsuarioUltimaAlteracao.Id);
            }
        }

        /// <summary>
        /// A narrower list of 36 FormacaoPrecoVO members that is not alphabetical. PrecoCompra
        /// comes first, then thirteen members with Entrada in their names, then fifteen with Saida,
        /// then CustoFuncionalPercentual, ComissaoSaidaPercentual and LucroPercentual, then
        /// FreteValorEntradaValor and OutrasDespesasEntradaValor, and last PrecoEquilibrio and
        /// PrecoEquilibrioFiscal.
        /// </summary>
        public static ICollection<Expression<Func<object>>> FormacaoPrecoEquilibrioExpressionList
        {
            // Also rebuilt on every read, with its own new FormacaoPrecoVO and a new set of
            // expression trees.
            get
            {
                FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();

                // Only Ipi, Pis and Cofins appear as both Percentual and Valor, on each side.
                // Icms, the Icms and IcmsSt reductions, IcmsSt, IcmsStCredito, Mva, Csll and Cpp
                // appear only as Percentual, and the pauta members only as Valor. The income-tax
                // member used is ImpostoRendaSaidaPercentual, not the Aliquota-prefixed pair.
                // PrecoVenda, PrecoCusto, MarkUpPercentual, the dates and the Id members of the
                // full list are not included.
                return ExpressionList.New(() => formacaoPreco.PrecoCompra,
                                          () => formacaoPreco.AliquotaIcmsEntradaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsEntradaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStEntradaPercentual,
                                          () => formacaoPreco.MvaEntradaPercentual,
                                          () => formacaoPreco.PautaEntradaValor,
                                          () => formacaoPreco.AliquotaIpiEntradaPercentual,
                                          () => formacaoPreco.AliquotaIpiEntradaValor,
                                          () => formacaoPreco.AliquotaPisEntradaPercentual,
                                          () => formacaoPreco.AliquotaPisEntradaValor,
                                          () => formacaoPreco.AliquotaCofinsEntradaPercentual,
                                          () => formacaoPreco.AliquotaCofinsEntradaValor,
                                          () => formacaoPreco.ImpostoRendaSaidaPercentual,
                                          () => formacaoPreco.AliquotaCsllSaidaPercentual,
                                          () => formacaoPreco.AliquotaCppSaidaPercentual,
                                          () => formacaoPreco.AliquotaIcmsSaidaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsSaidaPercentual,
                                          () => formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual,
                                          () => formacaoPreco.AliquotaIcmsStSaidaPercentual,
                                          () => formacaoPreco.MvaSaidaPercentual,
                                          () => formacaoPreco.PautaSaidaValor,
                                          () => formacaoPreco.AliquotaIpiSaidaPercentual,
                                          () => formacaoPreco.AliquotaIpiSaidaValor,
                                          () => formacaoPreco.AliquotaPisSaidaPercentual,
                                          () => formacaoPreco.AliquotaPisSaidaValor,
                                          () => formacaoPreco.AliquotaCofinsSaidaPercentual,
                                          () => formacaoPreco.AliquotaCofinsSaidaValor,
                                          () => formacaoPreco.CustoFuncionalPercentual,
                                          () => formacaoPreco.ComissaoSaidaPercentual,
                                          () => formacaoPreco.LucroPercentual,
                                          () => formacaoPreco.FreteValorEntradaValor,
                                          () => formacaoPreco.OutrasDespesasEntradaValor,
                                          () => formacaoPreco.PrecoEquilibrio,
                                          () => formacaoPreco.PrecoEquilibrioFiscal);
            }
        }

        #endregion Expression List

        /// <summary>
        /// Método responsável por gerar objeto FormacaoPrecoHistoricoVO
        /// </summary>
        /// <param name="usuario">Informações sobre o usuário.</param>
        /// <param name="formacaoPreco">Informações sobre formação de preço.</param>
        /// <returns>Retorna um objeto do tipo FormacaoPrecoHistoricoVO</returns>
        public static FormacaoPrecoHistoricoVO GerarFormacaoPrecoHistorico(UsuarioVO usuario, FormacaoPrecoVO formacaoPreco)
        {
            // A new history object is created on every call, so two calls with the same arguments
            // give two distinct records.
            FormacaoPrecoHistoricoVO formacaoPrecoHistorico = new FormacaoPrecoHistoricoVO();

            // ExtendParent runs before the two assignments below. DataHora and Usuario therefore
            // end up with the values set here even if ExtendParent also writes those properties,
            // and moving the call after them could let it overwrite them. This method does not
            // check formacaoPreco for null, so a null argument goes straight to ExtendParent.
            formacaoPrecoHistorico.ExtendParent(formacaoPreco);
            // The timestamp is taken when the method is called, as local machine time from
            // DateTime.Now, and is not copied from any date on formacaoPreco.
            formacaoPrecoHistorico.DataHora = DateTime.Now;
            // The user comes from the usuario argument, not from UsuarioUltimaAlteracao on
            // formacaoPreco, so the history holds whichever user the caller passes. A null usuario
            // is stored as null, with no check.
            formacaoPrecoHistorico.Usuario = usuario;

            // The object is only built and returned, and this method does not save it anywhere, so
            // storing the history is left to the caller.
            return formacaoPrecoHistorico;
        }

        #endregion Methods

    }
}
