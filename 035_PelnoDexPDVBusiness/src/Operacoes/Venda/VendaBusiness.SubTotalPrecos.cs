/*
 * Works out and saves the subtotal of a point-of-sale sale, along with related price and payment
 * figures. The subtotal is the item net total minus a sale-level discount, plus a surcharge and
 * freight; a zero or negative result is rejected. The code also sums recorded payments into an
 * amount still due, reads wholesale-price discounts through stored procedures, resets items to
 * non-promotional prices, stamps a price table on items and zeroes single fields. Most operations
 * come in pairs: a public overload opens its own entity manager, and for writes a transaction that
 * commits on success or rolls back and rethrows. The other overload takes an existing
 * IEntityManager, so callers can chain several steps in one transaction. Many methods treat a null
 * sale, or one without an Id, as empty and return 0, false, null or an empty array, or do nothing.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Serialization;
using Veltatec.Data.Framework;
using System.Data.Common;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Enums;
using System.Data;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Domain.Entities.Cadastro.Promocao;
using PelnoDex.PDV.Business.Cadastros.Promocao;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        #region SubTotalizarVenda

        /// <summary>
        /// Runs the subtotal inside its own transaction. Any exception, including the
        /// invalid-subtotal one, rolls back and is rethrown, so no partial write of the four sale
        /// columns stays in the database.
        /// </summary>
        public static void SubTotalizarVenda(VendaVO venda, decimal descontoValor, decimal acrescimoValor, decimal freteValor)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    SubTotalizarVenda(em, venda, descontoValor, acrescimoValor, freteValor);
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
        /// Starts from the item total returned by GetPrecoTotalLiquidoItensComDescontoDinamico,
        /// subtracts the discount, adds surcharge and freight, and rounds to 2 decimals. Example:
        /// items 100.00, discount 10.00, surcharge 2.50, freight 5.00 gives 97.50. There is no null
        /// guard here, so the sale must be usable by that call.
        /// </summary>
        private static void SubTotalizarVenda(IEntityManager em, VendaVO venda, decimal descontoValor, decimal acrescimoValor, decimal freteValor)
        {
            decimal precoTotalLiquidoItens = GetPrecoTotalLiquidoItensComDescontoDinamico(em, venda);
            decimal valorTotal = MathUtils.Round(precoTotalLiquidoItens - descontoValor + acrescimoValor + freteValor, 2);

            // Zero counts as invalid too. Example: items 20.00 with a discount of 20.00 gives 0
            // and throws. The message lists all three inputs so the operator can see which one
            // pushed the subtotal down.
            if (valorTotal <= 0)
            {
                StringBuilder mens = new StringBuilder();
                mens.AppendFormat("Subtotal '{0}' inválido.{1}", FormaterUtils.FormatDecimal(valorTotal), NewLine(2));
                mens.AppendLine("Verigue os valores:");
                mens.AppendFormat("* Desconto: {0}{1}", FormaterUtils.FormatDecimal(descontoValor), NewLine(1));
                mens.AppendFormat("* Acréscimo: {0}{1}", FormaterUtils.FormatDecimal(acrescimoValor), NewLine(1));
                mens.AppendFormat("* Frete: {0}{1}", FormaterUtils.FormatDecimal(freteValor), NewLine(1));

                throw new InvalidOperationException(mens.ToString());
            }

            // These properties are assigned only after validation, so a rejected subtotal leaves
            // the in-memory sale unchanged.
            venda.ValorTotal = valorTotal;
            venda.DescontoValor = descontoValor;
            venda.AcrescimoValor = acrescimoValor;
            venda.FreteValor = freteValor;

            // Only these four columns are written; every other property of the sale is left as
            // stored.
            em.Save(venda, () => venda.ValorTotal, () => venda.DescontoValor, () => venda.AcrescimoValor, () => venda.FreteValor);
        }

        /// <summary>
        /// Recalculates from the items alone and also overwrites any stored discount, surcharge and
        /// freight with zero. It uses the caller's entity manager and opens no transaction of its
        /// own.
        /// </summary>
        public static void SubTotalizarVendaSemDescontoOuAcrescimo(IEntityManager em, VendaVO venda)
        {
            SubTotalizarVenda(em, venda, 0, 0, 0);
        }

        #endregion

        #region GetTotalPagoConcretizado

        /// <summary>
        /// The guard runs before an entity manager is created, so a sale without an Id never opens
        /// a connection.
        /// </summary>
        public static decimal GetTotalPagoConcretizado(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return 0;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetTotalPagoConcretizado(em, venda);
            }
        }

        /// <summary>
        /// Sums ValorIntegral over this sale's payment rows whose PagamentoConcretizado flag is
        /// true. The blank VendaPagamentoVO is only a template for the expression lambdas.
        /// GetValorTotalPago sums the same column without the flag filter.
        /// </summary>
        public static decimal GetTotalPagoConcretizado(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return 0;
            }

            VendaPagamentoVO vendaPagamento = new VendaPagamentoVO();
            return EntityUtils.GetSumValue<decimal>(em, vendaPagamento, () => vendaPagamento.ValorIntegral, DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.PagamentoConcretizado == true));
        }

        #endregion

        #region GetValorTotalPago

        /// <summary>
        /// Unlike the other wrappers, this one opens an entity manager even for a null sale and
        /// relies on the inner overload to return 0.
        /// </summary>
        public static decimal GetValorTotalPago(VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetValorTotalPago(em, venda);
            }
        }

        public static decimal GetValorTotalPago(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return 0;
            }

            VendaPagamentoVO vendaPagamento = new VendaPagamentoVO();
            return EntityUtils.GetSumValue<decimal>(em, vendaPagamento, () => vendaPagamento.ValorIntegral, DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id));
        }

        /// <summary>
        /// The amount due is the subtotal minus every registered payment, not only concretized
        /// ones, clamped at zero. Example: subtotal 150.00 with 100.00 paid gives 50.00; with
        /// 200.00 paid it gives 0, so change is never reported here. A sale without an Id returns 0
        /// whatever the subtotal.
        /// </summary>
        public static decimal GetValorTotalPagar(IEntityManager em, VendaVO venda, decimal subTotal)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return 0;
            }

            decimal valorTotalPago = GetValorTotalPago(em, venda);
            decimal valorTotalPagar = subTotal - valorTotalPago;
            return valorTotalPagar > 0 ? valorTotalPagar : 0;
        }

        #endregion

        /// <summary>
        /// Adds the wholesale-price discount to the Scanntech promotion discount from
        /// PromocaoBusiness, then rounds to 2 decimals. Example: 1.234 + 2.00 gives 3.23.
        /// </summary>
        public static decimal GetDescontoDinamicoValorTotal(IEntityManager em, VendaVO venda)
        {
            decimal valorTotalDescontoPrecoAtacado = GetDescontoPrecoAtacadoValorTotal(em, venda);
            decimal valorTotalDescontoPromocaoScanntech = PromocaoBusiness.GetDescontoPromocaoScanntechValorTotal(em, venda);

            return MathUtils.Round(valorTotalDescontoPrecoAtacado + valorTotalDescontoPromocaoScanntech, 2);
        }

        public static decimal GetDescontoPrecoAtacadoValorTotal(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return 0;
            }

            decimal valorTotal = default(decimal);
            var dbParameters = new List<DbParameter>();
            // The sale Id goes to the procedure as a Double parameter.
            DataUtils.AddInputParameter(dbParameters, em, "@pVendaId", DbType.Double, (double)venda.Id.Value);

            using (var reader = DataUtils.ExecuteProcedureReader(em, "SpOpr_HasVendaItemPrecoAtacado", dbParameters))
            {
                // DescontoTotal is added only from rows whose HasPrecoAtacado is non-null and
                // true. Rows flagged false or null add nothing.
                while (reader.HasRows && reader.Read())
                {
                    object objHasPrecoAtacado = reader["HasPrecoAtacado"];
                    if (objHasPrecoAtacado != DBNull.Value && Convert.ToBoolean(objHasPrecoAtacado))
                    {
                        valorTotal += Convert.ToDecimal(reader["DescontoTotal"]);
                    }
                }
            }

            // A negative sum is clamped. Example: rows of -3.00 and 1.00 sum to -2.00, and the
            // method returns 0.
            if (valorTotal < 0)
            {
                return 0;
            }

            return valorTotal;
        }

        /// <summary>
        /// There is no null guard, so the sale must have an Id, because Id.Value is read directly.
        /// Every row becomes one result holding the product id and both price totals.
        /// </summary>
        public static IList<VendaItemComPrecoAtacadoResult> GetVendaItemComPrecoAtacadoResultList(IEntityManager em, VendaVO venda)
        {
            List<VendaItemComPrecoAtacadoResult> results = new List<VendaItemComPrecoAtacadoResult>();
            var dbParameters = new List<DbParameter>();
            DataUtils.AddInputParameter(dbParameters, em, "@pVendaId", DbType.Double, (double)venda.Id.Value);

            using (var reader = DataUtils.ExecuteProcedureReader(em, "SpOpr_VendaItemPrecoAtacado", dbParameters))
            {
                while (reader.HasRows && reader.Read())
                {
                    // Reading stops at the first row with a null cProduto, and any rows after it
                    // are ignored.
                    if (reader["cProduto"] == DBNull.Value)
                    {
                        break;
                    }

                    VendaItemComPrecoAtacadoResult result = new VendaItemComPrecoAtacadoResult()
                    {
                        ProdutoId = Convert.ToDouble(reader["cProduto"]),
                        PrecoVendaTotal = Convert.ToDecimal(reader["PrecoVendaTotal"]),
                        PrecoAtacadoTotal = Convert.ToDecimal(reader["PrecoAtacadoTotal"])
                    };

                    results.Add(result);
                }
            }

            return results;
        }

        public static IList<VendaItemComPrecoAtacadoResult> GetVendaItemComPrecoAtacadoResultList(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetVendaItemComPrecoAtacadoResultList(em, venda);
            }
        }

        /// <summary>
        /// The out value is set before the guard so it holds zero on the early return. Otherwise
        /// the overload taking an entity manager fills it.
        /// </summary>
        public static IList<VendaItemVO> GetVendaItemComPrecoAtacadoCollection(VendaVO venda, out decimal descontoMaximoValor)
        {
            descontoMaximoValor = default(decimal);

            if (venda == null || !venda.Id.HasValue)
            {
                return new VendaItemVO[] { };
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetVendaItemComPrecoAtacadoCollection(em, venda, out descontoMaximoValor);
            }
        }

        /// <summary>
        /// Reads this sale's rows from the Scanntech promotion view into entities. Only the listed
        /// columns are populated, and a sale without an Id yields an empty array.
        /// </summary>
        public static IList<VendaItemPromocaoScanntechVW> GetVendaItemPromocaoScanntechCollection(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return new VendaItemPromocaoScanntechVW[] { };
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                VendaItemPromocaoScanntechVW vendaItemPromocaoScanntech = new VendaItemPromocaoScanntechVW();
                QueryCommand cmd = QueryCommand.Of(em, vendaItemPromocaoScanntech)
                   .Select(
                       () => vendaItemPromocaoScanntech.PromocaoId,
                       () => vendaItemPromocaoScanntech.PromocaoItem,
                       () => vendaItemPromocaoScanntech.ScanntechPromocaoId,
                       () => vendaItemPromocaoScanntech.ScanntechPromocaoQuantidade,
                       () => vendaItemPromocaoScanntech.ScanntechPromocaoTipo,
                       () => vendaItemPromocaoScanntech.ScanntechPromocaoItemTipo,
                       () => vendaItemPromocaoScanntech.VendaItemId,
                       () => vendaItemPromocaoScanntech.ProdutoId,
                       () => vendaItemPromocaoScanntech.Descricao,
                       () => vendaItemPromocaoScanntech.Preco,
                       () => vendaItemPromocaoScanntech.PrecoVenda,
                       () => vendaItemPromocaoScanntech.Quantidade,
                       () => vendaItemPromocaoScanntech.PrecoTotal,
                       () => vendaItemPromocaoScanntech.QuantidadePorPack,
                       () => vendaItemPromocaoScanntech.QuantidadePackMax,
                       () => vendaItemPromocaoScanntech.QuantidadePackTotal,
                       () => vendaItemPromocaoScanntech.DescontoValorPackMax,
                       () => vendaItemPromocaoScanntech.PrecoPorPack,
                       () => vendaItemPromocaoScanntech.PrecoUnitarioNoPack,
                       () => vendaItemPromocaoScanntech.PrecoTotalLiquido,
                       () => vendaItemPromocaoScanntech.DescontoValor,
                       () => vendaItemPromocaoScanntech.DescontoPercentual)
                   .Where(DetachedCriteria.New(() => vendaItemPromocaoScanntech.VendaId == venda.Id));

                return cmd.ToArray<VendaItemPromocaoScanntechVW>();
            }
        }

        #region Retornar objetos

        public static VendaItemVO GetUltimoItemValido(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetUltimoItemValido(em, venda);
            }
        }

        /// <summary>
        /// Takes only the single item with the highest Id: descending order, offset 0, limit 1. If
        /// that item is cancelled the result is null, and earlier items are not examined. Example:
        /// with items 1, 2 and 3 where 3 is cancelled, the result is null rather than item 2.
        /// </summary>
        public static VendaItemVO GetUltimoItemValido(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return null;
            }

            VendaItemVO vendaItem = new VendaItemVO();
            vendaItem = em.Query(vendaItem, DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id), OrderByDesc.New(() => vendaItem.Id), 0, 1).ToArray<VendaItemVO>().FirstOrDefault();

            if (vendaItem == null || vendaItem.Cancelado)
            {
                return null;
            }

            return vendaItem;
        }

        #endregion

        #region AtribuirEstadoVenda

        /// <summary>
        /// Writes only the Estado column, through the caller's entity manager and transaction.
        /// </summary>
        public static void AtribuirEstadoVenda(IEntityManager em, VendaVO venda, VendaEstadoEnum estado)
        {
            venda.Estado = estado;
            em.Save(venda, () => venda.Estado);
        }

        #endregion

        #region AtribuirAbertura

        /// <summary>
        /// Writes only the register-opening reference on the sale.
        /// </summary>
        public static void AtribuirAbertura(IEntityManager em, VendaVO venda, FinanceiroRegistradoraAberturaVO abertura)
        {
            venda.RegistradoraAbertura = abertura;
            em.Save(venda, () => venda.RegistradoraAbertura);
        }

        #endregion

        #region RecalcularPrecoNaoProcional

        /// <summary>
        /// Wraps the reset in its own transaction, so all item updates and the zeroed totals commit
        /// together or not at all.
        /// </summary>
        public static void RecalcularPrecoNaoPromocial(VendaVO venda, IList<double> produtoIds)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    RecalcularPrecoNaoPromocial(em, venda, produtoIds);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void RecalcularPrecoNaoPromocial(IEntityManager em, VendaVO venda, IList<double> produtoIds)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return;
            }

            #region Recuperar itens da venda

            // Loads the items matching produtoIds together with the tax expressions from
            // GetVendaItemImpostoExpressionList. If none match, the method returns before touching
            // the sale, so its subtotal and discounts stay as they were.
            IList<VendaItemVO> vendaItemCollection = GetVendaItemComPrecoProcionalCollection(em, venda, produtoIds, GetVendaItemImpostoExpressionList());
            if (vendaItemCollection.Count == 0)
            {
                return;
            }

            #endregion

            // Subtotal, discount and surcharge are zeroed before prices change, so the caller must
            // subtotal the sale again afterwards.
            ZerarSubTotal(em, venda);
            ZerarDescontoOuAcrescimoVenda(em, venda);

            #region Alterar preço nos itens

            // Each item loses its discount and promotion state, returns to the Normal price type,
            // and takes PrecoNaoPromocional as both sale price and unit price.
            foreach (var vendaItem in vendaItemCollection)
            {
                vendaItem.DescontoValor = 0;
                vendaItem.DescontoPercentual = 0;
                vendaItem.IsPromocaoAtiva = false;
                vendaItem.TipoPreco = TipoPrecoEnum.Normal;

                vendaItem.PrecoVenda = vendaItem.PrecoNaoPromocional;
                vendaItem.Preco = vendaItem.PrecoNaoPromocional;
                // Example: unit price 3.333 and quantity 3 give 9.999, which rounds to 10.00.
                vendaItem.PrecoTotal = MathUtils.Round(vendaItem.Preco * vendaItem.Quantidade, 2);

                // Taxes are recomputed from the new PrecoTotal, with zero for the two following
                // amounts and the sale's Modelo, before the item is saved.
                CalcularGravarImpostosVendaItem(em, vendaItem, vendaItem.PrecoTotal, 0, 0, venda.Modelo);
                em.Save(vendaItem, () => vendaItem.DescontoValor, () => vendaItem.DescontoPercentual, () => vendaItem.IsPromocaoAtiva, () => vendaItem.TipoPreco, () => vendaItem.PrecoVenda, () => vendaItem.Preco, () => vendaItem.PrecoTotal);
            }

            #endregion
        }

        #endregion

        #region AplicarPrecoCalculadoVendaItens

        /// <summary>
        /// Each item must already have a positive PrecoTotal. The first item without one aborts
        /// with a message naming the product, its description when present, and the table. Items
        /// handled before it were already saved through the caller's entity manager, so only the
        /// caller's rollback undoes them.
        /// </summary>
        public static void AplicarPrecoCalculadoVendaItens(IEntityManager em, VendaVO venda, TabelaPrecoVO tabelaPreco, IList<VendaItemVO> vendaItens)
        {
            foreach (VendaItemVO vendaItem in vendaItens)
            {
                if (vendaItem.PrecoTotal <= 0)
                {
                    string mensagem = string.Format("Produto '{0}' ", vendaItem.Produto.Id);

                    if (!string.IsNullOrEmpty(vendaItem.Descricao))
                    {
                        mensagem += "(" + vendaItem.Descricao + ")";
                    }

                    mensagem += string.Format(" não contém preço de venda para a tabela '{0}'.", tabelaPreco.Id);

                    throw new InvalidOperationException(mensagem);
                }

                // The table is stamped and taxes are recomputed from the item's current total. The
                // price fields are saved as they already stand on the item.
                vendaItem.TabelaPreco = tabelaPreco;
                CalcularGravarImpostosVendaItem(em, vendaItem, vendaItem.PrecoTotal, 0, 0, venda.Modelo);
                em.Save(vendaItem, () => vendaItem.DescontoValor, () => vendaItem.DescontoPercentual, () => vendaItem.PrecoVenda, () => vendaItem.Preco, () => vendaItem.PrecoTotal, () => vendaItem.TabelaPreco);
            }
        }

        #endregion

        #region ContemVendaItemComPrecoEpharma

        public static bool ContemVendaItemComPrecoEpharma(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return false;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaItemComPrecoEpharma(em, venda);
            }
        }

        /// <summary>
        /// This is an existence check. It selects the Ids of this sale's items priced from
        /// TabelaEpharma, Max(1) caps the query at one row, and DataUtils.Any reports whether a row
        /// came back.
        /// </summary>
        public static bool ContemVendaItemComPrecoEpharma(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return false;
            }

            VendaItemVW vendaItemVO = new VendaItemVW();
            var cmd = QueryCommand.Of(em, vendaItemVO)
                .Select(() => vendaItemVO.Id)
                .Where(DetachedCriteria.New(() => vendaItemVO.Venda.Id == venda.Id, () => vendaItemVO.TipoPreco == TipoPrecoEnum.TabelaEpharma))
                .Max(1);

            return DataUtils.Any(em, cmd);
        }

        #endregion

        #region ZerarDescontoPrecoAtacado

        /// <summary>
        /// Skips sales without an Id. Otherwise it runs the overload taking an entity manager
        /// inside a transaction that is committed or rolled back and rethrown.
        /// </summary>
        public static void ZerarDescontoPrecoAtacado(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    ZerarDescontoPrecoAtacado(em, venda);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        #endregion

        #region ZerarEpharmaSubsidioValor

        /// <summary>
        /// There is no null guard. The property is set to 0 in memory before saving, so if the save
        /// fails the object still holds 0 although the database change is rolled back.
        /// </summary>
        public static void ZerarEpharmaSubsidioValor(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    venda.EpharmaSubsidioValor = 0;
                    em.Save(venda, () => venda.EpharmaSubsidioValor);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        #endregion

        #region Desconto Dinâmico

        /// <summary>
        /// The check short-circuits: the Scanntech promotion check runs only when no
        /// wholesale-price discount is found.
        /// </summary>
        public static bool ContemDescontoDinamico(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return false;
            }

            return ContemDescontoPrecoAtacado(em, venda) || ContemDescontoPromocaoScanntech(em, venda);
        }

        #endregion

        #region Preços Atacado

        /// <summary>
        /// Returns false without opening a connection when the sale has no Id. Otherwise it checks
        /// through a newly created entity manager.
        /// </summary>
        public static bool ContemDescontoPrecoAtacado(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            {
                return false;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemDescontoPrecoAtacado(em, venda);
            }
        }

        #endregion
    }
}
