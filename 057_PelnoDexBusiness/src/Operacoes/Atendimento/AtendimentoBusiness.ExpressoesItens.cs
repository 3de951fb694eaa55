/*
 * Builds the member-path lists (expression trees over value objects) that tell the entity manager
 * which columns to load for attendance items, billing entries, installments, service items,
 * product lookups and attendance totals. It also provides price and discount arithmetic helpers
 * and loaders for an attendance's valid product and service items. Several of the lists are built
 * once and kept in static fields of the partial class, while the others are rebuilt on each get.
 * The loaders without an entity manager open one, pass it to the overload that takes a manager,
 * and dispose it when that call returns.
 */
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business;
using Veltatec.NFe.Client;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        #region Expression

        /// <summary>
        /// Projection for loading attendance items. It covers the parent attendance and its seller,
        /// the packaging and product data, prices, quantities, discount, surcharge, other-expense
        /// and IPI values, delivery data and the item's own seller. Unlike the cached lists below,
        /// a new collection is built on every get.
        /// </summary>
        public static ICollection<Expression<Func<object>>> AtedimentoItemExpressionList
        {
            get
            {
                // A throwaway instance that serves only as the typed root for the lambdas. The
                // lambdas are kept as expression trees and are not invoked here, so its null
                // navigation properties are never dereferenced by this code.
                AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
                // Nested paths such as Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao reach
                // through several related entities from a single item.
                return ExpressionList.New(() => atendimentoItem.Atendimento.Id
                    , () => atendimentoItem.Atendimento.Empresa.Id
                    , () => atendimentoItem.Atendimento.Vendedor.Id
                    , () => atendimentoItem.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao
                    , () => atendimentoItem.Atendimento.Vendedor.PessoaFisica.Pessoa.ApelidoFantasia

                    , () => atendimentoItem.ProdutoEmbalagem.Id
                    , () => atendimentoItem.ProdutoEmbalagem.Ean
                    , () => atendimentoItem.ProdutoEmbalagem.Produto.Descricao
                    , () => atendimentoItem.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual
                    , () => atendimentoItem.ProdutoEmbalagem.Descricao
                    , () => atendimentoItem.ProdutoEmbalagem.GradeColuna.Grade.Id
                    , () => atendimentoItem.Descricao
                    , () => atendimentoItem.Ean
                    , () => atendimentoItem.Estado
                    , () => atendimentoItem.DataInclusao
                    , () => atendimentoItem.PrecoCompra
                    , () => atendimentoItem.PrecoCusto
                    , () => atendimentoItem.PrecoVenda
                    , () => atendimentoItem.PrecoAtacado
                    , () => atendimentoItem.QtdeMinimaPrecoAtacado
                    , () => atendimentoItem.IdTabelaPreco
                    , () => atendimentoItem.Quantidade

                    , () => atendimentoItem.ValorUnitarioBruto
                    , () => atendimentoItem.ValorTotalBruto

                    , () => atendimentoItem.ServicoItem.Id
                    , () => atendimentoItem.ServicoItem.Descricao
                    , () => atendimentoItem.ServicoItem.Servico.Id
                    , () => atendimentoItem.ServicoItem.Servico.Descricao

                    , () => atendimentoItem.DescontoValor
                    , () => atendimentoItem.DescontoPercentual
                    , () => atendimentoItem.DescontoProdutoValor
                    , () => atendimentoItem.DescontoProdutoPercentual

                    , () => atendimentoItem.AcrescimoValor
                    , () => atendimentoItem.AcrescimoPercentual
                    , () => atendimentoItem.AcrescimoProdutoValor
                    , () => atendimentoItem.AcrescimoProdutoPercentual
                    , () => atendimentoItem.AcrescimoValorTotal

                    , () => atendimentoItem.OutrasDespesasValor
                    , () => atendimentoItem.OutrasDespesasPercentual
                    , () => atendimentoItem.OutrasDespesasProdutoValor
                    , () => atendimentoItem.OutrasDespesasProdutoPercentual
                    , () => atendimentoItem.OutrasDespesasValorTotal

                    , () => atendimentoItem.IpiValor
                    , () => atendimentoItem.IpiPercentual

                    , () => atendimentoItem.ValorTotalLiquido
                    , () => atendimentoItem.ValorUnitarioLiquido

                    , () => atendimentoItem.DataEntrega
                    , () => atendimentoItem.IsEntrega

                    , () => atendimentoItem.Vendedor.Id
                    , () => atendimentoItem.Vendedor.PessoaFisica.Pessoa.NomeRazao
                    , () => atendimentoItem.Vendedor.PessoaFisica.Pessoa.ApelidoFantasia
                    );
            }
        }

        /// <summary>
        /// Projection for billing entries of an attendance. It covers the payment form, amounts
        /// paid split by product and service, discount and surcharge, and card and check or bank
        /// fields.
        /// </summary>
        public static ICollection<Expression<Func<object>>> AtedimentoFaturamentoExpressionList
        {
            get
            {
                AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();
                // Lazy initialisation: the list is built only when the field is still null. Every
                // later get returns that same instance, and the VO created above is then unused.
                _atedimentoFaturamentoExpressionList = _atedimentoFaturamentoExpressionList ??
                ExpressionList.New(() => atendimentoFaturamento.Id
                    , () => atendimentoFaturamento.Atendimento.Id
                    , () => atendimentoFaturamento.Atendimento.Empresa.Id
                    , () => atendimentoFaturamento.FormaPagamento.Id
                    , () => atendimentoFaturamento.QtdParcelas
                    , () => atendimentoFaturamento.ValorFatura
                    , () => atendimentoFaturamento.ValorPago
                    , () => atendimentoFaturamento.ValorPagoProduto
                    , () => atendimentoFaturamento.ValorPagoServico
                    , () => atendimentoFaturamento.AcrescimoPercentual
                    , () => atendimentoFaturamento.AcrescimoValor
                    , () => atendimentoFaturamento.DescontoPercentual
                    , () => atendimentoFaturamento.DescontoValor
                    , () => atendimentoFaturamento.Tipo

                    , () => atendimentoFaturamento.IsConfirmado
                    , () => atendimentoFaturamento.IsGerado
                    , () => atendimentoFaturamento.IdOrigemPdv
                    , () => atendimentoFaturamento.NumeroAutorizacao
                    , () => atendimentoFaturamento.NumeroDoc
                    , () => atendimentoFaturamento.RedeCartao.Id
                    , () => atendimentoFaturamento.BandeiraCartao.Id
                    , () => atendimentoFaturamento.IsTEF
                    , () => atendimentoFaturamento.IsCredito

                    , () => atendimentoFaturamento.Banco.Id
                    , () => atendimentoFaturamento.Agencia
                    , () => atendimentoFaturamento.NumeroConta
                    , () => atendimentoFaturamento.Emitente
                    , () => atendimentoFaturamento.CpfCnpjEmitente
                    , () => atendimentoFaturamento.Fone
                    );
                // Returns the cached instance, not a copy.
                return _atedimentoFaturamentoExpressionList;
            }
        }

        /// <summary>
        /// Projection for installments of a billing entry, reaching the attendance and company
        /// through AtendimentoFaturamento. It is rebuilt on every get.
        /// </summary>
        public static ICollection<Expression<Func<object>>> AtedimentoFaturamentoParcelaExpressionList
        {
            get
            {
                AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();
                return ExpressionList.New(() => atendimentoFaturamentoParcela.Id
                    , () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id
                    , () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id
                    , () => atendimentoFaturamentoParcela.Emissao
                    , () => atendimentoFaturamentoParcela.Vencimento
                    , () => atendimentoFaturamentoParcela.Valor
                    , () => atendimentoFaturamentoParcela.Tipo
                    , () => atendimentoFaturamentoParcela.NumeroCheque
                    );
            }
        }

        /// <summary>
        /// Private projection over service items. It selects the service id, its maximum sale
        /// discount, and the gross, net, discount, surcharge and other-expense values plus
        /// quantity.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoServicoListExpressionList
        {
            get
            {
                ServicoItemVO servicoItemVO = new ServicoItemVO();
                // Cached on first access with the same null-coalescing pattern as the billing
                // list.
                atendimentoServicoListExpressionList = atendimentoServicoListExpressionList ??
                ExpressionList.New(() => servicoItemVO.Servico.Id
                    , () => servicoItemVO.Servico.DescontoMaximoNaVendaPercentual
                    , () => servicoItemVO.ValorTotalBruto
                    , () => servicoItemVO.ValorTotalLiquido
                    , () => servicoItemVO.DescontoProdutoValor
                    , () => servicoItemVO.AcrescimoValor
                    , () => servicoItemVO.AcrescimoProdutoValor
                    , () => servicoItemVO.OutrasDespesasValor
                    , () => servicoItemVO.OutrasDespesasProdutoValor
                    , () => servicoItemVO.Quantidade
                    , () => servicoItemVO.DescontoValor
                    );
                return atendimentoServicoListExpressionList;
            }
        }

        /// <summary>
        /// Private projection over product items that mirrors the service list, with the product id
        /// in place of the service id. It adds the price table id and the IPI percentage and value.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoProdutoItemListExpressionList
        {
            get
            {
                AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                // Built once and kept in its field; later gets return the stored collection.
                atendimentoProdutoItemListExpressionList = atendimentoProdutoItemListExpressionList ??
                ExpressionList.New(() => atendimentoItemVO.ProdutoEmbalagem.Produto.Id
                    , () => atendimentoItemVO.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual
                    , () => atendimentoItemVO.ValorTotalBruto
                    , () => atendimentoItemVO.ValorTotalLiquido
                    , () => atendimentoItemVO.DescontoProdutoValor
                    , () => atendimentoItemVO.AcrescimoValor
                    , () => atendimentoItemVO.AcrescimoProdutoValor
                    , () => atendimentoItemVO.OutrasDespesasValor
                    , () => atendimentoItemVO.OutrasDespesasProdutoValor
                    , () => atendimentoItemVO.Quantidade
                    , () => atendimentoItemVO.DescontoValor
                    , () => atendimentoItemVO.IdTabelaPreco
                    , () => atendimentoItemVO.IpiPercentual
                    , () => atendimentoItemVO.IpiValor
                    );
                return atendimentoProdutoItemListExpressionList;
            }
        }

        /// <summary>
        /// Small projection over the product query view: packaging id, EAN and description. It is
        /// typed as List because ExpressionList.NewList is used instead of New.
        /// </summary>
        public static List<Expression<Func<object>>> ProdutoEmbalagemDescricaoExpressionList
        {
            get
            {
                ProdutoConsultaVW produtoConsultaVW = new ProdutoConsultaVW();
                // Cached after the first get, so every caller shares one List instance.
                produtoEmbalagemDescricaoExpressionList = produtoEmbalagemDescricaoExpressionList ??
                ExpressionList.NewList(() => produtoConsultaVW.ProdutoEmbalagem.Id
                    , () => produtoConsultaVW.ProdutoEmbalagem.Ean
                    , () => produtoConsultaVW.ProdutoEmbalagem.Descricao
                );
                return produtoEmbalagemDescricaoExpressionList;
            }
        }

        /// <summary>
        /// Projection over the product query view for grid lookups. It covers packaging,
        /// equivalence and grid ids, brand, outgoing IPI rate, retail and wholesale prices, current
        /// stock, the wholesale minimum quantity and cOperacaoImagem.
        /// </summary>
        public static ICollection<Expression<Func<object>>> ProdutoConsultaGradeExpressionList
        {
            get
            {
                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                // Lazily built and stored in its static field on the first get.
                produtoConsultaGradeExpressionList = produtoConsultaGradeExpressionList ??
                ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id
                    , () => produtoConsulta.ProdutoEmbalagem.Descricao
                    , () => produtoConsulta.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual
                    , () => produtoConsulta.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id
                    , () => produtoConsulta.ProdutoEmbalagem.GradeColuna.Grade.Id
                    , () => produtoConsulta.ProdutoEmbalagem.Produto.Marca.Descricao
                    , () => produtoConsulta.ProdutoEmbalagem.RegraTributaria.AliquotaIpiSaida

                    , () => produtoConsulta.PrecoVenda
                    , () => produtoConsulta.PrecoAtacado
                    , () => produtoConsulta.EstoqueAtual
                    , () => produtoConsulta.QtdeMinimaPrecoAtacado
                    , () => produtoConsulta.cOperacaoImagem
                    );
                return produtoConsultaGradeExpressionList;
            }
        }

        /// <summary>
        /// Attendance totals grouped as gross, net, discount, surcharge and other expenses, each
        /// split into product and service parts, with final values and percentages. It is exposed
        /// as an array built by ExpressionList.NewArray.
        /// </summary>
        public static Expression<Func<object>>[] AtendimentoSalvarTotaisExpressionList
        {
            get
            {
                var atendimento = new AtendimentoVO();
                // The array is cached, so every caller receives the same array object.
                atendimentoSalvarTotaisExpressionList = atendimentoSalvarTotaisExpressionList ?? ExpressionList.NewArray(() => atendimento.ValorTotalBruto
                    , () => atendimento.ValorTotalBrutoProduto
                    , () => atendimento.ValorTotalBrutoServico

                    , () => atendimento.ValorTotalLiquido
                    , () => atendimento.ValorTotalLiquidoProduto
                    , () => atendimento.ValorTotalLiquidoServico

                    , () => atendimento.DescontoServicoValor
                    , () => atendimento.DescontoServicoValorFinal
                    , () => atendimento.DescontoProdutoValor
                    , () => atendimento.DescontoProdutoValorFinal
                    , () => atendimento.DescontoValor

                    , () => atendimento.AcrescimoServicoValor
                    , () => atendimento.AcrescimoServicoValorFinal
                    , () => atendimento.AcrescimoProdutoValor
                    , () => atendimento.AcrescimoProdutoValorFinal
                    , () => atendimento.AcrescimoValor

                    , () => atendimento.OutrasDespesasServicoValor
                    , () => atendimento.OutrasDespesasServicoValorFinal
                    , () => atendimento.OutrasDespesasProdutoValor
                    , () => atendimento.OutrasDespesasProdutoValorFinal
                    , () => atendimento.OutrasDespesasValor

                    , () => atendimento.DescontoServicoPercentual
                    , () => atendimento.DescontoProdutoPercentual
                    , () => atendimento.AcrescimoServicoPercentual
                    , () => atendimento.AcrescimoProdutoPercentual
                    , () => atendimento.OutrasDespesasServicoPercentual
                    , () => atendimento.OutrasDespesasProdutoPercentual);
                return atendimentoSalvarTotaisExpressionList;
            }
        }

        #endregion

        #region Métodos
        #region Descontos e Acréscimos

        /// <summary>
        /// Método utilizado em telas de Atendimento e em alterações no item
        /// </summary>
        public static decimal GetProdutoPrecoComDesconto(decimal preco, decimal descontoPerc)
        {
            // Both the discount value and this result are rounded to two decimals through
            // FormatNumber and converted back. The net price is therefore preco minus the
            // already-rounded discount, rounded again.
            return ConvertibleUtils.ToDecimal(FormaterUtils.FormatNumber(preco - GetProdutoDescontoValor(preco, descontoPerc), 2, 0, true));
        }

        /// <summary>
        /// Retorna o preço com desconto no decoruro do Total do item (Valor quantidade)
        /// </summary>
        public static decimal GetProdutoPrecoComDesconto(decimal preco, decimal descontoPerc, decimal quantidade)
        {
            // The unit discount is rounded before the subtraction, and the net unit price is
            // multiplied by quantidade before the final rounding. The total therefore follows the
            // rounded unit discount rather than a discount computed on the whole line value.
            return ConvertibleUtils.ToDecimal(FormaterUtils.FormatNumber((preco - GetProdutoDescontoValor(preco, descontoPerc)) * quantidade, 2, 0, true));
        }

        /// <summary>
        /// Discount amount for one unit. It is preco times the percentage converted by
        /// NumericUtils.ToDecimalPercent, formatted to two decimals and parsed back to decimal.
        /// </summary>
        public static decimal GetProdutoDescontoValor(decimal preco, decimal descontoPerc)
        {
            return ConvertibleUtils.ToDecimal(FormaterUtils.FormatNumber(preco * NumericUtils.ToDecimalPercent(descontoPerc), 2, 0, true));
        }

        /// <summary>
        /// Obtem o desconto percentual médio pelo preço com desconto e o valor do desconto do item
        /// </summary>
        public static decimal DescontoPercentual(decimal precoComDesconto, decimal descontoValor)
        {
            // The original price is rebuilt as precoComDesconto plus descontoValor. When that sum
            // is zero, returns 0 instead of dividing by zero.
            if (precoComDesconto + descontoValor == 0) return 0;
            // Example: precoComDesconto 2 and descontoValor 1 give 100 - 200/3 = 33.333..., which
            // the "0.00" format turns into 33.33 before conversion back to decimal.
            return ConvertibleUtils.ToDecimal((100.0M - precoComDesconto * 100.0M / (precoComDesconto + descontoValor)).ToString("0.00"));
        }

        /// <summary>
        /// Percentage that precoComDesconto is below precoSemDesconto. Unlike DescontoPercentual,
        /// it applies no rounding.
        /// </summary>
        public static decimal DescontoPercentualTotal(decimal precoSemDesconto, decimal precoComDesconto)
        {
            // A zero undiscounted price yields 0 instead of a division by zero.
            if (precoSemDesconto == 0) return 0;
            // Example: 150 without discount and 120 with discount give 100 - 12000/150 = 20.
            // Prices 3 and 2 give an unrounded 33.333...
            return 100.0M - precoComDesconto * 100.0M / (precoSemDesconto);
        }

        #endregion
        #region Itens do Atendimento

        /// <summary>
        /// Convenience overload that opens an entity manager for PelnoDexEntity and uses the
        /// caller's projection.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItems(AtendimentoVO atendimento, ICollection<Expression<Func<object>>> expressionList)
        {
            // The manager lives only for this call and is disposed by the using block after the
            // inner query returns.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetAtendimentoItems(em, atendimento, expressionList);
            }
        }

        /// <summary>
        /// Pega os itens de produtos
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItems(IEntityManager em, AtendimentoVO atendimento, ICollection<Expression<Func<object>>> expressionList)
        {
            // Serves as the query template and as the typed root for both the projection and the
            // criteria lambdas.
            AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
            // Loads the items of the given attendance whose state is Valido, matching both company
            // id and attendance id. The columns read are exactly those named in expressionList.
            return em.GetAllList(atendimentoItemVO, expressionList,
                Veltatec.Data.Utils.EntityUtils.GetCriteria(() => atendimentoItemVO.Atendimento.Empresa.Id == atendimento.Empresa.Id
                    , () => atendimentoItemVO.Atendimento.Id == atendimento.Id
                    , () => atendimentoItemVO.Estado == AtendimentoItemEstadoEnum.Valido));
        }

        /// <summary>
        /// Overload without a manager or projection. It creates and disposes its own manager and
        /// relies on the default item projection.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItems(AtendimentoVO atendimento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetAtendimentoItems(em, atendimento);
            }
        }

        /// <summary>
        /// Uses the projection returned by GetAtendimentoItemExpression, so callers get its column
        /// set rather than AtedimentoItemExpressionList.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItems(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetAtendimentoItems(em, atendimento, GetAtendimentoItemExpression());
        }

        /// <summary>
        /// Loads the service items of the attendance with the same company, attendance and
        /// Valido-state filter as the product items. The columns come from
        /// GetServicoItemExpression.
        /// </summary>
        public static IList<ServicoItemVO> GetServicoItems(IEntityManager em, AtendimentoVO atendimento)
        {
            // Template instance and lambda root for the query below.
            ServicoItemVO servicoItemVO = new ServicoItemVO();
            return em.GetAllList(servicoItemVO, GetServicoItemExpression(),
                EntityUtils.GetCriteria(() => servicoItemVO.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                    () => servicoItemVO.Atendimento.Id == atendimento.Id,
                    () => servicoItemVO.Estado == ServicoItemEstadoEnum.Valido));
        }

        /// <summary>
        /// Opens its own entity manager for a single call, delegates to the overload that takes
        /// one, and disposes it when done.
        /// </summary>
        public static IList<ServicoItemVO> GetServicoItems(AtendimentoVO atendimento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetServicoItems(em, atendimento);
            }
        }

        #endregion
        #endregion
    }
}
