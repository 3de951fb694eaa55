/*
 * Static helpers for sales at the point of sale: queries over sale items, reprints and
 * register-opening totals; writes for reprint records and refunded PIX payments; and the tax base
 * for ICMS, PIS and COFINS, chosen by tax code. Some methods create and dispose their own
 * PdvEntity entity manager, while those that take an IEntityManager leave its lifetime and
 * transaction to the caller. Each write-side public entry point opens its own transaction, commits
 * it, and rolls back and rethrows on failure. The tax-base methods read no data and depend only on
 * their string codes and amounts.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        #region GetProdutoByCodigoOrCest

        /// <summary>
        /// Looks only at the sale's most recent item (highest Id), cancelled or not. If that item
        /// is cancelled or has no product it returns null and does not fall back to an earlier
        /// item. Otherwise it loads the product view on the same manager, priced with
        /// tabelaPrecoId.
        /// </summary>
        public static ProdutoVW GetUltimoProdutoIdVendaItem(VendaVO venda, double tabelaPrecoId,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVO();

                // Projects only the product id and the cancelled flag, sorted by Id descending
                // with skip 0 and max 1, so at most one row is read.
                var query = em.Query(vendaItem,
                    ExpressionList.New(
                        () => vendaItem.Produto.Id,
                        () => vendaItem.Cancelado),
                    DetachedCriteria.New(
                        () => vendaItem.Venda.Id == venda.Id),
                    OrderByDesc.New(() => vendaItem.Id),
                    0, 1);

                var vendaItemResult = query.ToArray<VendaItemVO>().FirstOrDefault();
                // The null-conditional covers both a sale with no items and an item whose product
                // is not loaded.
                if (vendaItemResult?.Produto == null || vendaItemResult.Cancelado)
                    return null;

                var produtoVw = ProdutoBusiness.GetProdutoByCodigo(em, vendaItemResult.Produto.Id, tabelaPrecoId, expressionsUsed);
                return produtoVw;
            }
        }

        /// <summary>
        /// Unlike GetUltimoProdutoIdVendaItem, cancelled items are filtered out in the query, so
        /// the result is the latest non-cancelled item, or null when there is none.
        /// </summary>
        public static VendaItemVO GetUltimoVendaItemValido(VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var vendaItemResult = default(VendaItemVO);

            // A null sale, a null Id or an Id whose text is empty returns null before any manager
            // is opened.
            if(String.IsNullOrEmpty(venda?.Id?.ToString()))
                return vendaItemResult;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVO();
                // A caller-supplied expression list replaces this default outright, so it must
                // name every field the caller later reads.
                expressionsUsed = expressionsUsed ?? ExpressionList.New(
                    () => vendaItem,
                    () => vendaItem.Venda.Id,
                    () => vendaItem.Produto.Id);

                var query = em.Query(vendaItem,
                   expressionsUsed,
                    DetachedCriteria.New(
                        () => vendaItem.Venda.Id == venda.Id,
                        () => vendaItem.Cancelado == false),
                    OrderByDesc.New(() => vendaItem.Id),
                    0, 1);

                vendaItemResult = query.ToArray<VendaItemVO>().FirstOrDefault();
            }

            return vendaItemResult;
        }

        /// <summary>
        /// Opens a manager, delegates to the overload that takes one, and disposes the manager once
        /// the list is returned.
        /// </summary>
        public static IList<double> GetVendasAbertasOuNaoEnviadasIds()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetVendasAbertasOuNaoEnviadasIds(em);
            }
        }
        #endregion

        #region VendaItem

        /// <summary>
        /// Runs on the caller's manager and returns every item of the sale, cancelled ones
        /// included, in ascending Id order. A null sale, or one not yet saved (null Id), gives an
        /// empty array without querying.
        /// </summary>
        public static IList<VendaItemVW> GetVendaItemCollection(IEntityManager em,
            VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || venda.Id == null)
                return new VendaItemVW[0];

            var vendaItem = new VendaItemVW();
            return em.GetAllArray(vendaItem,
                OrderBy.New(() => vendaItem.Id),
                expressionsUsed,
                DetachedCriteria.New(
                    () => vendaItem.Venda.Id == venda.Id));
        }

        /// <summary>
        /// Same contract as GetVendaItemCollection, with null or unsaved sales giving an empty
        /// array, but only items whose product has a taxable unit are kept.
        /// </summary>
        public static IList<VendaItemVO> GetVendaItemComUnidadeTributavelCollection(IEntityManager em,
            VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || venda.Id == null)
                return new VendaItemVO[0];

            var vendaItem = new VendaItemVO();
            // An item qualifies when its product's taxable unit is neither null nor empty; the two
            // tests are joined by AND and then ANDed with the sale filter.
            var disjunction = Restrictions.Disjunction();
            disjunction.Add(() => vendaItem.Produto.UnidadeTributavel != null &&
                vendaItem.Produto.UnidadeTributavel != String.Empty);

            var criteria = DetachedCriteria.New(() => vendaItem.Venda.Id == venda.Id);
            // Adds the taxable-unit group to the sale filter's conjunction, so both must hold.
            criteria.Conjunction.Add(disjunction);

            return em.GetAllArray(vendaItem,
                OrderBy.New(() => vendaItem.Id),
                expressionsUsed,
                criteria);
        }

        /// <summary>
        /// Returns the fuel-dispensing link of a non-cancelled item in the sale, or null. No sort
        /// order is given, so when several items match, the row returned depends on the data
        /// source.
        /// </summary>
        public static VendaItemAbastecimentoVO GetVendaItemAbastecimentoFirst(VendaVO venda,
           IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItemAbastecimento = new VendaItemAbastecimentoVO();
                expressionsUsed = expressionsUsed ?? ExpressionList.New(
                    () => vendaItemAbastecimento.Abastecimento.Id,
                    () => vendaItemAbastecimento.Abastecimento.OrigemId,
                    () => vendaItemAbastecimento.Abastecimento.Bico.Id,
                    () => vendaItemAbastecimento.VendaItem.Id,
                    () => vendaItemAbastecimento.VendaItem.Venda.Id);

                var query = em.Query(vendaItemAbastecimento,
                    expressionsUsed,
                    DetachedCriteria.New(
                        () => vendaItemAbastecimento.VendaItem.Venda.Id == venda.Id,
                        () => vendaItemAbastecimento.VendaItem.Cancelado == false),
                    skip: 0, max: 1);

                return query.ToArray<VendaItemAbastecimentoVO>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds the standard projection for loading a sale with its operator, seller, register,
        /// client, register opening and operation. When no sale is passed, a new VendaVO only
        /// serves as the object the lambdas refer to.
        /// </summary>
        public static IEnumerable<System.Linq.Expressions.Expression<Func<object>>> GetVendaDefaultExpressionsList(VendaVO venda = null)
        {
            venda = venda ?? new VendaVO();

            return ExpressionList.New(
                () => venda,
                () => venda.Operador.Id,
                () => venda.Operador.Nome,
                () => venda.Operador.Vendedor.Id,
                () => venda.Operador.Vendedor.Descricao,
                () => venda.Operador.Registradora.Id,
                () => venda.Operador.Registradora.Descricao,
                () => venda.Vendedor.Id,
                () => venda.Vendedor.Descricao,
                () => venda.Registradora.Id,
                () => venda.Registradora.Descricao,
                () => venda.Cliente.Id,
                () => venda.Cliente.NomeRazao,
                () => venda.Cliente.CpfCnpj,
                () => venda.RegistradoraAbertura.Id,
                () => venda.RegistradoraAbertura.RegistradoraAberturaGestorId,
                () => venda.RegistradoraAbertura.Encerrada,
                () => venda.RegistradoraAbertura.Exportada,
                () => venda.Operacao.Id
                );
        }
        #endregion

        #region Reimpressao

        /// <summary>
        /// Counts the sale's reprint records by loading the matching rows and taking the array
        /// length. A null or unsaved sale gives 0 without querying.
        /// </summary>
        public static int GetReimpressaoTotal(VendaVO venda)
        {
            if (venda == null || venda.Id == null)
                return 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaReimpressao = new VendaReimpressaoVO();

                var vendaReimpressaoResult = em.GetAllArray(vendaReimpressao,
                    ExpressionList.New(
                        () => vendaReimpressao.Id,
                        () => vendaReimpressao.Venda.ValorTotal,
                        () => vendaReimpressao.Venda.DataHora,
                        () => vendaReimpressao.Venda.Cliente.Id,
                        () => vendaReimpressao.Venda.Cliente.NomeRazao),
                    DetachedCriteria.New(
                        () => vendaReimpressao.Venda.Id == venda.Id));

                return vendaReimpressaoResult.Length;
            }
        }

        /// <summary>
        /// Writes one reprint record for the sale in its own transaction, stamped with local
        /// DateTime.Now. A null or unsaved sale returns without writing anything.
        /// </summary>
        public static void GravarReimpressao(VendaVO venda, String operador, String supervisor, String historico)
        {
            if (venda == null || venda.Id == null)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    {
                        // The sale reference is built from its Id through EntityUtils.NewLoaded,
                        // not from the caller's instance.
                        var vendaReimpressao = new VendaReimpressaoVO()
                        {
                            Venda = EntityUtils.NewLoaded<VendaVO>(venda.Id),
                            DataHora = DateTime.Now,
                            OperadorNome = operador,
                            SupervisorNome = supervisor,
                            Historico = historico
                        };

                        em.Save(vendaReimpressao);
                    }
                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure during begin, save or commit rolls back, and the bare throw
                    // rethrows the original exception with its stack trace.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        #endregion

        #region Aliquota

        /// <summary>
        /// Returns the add-ons of one item that have ProdutoAdicionalTipoId 0 and ValorTotal above
        /// zero, so zero-valued add-ons are left out. vendaItem.Venda is dereferenced while
        /// building the criteria, so it must be set.
        /// </summary>
        public static IList<VendaItemAdicionalVO> GetVendaItemAdicionais(IEntityManager em,
    VendaItemVW vendaItem,
    IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var vendaItemAdicional = new VendaItemAdicionalVO();

            expressionsUsed = expressionsUsed ?? ExpressionList.New(
                () => vendaItemAdicional.VendaItem.Venda.Id,
                () => vendaItemAdicional.VendaItem.Id,
                () => vendaItemAdicional
                );

            return em.GetAllArray(vendaItemAdicional,
                expressionsUsed,
                DetachedCriteria.New(
                    () => vendaItemAdicional.VendaItem.Venda.Id == vendaItem.Venda.Id &&
                        vendaItemAdicional.VendaItem.Id == vendaItem.Id &&
                        vendaItemAdicional.ProdutoAdicionalTipoId == 0 &&
                        vendaItemAdicional.ValorTotal > 0m));
        }
        #endregion

        #region SIGE TEF

        /// <summary>
        /// Totals for one register opening, read from a view on the caller's manager and sorted by
        /// VendedorId.
        /// </summary>
        public static IList<VendaItemAbastecimentoPagamentoTotalVW> GetVendaItemAbastecimentosPagamentoTotal(IEntityManager em, double registradoraAberturaId)
        {
            var vendaItemAbastecimentoPagamentoTotal = new VendaItemAbastecimentoPagamentoTotalVW();

            return em.GetAllArray(vendaItemAbastecimentoPagamentoTotal,
                OrderBy.New(() => vendaItemAbastecimentoPagamentoTotal.VendedorId),
                DetachedCriteria.New(
                    () => vendaItemAbastecimentoPagamentoTotal.RegistradoraAberturaId == registradoraAberturaId));
        }

        /// <summary>
        /// Same shape as GetVendaItemAbastecimentosPagamentoTotal, over the calibration totals view
        /// for one register opening.
        /// </summary>
        public static IList<AbastecimentoAfericaoTotalVW> GetAbastecimentosAfericaoTotal(IEntityManager em, double registradoraAberturaId)
        {
            var abastecimentoAfericaoTotal = new AbastecimentoAfericaoTotalVW();

            return em.GetAllArray(abastecimentoAfericaoTotal,
                OrderBy.New(() => abastecimentoAfericaoTotal.VendedorId),
                DetachedCriteria.New(
                    () => abastecimentoAfericaoTotal.RegistradoraAberturaId == registradoraAberturaId));
        }
        #endregion


        /// <summary>
        /// Self-contained variant: opens a manager and a transaction, delegates to the overload
        /// that takes a manager, then commits, or rolls back and rethrows.
        /// </summary>
        public static void AtribuirVendaPagamentoPixEstornado(VendaPagamentoVO vendaPagamento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    AtribuirVendaPagamentoPixEstornado(em, vendaPagamento);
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
        /// Se em.BeginTransaction não for chamado, o parâmetro em deve ter uma transação iniciada por quem chamar o método
        /// </summary>
        /// <param name="em"></param>
        /// <param name="vendaPagamento"></param>
        public static void AtribuirVendaPagamentoPixEstornado(
            IEntityManager em,
            VendaPagamentoVO vendaPagamento)
        {
            // The flag is set on the caller's object before saving, so it stays true in memory
            // even if the save then throws.
            vendaPagamento.IsPixEstornado = true;

            // Save receives only the IsPixEstornado expression together with the entity.
            em.Save(vendaPagamento, () => vendaPagamento.IsPixEstornado);
        }

        #region GetVendaTipoByAtendimento

        /// <summary>
        /// Any type other than PreVenda, Delivery or Comanda maps to Venda. The atendimento
        /// argument is dereferenced directly.
        /// </summary>
        private static VendaTipoEnum GetVendaTipoByAtendimento(AtendimentoTempVW atendimento) => atendimento.Tipo switch
        {
            PreVendaTipoEnum.PreVenda => VendaTipoEnum.PreVenda,
            PreVendaTipoEnum.Delivery => VendaTipoEnum.Delivery,
            PreVendaTipoEnum.Comanda => VendaTipoEnum.Comanda,
            _ => VendaTipoEnum.Venda
        };
        #endregion

        #region ValorBaseCalculoIcms

        /// <summary>
        /// Para Csosn 101: Permite o aproveitamento do crédito de ICMS. Ex: (Base de Cálculo * Alíquota) / 100
        /// </summary>
        /// <param name="cst"></param>
        /// <param name="precoTotal"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static decimal ValorBaseCalculoCreditoIcms(string cst, decimal precoTotal)
        {
            // Codes are compared as exact strings: "201" is rejected, "101" returns the full total
            // (e.g. 150.00 gives a base of 150.00), and any other code, null included, gives zero.
            if (cst == "201")
            {
                throw new InvalidOperationException($"CST CSOSN '{cst}' não suportada.");
            }

            if (cst == "101")
            {
                return precoTotal;
            }

            return decimal.Zero;
        }

        public static decimal ValorBaseCalculoIcms(string cst, decimal reducaoBaseCalculo, decimal precoTotal, string modelo)
        {
            // A code that does not parse as an integer (null, empty or letters) gives a zero base
            // without an exception. "00" parses to 0 and "020" to 20.
            if (!int.TryParse(cst, out int icmsCst))
            {
                return decimal.Zero;
            }

            // Convert.ToInt32 returns 0 for a null modelo and throws FormatException for
            // non-numeric text. The listed codes are rejected only for models 55 and 65; under any
            // other model they fall through to a zero base.
            if (Convert.ToInt32(modelo).IsIn(55, 65) &&
                icmsCst.IsIn(10, 30, 51, 
                70, 201, 202, 203))
            {
                // The label comes from the code's length, not its value: "10" is labelled ICMS,
                // while "201" and "010" are labelled CSOSN.
                var cstTitulo = cst.Length == 2 ? "ICMS" : "CSOSN";
                throw new InvalidOperationException($"CST {cstTitulo} '{cst}' não suportada.");
            }

            //Para a CST 0: 
            //Com incidência do Icms Entrada, é totalmente tributado na etapa de entrada: Considerar o intervalo de 100% como o vBC 
            //Porem no Simples Nacional (CSOSN 101), o correto eh considerar o vBC como zero pois no cupom for exigido vBCCSOSN 
            //nao quando a nota eh de emissao propria e a empresa do Simples Nacional. No caso de uma empresa do Lucro Presumido 
            //normal com CST 0, sim considerar o vBC (VBCCST)
            //Para CSOSN 102 etc, vCC e vICMS como Zero
            if (icmsCst == 0)
            {
                return precoTotal;
            }
            else if (icmsCst == 20)
            {
                // reducaoBaseCalculo is a percentage. For example, a reduction of 40 on a total of
                // 200 gives (100 - 40) / 100 * 200 = 120.
                return (new decimal(100) - reducaoBaseCalculo) / new decimal(100) * precoTotal;
            }

            // Every other parsed code not rejected above, such as 40, 60, 90 or 102, gives a zero
            // base.
            return decimal.Zero;
        }
        #endregion

        #region ValorBaseCalculoPis/Confins

        /// <summary>
        /// Exact string match: "03" is rejected, "01" and "02" return the full total, and anything
        /// else gives zero, including "1" without its leading zero.
        /// </summary>
        public static decimal ValorBaseCalculoPis(string cst, decimal precoTotal)
        {
            if (cst == "03")
            {
                throw new InvalidOperationException($"CST PIS '{cst}' não suportada.");
            }

            if (cst == "01" ||
                cst == "02")
            {
                return precoTotal;
            }

            return decimal.Zero;

        }

        /// <summary>
        /// Same rules as ValorBaseCalculoPis, applied to COFINS codes.
        /// </summary>
        public static decimal ValorBaseCalculoCofins(string cst, decimal precoTotal)
        {
            if (cst == "03")
            {
                throw new InvalidOperationException($"CST COFINS '{cst}' não suportada.");
            }

            if (cst == "01" ||
                cst == "02")
            {
                return precoTotal;
            }

            return decimal.Zero;
        }
        #endregion

        #region PrintVenda

        /// <summary>
        /// Returns " - " followed by the pre-sale notes so the result can be appended directly to a
        /// printed line. Null or empty notes give an empty string.
        /// </summary>
        private static string FormatTextoObservacoes(ref PrintPreVendaComandaDeliveryHelper printPreVendaComandaDeliveryHelper)
        {
            if (!String.IsNullOrEmpty(printPreVendaComandaDeliveryHelper.venda.PreVendaObservacoes))
                return $" - {printPreVendaComandaDeliveryHelper.venda.PreVendaObservacoes}";

            return String.Empty;
        }

        /// <summary>
        /// Same pattern as FormatTextoObservacoes, reading the order-slip notes.
        /// </summary>
        private static string FormatComandaTextoObservacoes(ref PrintPreVendaComandaDeliveryHelper printPreVendaComandaDeliveryHelper)
        {
            if (!String.IsNullOrEmpty(printPreVendaComandaDeliveryHelper.venda.ComandaObservacoes))
                return $" - {printPreVendaComandaDeliveryHelper.venda.ComandaObservacoes}";

            return String.Empty;
        }

        /// <summary>
        /// Same pattern as FormatTextoObservacoes, reading the delivery notes.
        /// </summary>
        private static string FormatDeliveryTextoObservacoes(ref PrintPreVendaComandaDeliveryHelper printPreVendaComandaDeliveryHelper)
        {
            if (!String.IsNullOrEmpty(printPreVendaComandaDeliveryHelper.venda.DeliveryObservacoes))
                return $" - {printPreVendaComandaDeliveryHelper.venda.DeliveryObservacoes}";

            return String.Empty;
        }
        #endregion

        #region TypeBusiness

        /// <summary>
        /// Overload for the VO type. The null-conditional makes a null atendimento fall to the
        /// default arm, so it yields Venda instead of throwing.
        /// </summary>
        internal static VendaTipoEnum GetVendaTipoByAtendimento(AtendimentoTempVO pAtendimento) => pAtendimento?.Tipo switch
        {
            PreVendaTipoEnum.PreVenda => VendaTipoEnum.PreVenda,
            PreVendaTipoEnum.Delivery => VendaTipoEnum.Delivery,
            PreVendaTipoEnum.Comanda => VendaTipoEnum.Comanda,
            _ => VendaTipoEnum.Venda
        };
        #endregion
    }
}
