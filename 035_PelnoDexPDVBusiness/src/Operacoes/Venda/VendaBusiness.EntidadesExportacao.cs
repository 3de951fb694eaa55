/*
 * Collects, for one sale, the entities that are handed out for export and returns them as a set.
 * The private collector checks that a finished sale has its required links. It then adds the sale,
 * its NFe records and its items. Further groups are added step by step as the sale's state allows:
 * the identified consumer, then payments, installments, card and cheque data, fuel dispensing,
 * vehicle identification, tickets and merged gourmet service records. Cancelled sales take a
 * separate public path that opens its own entity manager, picks the next cancelled sale and
 * exports only that sale and its NFe records. Two small predicates classify a sale by type and
 * pre-sale state.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Resources.Globalization;
using Veltatec.Data;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Every query runs through the caller's entity manager, and every query filters on
        /// venda.Id, so the sale must already have an Id for its related rows to be found.
        /// </summary>
        private static IEnumerable<PdvEntity> GetEntidadesDeVendasParaExportacao(IEntityManager em, VendaVO venda)
        {
            // A HashSet keeps an entity once when PdvEntity's equality treats two instances as
            // equal, so an entity reached by more than one query is not exported twice.
            var entidades = new HashSet<PdvEntity>();

            // A null sale gives an empty set rather than an exception.
            if (venda == null)
                return entidades;

            // Only sales past EmAndamento must have Operacao, Registradora, Vendedor and Cliente
            // filled in; a sale still in progress skips these checks.
            if (venda.Estado != VendaEstadoEnum.EmAndamento)
                try
                {
                    EntityUtils.FieldIsNullOrEmptyException<VendaVO, OperacaoVO>(venda, entity => entity.Operacao);
                    EntityUtils.FieldIsNullOrEmptyException<VendaVO, FinanceiroRegistradoraVO>(venda, entity => entity.Registradora);
                    EntityUtils.FieldIsNullOrEmptyException<VendaVO, VendedorVO>(venda, entity => entity.Vendedor);
                    EntityUtils.FieldIsNullOrEmptyException<VendaVO, ClienteVO>(venda, entity => entity.Cliente);
                }
                catch (Exception e)
                {
                    // Whatever a field check throws is rethrown as InvalidOperationException, with
                    // the localized failure text placed before the original message.
                    throw new InvalidOperationException(StringResources.OperacaoVenda_LancamentoRealizado_Falha + e.Message);
                }

            // The sale goes in first and is part of every non-empty result.
            entidades.Add(venda);

            var nfe = new NfeVO();
            // The expression list names the NFe fields requested, including both XML bodies and
            // the cancellation protocol; the criteria keeps only NFe rows whose Venda.Id matches
            // this sale.
            foreach (var obj in em.GetAllArray(nfe,
                ExpressionList.New(
                    () => nfe.Venda.Id,
                    () => nfe.Modelo,
                    () => nfe.Serie,
                    () => nfe.NumeroNf,
                    () => nfe.CodigoNf,
                    () => nfe.Chave,
                    () => nfe.TipoEmissao,
                    () => nfe.XmlNFe,
                    () => nfe.XmlProcessoNFe,
                    () => nfe.NumeroRecibo,
                    () => nfe.NumeroProtocolo,
                    () => nfe.NumeroProtocoloCancelamento,
                    () => nfe.Status),
                DetachedCriteria.New(
                    () => nfe.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            var vendaItem = new VendaItemGeralVW();
            // The items are requested ordered by Id. The plain vendaItem expression requests the
            // item itself, alongside the listed product and price-table fields.
            foreach (var obj in em.GetAllArray(vendaItem,
                OrderBy.New(() => vendaItem.Id),
                ExpressionList.New(
                    () => vendaItem,
                    () => vendaItem.Venda.Id,
                    () => vendaItem.Produto.Id,
                    () => vendaItem.Produto.PrecoCompra,
                    () => vendaItem.Produto.PrecoCusto,
                    () => vendaItem.Ean,
                    () => vendaItem.Descricao,
                    () => vendaItem.TabelaPreco.Id,
                    () => vendaItem.TabelaPreco.IdGestor
                    ),
                DetachedCriteria.New(
                    () => vendaItem.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            // From here the result depends on the state. A sale in EmAndamento or
            // AguardandoAutorizacao stops with sale, NFe and items only. Recebida also gets the
            // consumer, and every other state continues to payments and beyond.
            if (venda.Estado == VendaEstadoEnum.EmAndamento || venda.Estado == VendaEstadoEnum.AguardandoAutorizacao)
                return entidades;

            // The consumer is added only when GetConsumidorIdentificado returns one.
            var consumidor = GetConsumidorIdentificado(em, venda);
            if (consumidor != null)
                entidades.Add(consumidor);

            // A Recebida sale ends here, so its payment data is not part of this export.
            if (venda.Estado == VendaEstadoEnum.Recebida)
                return entidades;

            var vendaPagamento = new VendaPagamentoVO();
            // The filter is kept in a variable so that the extra condition below can be added to
            // it before the query runs.
            var where = DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id);
            // Except for gourmet delivery service, only payments whose
            // IdOrigemAtendimentoFaturamento is null are taken. A delivery sale receives every
            // payment row that has its sale id.
            if (!IsAtendimentoGourmetDelivery(em, venda))
            {
                where.Add(() => vendaPagamento.IdOrigemAtendimentoFaturamento == null);
            }
            // Besides the amounts, the fields requested include the payment form and its means,
            // change, bank account with Pix key, and the Pix identifiers.
            foreach (var obj in em.GetAllArray(vendaPagamento,
                ExpressionList.New(
                () => vendaPagamento.Venda.Id,
                () => vendaPagamento.Venda.Cliente.Id,
                () => vendaPagamento.FormaPagamento,
                () => vendaPagamento.FormaPagamento.MeioPagamento,
                () => vendaPagamento.Cliente.Id,
                () => vendaPagamento.Id,
                () => vendaPagamento.Sequencia,
                () => vendaPagamento.Valor,
                () => vendaPagamento.ValorIntegral,
                () => vendaPagamento.MeioPagamentoTroco,
                () => vendaPagamento.IdOrigemControle,
                () => vendaPagamento.ContaBancaria.Id,
                () => vendaPagamento.ContaBancaria.ChavePix,
                () => vendaPagamento.IsPix,
                () => vendaPagamento.DescricaoPagador,
                () => vendaPagamento.IdePix,
                () => vendaPagamento.EndToEndIdPix),
                where))
            {
                entidades.Add(obj);
            }

            // Installments are matched through VendaPagamento.Venda.Id alone, so the
            // IdOrigemAtendimentoFaturamento condition used for payments is not part of this
            // query.
            var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
            foreach (var obj in em.GetAllArray(vendaPagamentoParcela,
                ExpressionList.New(
                    () => vendaPagamentoParcela.VendaPagamento.Venda.Id,
                    () => vendaPagamentoParcela.VendaPagamento.FormaPagamento.Id,
                    () => vendaPagamentoParcela.VendaPagamento.Id,
                    () => vendaPagamentoParcela.VendaPagamento.Cliente.Id,
                    () => vendaPagamentoParcela.Parcela,
                    () => vendaPagamentoParcela.Emissao,
                    () => vendaPagamentoParcela.Vencimento,
                    () => vendaPagamentoParcela.Valor,
                    () => vendaPagamentoParcela.NumeroDocumento,
                    () => vendaPagamentoParcela.PortadorId),
                DetachedCriteria.New(
                    () => vendaPagamentoParcela.VendaPagamento.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            // Card data is requested per payment of the sale: network, acquirer, brand,
            // installment count, authorization and document numbers, and whether TEF was used.
            var vendaPagamentoParcelaCartao = new VendaPagamentoCartaoVO();
            foreach (var obj in em.GetAllArray(vendaPagamentoParcelaCartao,
                ExpressionList.New(
                    () => vendaPagamentoParcelaCartao.VendaPagamento.Venda.Id,
                    () => vendaPagamentoParcelaCartao.VendaPagamento.FormaPagamento.Id,
                    () => vendaPagamentoParcelaCartao.VendaPagamento.Id,
                    () => vendaPagamentoParcelaCartao.VendaPagamento.Cliente.Id,
                    () => vendaPagamentoParcelaCartao.Rede,
                    () => vendaPagamentoParcelaCartao.RedeCartao,
                    () => vendaPagamentoParcelaCartao.Administradora,
                    () => vendaPagamentoParcelaCartao.BandeiraCartao,
                    () => vendaPagamentoParcelaCartao.QuantidadeParcelas,
                    () => vendaPagamentoParcelaCartao.NrAutorizacao,
                    () => vendaPagamentoParcelaCartao.NrDoc,
                    () => vendaPagamentoParcelaCartao.Fone,
                    () => vendaPagamentoParcelaCartao.IsTef),
                DetachedCriteria.New(
                    () => vendaPagamentoParcelaCartao.VendaPagamento.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            // Cheque installments bring bank, branch, account, cheque number and the holder's
            // document, name and phone.
            var vendaPagamentoChequeParcela = new VendaPagamentoChequeParcelaVO();
            foreach (var obj in em.GetAllArray(vendaPagamentoChequeParcela,
                ExpressionList.New(
                    () => vendaPagamentoChequeParcela.VendaPagamento.Venda.Id,
                    () => vendaPagamentoChequeParcela.VendaPagamento.FormaPagamento.Id,
                    () => vendaPagamentoChequeParcela.VendaPagamento.Id,
                    () => vendaPagamentoChequeParcela.Parcela,
                    () => vendaPagamentoChequeParcela.Emissao,
                    () => vendaPagamentoChequeParcela.Vencimento,
                    () => vendaPagamentoChequeParcela.Valor,
                    () => vendaPagamentoChequeParcela.Banco.Id,
                    () => vendaPagamentoChequeParcela.Agencia,
                    () => vendaPagamentoChequeParcela.NumeroConta,
                    () => vendaPagamentoChequeParcela.NumeroCheque,
                    () => vendaPagamentoChequeParcela.TitularCpfCnpj,
                    () => vendaPagamentoChequeParcela.TitularNome,
                    () => vendaPagamentoChequeParcela.TitularFone),
                DetachedCriteria.New(
                    () => vendaPagamentoChequeParcela.VendaPagamento.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            // Fuel dispensing rows are reached through the sale item. They carry the dispensing
            // record with its opening Id, nozzle and the seller's card Id.
            var vendaAbastecimento = new VendaItemAbastecimentoVO();
            foreach (var obj in em.GetAllArray(vendaAbastecimento,
               ExpressionList.New(
                   () => vendaAbastecimento.VendaItem.Venda.Id,
                   () => vendaAbastecimento.Abastecimento,
                   () => vendaAbastecimento.Abastecimento.Abertura.Id,
                   () => vendaAbastecimento.Abastecimento.Bico.Bico,
                   () => vendaAbastecimento.Abastecimento.Vendedor.CartaoID),
                DetachedCriteria.New(
                    () => vendaAbastecimento.VendaItem.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            // The vehicle identification is added only when GetIdentificacaoVeiculo returns one.
            var vendaAbastecimentoAcessoExterno = GetIdentificacaoVeiculo(em, venda);
            if (vendaAbastecimentoAcessoExterno != null)
                entidades.Add(vendaAbastecimentoAcessoExterno);

            var vendaItemIngresso = new VendaItemIngressoVO();
            // The criteria is built apart from the query, but it uses the same match on the sale
            // id through VendaItem as the other item-level queries.
            var ingressosCriteria = DetachedCriteria.New(() => vendaItemIngresso.VendaItem.Venda.Id == venda.Id);
            // Each ticket row brings its barcode and timestamp along with the item's Id,
            // description, price, origin point of sale and product Id.
            foreach (var obj in em.GetAllArray(vendaItemIngresso,
                ExpressionList.New(
                    () => vendaItemIngresso.VendaItem.Venda.Id,
                    () => vendaItemIngresso.VendaItem.Id,
                    () => vendaItemIngresso.VendaItem.Descricao,
                    () => vendaItemIngresso.VendaItem.Preco,
                    () => vendaItemIngresso.VendaItem.PontoVendaIdOrigem,
                    () => vendaItemIngresso.VendaItem.Produto.Id,
                    () => vendaItemIngresso.CodigoBarras,
                    () => vendaItemIngresso.DataHora),
                ingressosCriteria))
            {
                entidades.Add(obj);
            }

            // Only a sale that IsAtendimentoGourmet accepts gets the merged-service lookup.
            if (IsAtendimentoGourmet(venda))
            {
                // Vendas mescladas do atendimento de mesa (compra mesclada)
                var atendimentoMesaMesclado = new AtendimentoMescladoVO();
                // The whole AtendimentoMescladoVO is requested, matched on its VendaId field
                // instead of a navigation to the sale.
                foreach (var obj in em.GetAllArray(atendimentoMesaMesclado,
                      ExpressionList.New(
                          () => atendimentoMesaMesclado),
                      DetachedCriteria.New(
                          () => atendimentoMesaMesclado.VendaId == venda.Id)))
                {
                    entidades.Add(obj);
                }
            }

            return entidades;
        }

        /// <summary>
        /// Opens a dedicated entity manager for the lookup. aberturaId and ultimaVendaId go
        /// unchanged to GetProximaVendaCanceladaParaExportacao, which picks the sale to export, and
        /// a null result comes back as an empty set.
        /// </summary>
        public static IEnumerable<PdvEntity> GetEntidadesDeVendasCanceladasParaExportacao(double? aberturaId, double? ultimaVendaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var venda = GetProximaVendaCanceladaParaExportacao(em, aberturaId, ultimaVendaId);

                // The set is filled completely before the using block disposes the entity manager,
                // so the caller gets finished data and never uses a disposed manager.
                return GetEntidadesDeVendasCanceladasParaExportacao(em, venda);
            }
        }

        /// <summary>
        /// Unlike the general collector, this path makes no state checks and adds only the sale and
        /// its NFe records.
        /// </summary>
        private static IEnumerable<PdvEntity> GetEntidadesDeVendasCanceladasParaExportacao(IEntityManager em, VendaVO venda)
        {
            var entidades = new HashSet<PdvEntity>();

            if (venda == null)
                return entidades;

            entidades.Add(venda);

            // The same NFe fields are requested as in the general collector, so a cancelled sale
            // carries its NFe XML and cancellation protocol number.
            var nfe = new NfeVO();
            foreach (var obj in em.GetAllArray(
                nfe,
                ExpressionList.New(
                    () => nfe.Venda.Id,
                    () => nfe.Modelo,
                    () => nfe.Serie,
                    () => nfe.NumeroNf,
                    () => nfe.CodigoNf,
                    () => nfe.Chave,
                    () => nfe.TipoEmissao,
                    () => nfe.XmlNFe,
                    () => nfe.XmlProcessoNFe,
                    () => nfe.NumeroRecibo,
                    () => nfe.NumeroProtocolo,
                    () => nfe.NumeroProtocoloCancelamento,
                    () => nfe.Status),
                DetachedCriteria.New(
                    () => nfe.Venda.Id == venda.Id)))
            {
                entidades.Add(obj);
            }

            return entidades;
        }

        /// <summary>
        /// The null-conditional operator turns a null sale into a null Tipo, which is not equal to
        /// Venda, so a null sale returns false.
        /// </summary>
        public static bool IsVendaPadrao(VendaVO venda)
        {
            return venda?.Tipo == VendaTipoEnum.Venda;
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, IsPreVendaAlterada is read only after IsPreVenda has
        /// returned true.
        /// </summary>
        public static bool IsPreVendaNaoAlterada(VendaVO venda)
        {
            return IsPreVenda(venda)
                   && !venda.IsPreVendaAlterada;
        }
    }
}
