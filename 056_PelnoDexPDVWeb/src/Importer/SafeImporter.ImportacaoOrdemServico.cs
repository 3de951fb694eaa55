/*
 * Takes a zipped PDV sale that was started from a service order in the management system and
 * writes its outcome back onto that order. The base importer unpacks the payload into a list of
 * entities, and EntidadesVendaPdv splits them into the sale, its items, payments, installments,
 * cheque and card details, and an optional electronic invoice. Inside one transaction, the order
 * is loaded by the sale's PreVendaId, its reference tables are cleared, and its header is
 * overwritten and saved. An invoice is then opened if one came, each payment is posted by its
 * payment means, any change is posted, and the invoice is closed before commit. Stock is updated
 * after the commit only for finalized sales, the order id is returned compressed, and every
 * failure becomes an error result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Extensions;
using PelnoDex.PDV.Web.Results;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// Imports one service-order sale for company empresaId. On success, Result holds the
        /// compressed VendaEnviadaResult and Count is 1; otherwise the method returns whatever
        /// ResultComErro builds from the exception.
        /// </summary>
        public override WsResult ImportarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The base call unzips and parses the payload; its Erro and Result are checked below
            // before anything uses them.
            WsResult result = base.ImportarOrdemServico(empresaId, zippedEntitySerializableObjectCollection);

            // Every exception in this block, including the ones thrown on purpose for bad data,
            // lands in the catch at the end, so callers get an error result instead of an
            // exception.
            try
            {
                // An error text from the base import is rethrown so it follows the same error path
                // as every other failure.
                if (!string.IsNullOrEmpty(result.Erro))
                {
                    throw new InvalidOperationException(result.Erro);
                }

                // The cast assumes the base put an IList<PdvEntity> into Result; an empty list is
                // rejected right after, before any database work starts.
                var entidadesVendaPdv = (IList<PdvEntity>)result.Result;

                if(entidadesVendaPdv.Count == 0)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                var importer = new EntidadesVendaPdv(entidadesVendaPdv);

                // The sale and its collections are read once into locals and used throughout; nfe
                // may be null when the sale carries no invoice.
                var venda = importer.Venda;
                var itens = importer.VendaItemCollection;
                var pagamentos = importer.VendaPagamentoCollection;
                var pagamentosParcelas = importer.VendaPagamentoParcelaCollection;
                var pagamentosParcelasCheque = importer.VendaPagamentoChequeParcelaCollection;
                var pagamentosCartao = importer.VendaPagamentoCartaoCollection;
                var nfe = importer.Nfe;

                // Declared outside the using block so the stock update and the returned result,
                // which run after the manager is disposed, can still reach the loaded order.
                PdvOsVO osSafe = null;

                // All writes below share this manager and its single transaction: either
                // everything from clearing the reference tables to closing the invoice is
                // committed, or the inner catch rolls it all back.
                using (var em = Safe.Data.Utils.SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The sale's PreVendaId holds the order id in the management system; Value
                        // throws when the sale has none, which ends in the error result.
                        double osGestorId = (double)venda.PreVendaId.Value;
                        osSafe = GetOs(em, osGestorId, null);

                        // A missing order stops the import before anything is written.
                        if (osSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("OS '{0}' inválida no Sistema Gestor;", osGestorId));
                        }

                        // Computed once and reused on the order header and on every posting below,
                        // so all rows point to the same register opening.
                        double? aberturaId = GetRegistradoraAberturaId(venda);
                        // vendaCancelada is true only for the Cancelada state; it later zeroes the
                        // order total and marks the order as cancelled.
                        bool vendaCancelada = venda.Estado.In(VendaEstadoEnum.Cancelada, VendaEstadoEnum.Cancelada);
                        string usuarioConfirmacao = venda.GetOperadorNome();

                        // Runs inside the transaction before the header and postings are written,
                        // so if any later step fails, whatever this removed comes back with the
                        // rollback.
                        ExcluirTabelasOsReferencia(em, osGestorId, venda);

                        // A missing seller, customer or register becomes 0 rather than null. The
                        // order is then marked closed and no longer a pre-sale, and Cancelada
                        // starts false so a re-import of a sale that is no longer cancelled clears
                        // it.
                        osSafe.Responsavel = venda.Vendedor?.Id ?? 0;
                        osSafe.Cliente = venda.Cliente?.Id ?? 0;
                        osSafe.CaixaConta = venda.Registradora?.Id ?? 0;
                        osSafe.NumCoo = (decimal)venda.NumCOO;
                        osSafe.Fechada = true;
                        osSafe.PreVenda = false;
                        osSafe.Cancelada = false;
                        osSafe.AberturaPdv = aberturaId;
                        osSafe.UsuarioConfirmacaoPreVenda = usuarioConfirmacao;
                        // Date keeps only the day, and the time goes separately as "HH:mm" text;
                        // for example, a sale at 14:05:37 stores that day plus "14:05".
                        osSafe.DataConfirmacaoPreVenda = venda.DataHora.Date;
                        osSafe.HoraConfirmacaoPreVenda = venda.DataHora.FormatTime("HH:mm");
                        // Total starts as the sale's total and is overwritten with 0 below when
                        // the sale is cancelled.
                        osSafe.Total = venda.ValorTotal;

                        // Observacoes is trimmed when present, so a sale without observations
                        // keeps none on the order.
                        string observacao = venda.Observacoes?.Trim();
                        // A cancelled sale gets its reason merged into the observations by
                        // FormatMotivoCancelamento, situation "C", Cancelada true and a zero
                        // total. Nothing here skips the payment postings that follow, so they run
                        // for cancelled sales too.
                        if (vendaCancelada)
                        {
                            observacao = FormatMotivoCancelamento(venda.MotivoCancelamento, observacao);

                            osSafe.Situacao = "C";
                            osSafe.Cancelada = true;
                            osSafe.Total = 0;
                        }

                        osSafe.Observacoes = observacao;

                        // Save is given the header fields assigned above as property expressions,
                        // including Situacao, which this method assigns only for cancelled sales.
                        em.Save(osSafe,
                            () => osSafe.Responsavel,
                            () => osSafe.Cliente,
                            () => osSafe.CaixaConta,
                            () => osSafe.NumCoo,
                            () => osSafe.Fechada,
                            () => osSafe.PreVenda,
                            () => osSafe.Cancelada,
                            () => osSafe.AberturaPdv,
                            () => osSafe.UsuarioConfirmacaoPreVenda,
                            () => osSafe.DataConfirmacaoPreVenda,
                            () => osSafe.HoraConfirmacaoPreVenda,
                            () => osSafe.Total,
                            () => osSafe.Observacoes,
                            () => osSafe.Situacao);

                        // nf stays null when the sale has no invoice, which skips both adding
                        // items and closing the invoice.
                        SafeNotaFiscalPropriaVO nf = null;

                        if (nfe != null)
                        {
                            // The XML check does not stop the import: its result and message are
                            // passed on to IniciarNotaFiscalPropria along with the order and the
                            // sale.
                            bool xmlValido = ValidarXmlNFe(nfe, out string xmlMensagem);
                            // The invoice CFOP comes from the first item only; with no items or no
                            // CFOP on that item, it is 0.
                            double cfop = itens.FirstOrDefault()?.Cfop?.ToDouble() ?? 0;
                            nf = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IniciarNotaFiscalPropria(em, osSafe, venda, nfe, cfop, xmlMensagem, xmlValido);
                        }

                        // A null from IniciarNotaFiscalPropria is treated the same as a sale
                        // without an invoice.
                        if (nf != null)
                        {
                            // Each item is added with the order's customer id as set above, which
                            // may be 0.
                            foreach (var item in itens)
                            {
                                PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IncluirNotaFiscalPropriaItem(em, nf, osSafe.Cliente, item);
                            }
                        }

                        // Payments are posted one at a time in the order they arrived; a throw in
                        // any branch rolls back every payment already posted, along with the order
                        // header.
                        foreach (var pagamento in pagamentos)
                        {
                            var meioPagamento = pagamento.FormaPagamento.MeioPagamento;
                            var formaPagamento = pagamento.FormaPagamento;
                            IList<VendaPagamentoParcelaVO> parcelas = GetVendaPagamentoParcelas(pagamentosParcelas, pagamento);

                            // A payment without installments is rejected for every payment means,
                            // including cash, voucher, credit, Pix, deposit and exchange, whose
                            // branches never read parcelas.
                            if(parcelas.Count == 0)
                            {
                                throw new InvalidOperationException(string.Concat("Forma de Pagamento '", formaPagamento.DefaultText, "' não contém dados sobre o parcelamento."));
                            }

                            // For voucher, cheque, on-account and card payments, the full amount
                            // ValorIntegral is posted instead of Valor; every other means uses
                            // Valor.
                            decimal valor = pagamento.Valor;
                            if (meioPagamento.Vale || meioPagamento.Cheque || meioPagamento.Prazo || meioPagamento.Cartao)
                            {
                                valor = pagamento.ValorIntegral;
                            }

                            // The payment's own customer wins. If it has none, the order's customer
                            // is used.
                            double clienteId = (double)(pagamento.Cliente?.Id ?? osSafe.Cliente);

                            // Every branch that does not throw assigns historico, and the change
                            // posting after the branch reuses it with "Troco " in front.
                            string historico;

                            // The branches are tested in this order and only the first match runs,
                            // so a means with more than one flag set is posted by the earliest
                            // one; for example, a means flagged both Cartao and Prazo is posted as
                            // a card.
                            if (meioPagamento.Dinheiro)
                            {
                                // The history text carries the order id, the sale's total and this
                                // payment's amount; for example, order 120 with a total of 150 and
                                // a cash payment of 100 produces that order id followed by both
                                // formatted amounts.
                                historico = string.Format("OS ({0} - {1}) Dinheiro {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaVistaId(em);
                                // Cash always posts a credit to the register, while the other
                                // means post there only when the setting read by their IsLancar
                                // call is on.
                                PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                            }
                            else if (meioPagamento.Cartao || meioPagamento.TEF)
                            {
                                // cartao may be null; the payment is then labelled POS, and the
                                // rows below get no authorization, network, brand or fee data.
                                var cartao = GetVendaPagamentoCartao(pagamentosCartao, pagamento);
                                bool isTef = cartao?.IsTef ?? false;
                                historico = string.Format(isTef ? "OS ({0} - {1}) TEF {2}" : "OS ({0} - {1}) POS {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaCartaoId(em);

                                // Credit cards and all other cards read different settings to
                                // decide whether the register gets a posting.
                                bool lancarRecebimentoCaixaConta = (formaPagamento.IsCartaoCredito)
                                     ? PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarCartaoCaixa(em)
                                     : PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarCartaoDebitoCaixa(em);

                                if (lancarRecebimentoCaixaConta)                                
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }

                                // One card row is saved per installment, each with that
                                // installment's own dates and value; for example, three
                                // installments give three rows on the same order and register.
                                foreach (var parcela in parcelas)
                                {
                                    string titular = isTef ? "TEF" : "POS";

                                    var cartaoSafe = new PdvVendaPagamentoCartaoVO();
                                    cartaoSafe.OS = osSafe.Id;
                                    cartaoSafe.CaixaConta = osSafe.CaixaConta;
                                    cartaoSafe.CentroCusto = centroCusto;
                                    cartaoSafe.Emissao = parcela.Emissao.Date;
                                    cartaoSafe.Vencimento = parcela.Vencimento.Date;
                                    cartaoSafe.Valor = parcela.Valor;
                                    cartaoSafe.Plano = formaPagamento.Id;
                                    // New card rows start with situation "N".
                                    cartaoSafe.Situacao = "N";
                                    cartaoSafe.IsTef = isTef;
                                    cartaoSafe.Titular = titular;
                                    cartaoSafe.AberturaPdv = aberturaId;

                                    if (cartao != null)
                                    {
                                        // The plan, network and brand are looked up again for
                                        // every installment with the same arguments, so all
                                        // installment rows get the same network, brand and fee.
                                        FinanceiroPlanosPagamentosVO fp = GetFormaPagamento(em, formaPagamento.Id.Value, null);
                                        FinanceiroRedeCartaoVO redeCartaoVO = GetRedeCartao(em, cartao.RedeCartao, cartao.Rede);
                                        FinanceiroBandeiraCartaoVO bandeiraCartaoVO = GetBandeiraCartao(em, cartao.BandeiraCartao, cartao.Administradora);

                                        cartaoSafe.NrAutorizacao = cartao.NrAutorizacao;
                                        cartaoSafe.NrDoc = cartao.NrDoc;
                                        // The network and brand lookups may return null, which
                                        // leaves those ids and the description empty; the fee is
                                        // computed from whatever was found.
                                        cartaoSafe.RedeCartao = redeCartaoVO?.Id;
                                        cartaoSafe.Bandeira = bandeiraCartaoVO?.Id;
                                        cartaoSafe.CartaoCreditoDescricao = bandeiraCartaoVO?.Descricao;
                                        cartaoSafe.Fone = cartao.Fone;
                                        cartaoSafe.TaxaOperadora = Safe.Business.Operacoes.ContasReceber.ContasReceberBusiness.GetTaxaCartao(em, redeCartaoVO, bandeiraCartaoVO, fp);
                                    }

                                    // For example, the second installment of a POS payment on
                                    // order 120 reads "OS POS No.: 120 - Parcela: 2".
                                    cartaoSafe.Observacoes = string.Format("OS {0} No.: {1} - Parcela: {2}", titular, osSafe.Id, parcela.Parcela);

                                    em.Save(cartaoSafe);
                                }
                            }
                            else if (meioPagamento.Prazo)
                            {
                                // On-account payments may post to the register depending on a
                                // setting, and always create one receivable per installment.
                                historico = string.Format("OS ({0} - {1}) Prazo {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaPrazoId(em);
                                bool lancarRecebimentoCaixaConta = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarPrazoCaixa(em);

                                if (lancarRecebimentoCaixaConta)                                
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }

                                foreach (var parcela in parcelas)
                                {
                                    // The document number is built from the installment, the order
                                    // id, the payment id and the installment count; Value throws
                                    // when the order or the payment has no id.
                                    string numeroDocumento = GetNumerDocumento(parcela, osSafe.Id.Value, pagamento.Id.Value, parcelas.Count);
                                    double portadorId = GetPortadorId(em, formaPagamento, parcela);

                                    var recebimentoPrazo = new PdvVendaPagamentoPrazoVO();
                                    recebimentoPrazo.OS = osSafe.Id;
                                    recebimentoPrazo.CaixaConta = osSafe.CaixaConta;
                                    recebimentoPrazo.CentroCusto = centroCusto;
                                    // The customer on the installment's own payment wins over
                                    // clienteId, which already falls back to the order's customer.
                                    recebimentoPrazo.Cliente = parcela.VendaPagamento?.Cliente?.Id ?? clienteId;
                                    recebimentoPrazo.Vendedor = osSafe.Responsavel;
                                    recebimentoPrazo.Portador = portadorId;
                                    recebimentoPrazo.NumeroDocumento = numeroDocumento;
                                    recebimentoPrazo.Digitacao = parcela.Emissao.Date;
                                    recebimentoPrazo.Emissao = parcela.Emissao.Date;
                                    recebimentoPrazo.Vencimento = parcela.Vencimento.Date;

                                    recebimentoPrazo.Valor = parcela.Valor;

                                    // These three type codes are the same fixed text for every
                                    // receivable this import creates.
                                    recebimentoPrazo.TipoCobranca = "1";
                                    recebimentoPrazo.TipoOrigem = "1";
                                    recebimentoPrazo.TipoDocumento = "1";

                                    recebimentoPrazo.AberturaPdv = aberturaId;
                                    recebimentoPrazo.Observacoes = string.Format("OS Prazo No.: {0} - Parcela: {1}", osSafe.Id, parcela.Parcela);

                                    em.Save(recebimentoPrazo);
                                }
                            }
                            else if (meioPagamento.Cheque)
                            {
                                // Cheque payments may post to the register depending on a setting,
                                // and always save one cheque row per installment.
                                historico = string.Format("OS ({0} - {1}) Cheque {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaChequeId(em);
                                bool lancarRecebimentoCaixaConta = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarChequeCaixa(em);

                                if (lancarRecebimentoCaixaConta)
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }

                                foreach (var parcela in parcelas)
                                {
                                    // Each installment must have a matching cheque, found by
                                    // payment and installment number; one missing cheque rejects
                                    // the whole import.
                                    VendaPagamentoChequeParcelaVO cheque = GetVendaPagamentoChequeParcela(pagamentosParcelasCheque, pagamento, parcela.Parcela);
                                    if (cheque == null)
                                    {
                                        throw new InvalidOperationException(string.Concat("Forma de Pagamento '", formaPagamento.DefaultText, "' não contém dados sobre o parcelamento de cheque(s)."));
                                    }

                                    var vendaPagamentoCheque = new PdvVendaPagamentoChequeVO();
                                    vendaPagamentoCheque.OS = osSafe.Id;
                                    vendaPagamentoCheque.CaixaConta = osSafe.CaixaConta;
                                    vendaPagamentoCheque.CentroCusto = centroCusto;
                                    vendaPagamentoCheque.Cliente = parcela.VendaPagamento?.Cliente?.Id ?? clienteId;
                                    vendaPagamentoCheque.Emissao = parcela.Emissao.Date;
                                    vendaPagamentoCheque.Vencimento = parcela.Vencimento.Date;
                                    vendaPagamentoCheque.Valor = parcela.Valor;
                                    // The bank is stored as the text of its id, so cheque.Banco
                                    // must be set.
                                    vendaPagamentoCheque.Banco = cheque.Banco.Id.ToString();
                                    vendaPagamentoCheque.Agencia = cheque.Agencia;
                                    vendaPagamentoCheque.NumeroConta = cheque.NumeroConta;
                                    vendaPagamentoCheque.NumeroCheque = cheque.NumeroCheque;
                                    vendaPagamentoCheque.TitularNome = cheque.TitularNome;
                                    vendaPagamentoCheque.TitularCpfCnpj = cheque.TitularCpfCnpj;
                                    vendaPagamentoCheque.TitularFone = cheque.TitularFone;
                                    // New cheques start as not cleared, "N".
                                    vendaPagamentoCheque.Compensados = "N";
                                    vendaPagamentoCheque.AberturaPdv = aberturaId;
                                    vendaPagamentoCheque.Observacoes = string.Format("OS Cheque No.: {0} - CH: {1}", osSafe.Id, cheque.NumeroCheque);

                                    // Values are formatted on the row just before it is saved.
                                    EntityUtils.FormatAllValues(vendaPagamentoCheque);
                                    em.Save(vendaPagamentoCheque);
                                }
                            }
                            else if (meioPagamento.Vale)
                            {
                                historico = string.Format("OS ({0} - {1}) Vale {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaValeId(em);
                                bool lancarRecebimentoCaixaConta = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarValeCaixa(em);

                                if (lancarRecebimentoCaixaConta)
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }

                                // A voucher with a control id has its Valor taken off the matching
                                // credit, while the register posting above uses the amount chosen
                                // earlier, which for vouchers is ValorIntegral.
                                if (!string.IsNullOrEmpty(pagamento.IdOrigemControle))
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.AbaterValorCrCredito(em, empresaId, venda, pagamento.IdOrigemControle, osSafe, pagamento.Valor, historico);
                                }
                            }
                            else if (meioPagamento.Credito)
                            {
                                historico = string.Format("OS ({0} - {1}) Credito {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaCreditoId(em);
                                bool lancaCaixa = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarCreditoCaixa(em);

                                if (lancaCaixa)
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }

                                // The balance is checked after the optional register posting, but
                                // a shortfall throws and the rollback undoes that posting too; for
                                // example, a balance of 50 against a payment of 80 fails.
                                decimal crSaldo = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.GetCrCreditoSaldo(em, clienteId);
                                if (crSaldo < valor)
                                {
                                    throw new InvalidOperationException(string.Format("Cliente '{0}' com crédito ({1}) insuficiente.", clienteId, crSaldo.FormatCurrency()));
                                }

                                // This call passes the customer id, while the voucher branch
                                // passes the control id.
                                PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.AbaterValorCrCredito(em, empresaId, venda, clienteId, osSafe, valor, historico);
                            }
                            else if (meioPagamento.Pix)
                            {
                                // A payer description is wrapped as " (name) " and inserted right
                                // after "Pix" through placeholder {3}; without one, the text goes
                                // straight from "Pix" to the amount.
                                string descricaoPagador = (pagamento.DescricaoPagador ?? string.Empty).Trim();
                                if(!string.IsNullOrEmpty(descricaoPagador))
                                {
                                    descricaoPagador = string.Concat(" (", descricaoPagador, ") ");
                                }

                                historico = string.Format("OS ({0} - {1}) Pix{3} {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency(), descricaoPagador);
                                double centroCusto = GetCentroCustoVendaPixId(em);
                                // This id is passed, together with pixId, to both the register
                                // posting and the Pix account posting.
                                double caixaContaId = osSafe.Id.Value;

                                double? contaBancariaId = pagamento.ContaBancaria?.Id;
                                // contaBancariaId is null when the payment has no bank account,
                                // and the lookup receives it as is.
                                CaixaContaVO caixaContaPix = GetCaixaContaPix(em, contaBancariaId);

                                string pixId = pagamento.IdePix;

                                bool lancaCaixa = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarPixCaixa(em);
                                if (lancaCaixa)
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId, caixaContaId, pixId);
                                }

                                // Unlike the register posting, the Pix account posting runs
                                // whatever the setting says.
                                PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsPixContaSafe(em, osSafe, caixaContaPix, centroCusto, valor, historico, aberturaId, caixaContaId, pixId);
                            }
                            else if (meioPagamento.Deposito)
                            {
                                historico = string.Format("OS ({0} - {1}) Depósito Bancário {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());
                                double centroCusto = GetCentroCustoVendaDepositoId(em);

                                // A payment without a bank account gives the lookup an id of 0.
                                double contaBancariaId = pagamento.ContaBancaria?.Id ?? 0;
                                CaixaContaVO caixaContaBancaria = GetCaixaContaBancaria(em, contaBancariaId);

                                bool lancaCaixa = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarDepositoCaixa(em);

                                if (lancaCaixa)
                                {
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }

                                // As with Pix, the deposit account posting runs whatever the
                                // register setting says.
                                PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsDepositoContaSafe(em, osSafe, caixaContaBancaria, centroCusto, valor, historico, aberturaId);
                            }                            
                            else if (meioPagamento.Troca)
                            {
                                // Exchanges are governed by the reversal setting, and their cost
                                // centre is read only when that posting actually happens.
                                historico = string.Format("OS ({0} - {1}) Troca {2}", osSafe.Id, venda.ValorTotal.FormatCurrency(), valor.FormatCurrency());

                                bool lancaCaixa = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IsLancarEstornoCaixa(em);
                                if (lancaCaixa)
                                {
                                    double centroCusto = GetCentroCustoVendaTrocaId(em);
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsCreditoLancCaixaContaSafe(em, osSafe, centroCusto, valor, historico, aberturaId);
                                }
                            }
                            else
                            {
                                // Any other payment means aborts the import and rolls back
                                // everything posted so far.
                                throw new InvalidOperationException(string.Concat("Meio de pagamento '", meioPagamento.Descricao, "' inválido no Sistema Gestor."));
                            }

                            // Change is handled after the means branch, for any means, and only
                            // when it is above zero.
                            decimal troco = GetTrocoDeVendaPagamentoPdv(pagamento);
                            if (troco > 0)
                            {
                                string trocoHistorico = string.Concat("Troco ", historico);
                                // The change means decides what happens: cash posts a debit to the
                                // register, credit adds a customer credit, and voucher may create
                                // a credit. Any other change means posts nothing.
                                if (pagamento.MeioPagamentoTroco.Dinheiro)
                                {
                                    double centroCusto = GetCentroCustoVendaVistaId(em);
                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.LancarOsDebitoLancCaixaContaSafe(em, osSafe, centroCusto, troco, trocoHistorico, aberturaId);
                                }
                                else if (pagamento.MeioPagamentoTroco.Credito)
                                {
                                    double clienteConsumidorId = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.GetClienteConsumidorId(em);
                                    // When clienteId equals the default consumer customer, the
                                    // whole import fails instead of giving that customer credit.
                                    if (clienteId == clienteConsumidorId)
                                    {
                                        throw new InvalidOperationException("Não é permitido incluir crédito para o cliente consumidor padrão do Sistema Gestor.");
                                    }

                                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IncluirValorCrCredito(em, empresaId, venda, clienteId, osSafe, troco, trocoHistorico, null, 0, false);
                                }
                                else if (pagamento.MeioPagamentoTroco.Vale)
                                {
                                    // The first character of the control id picks the control
                                    // type; only type "1" is handled, and other types post no
                                    // change.
                                    string tipoControle = pagamento.IdOrigemControle.Substring(0, 1);

                                    if (tipoControle == "1")
                                    {
                                        var crCredito = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.GetCrCreditoByControle(em, pagamento.IdOrigemControle, null);
                                        // A credit for the default consumer is created only when
                                        // no credit with this control id exists yet; the control
                                        // id, the payment's Valor and the change amount go with
                                        // it.
                                        if(crCredito == null)
                                        {
                                            double consumidorId = PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.GetClienteConsumidorId(em);
                                            PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.IncluirValorCrCredito(em, empresaId, venda, consumidorId, osSafe, troco, trocoHistorico, pagamento.IdOrigemControle.ToDouble(), pagamento.Valor, true);
                                        }
                                    }
                                }
                            }
                        }

                        if (nf != null)
                        {
                            // The invoice is closed after all payments, using the item list built
                            // by GetVendaItensNFe.
                            PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.ConcluirNotaFiscalPropria(em, nf, GetVendaItensNFe(itens));
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Roll back, then rethrow, so the outer catch turns the failure into an
                        // error result.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The stock update runs after and outside the transaction, and only for finalized
                // sales; if it fails, the method returns an error even though the order was
                // already committed.
                if (venda.Estado == VendaEstadoEnum.Finalizada)
                {
                    PelnoDex.PDV.Web.IntegratorBusiness.SafeIntegratorBusiness.SpAtualizaEstoquePorOs(empresaId, osSafe);
                }

                // The returned payload pairs the PDV sale id with the id of the order in the
                // management system.
                result.Result = Compress(new VendaEnviadaResult
                {
                    VendaPdvId = venda.Id,
                    VendaGestorId = osSafe?.Id
                });

                result.Count = 1;
            }
            catch (Exception ex)
            {
                // Errors are returned rather than thrown, and the method name tells ResultComErro
                // which operation failed.
                return ResultComErro(nameof(ImportarOrdemServico), ex);
            }

            return result;
        }
    }
}
