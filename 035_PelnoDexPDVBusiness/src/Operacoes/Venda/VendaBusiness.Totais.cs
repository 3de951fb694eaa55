/*
 * Classifies a sale by its type, linked ids and delivery provider, and computes its totals from
 * item sums in the database plus the discount, surcharge, service and freight fields held on the
 * VendaVO. Many methods come in pairs: one overload opens and disposes its own PdvEntity entity
 * manager, and the other takes the caller's manager so several queries can share one connection.
 * The money methods build on each other: item sums feed GetValorTotalVenda and
 * GetPrecoTotalLiquidoItensComDescontoDinamico, while GetVendaTotaisResult gathers everything into
 * one rounded result. The item listing methods return rows ordered by Id.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Domain.Constants;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        #region #MÉTODOS
        
        /// <summary>
        /// True only when the type is PreVenda or Delivery and a PreVendaId is also set; a null
        /// sale gives false.
        /// </summary>
        public static bool IsPreVenda(VendaVO venda)
        {
            if (venda == null) return false;
            // Busca a venda da pre-venda também. A instalação é para restaurantes e o cliente temporariamente está operando no delivery.
            return venda.Tipo.In(VendaTipoEnum.PreVenda, VendaTipoEnum.Delivery) && venda.PreVendaId.HasValue;
        }

        /// <summary>
        /// Verifica se é atendimento gourmet
        /// </summary>
        public static bool IsAtendimentoGourmet(VendaVO venda)
        {
            // All four conditions must hold, so a gourmet sale missing either the pre-sale id or
            // the comanda id is not treated as gourmet.
            return venda != null &&
                   venda.Tipo == VendaTipoEnum.AtendimentoGourmet &&
                   venda.PreVendaId.HasValue && 
                   venda.ComandaId.HasValue;
        }

        /// <summary>
        /// Verifica se é atendimento gourmet delivery
        /// </summary>
        public static bool IsAtendimentoGourmetDelivery(VendaVO venda)
        {
            // A null sale, or an Id that is null, zero or negative, returns false before any
            // connection is opened.
            if ((venda?.Id ?? 0) <= 0) return false; 
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return IsAtendimentoGourmetDelivery(em, venda);
            }
        }
        public static bool IsAtendimentoGourmetDelivery(IEntityManager em, VendaVO venda)
        {
            // The && short-circuits, so ComandaId.Value is read only after IsAtendimentoGourmet
            // has confirmed ComandaId.HasValue.
            return IsAtendimentoGourmet(venda) && ComandaBusiness.IsEntrega(em, venda.ComandaId.Value);
        }

        /// <summary>
        /// Verifica se é pré venda gerada pelo Store
        /// </summary>
        public static bool IsPreVendaGerada(VendaVO venda)
        {
            // Only the PreVendaWeb type counts; other pre-sale types, including PreVenda, return
            // false.
            return venda != null && venda.Tipo == VendaTipoEnum.PreVendaWeb;
        }

        public static bool IsVendaDelivery(VendaVO venda)
        {
            // A Delivery-type sale with a null or empty DeliveryPedidoId is not counted as a
            // delivery sale.
            return venda != null && venda.Tipo == VendaTipoEnum.Delivery && !string.IsNullOrEmpty(venda.DeliveryPedidoId);
        }

        /// <summary>
        /// Venda originária do Zé Delivery
        /// </summary>
        public static bool IsVendaZeDelivery(VendaVO venda)
        {
            // The provider is compared only for sales that pass IsVendaDelivery, so a ZeDelivery
            // provider on a non-delivery sale still gives false.
            if (venda == null || !IsVendaDelivery(venda))
                return false;
            return venda.DeliveryProvider == DeliveryProvider.ZeDelivery;
        }

        /// <summary>
        /// Venda originária do VipCommerce
        /// </summary>
        public static bool IsVendaVipCommerce(VendaVO venda)
        {
            // Same gate as IsVendaZeDelivery, here for the VipCommerce provider.
            if (venda == null || !IsVendaDelivery(venda))
                return false;
            return venda.DeliveryProvider == DeliveryProvider.VipCommerce;
        }

        /// <summary>
        /// Verifica se a venda contém um ingresso no item
        /// </summary> 
        public static bool ContemAtendimentoMesaIngresso(IEntityManager em, VendaVO venda)
        {
            // Returns false without querying when there is no sale or it has no Id.
            if (venda?.Id == null) return false;

            VendaItemIngressoVW vendaItemIngresso = new VendaItemIngressoVW();

            // Selects only the Id column of this sale's rows in VendaItemIngressoVW, limited to
            // one row, so Any only has to test whether such a row exists.
            QueryCommand cmd = em
                .Query(vendaItemIngresso,
                            ExpressionList.New(() => vendaItemIngresso.Id),
                            DetachedCriteria.New(
                                () => vendaItemIngresso.VendaId == venda.Id
                            ),
                            skip: 0, max: 1 //Verifica apeanas se existe algum
                );

            return em.Any(cmd);
        }
        /// <summary>
        /// Verifica se venda contém ficha no nome do produto
        /// </summary>
        public static bool ContemVendaFicha(VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaFicha(em, venda);
            }
        }

        public static bool ContemVendaFicha(IEntityManager em, VendaVO venda)
        {
            // A sale without an Id cannot have stored items, so false is returned without a query.
            if (venda == null || !venda.Id.HasValue) return false;

            VendaItemVW vendaItemIngresso = new VendaItemVW();

            // The test is on items flagged IsComandaIndividual; Max(1) caps the query at one row,
            // because only existence matters.
            QueryCommand cmd = em.Query(vendaItemIngresso,
                    ExpressionList.New(() => vendaItemIngresso.Id),
                    DetachedCriteria.New(
                        () => vendaItemIngresso.Venda.Id == venda.Id,
                        () => vendaItemIngresso.IsComandaIndividual == true
                    )
                )
                .Max(1);
            return em.Any(cmd);
        }

        public static decimal GetPrecoTotalLiquidoItensComDescontoDinamico(VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPrecoTotalLiquidoItensComDescontoDinamico(em, venda);
            }
        }
        /// <summary>
        /// Net item sum minus the dynamic discount; for example, items netting 100 with a dynamic
        /// discount of 15 give 85.
        /// </summary>
        public static decimal GetPrecoTotalLiquidoItensComDescontoDinamico(IEntityManager em, VendaVO venda)
        {
            decimal precoTotalLiquidoItens = GetPrecoTotalLiquidoItens(em, venda);
            decimal descontoValorTotal = GetDescontoDinamicoValorTotal(em, venda);
            return precoTotalLiquidoItens - descontoValorTotal;
        }

        public static decimal GetPrecoTotalLiquidoItensComFrete(VendaVO venda)
        {
            // The sale must not be null: the item sum returns 0 for a null sale, but reading
            // FreteValor dereferences it.
            return GetPrecoTotalLiquidoItens(venda) + venda.FreteValor;
        }

        public static decimal GetPrecoTotalLiquidoItens(VendaVO venda)
        {
            if (venda?.Id == null) return 0;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPrecoTotalLiquidoItens(em, venda);
            }
        }
        public static decimal GetPrecoTotalLiquidoItens(IEntityManager em, VendaVO venda)
        {
            // Sums PrecoTotalLiquido over the item view rows of this sale; no query is made
            // without an Id.
            if (venda?.Id == null) return 0;
            VendaItemVW vendaItemVW = new VendaItemVW();
            return EntityUtils.GetSumValue<decimal>(em, vendaItemVW,
                        () => vendaItemVW.PrecoTotalLiquido,
                        DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));
        }

        /// <summary>
        /// Gross counterpart of GetPrecoTotalLiquidoItens: it sums PrecoTotal over the same rows.
        /// </summary>
        public static decimal GetValorTotalBruto(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null) return 0;
            VendaItemVW vendaItemVW = new VendaItemVW();
            return EntityUtils.GetSumValue<decimal>(em, vendaItemVW,
                        () => vendaItemVW.PrecoTotal,
                        DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));
        }

        /// <summary>
        /// Levando em consideração apenas os itens que possuem preco promocional ativo,
        /// pela view de venda item, no metodo "GetAcrescimoValorTotalItens" está sendo regato os valores maiores que o preço promocional, 
        /// (PrecoTotalNaoPromocional > PrecoTotal) alterado o SP elretec.SP_VENDA_ITEM_RESUMO_POR_VENDA para subtrair o precoTotal do precoTotalNaoPromocional
        /// E então calculamos a diferença entre todos os itens
        /// </summary>
        public static decimal GetAcrescimoValorPrecoNaoPromocional(VendaVO venda)
        {
            // Returns 0 for a sale without an Id, before opening a connection.
            if (venda?.Id == null) return 0m;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                VendaItemVW vendaItemVW = new VendaItemVW();
                // Two separate sums over all the sale's items, with no promotion filter; items
                // whose two prices are equal add nothing to the difference.
                var precoNaoPromocional = EntityUtils.GetSumValue<decimal>(em, vendaItemVW,
                    () => vendaItemVW.PrecoTotalNaoPromocional,
                    DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));

                var precoVenda = EntityUtils.GetSumValue<decimal>(em, vendaItemVW,
                    () => vendaItemVW.PrecoTotal,
                    DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));

                // For example, non-promotional totals of 120 against charged totals of 100 give
                // 20.
                return precoNaoPromocional - precoVenda;
            }
        }

        public static decimal GetDescontoValorTotalItens(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null) return 0;
            VendaItemVW vendaItemVW = new VendaItemVW();
            return EntityUtils.GetSumValue<decimal>(em, vendaItemVW,
                        () => vendaItemVW.DescontoValor,
                        DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));
        }

        public static decimal GetAcrescimoValorTotalItens(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null) return 0;
            VendaItemVW vendaItemVW = new VendaItemVW();
            return EntityUtils.GetSumValue<decimal>(em, vendaItemVW,
                        () => vendaItemVW.AcrescimoValor,
                        DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));
        }

        public static bool ContemVendaItemComPrecoPromocional(IEntityManager em, VendaVO venda, out decimal descontoPrecoPromocionalTotal)
        {
            // The out value is assigned before the guard, so callers always get it, as 0 when
            // false comes from a missing sale.
            descontoPrecoPromocionalTotal = default;
            if (venda?.Id == null) return false;
            VendaItemVW vendaItem = new VendaItemVW();
            // Loads only the two price columns and only items with an active promotion, then sums
            // in memory.
            var itemPromocional = em
                .GetAllArray<VendaItemVW>(vendaItem,
                    ExpressionList.New(
                        () => vendaItem.PrecoTotal,
                        () => vendaItem.PrecoTotalNaoPromocional
                    ),
                    DetachedCriteria.New(
                        () => vendaItem.Venda.Id == venda.Id,
                        () => vendaItem.IsPromocaoAtiva == true
                    )
                );

            // For example, item A at 50 non-promotional and 40 charged, and item B at 30 and 30,
            // sum to 10, so the method returns true; no matching items sum to 0 and give false.
            descontoPrecoPromocionalTotal = itemPromocional.Sum(x => x.PrecoTotalNaoPromocional - x.PrecoTotal);
            return descontoPrecoPromocionalTotal > 0;
        }

        public static decimal GetValorTotalVendaBaseCalculoFrete(VendaVO venda)
        {
            // Items net of the dynamic discount, minus sale-level discounts, plus surcharges
            // including services; freight is not part of this base. Each call opens its own entity
            // manager.
            return GetPrecoTotalLiquidoItensComDescontoDinamico(venda) - GetDescontoValor(venda) + GetAcrescimoValor(venda);
        }

        public static decimal GetValorTotalVendaComDescontoAcrescimoFrete(VendaVO venda, decimal saquePagamentoValor = 0)
        {
            // A null sale or an Id of zero returns 0 without opening a connection.
            if ((venda?.Id ?? 0) == 0) return 0;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetValorTotalVendaComDescontoAcrescimoFrete(em, venda, saquePagamentoValor);
            }
        }

        public static decimal GetValorTotalVendaComDescontoAcrescimoFrete(IEntityManager em, VendaVO venda, decimal saquePagamentoValor = 0)
        {
            // Discount and surcharge include the payment-level amounts stored on the sale, and the
            // surcharge also includes service fees.
            decimal descontoValor = GetDescontoValor(venda);
            decimal acrescimoValor = GetAcrescimoValor(venda);
            decimal freteValor = GetFreteValor(venda);
            // For example, items 100, discount 10, surcharge 5, freight 8 and a cash-withdrawal
            // amount of 20 give 123; the withdrawal is added on top of the sale value.
            return GetValorTotalVenda(em, venda, descontoValor, acrescimoValor, freteValor) + saquePagamentoValor;
        }

        public static decimal GetValorTotalVenda(IEntityManager em, VendaVO venda, decimal descontoValor, decimal acrescimoValor, decimal freteValor)
        {
            // Only the item sum comes from the database; the three adjustments are taken as given,
            // so callers can pass amounts other than the stored ones.
            return GetPrecoTotalLiquidoItens(em, venda) - descontoValor + acrescimoValor + freteValor;
        }

        public static decimal GetAcrescimoValor(VendaVO venda)
        {
            // Uses the payment surcharge stored on the sale; the overload lets a caller substitute
            // another value.
            return GetAcrescimoValor(venda, venda.AcrescimoPagamentoValor);
        }

        public static decimal GetAcrescimoValor(VendaVO venda, decimal acrescimoPagamentoValor)
        {
            decimal servicosValor = GetServicosValor(venda);
            // Service fees count as surcharge, so GetValorTotalVenda adds waiter fee, cover charge
            // and delivery fee through this amount.
            return venda.AcrescimoValor + servicosValor + acrescimoPagamentoValor;
        }

        public static decimal GetDescontoValor(VendaVO venda)
        {
            return GetDescontoValor(venda, venda.DescontoPagamentoValor);
        }

        public static decimal GetDescontoValor(VendaVO venda, decimal descontosPagamentoValor)
        {
            // Includes the general wholesale-price discount, which
            // GetDescontoValorSemDinamicaDeDescontos leaves out.
            return venda.DescontoValor + venda.DescontoGeralPrecoAtacadoValor + descontosPagamentoValor;
        }

        public static decimal GetDescontoValorSemDinamicaDeDescontos(VendaVO venda)
        {
            return GetDescontoValorSemDinamicaDeDescontos(venda, venda.DescontoPagamentoValor);
        }

        public static decimal GetDescontoValorSemDinamicaDeDescontos(VendaVO venda, decimal descontosPagamentoValor)
        {
            // Only the sale discount plus the payment-level discount;
            // DescontoGeralPrecoAtacadoValor is excluded.
            return venda.DescontoValor + descontosPagamentoValor;
        }

        public static decimal GetServicosValor(VendaVO venda)
        {
            // Sum of TaxaGarcomValor, CouvertArtisticoValor and TaxaEntregaValor; the same sum is
            // built inline in GetVendaTotaisResult.
            return venda.TaxaGarcomValor + venda.CouvertArtisticoValor + venda.TaxaEntregaValor;
        }

        public static decimal GetFreteValor(VendaVO venda)
        {
            return venda.FreteValor;
        }

        public static VendaTotaisResult? GetVendaTotaisResult(VendaVO venda)
        {
            // Returns null rather than an empty result when the sale has no Id.
            if ((venda?.Id ?? 0) == 0) return null;
            VendaTotaisResult result = new VendaTotaisResult();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var descontoDinamicoValorTotal = GetDescontoDinamicoValorTotal(em, venda);

                // ValorTotal is the gross item sum; it is compared with the net product value
                // below to split the difference into discount or surcharge.
                result.ValorTotal = GetValorTotalBruto(em, venda);

                decimal valorTotalLiquidoProdutos = GetValorTotalLiquidoProdutos(em, venda);

                decimal acrescimoValorTotalItemDesconto = 0;
                // When gross exceeds net, the gap counts as discount; for example, gross 100 and
                // net 92 add 8 to the discount total.
                if (result.ValorTotal > valorTotalLiquidoProdutos)
                {
                    acrescimoValorTotalItemDesconto = result.ValorTotal - valorTotalLiquidoProdutos;
                }

                decimal descontoValorTotalItemAcrescimo = 0;
                // When net exceeds gross, the gap counts as surcharge instead; when both are
                // equal, neither amount is added.
                if (result.ValorTotal < valorTotalLiquidoProdutos)
                {
                    descontoValorTotalItemAcrescimo = valorTotalLiquidoProdutos - result.ValorTotal;
                }

                result.FreteValorTotal = venda.FreteValor;
                // The discount total adds the dynamic discount, the item gap, DescontoValor and
                // DescontoPagamentoValor, but not DescontoGeralPrecoAtacadoValor, unlike
                // GetDescontoValor.
                result.DescontoValorTotal = descontoDinamicoValorTotal + acrescimoValorTotalItemDesconto + venda.DescontoValor + venda.DescontoPagamentoValor;
                result.AcrescimoValorTotal = descontoValorTotalItemAcrescimo + venda.AcrescimoValor + venda.AcrescimoPagamentoValor;
                result.ServicosValorTotal = venda.TaxaGarcomValor + venda.CouvertArtisticoValor + venda.TaxaEntregaValor;
                // Amounts already paid are subtracted from the net: the ePharma subsidy, plus
                // gourmet billing for gourmet sales.
                result.PagamentosValorTotal = venda.EpharmaSubsidioValor;

                if (IsAtendimentoGourmet(venda))
                {
                    result.PagamentosValorTotal += AtendimentoGourmetBusiness.GetAtendimentoFaturamentoValorTotal(em, venda);
                }

                // For example, gross 100, freight 10, discount 12, surcharge 3, services 5 and
                // payments 20 give 86.00, rounded to two decimals.
                result.ValorTotalLiquido = (result.ValorTotal + result.FreteValorTotal - result.DescontoValorTotal + result.AcrescimoValorTotal + result.ServicosValorTotal - result.PagamentosValorTotal).Round(2);
                result.QuantidadeItensTotal = GetQuantidadeTotalItens(em, venda);
            }

            return result;
        }

        public static decimal GetVendaPagamentosAntecipadosValorTotal(VendaVO venda)
        {
            if ((venda?.Id ?? 0) == 0) return 0;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetVendaPagamentosAntecipadosValorTotal(em, venda);
            }
        }

        public static decimal GetVendaPagamentosAntecipadosValorTotal(IEntityManager em, VendaVO venda)
        {
            if ((venda?.Id ?? 0) == 0) return 0;

            // Starts from the ePharma subsidy and adds gourmet billing, matching how
            // GetVendaTotaisResult fills PagamentosValorTotal; the two should be changed together.
            decimal result = venda.EpharmaSubsidioValor;

            if (IsAtendimentoGourmet(venda))
            {
                result += AtendimentoGourmetBusiness.GetAtendimentoFaturamentoValorTotal(em, venda);
            }

            return result;
        }

        #endregion

        #region #ITENS DE VENDA

        /// <summary>
        /// Cancelled and service items are not filtered out here, unlike GetVendaItensPorVendaId.
        /// </summary>
        public static IList<VendaItemVW> GetVendaItens(VendaVO venda,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                VendaItemVW vendaItemVO = new VendaItemVW();
                // When no expressions are passed, a default set of columns is loaded (product,
                // EAN, description, quantity, price, discount, surcharge and price table); rows
                // come back ordered by Id.
                return em.GetAllArray<VendaItemVW>(
                    vendaItemVO,
                    OrderBy.New(
                        () => vendaItemVO.Id
                    ),
                    expressions ??
                    ExpressionList.New(
                        () => vendaItemVO.Produto.Id,
                        () => vendaItemVO.Ean,
                        () => vendaItemVO.Descricao,
                        () => vendaItemVO.Quantidade,
                        () => vendaItemVO.Preco,
                        () => vendaItemVO.DescontoValor,
                        () => vendaItemVO.AcrescimoValor,
                        () => vendaItemVO.TabelaPreco.Id
                    ),
                    DetachedCriteria.New(
                      () => vendaItemVO.Venda.Id == venda.Id
                    )
                );
            }
        }

        /// <summary>
        /// Reads VendaItemVO rows by a bare sale id rather than through the item view.
        /// </summary>
        public static IList<VendaItemVO> GetVendaItensPorVendaId(double vendaId,
            IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                VendaItemVO vendaItemVO = new VendaItemVO();
                // Keeps only the sale's items that are neither cancelled nor services.
                DetachedCriteria detached = DetachedCriteria.New(
                      () => vendaItemVO.Venda.Id == vendaId,
                      () => vendaItemVO.Cancelado == false,
                      () => vendaItemVO.IsServico == false
                  );

                // Uses the same default columns and Id ordering as GetVendaItens, applied with the
                // narrower filter above.
                return em.GetAllArray<VendaItemVO>(
                    vendaItemVO,
                    OrderBy.New(
                        () => vendaItemVO.Id
                    ),
                    expressions ??
                    ExpressionList.New(
                        () => vendaItemVO.Produto.Id,
                        () => vendaItemVO.Ean,
                        () => vendaItemVO.Descricao,
                        () => vendaItemVO.Quantidade,
                        () => vendaItemVO.Preco,
                        () => vendaItemVO.DescontoValor,
                        () => vendaItemVO.AcrescimoValor,
                        () => vendaItemVO.TabelaPreco.Id
                    ),
                    detached
                );
            }
        }

        #endregion
    }
}
