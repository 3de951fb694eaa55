/*
 * Checks whether a PDV sale's payment records already exist (cash-account entries, card, cheque,
 * on-credit and PIX), finds the stored sale that matches a PDV sale, and totals that sale's items.
 * Each existence check fills a DetachedCriteria from lambdas over a blank VO, queries with offset
 * 0 and limit 1, and reports whether any row came back. The credit, debit and PIX checks all run
 * through ChecarSeLancCaixaContaExiste, and the on-credit check reuses GetPagamentoPrazo. The
 * GetVenda overloads search by id, by pre-sale id, or by origin order code or matching sale
 * fields, then filter the results in memory. The two item-total methods run scalar aggregate SQL
 * over the sale's items.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        public static Boolean ChecarSeLancCaixaContaExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal? valorCredito, decimal? valorDebito, double? aberturaId)
        {
            // The blank VO is passed as the entity to query and is the target of every lambda
            // below, which is how the criteria name their columns.
            var lancCaixaConta = new PdvVendaPagamentoDinheiroVO();

            // Only the date part of data is compared, so any time of day on the same day gives the
            // same filter.
            var exp = DetachedCriteria.New(() => lancCaixaConta.CaixaConta == registradoraId,
                                           () => lancCaixaConta.CentroCusto == centroCustoId,
                                           () => lancCaixaConta.Data == data.Date,
                                           () => lancCaixaConta.NumCoo == numCoo);

            // A null amount adds no filter: the credit-only call ignores debit, the debit-only
            // call ignores credit, and passing both as null matches any amount.
            if (valorCredito != null)
                exp.Add(() => lancCaixaConta.ValorCredito == valorCredito.Value);

            if (valorDebito != null)
                exp.Add(() => lancCaixaConta.ValorDebito == valorDebito.Value);

            if (aberturaId != null)
                exp.Add(() => lancCaixaConta.AberturaPdv == aberturaId.Value);           

            // Only Id is projected and at most one row is fetched, so the result only says whether
            // a match exists.
            return DataUtils.Any(em, em.Query(lancCaixaConta, ExpressionList.New(() => lancCaixaConta.Id), exp, 0, 1));
        }

        public static Boolean ChecarSeLancCaixaContaCreditoExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal valorCredito, double? aberturaId)
        {
            // Debit is passed as null, so only the credit amount is filtered.
            return ChecarSeLancCaixaContaExiste(em, registradoraId, centroCustoId, numCoo, data, valorCredito, null, aberturaId);
        }

        public static Boolean ChecarSeLancCaixaContaDebitoExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal valorDebito, double? aberturaId)
        {
            // Credit is passed as null, so only the debit amount is filtered.
            return ChecarSeLancCaixaContaExiste(em, registradoraId, centroCustoId, numCoo, data, null, valorDebito, aberturaId);
        }

        public static Boolean ChecarSePagamentoCartaoExiste(IEntityManager em, double registradoraId, string nrDoc, string nrAutorizacao, DateTime vencimento)
        {
            // When IsEmpty reports either number as empty, the method returns false without
            // querying, so such card payments never count as existing.
            if (nrDoc.IsEmpty() || nrAutorizacao.IsEmpty())
                return false;

            var pagamentoCartao = new PdvVendaPagamentoCartaoVO();

            // No cost-centre or amount filter is used here: register, due date, document number
            // and authorization number must all match.
            var exp = DetachedCriteria.New(() => pagamentoCartao.CaixaConta == registradoraId,
                                            () => pagamentoCartao.Vencimento == vencimento.Date,
                                            () => pagamentoCartao.NrDoc == nrDoc,
                                            () => pagamentoCartao.NrAutorizacao == nrAutorizacao);

            return DataUtils.Any(em, em.Query(pagamentoCartao, ExpressionList.New(() => pagamentoCartao.CaixaConta), exp, 0, 1));
        }

        public static Boolean ChecarSePagamentoChequeExiste(IEntityManager em, double registradoraId, string numeroCheque, string numeroConta, DateTime vencimento, decimal valor)
        {
            var pagamentoCheque = new PdvVendaPagamentoChequeVO();

            // All five fields must match, including the exact value, so a cheque with the same
            // number but a different amount counts as a new payment.
            var exp = DetachedCriteria.New(() => pagamentoCheque.CaixaConta == registradoraId,
                                           () => pagamentoCheque.Vencimento == vencimento.Date,
                                           () => pagamentoCheque.NumeroCheque == numeroCheque,
                                           () => pagamentoCheque.NumeroConta == numeroConta,
                                           () => pagamentoCheque.Valor == valor);

            return DataUtils.Any(em, em.Query(pagamentoCheque, ExpressionList.New(() => pagamentoCheque.CaixaConta), exp, 0, 1));
        }

        public static Boolean ChecarSePagamentoPrazoExiste(IEntityManager em, double registradoraId, string numeroDocumento, double clienteId, DateTime vencimento, decimal valor)
        {
            // A non-null registradoraId is passed, so unlike some GetPagamentoPrazo callers this
            // check always filters by register.
            return GetPagamentoPrazo(em, registradoraId, numeroDocumento, clienteId, vencimento, valor) != null;
        }

        public static Boolean ChecarSePagamentoPixExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal valor, double? aberturaId)
        {
            // A PIX payment is checked as a cash-account credit entry whose credit equals valor,
            // with debit left unfiltered.
            return ChecarSeLancCaixaContaCreditoExiste(em, registradoraId, centroCustoId, numCoo, data, valor, aberturaId);
        }

        public static PdvVendaPagamentoPrazoVO GetPagamentoPrazo(IEntityManager em, double? registradoraId, String numeroDocumento, double clienteId, DateTime vencimento, decimal valor, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var pagamentoPrazo = new PdvVendaPagamentoPrazoVO();

            // Without caller-supplied expressions only CaixaConta is selected, so callers that
            // need other fields of the returned VO must pass them.
            expressions = expressions ?? ExpressionList.New(() => pagamentoPrazo.CaixaConta);

            var exp = DetachedCriteria.New(() => pagamentoPrazo.Vencimento == vencimento.Date,
                                           () => pagamentoPrazo.Valor == valor,
                                           () => pagamentoPrazo.NumeroDocumento == numeroDocumento,
                                           () => pagamentoPrazo.Cliente == clienteId);

            // A null registradoraId adds no register filter, so the search spans every register.
            if (registradoraId.HasValue)
                exp.Add(() => pagamentoPrazo.CaixaConta == registradoraId);

            // The query returns at most one row, so the result is that row, or null when nothing
            // matches.
            return em.Query(pagamentoPrazo, expressions, exp, 0, 1).ToArray<PdvVendaPagamentoPrazoVO>().FirstOrDefault();
        }

        public static String FormatNumeroDocumentoIdOrigemPdv(PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv)
        {
            return FormatNumeroDocumentoIdOrigemPdv(vendaPdv.Id.ToDouble(), vendaPdv.NumCOO, vendaPdv.NumeroSerie);
        }

        public static String FormatNumeroDocumentoIdOrigemPdv(double vendaId, int numCoo, string numeroSerie)
        {
            // {2:0} prints the double id with no decimals. For example, series "ABC", COO 125 and
            // id 4087.0 give "ABC|125|4087".
            return String.Format("{0}|{1}|{2:0}", numeroSerie, numCoo, vendaId);
        }

        public static PdvVendaVO GetVenda(IEntityManager em, double vendaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var vendaSafe = new PdvVendaVO();

            // The default column list comes from GetVendaExpressionList for the same blank VO.
            expressions = expressions ?? GetVendaExpressionList(vendaSafe);

            return EntityUtils.GetEntityByCriteria(em, vendaSafe, expressions, DetachedCriteria.New(() => vendaSafe.Id == vendaId));
        }

        public static PdvVendaVO GetVenda(IEntityManager em, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv, String pedidoIdOrigemPdv, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var vendaSafe = new PdvVendaVO();

            expressions = expressions ?? GetVendaExpressionList(vendaSafe);

            var exp = new DetachedCriteria();

            // A pre-sale id that is set and non-zero takes priority: the stored sale is looked up
            // by that id alone.
            if (vendaPdv.PreVendaId != null && vendaPdv.PreVendaId != 0)
            {
                exp = DetachedCriteria.New(() => vendaSafe.Id == vendaPdv.PreVendaId);
            }
            else
            {
                // Otherwise the criteria form an OR. One branch matches the origin order code. The
                // other branch, added only when both client and seller are set, requires client,
                // seller, date, COO and series all to match.
                exp.Disjunction = Restrictions.Disjunction();

                var conjunction = Restrictions.Conjunction();
                conjunction.Add(() => vendaSafe.PalmPedido == pedidoIdOrigemPdv);
                exp.Disjunction.Add(conjunction);

                if (vendaPdv.Cliente != null && vendaPdv.Vendedor != null)
                {
                    conjunction = Restrictions.Conjunction();
                    conjunction.Add(() => vendaSafe.Cliente == vendaPdv.Cliente.Id);
                    conjunction.Add(() => vendaSafe.Vendedor == vendaPdv.Vendedor.Id);
                    conjunction.Add(() => vendaSafe.Data == vendaPdv.DataHora.Date);
                    conjunction.Add(() => vendaSafe.NumCoo == (Decimal)vendaPdv.NumCOO);
                    conjunction.Add(() => vendaSafe.NumeroSerie == vendaPdv.NumeroSerie);
                    exp.Disjunction.Add(conjunction);
                }
            }

            // Results are ordered by Id descending, so the loop below picks the highest-Id
            // candidate that passes.
            var vendas = em.GetAllList(vendaSafe, OrderByDesc.New(() => vendaSafe.Id), expressions, exp);

            // Resetting to null makes the method return null when no candidate passes the check
            // below.
            vendaSafe = null;

            foreach (var item in vendas)
            {
                // Every candidate must also have the PDV sale's date and COO, even one found by
                // pre-sale id or order code. For example, a pre-sale stored with COO 120 is
                // rejected for a PDV sale with COO 125.
                if (item.Data.Date == vendaPdv.DataHora.Date && item.NumCoo.ToInteger() == vendaPdv.NumCOO)
                {
                    vendaSafe = item;
                    break;
                }
            }

            return vendaSafe;
        }

        public static Decimal GetVendaItemValorTotalLiquido(IEntityManager em, VendaVO venda, Boolean isAtendimentoMesa = false)
        {
            var vendaItem = new PdvVendaItemVO();

            // Column and table names are read from the entity's mapping attributes, so the raw SQL
            // follows the mapping.
            var columnPrecoVenda = ManagedEntityUtils.GetColumnAttribute(() => vendaItem.PrecoVenda).Name;
            var columnQuantidade = ManagedEntityUtils.GetColumnAttribute(() => vendaItem.Quantidade).Name;
            var columnDescontoGeralValor = ManagedEntityUtils.GetColumnAttribute(() => vendaItem.DescontoGeralValor).Name;
            var columnJurosGeralValor = ManagedEntityUtils.GetColumnAttribute(() => vendaItem.JurosGeralValor).Name;
            var columnVenda = ManagedEntityUtils.GetColumnAttribute(() => vendaItem.Venda).Name;
            var columnAtendimentoMesaPedidoPDVValido = ManagedEntityUtils.GetColumnAttribute(() => vendaItem.AtendimentoMesaPedidoPDVValido).Name;
            

            // Each item's price times quantity is cast to NUMERIC(15,2), its discount is
            // subtracted and its interest added, and the results are summed. For example, 2.50 × 4
            // = 10.00, minus 1.00 discount, plus 0.50 interest gives 9.50 per item. COALESCE
            // returns 0 when the sale has no items.
            var sql = $"SELECT COALESCE(SUM(CAST(({columnPrecoVenda} * {columnQuantidade}) AS NUMERIC(15,2)) - {columnDescontoGeralValor} + {columnJurosGeralValor}), 0) AS t" +
                      $" FROM {vendaItem.TableAttribute.Name}" +
                      $" WHERE {columnVenda} = {venda.Id}";
            // For table service, only items whose valid-order flag equals 1 are counted.
            if (isAtendimentoMesa)
            {
                sql += $" AND {columnAtendimentoMesaPedidoPDVValido} = 1";
            }

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        public static decimal GetVendaItemValorTotalDescontoGeral(IEntityManager em, VendaVO venda, Boolean isAtendimentoMesa = false)
        {
            var vendaItem = new PdvVendaItemVO();

            // Builds COALESCE(SUM(DescontoGeralValor), 0) with the query builder, filtered by sale
            // id, so a sale with no items gives 0.
            var query = DBQuery
                    .Select()
                    .Field(DBFunction.Function(Function.Coalesce, new DBClause[] { DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => vendaItem.DescontoGeralValor, null)), DBConst.Decimal(0) }))
                    .From(vendaItem)
                    .WhereField(vendaItem.TableAttribute.Name, () => vendaItem.Venda, Compare.Equal, DBConst.Int32(venda.Id));
            if (isAtendimentoMesa)
            {
                // Like the net-total method, table service sums only items flagged 1.
                query = query.AndWhere(vendaItem.TableAttribute.Name, () => vendaItem.AtendimentoMesaPedidoPDVValido, Compare.Equal, DBConst.Int32(1));
            }

            // The query is rendered as SQL text using the entity manager's database-specific
            // builder.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            var valor = DataUtils.ExecuteScalar<decimal>(em, sql);
            // The summed discount is rounded to two decimal places with MathUtils.Round before it
            // is returned.
            var arredondado = MathUtils.Round(valor, 2);
            return arredondado;
        }
    }
}
