/*
 * Answers yes/no and lookup questions about a stored sale's payments and items by building
 * criteria queries limited to one row, then testing whether a row comes back. Overloads that
 * receive an IEntityManager run on the caller's manager. The others open their own PdvEntity
 * manager in a using block, which disposes it. Every method first checks for a null or unsaved
 * sale (or payment) and returns a fixed default without querying: usually false, but true, an
 * empty array or 0 in some methods. Each method creates a fresh VO instance that serves only as
 * the alias the lambda expressions refer to.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Returns true when at least one card record belongs to any payment of this sale. Only
        /// NrDoc is selected, and skip 0 with max 1 limits the fetch to a single row, because only
        /// existence matters.
        /// </summary>
        public static bool ContemVendaPagamentoCartao(IEntityManager em, VendaVO venda)
        {
            // A sale with no Id has not been persisted, so no payment rows can reference it, and
            // the method returns false without touching the database.
            if (venda is null || venda.Id == null)
                return false;

            // The new instance is never filled or read; it only gives the criteria and property
            // lambdas a typed path to express the joins.
            var vendaPagamentoCartaoVO = new VendaPagamentoCartaoVO();

            var criteria = DetachedCriteria.New(
                () => vendaPagamentoCartaoVO.VendaPagamento.Venda.Id == venda.Id
                );

            var properties = ExpressionList.New(
                () => vendaPagamentoCartaoVO.NrDoc
                );

            var query = em.Query(vendaPagamentoCartaoVO, properties, criteria, 0, 1);

            // Existence is decided by DataUtils.Any over the one-row query, and that boolean is
            // returned as is.
            var result = DataUtils.Any(em, query);

            return result;
        }

        /// <summary>
        /// This overload repeats the guard so that no entity manager is created for an unsaved
        /// sale, then delegates to the overload that takes a manager.
        /// </summary>
        public static bool ContemVendaPagamentoCredito(VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return false;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return ContemVendaPagamentoCredito(em, venda);
        }

        /// <summary>
        /// True when any payment of the sale uses a payment form whose means of payment has the
        /// Credito flag set; it selects only the payment Id.
        /// </summary>
        public static bool ContemVendaPagamentoCredito(IEntityManager em, VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return false;

            var vendaPagamentoVO = new VendaPagamentoVO();

            var query = QueryCommand.Of(em, vendaPagamentoVO)
                .Select(
                    ExpressionList.New(() => vendaPagamentoVO.Id)
                )
                .Where(
                    DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento.Credito == true)
                )
                .Max(1);

            var result = DataUtils.Any(em, query);

            return result;
        }

        /// <summary>
        /// Matches payments whose change went back as credit. All of these must hold: the change
        /// means is flagged Credito, ValorIntegral is strictly greater than Valor, and the payment
        /// form is credit, check or Prazo. For example, ValorIntegral 100 against Valor 80 matches,
        /// while 80 against 80 does not.
        /// </summary>
        public static bool ContemVendaPagamentoTrocoCredito(IEntityManager em, VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return false;

            var vendaPagamentoVO = new VendaPagamentoVO();

            var criteria = DetachedCriteria.New(
                () => vendaPagamentoVO.Venda.Id == venda.Id,
                () => vendaPagamentoVO.MeioPagamentoTroco.Credito == true,
                () => vendaPagamentoVO.ValorIntegral.GtProperty(vendaPagamentoVO.Valor)
            );

            // The disjunction ORs the three payment-means flags. Adding it to criteria.Conjunction
            // ANDs that whole group with the three conditions built above.
            var junctionOr = Restrictions.Disjunction();
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Credito == true);
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Cheque == true);
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Prazo == true);

            criteria.Conjunction.Add(junctionOr);

            var query = QueryCommand.Of(em, vendaPagamentoVO)
                .Select(
                    ExpressionList.New(() => vendaPagamentoVO.Id)
                )
                .Where(
                    criteria
                )
                .Max(1);

            var result = DataUtils.Any(em, query);

            return result;
        }

        /// <summary>
        /// Same shape as the credit-change check, but the change means must be flagged Vale. It
        /// accepts five payment means, and it has no ValorIntegral/Valor comparison, so a matching
        /// payment counts even if no amount exceeds Valor.
        /// </summary>
        public static bool ContemVendaPagamentoTrocoVale(IEntityManager em, VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return false;

            var vendaPagamentoVO = new VendaPagamentoVO();

            var criteria
                = DetachedCriteria.New(
                    () => vendaPagamentoVO.Venda.Id == venda.Id,
                    () => vendaPagamentoVO.MeioPagamentoTroco.Vale == true
                );

            // Any one of these five flags on the payment form's means satisfies the OR group,
            // which is then ANDed with the sale and change-means conditions.
            var junctionOr = Restrictions.Disjunction();
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Vale == true);
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Cheque == true);
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Prazo == true);
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Cartao == true);
            junctionOr.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Dinheiro == true);

            criteria.Conjunction.Add(junctionOr);

            var query = QueryCommand.Of(em, vendaPagamentoVO)
                .Select(
                    ExpressionList.New(() => vendaPagamentoVO.Id)
                )
                .Where(
                    criteria
                )
                .Max(1);

            var result = DataUtils.Any(em, query);

            return result;
        }

        /// <summary>
        /// Looks for a parcel tied to this exact payment. Payment Id, sale Id and payment form Id
        /// must all match the given payment.
        /// </summary>
        public static bool ContemVendaPagamentoParcela(IEntityManager em, VendaPagamentoVO vendaPagamento)
        {
            if (vendaPagamento is null || vendaPagamento.Venda is null || vendaPagamento.Venda.Id == null)
                return false;

            var vendaPagamentoParcela = new VendaPagamentoParcelaVO();

            var properties = ExpressionList.New(
                () => vendaPagamentoParcela.VendaPagamento.Id
            );

            var criteria = DetachedCriteria.New(
                () => vendaPagamentoParcela.VendaPagamento.Id == vendaPagamento.Id,
                () => vendaPagamentoParcela.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id,
                () => vendaPagamentoParcela.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id
            );

            var query = em.Query(vendaPagamentoParcela, properties, criteria, skip: 0, max: 1);

            var result = DataUtils.Any(em, query);

            return result;
        }

        /// <summary>
        /// True when the given payment of the sale has a card record flagged IsTef. Unlike the
        /// other checks, it materializes the query with ToArray and tests the first element for
        /// null instead of calling DataUtils.Any. Max(1) keeps that array to at most one element.
        /// </summary>
        public static bool ContemVendaPagamentoPixTef(IEntityManager em, VendaPagamentoVO vendaPagamento)
        {
            if (vendaPagamento is null || vendaPagamento.Venda is null || vendaPagamento.Venda.Id == null)
                return false;

            var vendaPagamentoCartaoVO = new VendaPagamentoCartaoVO();

            var criteria = DetachedCriteria.New(
                () => vendaPagamentoCartaoVO.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id,
                () => vendaPagamentoCartaoVO.VendaPagamento.Id == vendaPagamento.Id,
                () => vendaPagamentoCartaoVO.IsTef == true
                );

            var query = QueryCommand.Of(em, vendaPagamentoCartaoVO)
                .Select(() => vendaPagamentoCartaoVO.VendaPagamento.Id)
                .Where(criteria)
                .Max(1);

            // FirstOrDefault yields null on an empty result, which becomes false below; any
            // returned row means true.
            var item = query.ToArray().FirstOrDefault();
            if (item is null)
                return false;

            return true;
        }

        /// <summary>
        /// True when the sale has at least one item not marked Cancelado. It opens and disposes its
        /// own manager.
        /// </summary>
        public static bool ContemItemVendido(VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return false;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVO();

                var query = em.Query(
                    vendaItem,
                    ExpressionList.New(() => vendaItem.Id),
                    DetachedCriteria.New(
                        () => vendaItem.Venda.Id == venda.Id,
                        () => vendaItem.Cancelado == false
                    ),
                    skip: 0,
                    max: 1
                );

                var result = DataUtils.Any(em, query);

                return result;
            }
        }
        /// <summary>
        /// Only sales of type VENDA_COM_VENDEDOR are queried. For those, it requires a
        /// non-cancelled item with IsServico false.
        /// </summary>
        public static bool ContemItemNaoServicoVendido(VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return false;

            // Any other sale type returns true at once, without looking at its items, so even a
            // sale with no items gives true here.
            if (venda.Tipo != VendaTipoEnum.VENDA_COM_VENDEDOR)
                return true;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVO();

                var query = QueryCommand.Of(em, vendaItem)
                    .Select(
                        ExpressionList.New(() => vendaItem.Id)
                    )
                    .Where(
                        DetachedCriteria.New(
                            () => vendaItem.Venda.Id == venda.Id,
                            () => vendaItem.Cancelado == false,
                            () => vendaItem.IsServico == false
                        )
                    )
                    .Max(1);

                var result = DataUtils.Any(em, query);
                return result;
            }
        }
        /// <summary>
        /// Works in two steps on one manager. First it looks up a price table whose ClienteId
        /// equals the customer's Id. Then it checks for a non-cancelled item of the sale priced
        /// with that table.
        /// </summary>
        public static bool ContemItemVendidoComTabalePrecoPorCliente(VendaVO venda, ClienteVO cliente)
        {
            if (venda is null || venda.Id == null || cliente is null || cliente.Id == null)
                return false;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var tabelaPreco = new TabelaPrecoVO();

                // Max(1) with no ordering takes a single table for the customer, and only that
                // table's Id is used in the item query.
                double? tabelaPrecoId = QueryCommand.Of(em, tabelaPreco)
                    .Select(
                        ExpressionList.New(
                            () => tabelaPreco.Id
                        )
                    )
                    .Where(
                        DetachedCriteria.New(
                            () => tabelaPreco.ClienteId == cliente.Id
                        )
                    )
                    .Max(1)
                    .ToArray<TabelaPrecoVO>().FirstOrDefault()?.Id;

                // With no price table for the customer, no item can reference one, so the item
                // query is skipped.
                if (tabelaPrecoId is null)
                    return false;

                var vendaItem = new VendaItemVO();

                var query = QueryCommand.Of(em, vendaItem)
                    .Select(
                        ExpressionList.New(() => vendaItem.Id)
                    )
                    .Where(
                        DetachedCriteria.New(
                            () => vendaItem.Venda.Id == venda.Id,
                            () => vendaItem.TabelaPreco.Id == tabelaPrecoId,
                            () => vendaItem.Cancelado == false
                        )
                    )
                    .Max(1);

                var result = DataUtils.Any(em, query);

                return result;
            }
        }

        /// <summary>
        /// The guard returns true here, not false, so a null or unsaved sale counts as containing
        /// only Epharma items.
        /// </summary>
        public static bool ContemSomenteProdutoEpharmaItemVendido(VendaVO venda)
        {
            if (venda is null || venda.Id == null)
                return true;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVW();

                // Searches the item view for any row of the sale with IsEpharma false. The
                // ordering does not change whether such a row exists.
                var query = QueryCommand.Of(em, vendaItem)
                    .Select(() => vendaItem.IsEpharma)
                    .Where(
                        DetachedCriteria.New(
                            () => vendaItem.Venda.Id == venda.Id,
                            () => vendaItem.IsEpharma == false
                            )
                    )
                    .OrderBy(
                        OrderBy.New(
                            () => vendaItem.IsEpharma
                        )
                    )
                    .Max(1);

                // Negating the existence test gives true when no non-Epharma item is found, which
                // also holds for a sale with no items at all.
                var result = !(DataUtils.Any(em, query));

                return result;
            }
        }

        /// <summary>
        /// Returns the view rows for every item of the sale, filling only Ean, Descricao,
        /// PrecoUnitarioLiquido, Quantidade and PrecoTotalLiquido. The criteria filter by sale Id
        /// only, with no IsEpharma condition.
        /// </summary>
        public static IList<VendaItemVW> GetAllProdutoEpharmaCollection(VendaVO venda)
        {
            // Unsaved or null sales get an empty array rather than null, so callers can iterate
            // the result directly.
            if (venda is null || venda.Id == null)
                return new VendaItemVW[0];

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVW();

                var items = em.GetAllArray<VendaItemVW>(
                    vendaItem,
                    ExpressionList.New(
                        () => vendaItem.Ean,
                        () => vendaItem.Descricao,
                        () => vendaItem.PrecoUnitarioLiquido,
                        () => vendaItem.Quantidade,
                        () => vendaItem.PrecoTotalLiquido
                        ),
                    DetachedCriteria.New(
                        () => vendaItem.Venda.Id == venda.Id
                        )
                    );

                return items;
            }
        }

        /// <summary>
        /// Returns the Cfop of one item of the sale, whichever single row the unordered one-row
        /// query yields, converted with ConvertibleUtils.ToInteger.
        /// </summary>
        public static int GetAnyCfopIdFromVendaItens(VendaVO venda)
        {
            // A null or unsaved sale returns 0, a different value from the saved-but-empty case
            // below.
            if (venda is null || venda.Id == null)
                return 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var vendaItem = new VendaItemVO();

                // The alias variable is overwritten with the fetched row, or with null when the
                // sale has no items; only Cfop is selected, so other fields of that row are not
                // filled.
                vendaItem = em.Query(
                    vendaItem,
                    ExpressionList.New(
                        () => vendaItem.Cfop),
                    DetachedCriteria.New(
                        () => vendaItem.Venda.Id == venda.Id
                        ),
                    0,
                    1
                    ).ToArray<VendaItemVO>().FirstOrDefault();

                // A saved sale with no items returns the fixed value 5102 instead of 0.
                if (vendaItem is null)
                    return 5102;

                return ConvertibleUtils.ToInteger(vendaItem.Cfop);
            }
        }
    }
}
