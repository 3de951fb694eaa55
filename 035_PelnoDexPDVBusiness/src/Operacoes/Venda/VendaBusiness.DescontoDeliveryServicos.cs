/*
 * Reads, sets, clears and recalculates monetary and delivery fields on VendaVO records, and builds
 * installment lists from billing records or cheque arguments. Most operations come in pairs. One
 * overload takes an IEntityManager, changes the entity in memory and saves only the named
 * properties, without committing. The other creates its own entity manager for PdvEntity, begins a
 * transaction, calls the first, commits, and on any exception rolls back and rethrows. Callers
 * already inside a transaction should use the IEntityManager overloads so the writes join their
 * unit of work. Several setters skip the write when the new value is unchanged or not positive, so
 * only the Zerar methods can bring those fields back to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Util;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;


namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {


        /// <summary>
        /// Returns an empty array when no billing record is given. Otherwise it loads that record's
        /// installments through AtendimentoBusiness and converts them with
        /// GerarVendaPagamentoParcelas.
        /// </summary>
        private static IList<VendaPagamentoParcelaVO> GerarValidarVendaPagamentoParcelas(IEntityManager em, AtendimentoFaturamentoTempVO faturamento)
        {
            if (faturamento == null)
                return Array.Empty<VendaPagamentoParcelaVO>();

            var listAtendimentoFaturamentoParcelas = AtendimentoBusiness.GetAtendimentoFaturamentoParcelas(em, faturamento);

            var parcelas = GerarVendaPagamentoParcelas(listAtendimentoFaturamentoParcelas);

            // A billing record that is present but yields no installments is treated as an error
            // rather than an empty result, and the message names the record by DefaultText.
            if (parcelas.Count == 0)
            {
                throw new InvalidOperationException($"Faturamento '{faturamento.DefaultText}' não contém dados sobre o parcelamento.");
            }

            return parcelas;
        }

        /// <summary>
        /// Builds cheque installment rows from one of two sources. When atendimentoFaturamento is
        /// given, the per-installment fields come from its stored installments and the bank,
        /// account and holder fields from the billing record itself. Otherwise everything comes
        /// from pagamentoChequeArgs, which must then be non-null. In both branches every row shares
        /// the same bank, agency, account and holder data.
        /// </summary>
        private static IList<VendaPagamentoChequeParcelaVO> GerarVendaPagamentoChequeParcelas(IEntityManager em, PagamentoChequeBusinessArgs pagamentoChequeArgs, AtendimentoFaturamentoTempVO atendimentoFaturamento = null)
        {
            List<VendaPagamentoChequeParcelaVO> listItens = new List<VendaPagamentoChequeParcelaVO>();

            if (atendimentoFaturamento != null)
            {
                var listAtendimentoFaturamentoParcelas = AtendimentoBusiness.GetAtendimentoFaturamentoParcelas(em, atendimentoFaturamento);

                foreach (var faturamentoParcela in listAtendimentoFaturamentoParcelas)
                {
                    VendaPagamentoChequeParcelaVO item = new VendaPagamentoChequeParcelaVO();
                    item.Parcela = faturamentoParcela.Parcela;
                    item.NumeroCheque = faturamentoParcela.NumeroCheque;
                    item.Emissao = faturamentoParcela.Emissao;
                    item.Vencimento = faturamentoParcela.Vencimento;
                    item.Valor = faturamentoParcela.Valor;
                    item.Banco = atendimentoFaturamento.Banco;
                    item.Agencia = atendimentoFaturamento.Agencia;
                    item.NumeroConta = atendimentoFaturamento.NumeroConta;
                    // Holder document and phone are passed through OnlyNumericChars here and in
                    // the other branch, so both sources are stored in the same form.
                    item.TitularCpfCnpj = atendimentoFaturamento.TitularCpfCnpj.OnlyNumericChars();
                    item.TitularNome = atendimentoFaturamento.TitularNome;
                    item.TitularFone = atendimentoFaturamento.TitularFone.OnlyNumericChars();

                    listItens.Add(item);
                }
            }
            else
            {
                foreach (var parcela in pagamentoChequeArgs.PagamentoParcelas)
                {
                    VendaPagamentoChequeParcelaVO item = new VendaPagamentoChequeParcelaVO();
                    item.Parcela = parcela.Parcela;
                    // In this branch the cheque number is taken from the argument installment's
                    // Id.
                    item.NumeroCheque = parcela.Id;
                    item.Emissao = parcela.Emissao;
                    item.Vencimento = parcela.Vencimento;
                    item.Valor = parcela.Valor;
                    // Only a bank id is available from the arguments, so a FinanceiroBancoVO is
                    // produced from it with EntityUtils.NewLoaded instead of using a loaded bank
                    // object.
                    item.Banco = EntityUtils.NewLoaded<FinanceiroBancoVO>(pagamentoChequeArgs.BancoId);
                    item.Agencia = pagamentoChequeArgs.Agencia;
                    item.NumeroConta = pagamentoChequeArgs.NumeroConta;
                    item.TitularCpfCnpj = pagamentoChequeArgs.TitularCpfCnpj.OnlyNumericChars();
                    item.TitularNome = pagamentoChequeArgs.TitularNome;
                    item.TitularFone = pagamentoChequeArgs.TitularFone.OnlyNumericChars();

                    listItens.Add(item);
                }
            }

            return listItens;
        }

        /// <summary>
        /// Skips the save when all four fields are already zero. A single nonzero field, such as
        /// AcrescimoValor of 2, causes all four to be cleared and written.
        /// </summary>
        private static void ZerarDescontoOuAcrescimoVendaSeNecessario(IEntityManager em, VendaVO venda)
        {
            if (venda.DescontoValor != decimal.Zero ||
                venda.DescontoPagamentoValor != decimal.Zero ||
                venda.AcrescimoValor != decimal.Zero ||
                venda.AcrescimoPagamentoValor != decimal.Zero)
            {
                ZerarDescontoOuAcrescimoVenda(em, venda);
            }
        }

        /// <summary>
        /// Clears all four fields unconditionally and saves just those columns, leaving the
        /// record's other stored columns untouched. It does not commit, so the caller owns the
        /// transaction.
        /// </summary>
        public static void ZerarDescontoOuAcrescimoVenda(IEntityManager em, VendaVO venda)
        {
            venda.DescontoValor = decimal.Zero;
            venda.DescontoPagamentoValor = decimal.Zero;
            venda.AcrescimoValor = decimal.Zero;
            venda.AcrescimoPagamentoValor = decimal.Zero;

            em.Save(venda
                   ,() => venda.DescontoValor
                   ,() => venda.DescontoPagamentoValor
                   ,() => venda.AcrescimoValor
                   ,() => venda.AcrescimoPagamentoValor);
        }

        /// <summary>
        /// Does nothing for a null sale or one without Id, since there is no stored row to update.
        /// If the save fails, the in-memory venda still holds the zeros even though the rollback
        /// left the database unchanged.
        /// </summary>
        public static void ZerarDescontoOuAcrescimoVenda(VendaVO venda)
        {
            if (venda is null || !venda.Id.HasValue)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ZerarDescontoOuAcrescimoVenda(em, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets ValorTotal to zero in memory and writes only that column, within the caller's
        /// transaction.
        /// </summary>
        public static void ZerarSubTotal(IEntityManager em, VendaVO venda)
        {
            venda.ValorTotal = decimal.Zero;

            em.Save(venda
                   ,() => venda.ValorTotal);
        }
        
        /// <summary>
        /// Returns before opening an entity manager when ValorTotal is already zero. Unlike the
        /// other wrappers, it does not check venda.Id.
        /// </summary>
        public static void ZerarSubTotal(VendaVO venda)
        {
            if (venda is null || venda.ValorTotal == decimal.Zero)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ZerarSubTotal(em, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the sale's non-cancelled items that carry a positive rateio discount or surcharge.
        /// It clears their four rateio fields and recalculates item taxes from each item's own
        /// price total, discount and surcharge.
        /// </summary>
        public static void ZerarDescontoOuAcrescimoItemRateioVenda(IEntityManager em, VendaVO venda)
        {
            VendaItemVO vendaItemVO = new VendaItemVO();

            // The filter is DescontoValorRateioVenda > 0 OR AcrescimoValorRateioVenda > 0. Items
            // where both values are zero are not loaded, so any leftover percentage fields on them
            // are not touched.
            var disjunctionQuery = new Disjunction()
                .Add(new Conjunction()
                        .Add(() => vendaItemVO.DescontoValorRateioVenda > decimal.Zero))
                .Add(new Conjunction()
                        .Add(() => vendaItemVO.AcrescimoValorRateioVenda > decimal.Zero));

            DetachedCriteria query = DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id
                                                       ,() => vendaItemVO.Cancelado == false)
                                                     .Add(disjunctionQuery);

            // Only the columns listed by GetVendaItemImpostoExpressionList are selected, so the
            // loaded items carry just what that list provides to the tax calculation and the save
            // below.
            var queryResult = QueryCommand.Of(em, vendaItemVO)
                                          .Select(GetVendaItemImpostoExpressionList())
                                          .Where(query);

            var vendaItens = queryResult.ToArray<VendaItemVO>();

            foreach (VendaItemVO vendaItem in vendaItens)
            {
                vendaItem.AcrescimoPercentualRateioVenda = decimal.Zero;
                vendaItem.AcrescimoValorRateioVenda = decimal.Zero;
                vendaItem.DescontoPercentualRateioVenda = decimal.Zero;
                vendaItem.DescontoValorRateioVenda = decimal.Zero;

                // The rateio fields are zeroed in memory before this call, so the tax calculation
                // runs with them already cleared. The sale's Modelo is passed along with the
                // item's own values.
                CalcularGravarImpostosVendaItem(em, vendaItem, vendaItem.PrecoTotal, vendaItem.DescontoValor, vendaItem.AcrescimoValor, venda.Modelo);

                // The explicit save writes only the four rateio columns of the item.
                em.Save(vendaItem
                       ,() => vendaItem.AcrescimoPercentualRateioVenda
                       ,() => vendaItem.AcrescimoValorRateioVenda
                       ,() => vendaItem.DescontoPercentualRateioVenda
                       ,() => vendaItem.DescontoValorRateioVenda);
            }
        }

        /// <summary>
        /// Writes saque only when it is positive and differs from the stored value. For example,
        /// with a stored value of 50, a call with 0 returns early and 50 remains, so this method
        /// cannot clear a withdrawal.
        /// </summary>
        public static void AtribuirSaquePagamentoVenda(IEntityManager em, VendaVO venda, decimal saque)
        {
            if (venda.SaquePagamentoValor == saque || saque <= decimal.Zero)
                return;

            venda.SaquePagamentoValor = saque;

            em.Save(venda
                    ,() => venda.SaquePagamentoValor);
        }

        /// <summary>
        /// An empty deliveryPedidoId means there is nothing to check. Otherwise it looks up a sale
        /// in a valid state by the four delivery keys and throws only when a sale with a different
        /// Id already holds them.
        /// </summary>
        public static void ChecarSeExisteVendaComDelivery(IEntityManager em, VendaVO venda, string deliveryPedidoId, string deliveryIdePedido, DateTime? deliveryData, int? deliveryProvider)
        {
            if (string.IsNullOrEmpty(deliveryPedidoId))
                return;

            var vendaDuplicada = GetVendaComEstadoValidoPorDeliveryPedidoId(em, deliveryPedidoId, deliveryIdePedido, deliveryData, deliveryProvider);

            // Comparing Ids lets a sale be reassigned its own delivery order without error. A
            // venda without Id differs from any found sale that has one, so the check throws in
            // that case.
            if (vendaDuplicada is not null && vendaDuplicada.Id != venda.Id)
            {
                throw new InvalidOperationException(DeliveryBusiness.GetPedidoDeliveryEstaAssociadoVendaMsg(vendaDuplicada));
            }
        }

        /// <summary>
        /// Opens an entity manager without a transaction just for the lookup and returns whatever
        /// sale matches the accepted order's id, ide, date and provider. pedidoAceito must not be
        /// null.
        /// </summary>
        public static VendaVO GetVendaComEstadoValidoPorPedidoAceito(PedidoAceitoVO pedidoAceito)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetVendaComEstadoValidoPorDeliveryPedidoId(em, pedidoAceito.PedidoId, pedidoAceito.IdePedido, pedidoAceito.DataHora, pedidoAceito.Provider);
            }
        }

        /// <summary>
        /// Acts only on sales that have a DeliveryPedidoId. It clears DescontoValor, FreteValor and
        /// TaxaEntregaValor together in one transaction and leaves the payment discount and
        /// surcharge fields as they are.
        /// </summary>
        public static void ZerarDescontoTaxaFreteDelivery(VendaVO venda)
        {
            if (venda is null || string.IsNullOrEmpty(venda.DeliveryPedidoId))
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    venda.DescontoValor = decimal.Zero;
                    venda.FreteValor = decimal.Zero;
                    venda.TaxaEntregaValor= decimal.Zero;

                    em.Save(venda
                           ,() => venda.DescontoValor
                           ,() => venda.FreteValor
                           ,() => venda.TaxaEntregaValor);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Transactional wrapper. A null sale returns before any entity manager is created, while
        /// validation errors from the inner overload roll back and are rethrown.
        /// </summary>
        public static void AtribuirDelivery(VendaVO venda, string deliveryPedidoId, string deliveryIdePedido, DateTime? deliveryData, int? deliveryProvider, decimal freteValor, decimal taxaEntregaValor, bool isChecarSeExisteVenda)
        {
            if (venda is null)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AtribuirDelivery(em, venda, deliveryPedidoId, deliveryIdePedido, deliveryData, deliveryProvider, freteValor, taxaEntregaValor, isChecarSeExisteVenda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike the guarded setters, this method overwrites all six delivery fields as given,
        /// including nulls and zero values, once validation passes.
        /// </summary>
        public static void AtribuirDelivery(IEntityManager em, VendaVO venda, string deliveryPedidoId, string deliveryIdePedido, DateTime? deliveryData, int? deliveryProvider, decimal freteValor, decimal taxaEntregaValor, bool isChecarSeExisteVenda)
        {
            if (venda is null)
                return;

            // The provider check runs even when deliveryPedidoId is empty. A null provider or a
            // value of 0 throws before any field changes.
            if (!deliveryProvider.HasValue || deliveryProvider.Value < 1)
            {
                throw new InvalidOperationException("Provedor de delivery inválido.");
            }

            // The duplicate check is optional. Callers pass false when the order has already been
            // verified or must be reassigned without it.
            if (isChecarSeExisteVenda && !string.IsNullOrEmpty(deliveryPedidoId))
            {
                ChecarSeExisteVendaComDelivery(em, venda, deliveryPedidoId, deliveryIdePedido, deliveryData, deliveryProvider);
            }

            venda.DeliveryPedidoId = deliveryPedidoId;
            venda.DeliveryIdePedido = deliveryIdePedido;
            venda.DeliveryData = deliveryData;
            venda.DeliveryProvider = deliveryProvider;
            venda.FreteValor = freteValor;
            venda.TaxaEntregaValor = taxaEntregaValor;

            em.Save(venda
                   ,() => venda.DeliveryPedidoId
                   ,() => venda.DeliveryIdePedido
                   ,() => venda.DeliveryData
                   ,() => venda.DeliveryProvider
                   ,() => venda.FreteValor
                   ,() => venda.TaxaEntregaValor);
        }

        /// <summary>
        /// Transactional wrapper with no null check on venda. Only the raw inputs are stored; the
        /// derived values need AtribuirCalcularServicosGourmet or CalcularServicosGourmet.
        /// </summary>
        public static void AtribuirServicosGourmet(VendaVO venda, decimal taxaGarcomPercentual, decimal couvertArtisticoValor, decimal taxaEntregaPercentual, decimal taxaEntregaValor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AtribuirServicosGourmet(em, venda, taxaGarcomPercentual, couvertArtisticoValor, taxaEntregaPercentual, taxaEntregaValor);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Negative inputs are clamped to zero rather than rejected.
        /// </summary>
        public static void AtribuirServicosGourmet(IEntityManager em, VendaVO venda, decimal taxaGarcomPercentual, decimal couvertArtisticoValor, decimal taxaEntregaPercentual, decimal taxaEntregaValor)
        {
            if (taxaGarcomPercentual < decimal.Zero)
                taxaGarcomPercentual = decimal.Zero;

            if (couvertArtisticoValor < decimal.Zero)
                couvertArtisticoValor = decimal.Zero;

            // The delivery fee fields are kept only when IsAtendimentoGourmetDelivery reports
            // delivery. For example, a non-delivery sale called with taxaEntregaValor 10 is saved
            // with 0.
            var isDelivery = IsAtendimentoGourmetDelivery(em, venda);

            if (!isDelivery || taxaEntregaPercentual < decimal.Zero)
                taxaEntregaPercentual = decimal.Zero;

            if (!isDelivery || taxaEntregaValor < decimal.Zero)
                taxaEntregaValor = decimal.Zero;

            venda.TaxaGarcomPercentual = taxaGarcomPercentual;
            venda.CouvertArtisticoValor = couvertArtisticoValor;
            venda.TaxaEntregaPercentual = taxaEntregaPercentual;
            venda.TaxaEntregaValor = taxaEntregaValor;

            em.Save(venda
                   ,() => venda.TaxaGarcomPercentual
                   ,() => venda.CouvertArtisticoValor
                   ,() => venda.TaxaEntregaPercentual
                   ,() => venda.TaxaEntregaValor);
        }

        /// <summary>
        /// Derives each service charge's counterpart field from the items' net total returned by
        /// GetPrecoTotalLiquidoItensComDescontoDinamico. TaxaGarcomValor comes from the stored
        /// percentage and CouvertArtisticoPercentual from the stored value.
        /// </summary>
        private static void CalcularServicosGourmet(IEntityManager em, VendaVO venda)
        {
            var precoTotalItens = GetPrecoTotalLiquidoItensComDescontoDinamico(em, venda);

            venda.TaxaGarcomValor = FinancialsUtils.GetRealValue(precoTotalItens, venda.TaxaGarcomPercentual);
            venda.CouvertArtisticoPercentual = FinancialsUtils.GetPercentualValue(precoTotalItens, venda.CouvertArtisticoValor);

            // For the delivery fee, the percentage is the source only when it is positive and the
            // value is zero. In every other case the value wins and the percentage is recomputed.
            // For example, percentual 5 with valor 0 derives the value, while percentual 5 with
            // valor 8 replaces the 5 with the percentage of 8.
            if (venda.TaxaEntregaPercentual > decimal.Zero && venda.TaxaEntregaValor == decimal.Zero)
            {
                venda.TaxaEntregaValor = FinancialsUtils.GetRealValue(precoTotalItens, venda.TaxaEntregaPercentual);
            }
            else
            {
                venda.TaxaEntregaPercentual = FinancialsUtils.GetPercentualValue(precoTotalItens, venda.TaxaEntregaValor);
            }

            em.Save(venda
                   ,() => venda.TaxaGarcomValor
                   ,() => venda.CouvertArtisticoPercentual
                   ,() => venda.TaxaEntregaPercentual
                   ,() => venda.TaxaEntregaValor);
        }

        /// <summary>
        /// Assigning before calculating is required, because CalcularServicosGourmet reads the
        /// clamped fields that AtribuirServicosGourmet just set. Doing both in one transaction
        /// keeps inputs and derived values consistent in storage.
        /// </summary>
        public static void AtribuirCalcularServicosGourmet(VendaVO venda, decimal taxaGarcomPercentual, decimal couvertArtisticoValor, decimal taxaEntregaPercentual, decimal taxaEntregaValor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AtribuirServicosGourmet(em, venda, taxaGarcomPercentual, couvertArtisticoValor, taxaEntregaPercentual, taxaEntregaValor);
                    CalcularServicosGourmet(em, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores the dynamic discount total in DescontoGeralPrecoAtacadoValor only when it is
        /// positive and changed. A recalculated total of zero leaves a previously stored value in
        /// place.
        /// </summary>
        public static void AtribuirDescontoDinamicoVenda(IEntityManager em, VendaVO venda)
        {
            decimal descontoTotal = GetDescontoDinamicoValorTotal(em, venda);

            if (venda.DescontoGeralPrecoAtacadoValor == descontoTotal || descontoTotal <= decimal.Zero)
                return;

            venda.DescontoGeralPrecoAtacadoValor = descontoTotal;

            em.Save(venda
                    ,() => venda.DescontoGeralPrecoAtacadoValor);
        }

        /// <summary>
        /// Returns only when neither side needs a change. If either side changes, both fields are
        /// written as given. For example, with stored values 5 and 0, a call with (0, 3) saves
        /// DescontoPagamentoValor 0 and AcrescimoPagamentoValor 3.
        /// </summary>
        public static void AtribuirDescontoOuAcrescimoPagamentoVenda(IEntityManager em, VendaVO venda, decimal descontos, decimal acrescimo)
        {
            if ((venda.DescontoPagamentoValor == descontos || descontos <= decimal.Zero) &&
                (venda.AcrescimoPagamentoValor == acrescimo || acrescimo <= decimal.Zero))
                return;

            venda.DescontoPagamentoValor = descontos;
            venda.AcrescimoPagamentoValor = acrescimo;

            em.Save(venda
                   ,() => venda.DescontoPagamentoValor
                   ,() => venda.AcrescimoPagamentoValor);
        }

        /// <summary>
        /// Applies the same both-or-nothing rule to DescontoValor and AcrescimoValor. It returns
        /// for a null sale or one without Id, since there is no stored row.
        /// </summary>
        public static void AtribuirDescontoOuAcrescimoVenda(IEntityManager em, VendaVO venda, decimal descontos, decimal acrescimo)
        {
            if (venda?.Id is null)
                return;

            if ((venda.DescontoValor == descontos || descontos <= decimal.Zero) &&
                (venda.AcrescimoValor == acrescimo || acrescimo <= decimal.Zero))
                return;

            venda.DescontoValor = descontos;
            venda.AcrescimoValor = acrescimo;

            em.Save(venda
                   ,() => venda.DescontoValor
                   ,() => venda.AcrescimoValor);
        }

        /// <summary>
        /// Checks for a null sale and a missing Id before opening the entity manager, so those
        /// calls never start a transaction.
        /// </summary>
        public static void AtribuirDescontoOuAcrescimoVenda(VendaVO venda, decimal descontos, decimal acrescimo)
        {
            if (venda is null || !venda.Id.HasValue)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AtribuirDescontoOuAcrescimoVenda(em, venda, descontos, acrescimo);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Expects a non-null venda. The unchanged or non-positive check runs before any entity
        /// manager is created, and only DescontoValor is written in its own transaction.
        /// </summary>
        public static void AtribuirDescontoVenda(VendaVO venda, decimal descontos)
        {
            if (venda.DescontoValor == descontos || descontos <= decimal.Zero)
                return;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    venda.DescontoValor = descontos;

                    em.Save(venda
                           ,() => venda.DescontoValor);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Collects the non-dynamic discount, the surcharge and the freight from the sale and
        /// passes them to the four-argument SubTotalizarVenda overload.
        /// </summary>
        public static void SubTotalizarVenda(VendaVO venda)
        {
            var descontoValor = GetDescontoValorSemDinamicaDeDescontos(venda);
            var acrescimoValor = GetAcrescimoValor(venda);
            var freteValor = GetFreteValor(venda);

            SubTotalizarVenda(venda, descontoValor, acrescimoValor, freteValor);
        }
    }
}
