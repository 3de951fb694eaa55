/*
 * Handles the sale operations that change sale items and their values: cancelling an item, marking
 * a pre-sale as changed, applying wholesale-price and Scanntech promotion discounts, loading
 * table-service items, and building a client from consumer identification data. Public entry
 * points that write data open their own entity manager and transaction, and rollback-and-rethrow
 * on failure. They delegate to overloads that take an IEntityManager, so several steps can share
 * one transaction. Item cancellation runs its follow-up steps (fuel-supply rollback, pre-sale
 * flag, sale-level adjustment) inside the same transaction as the cancel. Discount generation
 * instead commits each item's discount in a separate transaction, one per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Enums;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Promocao;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Returns an empty array when the sale is null or not yet persisted, so callers never get
        /// null. Otherwise it queries the view for rows of this sale, ordered by ComandaId.
        /// </summary>
        public static IList<VendaItemMesaVW> GetVendaItemAtendimentoMesas(VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return new VendaItemMesaVW[0];
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager())
            {
                // The instance is only a template: the lambdas below point at its properties to
                // name the columns to select, order by and filter on.
                VendaItemMesaVW vendaiItemMesa = new VendaItemMesaVW();

                // A caller-supplied expression list replaces the default projection entirely; the
                // defaults load only the comanda id, its description and the net total price.
                expressionsUsed = expressionsUsed ?? ExpressionList.New
                (
                    () => vendaiItemMesa.ComandaId,
                    () => vendaiItemMesa.ComandaDescricao,
                    () => vendaiItemMesa.PrecoTotalLiquido
                );

                return em.GetAllArray<VendaItemMesaVW>
                (
                    vendaiItemMesa,
                    OrderBy.New(() => vendaiItemMesa.ComandaId),
                    expressionsUsed,
                    DetachedCriteria.New(() => vendaiItemMesa.VendaId == venda.Id)
                );
            }
        }

        /// <summary>
        /// Runs the overload below in its own transaction. Any exception rolls back and is rethrown
        /// unchanged.
        /// </summary>
        public static void AtribuirPreVendaAlterada(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();

                    AtribuirPreVendaAlterada(em, venda);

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
        /// Writes at most once per sale. Nothing happens when the sale is not a pre-sale or is
        /// already flagged. Only the IsPreVendaAlterada column is saved, inside the caller's
        /// transaction.
        /// </summary>
        public static void AtribuirPreVendaAlterada(IEntityManager em, VendaVO venda)
        {
            if (IsPreVenda(venda) && !venda.IsPreVendaAlterada)
            {
                venda.IsPreVendaAlterada = true;
                em.Save(venda, () => venda.IsPreVendaAlterada);
            }
        }

        /// <summary>
        /// Cancels one item of the sale in a single transaction that also undoes its fuel-supply
        /// link, flags a pre-sale as changed and calls ZerarDescontoOuAcrescimoVenda. An exception
        /// in any step rolls everything back, including the cancel itself.
        /// </summary>
        public static void CancelarVendaItem(VendaVO venda, Int32 item, String supervisor)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();
                    // This instance carries the values the bulk update writes: cancelled flag,
                    // current time and supervisor. It also serves as the template for the item
                    // criteria below.
                    VendaItemVO vendaItemVO = new VendaItemVO() { Cancelado = true, DataHoraCancelamento = DateTime.Now, UsuarioCancelamento = supervisor };
                    // With IsApplyMd5 on, the item is loaded and saved through the entity manager
                    // instead of a bulk update. If no row matches, nothing is marked cancelled,
                    // but the steps after this block still run.
                    if (EntityManagerHelper.GetCurrentConfiguration().IsApplyMd5)
                    {
                        VendaItemVO vendaItem = EntityUtils.GetEntityByCriteria<VendaItemVO>(em, vendaItemVO, ExpressionList.New(() => vendaItemVO), DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id, () => vendaItemVO.Id == item));
                        if(vendaItem != null)
                        {
                            vendaItem.Cancelado = true;
                            vendaItem.UsuarioCancelamento = supervisor;
                            vendaItem.DataHoraCancelamento = DateTime.Now;
                            em.Save(vendaItem, () => vendaItem.Cancelado, () => vendaItem.DataHoraCancelamento, () => vendaItem.UsuarioCancelamento);
                        }
                    }
                    else
                    {
                        // The update is only built here. It runs in the non-gourmet branch, or in
                        // the gourmet branch when the item lookup returns null.
                        UpdateCommand updateCommand = UpdateCommand.Update(em, vendaItemVO, true)
                            .Set(() => vendaItemVO.Cancelado, () => vendaItemVO.DataHoraCancelamento, () => vendaItemVO.UsuarioCancelamento)
                            .Where(DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id, () => vendaItemVO.Id == item));

                        // For gourmet service, the item is loaded first to read its origin. An
                        // item whose AtendimentoIdOrigem and ItemIdOrigem are both set came from a
                        // gourmet order, so the exception aborts and rolls back the whole
                        // cancellation.
                        if (IsAtendimentoGourmet(venda))
                        {
                            VendaItemVO vendaItem = EntityUtils.GetEntityByCriteria<VendaItemVO>(em, vendaItemVO, ExpressionList.New(() => vendaItemVO.Descricao, () => vendaItemVO.Produto.Id, () => vendaItemVO.AtendimentoIdOrigem, () => vendaItemVO.ItemIdOrigem), DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id, () => vendaItemVO.Id == item));

                            if (vendaItem != null)
                            {
                                if (vendaItem.AtendimentoIdOrigem.HasValue && vendaItem.ItemIdOrigem.HasValue)
                                {
                                    throw new InvalidOperationException($"O item '{vendaItem.Produto.Id}' ({vendaItem.Descricao}) pertence a um Pedido Gourmet.{NewLine()}Não é possível cancelar diretamente na venda.");
                                }
                                vendaItem.Cancelado = true;
                                vendaItem.UsuarioCancelamento = supervisor;
                                vendaItem.DataHoraCancelamento = DateTime.Now;
                                em.Save(vendaItem, () => vendaItem.Cancelado, () => vendaItem.DataHoraCancelamento, () => vendaItem.UsuarioCancelamento);
                            }
                            else
                            {
                                // No entity came back for this sale and item, so the bulk update
                                // with the same criteria is executed instead.
                                updateCommand.Execute();
                            }
                        }
                        else
                        {
                            updateCommand.Execute();
                        }
                    }

                    // Removes any fuel-supply link of the item before the pre-sale flag and the
                    // sale-level step, all within the open transaction.
                    CancelarVendaItemAbastecimento(em, venda, item);
                    AtribuirPreVendaAlterada(em, venda);

                    // Runs last, after the item is already marked cancelled in this transaction.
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
        /// Looks up the fuel-supply link for this sale and item. A non-fuel item yields null, and
        /// then nothing is done.
        /// </summary>
        private static void CancelarVendaItemAbastecimento(IEntityManager em, VendaVO venda, Int32 item)
        {
            VendaItemAbastecimentoVO vendaItemAbastecimento = new VendaItemAbastecimentoVO();
            vendaItemAbastecimento = EntityUtils.GetEntityByCriteria<VendaItemAbastecimentoVO>(em, vendaItemAbastecimento, ExpressionList.New(() => vendaItemAbastecimento.VendaItem.Id, () => vendaItemAbastecimento.VendaItem.Venda.Id, () => vendaItemAbastecimento.Abastecimento.Id, () => vendaItemAbastecimento.Abastecimento.OrigemId, () => vendaItemAbastecimento.Abastecimento.IsLancamentoLocal), DetachedCriteria.New(() => vendaItemAbastecimento.VendaItem.Venda.Id == venda.Id, () => vendaItemAbastecimento.VendaItem.Id == item));

            if (vendaItemAbastecimento != null)
            {
                CancelarVendaItemAbastecimento(em, vendaItemAbastecimento);
            }
        }
        
        /// <summary>
        /// A locally launched supply first has the reading identified by its OrigemId set back to
        /// Liberado. The temporary supply record matching that origin, sale and item is then
        /// deleted if it was entered manually. Otherwise it is released and detached from the sale.
        /// Finally the supply record and its link to the item are deleted.
        /// </summary>
        private static void CancelarVendaItemAbastecimento(IEntityManager em, VendaItemAbastecimentoVO vendaItemAbastecimento)
        {
            if(vendaItemAbastecimento.Abastecimento.IsLancamentoLocal)
            {
                AbastecimentoLeituraVO abastecimentoLeitura = new AbastecimentoLeituraVO();
                abastecimentoLeitura = EntityUtils.GetEntityByCriteria<AbastecimentoLeituraVO>(em, abastecimentoLeitura, ExpressionList.New(() => abastecimentoLeitura.Id), DetachedCriteria.New(() => abastecimentoLeitura.Id == vendaItemAbastecimento.Abastecimento.OrigemId));
                if (abastecimentoLeitura != null)
                {
                    abastecimentoLeitura.Estado = AbastecimentoEstadoEnum.Liberado;
                    em.Save(abastecimentoLeitura, () => abastecimentoLeitura.Estado);
                }
            }
            
            AbastecimentoTempVO abastecimentoTemp = new AbastecimentoTempVO();

            abastecimentoTemp = EntityUtils.GetEntityByCriteria<AbastecimentoTempVO>(em, abastecimentoTemp,
                ExpressionList.New(() => abastecimentoTemp.VendaId, () => abastecimentoTemp.IsLancamentoManual, () => abastecimentoTemp.OrigemId),
                DetachedCriteria.New(() => abastecimentoTemp.OrigemId == vendaItemAbastecimento.Abastecimento.OrigemId, () => abastecimentoTemp.VendaId == vendaItemAbastecimento.VendaItem.Venda.Id, () => abastecimentoTemp.VendaItem == vendaItemAbastecimento.VendaItem.Id));
            if (abastecimentoTemp != null)
            {
                if (abastecimentoTemp.IsLancamentoManual)
                {
                    em.Delete(abastecimentoTemp);
                }
                else
                {
                    abastecimentoTemp.Estado = AbastecimentoEstadoTempEnum.Liberado;
                    // Clearing VendaId and VendaItem unties the released record from this sale.
                    // This matches the criteria used to find it above.
                    abastecimentoTemp.VendaId = null;
                    abastecimentoTemp.VendaItem = null;
                    em.Save(abastecimentoTemp, () => abastecimentoTemp.Estado, () => abastecimentoTemp.VendaId, () => abastecimentoTemp.VendaItem);
                }
            }

            // The supply record is deleted before the link row that referenced it; both deletions
            // join the caller's transaction.
            em.Delete(vendaItemAbastecimento.Abastecimento);
            em.Delete(vendaItemAbastecimento);
        }
                
        /// <summary>
        /// Only delivery sales are affected. The accepted order is cancelled at sale level first,
        /// then at item level.
        /// </summary>
        private static void CancelarPedidoAceitoVenda(IEntityManager em, VendaVO venda)
        {
            if(IsVendaDelivery(venda))
            {
                DeliveryBusiness.CancelarPedidoAceitoVenda(em, venda);
                DeliveryBusiness.CancelarPedidoAceitoItemVendaItens(em, venda);
            }
        }
        
        /// <summary>
        /// Net product value is gross total minus item discounts plus item surcharges: for example
        /// 100.00 - 5.00 + 2.00 = 97.00. A null or unsaved sale gives 0.
        /// </summary>
        private static decimal GetValorTotalLiquidoProdutos(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return 0.0M;
            }

            Decimal valorTotalBruto = GetValorTotalBruto(em, venda);
            Decimal descontoValorTotalItens = GetDescontoValorTotalItens(em, venda);
            Decimal acrescimoValorTotalItens = GetAcrescimoValorTotalItens(em, venda);

            return valorTotalBruto - descontoValorTotalItens + acrescimoValorTotalItens;
        }
                                
        /// <summary>
        /// Wholesale-price discounts are applied first, then Scanntech promotion discounts. The
        /// callback is invoked once per item discounted by either step.
        /// </summary>
        public static void GerarAplicarDescontoDinamicoVendaItem(VendaVO venda, Action<AplicarDescontoDinamicoVendaItemBusinessArgs> onAplicaDesconto = null)
        {
            GerarAplicarDescontoPrecoAtacadoVendaItem(venda, onAplicaDesconto);
            GerarAplicarDescontoPromocaoScanntechVendaItem(venda, onAplicaDesconto);
        }

        private static void GerarAplicarDescontoPrecoAtacadoVendaItem(VendaVO venda, Action<AplicarDescontoDinamicoVendaItemBusinessArgs> onAplicaDesconto = null)
        {
            // Returns the items sold at wholesale price and, through the out parameter, the total
            // discount the item discounts must add up to.
            IList<VendaItemVO> vendaItemCollection = GetVendaItemComPrecoAtacadoCollection(venda, out Decimal totalDesconto);

            if (vendaItemCollection.Count == 0)
            {
                return;
            }

            decimal totalDescontoAtual = 0.0M;

            for (Int32 i = 0; i < vendaItemCollection.Count; i++)
            {
                VendaItemVO v = vendaItemCollection[i];

                // The item discount is the difference between its total price and the wholesale
                // price times quantity, rounded to 2 places. Example: PrecoTotal 30.00,
                // PrecoAtacado 2.333, Quantidade 12 gives 27.996, rounded to 28.00, so the
                // discount is 2.00.
                Decimal vendaItemDescontoValor = v.PrecoTotal - MathUtils.Round(v.PrecoAtacado * v.Quantidade, 2);
                totalDescontoAtual += vendaItemDescontoValor;
                // The last item absorbs any rounding gap so the sum matches totalDesconto.
                // Example: per-item discounts summing to 3.01 against a total of 3.00 make the
                // last item's discount 0.01 smaller.
                if ((i + 1) == vendaItemCollection.Count && totalDescontoAtual != totalDesconto)
                {
                    decimal diferenca = totalDescontoAtual - totalDesconto;
                    vendaItemDescontoValor -= diferenca;
                }

                // A zero or negative discount throws. Discounts already applied to earlier items
                // stay saved, because each one was committed in its own transaction.
                if (vendaItemDescontoValor <= 0.0M)
                {
                    throw new InvalidOperationException($"Desconto '{FormaterUtils.FormatDecimal(vendaItemDescontoValor)}' inválido para o item: ({v.Produto.Id} - {v.Descricao} - {FormaterUtils.FormatDecimal(v.Preco)})");
                }

                // The percentage is computed against the item's PrecoTotal with 3 decimal places.
                Decimal vendaPercentualDesconto = FinancialsUtils.GetPercentualValue(v.PrecoTotal, vendaItemDescontoValor, 3);

                AplicarDescontoPorTipoVendaItem(venda, v.Id.Value, vendaItemDescontoValor, vendaPercentualDesconto, TipoPrecoEnum.PrecoAtacado);

                onAplicaDesconto?.Invoke(new AplicarDescontoDinamicoVendaItemBusinessArgs
                {
                    Item = v.Id.Value,
                    DescontoValor = vendaItemDescontoValor
                });
            }
        }

        /// <summary>
        /// Items are grouped by PromocaoId and handled per promotion, largest quantities first.
        /// Within a group, the discounts are capped so the group total matches the promotion's
        /// maximum once the promotion is fully applied.
        /// </summary>
        private static void GerarAplicarDescontoPromocaoScanntechVendaItem(VendaVO venda, Action<AplicarDescontoDinamicoVendaItemBusinessArgs> onAplicarDesconto = null)
        {
            if(venda?.Id == null)
            {
                return;
            }

            IList<VendaItemPromocaoScanntechVW> promocaoScanntechCollection = GetVendaItemPromocaoScanntechCollection(venda);
            if(promocaoScanntechCollection.Count == 0)
            {
                return;
            }

            IEnumerable<IGrouping<Double, VendaItemPromocaoScanntechVW>> promocaoScanntechCollectionGrp = promocaoScanntechCollection.GroupBy(v => v.PromocaoId);
            foreach(IGrouping<Double, VendaItemPromocaoScanntechVW> g in promocaoScanntechCollectionGrp)
            {
                Decimal totalDesconto = 0.0M;

                Int32 totalQuantidade = 0;
                foreach (VendaItemPromocaoScanntechVW v in g.OrderByDescending(v => v.Quantidade))
                {
                    // Each view row's discount is rounded to 2 places before it is accumulated, so
                    // the cap check below compares rounded sums.
                    Decimal descontoValor = MathUtils.Round(v.DescontoValor, 2);

                    totalDesconto += descontoValor;
                    // The quantity is cast to Int32, so any fractional part is dropped from the
                    // running count.
                    totalQuantidade += (Int32)v.Quantidade;

                    // The promotion counts as complete once the running quantity reaches packs
                    // times units per pack. For example, 2 packs of 3 need 6 units.
                    Boolean todosItensDaPromocaoAplicados = totalQuantidade >= v.QuantidadePackTotal * v.QuantidadePorPack;
                    
                    Decimal descontoValorTotalLimite = v.DescontoValorPackMax;
                    // When complete, the current item's discount is shifted by the gap so the
                    // group total equals DescontoValorPackMax. Example: 1.67 + 1.67 + 1.67 = 5.01
                    // against a maximum of 5.00 gives the third item 1.66.
                    if(todosItensDaPromocaoAplicados && totalDesconto != descontoValorTotalLimite)
                    {
                        Decimal diferenca = totalDesconto - descontoValorTotalLimite;
                        descontoValor -= diferenca;
                    }

                    // The cap adjustment can push the value to zero or below. In that case the
                    // exception stops the process, and earlier items keep their committed
                    // discounts.
                    if(descontoValor <= 0.0M)
                    {
                        throw new InvalidOperationException($"Desconto '{ FormaterUtils.FormatDecimal(descontoValor)}' inválido para o item: ({ v.ProdutoId} - { v.Descricao} - { FormaterUtils.FormatDecimal(v.Preco)})");
                    }

                    // The percentage is taken against the item's PrecoTotal, as in the wholesale
                    // case.
                    Decimal descontoValorEmPercentual = v.PrecoTotal;
                    Decimal descontoPercentual = FinancialsUtils.GetPercentualValue(descontoValorEmPercentual, descontoValor, 3);

                    AplicarDescontoPorTipoVendaItem(venda, v.VendaItemId, descontoValor, descontoPercentual, TipoPrecoEnum.Promocao);

                    // An entity marked as loaded with just the item id is enough to save the
                    // promotion columns. This save is a separate operation from the discount
                    // transaction above.
                    VendaItemVO vendaItem = EntityUtils.NewLoaded<VendaItemVO>(v.VendaItemId);
                    vendaItem.Venda = venda;
                    vendaItem.PromocaoId = v.PromocaoId;
                    vendaItem.ScanntechPromocaoId = v.ScanntechPromocaoId;
                    vendaItem.ScanntechPromocaoItem = v.PromocaoItem;
                    vendaItem.ScanntechPromocaoQuantidade = v.ScanntechPromocaoQuantidade;
                    vendaItem.ScanntechPromocaoTipo = (Int32)v.ScanntechPromocaoItemTipo;
                    EntityUtils.SaveSingleOperation(vendaItem, () => vendaItem.PromocaoId, () => vendaItem.ScanntechPromocaoId, () => vendaItem.ScanntechPromocaoItem, () => vendaItem.ScanntechPromocaoQuantidade, () => vendaItem.ScanntechPromocaoTipo);

                    onAplicarDesconto?.Invoke(new AplicarDescontoDinamicoVendaItemBusinessArgs
                    {
                        Item = v.VendaItemId,
                        DescontoValor = descontoValor
                    });

                    // Once the promotion is complete, the remaining items in the group get no
                    // discount, and the loop moves on to the next promotion.
                    if (todosItensDaPromocaoAplicados)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each call opens and commits its own transaction. The item is loaded with the fields
        /// needed for tax calculation, the discount and price type are set, taxes are recalculated
        /// from PrecoTotal and the new discount, and only the three discount columns are saved
        /// here.
        /// </summary>
        private static void AplicarDescontoPorTipoVendaItem(VendaVO venda, Int32 item, Decimal descontoValor, Decimal descontoPercentual, TipoPrecoEnum tipoPreco)
        {
            if (venda?.Id == null)
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();

                    VendaItemVO vendaItem = new VendaItemVO();
                    vendaItem = EntityUtils.GetEntityByCriteria<VendaItemVO>(em, vendaItem, GetVendaItemImpostoExpressionList(vendaItem), DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id, () => vendaItem.Id == item));

                    vendaItem.DescontoValor = descontoValor;
                    vendaItem.DescontoPercentual = descontoPercentual;
                    vendaItem.TipoPreco = tipoPreco;
                    CalcularGravarImpostosVendaItem(em, vendaItem, vendaItem.PrecoTotal, descontoValor, 0.0M, venda.Modelo);
                    em.Save(vendaItem, () => vendaItem.DescontoValor, () => vendaItem.DescontoPercentual, () => vendaItem.TipoPreco);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        #region Cliente
        
        /// <summary>
        /// Builds a client entity marked as loaded with the consumer's ClienteId and copies the
        /// identification fields into it. Nothing is saved here; persisting is left to the caller.
        /// </summary>
        public static ClienteVO PopularCliente(VendaIdentificaConsumidorVO identificacaoConsumidor)
        {
            ClienteVO cliente = EntityUtils.NewLoaded<ClienteVO>(identificacaoConsumidor.ClienteId);
            cliente.CpfCnpj = identificacaoConsumidor.CpfCnpj;
            cliente.NomeRazao = identificacaoConsumidor.NomeRazao;
            cliente.RgIe = identificacaoConsumidor.RgIe;
            cliente.IeProdutor = identificacaoConsumidor.IeProdutor;
            cliente.Cep = identificacaoConsumidor.Cep;
            cliente.Endereco = identificacaoConsumidor.Endereco;
            cliente.Numero = identificacaoConsumidor.Numero;
            cliente.Bairro = identificacaoConsumidor.Bairro;
            cliente.MunicipioId = identificacaoConsumidor.MunicipioId;
            cliente.Municipio = identificacaoConsumidor.Municipio;
            cliente.Uf = identificacaoConsumidor.Uf;
            cliente.Email = identificacaoConsumidor.Email;
            cliente.Fone = identificacaoConsumidor.Fone;
            cliente.ObservacaoNF = identificacaoConsumidor.ObservacaoNF;
            
            return cliente;
        }
        
        #endregion

        /// <summary>
        /// Runs the overload below in its own transaction. Any exception rolls back and is
        /// rethrown.
        /// </summary>
        public static void ExcluirIdentificacaoConsumidor(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    em.BeginTransaction();
                    
                    ExcluirIdentificacaoConsumidor(em, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
