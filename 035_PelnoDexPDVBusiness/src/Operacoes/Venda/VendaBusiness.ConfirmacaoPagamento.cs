/*
 * Answers payment and dispensing questions about sales. The public entry points either open their
 * own entity manager or use the caller's, then query views and payment tables with criteria built
 * as an OR of id equalities, joined to fixed conditions. The credit and debit checks run in two
 * steps: GetVendaPagamentoCartaoCollection narrows the sale's payments to the card kind asked for,
 * and ContemVendaPagamentoCartao then looks up the card row for those payments.
 * GetVendaItemAbastecimentos is shared by the two dispensing lookups. Both check for an empty sale
 * list before calling it.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// The origin ids of the dispensings sold in items (not cancelled) of the given sales.
        /// </summary>
        public static IList<double> GetAbastecimentoIdsByVendas(IList<double> vendaIds)
        {
            // An empty list returns before an entity manager is created.
            if (vendaIds.Count == 0)
                return new double[0];

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                // Items with no origin id are dropped and repeated origins are merged. Example:
                // origins 5, 5 and none give [5].
                return GetVendaItemAbastecimentos(em, vendaIds)
                    .Where(v => v.AbastecimentoOrigemId.HasValue)
                    .Select(v => v.AbastecimentoOrigemId.Value)
                    .Distinct()
                    .ToList();
            }
        }

        /// <summary>
        /// Whether one of the dispensings (manual entries aside) is already in an item of a sale
        /// still open or not yet sent to the back office; the out value describes that item.
        /// </summary>
        public static bool ContemAbastecimentoEmVendaAbertaOuNaoEnviada(IList<AbastecimentoTempVO> abastecimentos, out VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            vendaItemAbastecimento = null;
            // Manual entries are left out of the check. If every entry is manual, the result is
            // false and the out value stays null.
            var origemIds = abastecimentos.Where(a => !a.IsLancamentoManual).Select(a => a.OrigemId).ToList();
            if (origemIds.Count == 0)
                return false;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                // Sale ids come from GetVendasAbertasOuNaoEnviadasIds. If there are none, no item
                // query is made.
                var vendaIds = GetVendasAbertasOuNaoEnviadasIds(em);
                if (vendaIds.Count == 0)
                    return false;

                // Stops at the first uncancelled item whose origin matches one of the dispensings,
                // and returns that item through the out value.
                vendaItemAbastecimento = GetVendaItemAbastecimentos(em, vendaIds)
                    .FirstOrDefault(v => v.AbastecimentoOrigemId.HasValue && origemIds.Contains(v.AbastecimentoOrigemId.Value));
                return vendaItemAbastecimento != null;
            }
        }

        /// <summary>
        /// The control ids of the vouchers taken as payment in the sales of a till opening.
        /// </summary>
        public static IList<string> GetVendaPagamentoValeIdOrigemControleList(IEntityManager em, double registradoraAberturaId)
        {
            var vendaPagamento = new VendaPagamentoVO();
            // Only IdOrigemControle is loaded, and only for voucher payments whose control id is
            // set. Distinct merges a control id that appears on more than one payment.
            return em.GetAllArray<VendaPagamentoVO>(vendaPagamento, ExpressionList.New<object>(() => vendaPagamento.IdOrigemControle),
                    DetachedCriteria.New(
                        () => vendaPagamento.Venda.RegistradoraAbertura.Id == registradoraAberturaId,
                        () => vendaPagamento.FormaPagamento.MeioPagamento.Vale == true,
                        () => vendaPagamento.IdOrigemControle != null))
                .Select(p => p.IdOrigemControle)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Whether the sale has a PIX payment not reversed; the out value is its EndToEndId, null
        /// for a static PIX.
        /// </summary>
        public static bool IsPixConfirmado(this VendaVO venda, out string endToEndId)
        {
            endToEndId = null;
            // A null sale and an unsaved sale both return false with a null out value.
            if (venda?.Id == null)
                return false;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var pix = new VendaPagamentoPixVW();
                // Reversed PIX payments are excluded. When several rows remain, the first one
                // decides the result.
                var pagamento = em.GetAllArray<VendaPagamentoPixVW>(pix, ExpressionList.New<object>(() => pix.Id, () => pix.EndToEndIdPix),
                    DetachedCriteria.New(() => pix.Venda.Id == venda.Id, () => pix.IsPixEstornado == false)).FirstOrDefault();
                endToEndId = pagamento?.EndToEndIdPix;
                return pagamento != null;
            }
        }

        /// <summary>
        /// Filters the sale's payments down to credit payments made by card or TEF, then looks up
        /// their card row. The caller's manager is used for both steps.
        /// </summary>
        public static bool IsCartaoCreditoConfirmado(this VendaVO venda, out string nrAutorizacao, out string cnpj, out bool isTef, ref IEntityManager em)
        {
            return ContemVendaPagamentoCartao(em, GetVendaPagamentoCartaoCollection(em, venda, true), out nrAutorizacao, out cnpj, out isTef);
        }

        /// <summary>
        /// Same as the credit check, but for debit payments.
        /// </summary>
        public static bool IsCartaoDebitoConfirmado(this VendaVO venda, out string nrAutorizacao, out string cnpj, out bool isTef, ref IEntityManager em)
        {
            return ContemVendaPagamentoCartao(em, GetVendaPagamentoCartaoCollection(em, venda, false), out nrAutorizacao, out cnpj, out isTef);
        }

        /// <summary>
        /// Looks for the card row of the given payments (of one sale); the first one found gives the
        /// authorization number, the network's CNPJ and whether it came through TEF.
        /// </summary>
        public static bool ContemVendaPagamentoCartao(IEntityManager em, IEnumerable<VendaPagamentoVO> pagamentos, out string nrAutorizacao, out string cnpj, out bool isTef)
        {
            nrAutorizacao = null;
            cnpj = null;
            isTef = false;

            // Payments without an Id are ignored. If none have one, the out values keep their
            // defaults and the result is false.
            var pagamentoIds = pagamentos.Where(p => p.Id.HasValue).Select(p => p.Id.Value).ToList();
            if (pagamentoIds.Count == 0)
                return false;
            // A payment's code counts within its sale (the sale is part of its key).
            var vendaId = pagamentos.First(p => p.Id.HasValue).Venda.Id;

            var cartao = new VendaPagamentoCartaoVO();
            var ids = new Disjunction();
            foreach (var id in pagamentoIds)
            {
                var pagamentoId = id;
                ids.Add(() => cartao.VendaPagamento.Id == pagamentoId);
            }

            // The query matches the sale and any of the payment ids. When several card rows match,
            // the first one returned fills the out values.
            var row = em.GetAllArray<VendaPagamentoCartaoVO>(cartao,
                ExpressionList.New<object>(() => cartao.VendaPagamento.Id, () => cartao.NrAutorizacao, () => cartao.IsTef, () => cartao.RedeCartao.Cnpj),
                DetachedCriteria.New(() => cartao.VendaPagamento.Venda.Id == vendaId).Add(ids)).FirstOrDefault();
            if (row == null)
                return false;

            nrAutorizacao = row.NrAutorizacao;
            // When the row has no card network, the CNPJ stays null but the result is still true.
            cnpj = row.RedeCartao?.Cnpj;
            isTef = row.IsTef;
            return true;
        }

        /// <summary>
        /// Loads only the Id and the flags that the filter below reads.
        /// </summary>
        private static IList<VendaPagamentoVO> GetVendaPagamentoCartaoCollection(IEntityManager em, VendaVO venda, bool credito)
        {
            var pagamento = new VendaPagamentoVO();
            // A payment is kept when its means is card or TEF and its form is of the requested
            // kind. Example: with credito false, a TEF debit payment is kept and a card credit
            // payment is dropped.
            return GetVendaPagamentoCollection(em, venda, ExpressionList.New<object>(() => pagamento.Id,
                    () => pagamento.FormaPagamento.IsCartaoCredito, () => pagamento.FormaPagamento.IsCartaoDebito,
                    () => pagamento.FormaPagamento.MeioPagamento.Cartao, () => pagamento.FormaPagamento.MeioPagamento.TEF))
                .Where(p => (p.FormaPagamento.MeioPagamento.Cartao || p.FormaPagamento.MeioPagamento.TEF)
                    && (credito ? p.FormaPagamento.IsCartaoCredito : p.FormaPagamento.IsCartaoDebito))
                .ToList();
        }

        /// <summary>
        /// The sales of the period that were finished (closed or concluded) and hold no valid
        /// NF-e, oldest first.
        /// </summary>
        public static VendaListVO GetVendasConcluidasSemNFePorPeriodo(DateTime dataInicial, DateTime dataFinal)
        {
            // The range starts at midnight of the first day and ends before midnight after the
            // last day, so the whole last day is included whatever the times passed in.
            var inicio = dataInicial.Date;
            var fim = dataFinal.Date.AddDays(1);
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var venda = new VendaVO();
                var estados = new Disjunction();
                estados.Add(() => venda.Estado == VendaEstadoEnum.Fechada);
                estados.Add(() => venda.Estado == VendaEstadoEnum.Concluida);
                var vendas = em.GetAllArray<VendaVO>(venda, GetVendaDefaultExpressionsList(),
                    DetachedCriteria.New(() => venda.DataHora >= inicio, () => venda.DataHora < fim).Add(estados));
                // The NF-e check runs once per sale, on the same manager, after the query. The
                // remaining sales are ordered by Id.
                return new VendaListVO(vendas.Where(v => !NfeBusiness.ContemNFeValida(em, v)).OrderBy(v => v.Id));
            }
        }

        /// <summary>
        /// Looks up each id on its own. Ids with no sale are skipped, and the sales keep the order
        /// of the ids given.
        /// </summary>
        public static VendaListVO GetVendasPorIds(IList<double> vendaIds)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
                return new VendaListVO(vendaIds.Select(id => GetVendaPorId(em, id)).Where(v => v != null));
        }

        private static IList<VendaItemAbastecimentoVW> GetVendaItemAbastecimentos(IEntityManager em, IList<double> vendaIds)
        {
            var vw = new VendaItemAbastecimentoVW();
            var vendas = new Disjunction();
            foreach (var id in vendaIds)
            {
                var vendaId = id;
                vendas.Add(() => vw.VendaId == vendaId);
            }

            // Cancelled items are excluded. Each sale id is ORed into the condition, for example
            // Cancelado = false AND (VendaId = 1 OR VendaId = 2).
            return em.GetAllArray<VendaItemAbastecimentoVW>(vw, ExpressionList.New<object>(() => vw),
                DetachedCriteria.New(() => vw.Cancelado == false).Add(vendas));
        }
    }
}
