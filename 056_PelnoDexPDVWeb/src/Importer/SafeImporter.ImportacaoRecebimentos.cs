/*
 * Imports a batch of settled receivables sent by a point-of-sale terminal into the back-office
 * database. ImportarRecebimentos sorts the unpacked entities into the sale record, the receivables
 * and the payments, which it groups under their parent payment operation. It checks the batch
 * against any settlement already stored under the same origin key. It then saves the settlement
 * header in one transaction and the receivable settlements and per-payment entries in a second.
 * Only after both transactions commit is the header flagged as concluded, so a resend after a
 * failure finds the header unfinished and runs the steps again, while a concluded one skips them.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using Safe.Business.Operacoes.ContasReceber;
using Safe.Data.Utils;
using Safe.Domain;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.ContasReceber;
using Safe.Domain.Entities.Operacao.ContasReceber.Boleto;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Unity;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// Importar recebimentos.
        /// </summary>
        public override WsResult ImportarRecebimentos(Int32 empresaId, Byte[] zippedEntitySerializableObjectCollection)
        {
            // The base importer unpacks the payload; its Erro text signals failure, and on success
            // its Result holds the entity list that this method later overwrites with its own
            // compressed result.
            var wsResult = base.ImportarRecebimentos(empresaId, zippedEntitySerializableObjectCollection);

            // Every exception below, including the ones thrown on purpose, is turned into an error
            // WsResult by the catch at the end, so callers receive a result rather than an
            // exception.
            try
            {
                // Rethrowing the base error routes it through the same catch and ResultComErro
                // path as every other failure.
                if (!String.IsNullOrEmpty(wsResult.Erro))
                {
                    throw new InvalidOperationException(wsResult.Erro);
                }
                // The cast expects the base result to be an IList of PdvEntity; any other type
                // raises InvalidCastException, which the outer catch reports.
                var entitySerializableObjectCollection = (IList<PdvEntity>)wsResult.Result;

                //Checar coleção à ser exportada.
                if (entitySerializableObjectCollection.Count == 0)
                {
                    // An empty batch carries nothing to settle and is rejected before any database
                    // work.
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // If the batch holds no EcfLancamentoNaoFiscalVO, this freshly constructed
                // instance is what every later step reads for operator, register, COO and dates.
                EcfLancamentoNaoFiscalVO lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();
                // A set, so a receivable that arrives twice is added once, according to the VO's
                // equality.
                var contasReceberCollection = new HashSet<FinanceiroContasReceberBaixaVO>();
                // Groups installments under their parent payment operation; the key is that
                // operation's Id converted to double, so parcels of one payment land in one entry.
                var operacaoPagamentoPdvCollection = new Dictionary<Double, OperacaoPagamentoArgs>();

                //Iterar objetos seriaizáveis e recuperar respectivas coleções.
                foreach (var entitySerializableObject in entitySerializableObjectCollection)
                {
                    // If the batch holds several EcfLancamentoNaoFiscalVO objects, the last one
                    // read replaces the earlier ones.
                    if (entitySerializableObject is EcfLancamentoNaoFiscalVO)
                    {
                        lancamentoNaoFiscal = (EcfLancamentoNaoFiscalVO)entitySerializableObject;
                        continue;
                    }

                    if (entitySerializableObject is FinanceiroContasReceberBaixaVO)
                    {
                        contasReceberCollection.Add((FinanceiroContasReceberBaixaVO)entitySerializableObject);
                        continue;
                    }

                    if (entitySerializableObject is OperacaoPagamentoGenericVO)
                    {
                        var op = (OperacaoPagamentoGenericVO)entitySerializableObject;
                        // Example: two OperacaoPagamentoCartaoVO objects whose
                        // OperacaoPagamento.Id is 7 both map to key 7.0 and end up as two parcels
                        // of one entry.
                        var key = op.OperacaoPagamento.Id.ToDouble();

                        // The first installment seen for a payment creates the entry from its
                        // parent operation; later ones reuse it.
                        if (!operacaoPagamentoPdvCollection.ContainsKey(key))
                        {
                            operacaoPagamentoPdvCollection.Add(key, new OperacaoPagamentoArgs(op.OperacaoPagamento));
                        }

                        // Only these six subtypes are added as parcels; any other
                        // OperacaoPagamentoGenericVO still creates its payment entry, but with no
                        // parcels.
                        if (op is OperacaoPagamentoDinheiroVO
                            || op is OperacaoPagamentoCartaoVO
                            || op is OperacaoPagamentoChequeVO
                            || op is OperacaoPagamentoPrazoVO
                            || op is OperacaoPagamentoCreditoVO
                            || op is OperacaoPagamentoPixVO)
                        {
                            operacaoPagamentoPdvCollection[key].OperacaoPagamentoParcelas.Add(op);
                        }
                        continue;
                    }
                }

                //Checar coleções à serem exportadas...
                if (contasReceberCollection.Count == 0)
                {
                    // At least one receivable is required, because the client, the totals and the
                    // settlement all come from this set.
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // The client is read from whichever receivable the set enumerates first; a null
                // ClienteId aborts the import.
                var clienteId = contasReceberCollection.FirstOrDefault()?.ClienteId;
                if (!clienteId.HasValue)
                {
                    throw new InvalidOperationException("Baixa de título com cliente inválido no Sistema Gestor.");
                }

                // The origin key built from the sale record finds a settlement saved by an earlier
                // send of the same batch, letting a resend reuse it.
                var idOrigemPdvAuxiliar = FormatBaixaContasReceberIdOrigemPdv(lancamentoNaoFiscal);
                var baixaRecebimento = SafeIntegratorBusiness.GetContaReceberPorIdOrigemPdv(empresaId, idOrigemPdvAuxiliar);

                // Example: receivables paid 100.00 and 50.00 give 150.00; a stored settlement with
                // TotalPago 100.00 makes this throw, while no stored settlement or a stored total
                // of zero lets the import continue.
                var valorTotalRecebido = contasReceberCollection.Sum(x => x.ValorPago);
                var valorTotalBaixa = baixaRecebimento?.TotalPago ?? decimal.Zero;
                if ((valorTotalBaixa > decimal.Zero) && (valorTotalBaixa != valorTotalRecebido))
                {
                    throw new InvalidOperationException($"Total pago divergente para baixa de recebimento (esperado {valorTotalRecebido.FormatCurrency()}, encontrado {valorTotalBaixa.FormatCurrency()}).");
                }

                //Caso a baixa de recebimento esteja concluída, não exportar. 
                if (!(baixaRecebimento?.Concluido ?? false))
                {

                #region Recuperar coleções...

                //Estas coleçõeções serão utilizadas durante o processamento de cada tipo de pagamento.
                var contaReceberSafeCollection = new List<PdvVendaPagamentoPrazoVO>();
                var operacaoPagamentoPrazoPdvCollection = new List<OperacaoPagamentoPrazoVO>();

                foreach (var operacaoPagamentoPdvArgs in operacaoPagamentoPdvCollection.Values)
                {
                    #region OperacaoPagamentoPrazoPdv

                    operacaoPagamentoPrazoPdvCollection.AddRange(operacaoPagamentoPdvArgs.OperacaoPagamentoParcelas.Where(x => x.OperacaoPagamento.FormaPagamento.MeioPagamento.Prazo).Cast<OperacaoPagamentoPrazoVO>().ToArray());

                    #endregion
                }

                #endregion

                #region Exportar contas à receber...

                // Everything from here to the end of the second transaction runs only when no
                // concluded settlement exists; a concluded one skips straight to the final save
                // and result. This first transaction commits the header alone so it has an Id
                // before parcels and payment entries refer to it.
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The operator's name is resolved through the same entity manager and
                        // stored on the header.
                        var usuarioNome = GetUsuarioNome(em, lancamentoNaoFiscal.Operador.Id);
                        // Example: one receivable with Valor 100, ValorJuros 2 and ValorMulta 1
                        // gives a capital of 100 and juros of 3; multa is folded into juros.
                        var valorCapital = contasReceberCollection.Sum(x => x.Valor);
                        var valorJuros = contasReceberCollection.Sum(x => x.ValorJuros) + contasReceberCollection.Sum(x => x.ValorMulta);                        

                        // Reusing the stored header makes a resend update that record instead of
                        // creating a second settlement under the same origin key.
                        baixaRecebimento = baixaRecebimento
                            ?? new PdvBaixaContasReceberVO();

                        baixaRecebimento.TotalCapital = valorCapital;
                        baixaRecebimento.TotalJuros = valorJuros;
                        baixaRecebimento.TotalPago = valorTotalRecebido;
                        baixaRecebimento.IdOrigemPdv = idOrigemPdvAuxiliar;
                        baixaRecebimento.Usuario = usuarioNome;
                        baixaRecebimento.Data = lancamentoNaoFiscal.DataHora.Date;
                        // Kept false until the final save, so an interruption in any step below
                        // leaves the settlement marked unfinished.
                        baixaRecebimento.Concluido = false;

                        //Exportar baixa para recuperar id. de destino.
                        em.Save(baixaRecebimento);

                        // Once committed the header survives later failures; a resend then finds
                        // it through the origin key with Concluido false and runs the remaining
                        // steps again.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure undoes the header save and is rethrown to the outer catch.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The new or reused header's Id, as a double, ties every parcel, cheque, card and
                // till entry below to this settlement.
                var baixaId = (Double)baixaRecebimento.Id;
                // Runs one slip query per receivable through IsTituloBoleto; Any stops at the
                // first receivable that has a slip.
                var isBoleto = contasReceberCollection.Any(x => IsTituloBoleto(x));

                if (isBoleto)
                {
                    // CriarRemessaBoleto always throws, so a batch with any slip receivable ends
                    // here as an error result, with the header committed above and still not
                    // concluded.
                    CriarRemessaBoleto(baixaId);
                }

                // The second transaction covers the receivable settlements and all payment entries
                // together; a throw in any payment branch rolls all of them back.
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Exportar parcelas da baixa.
                        if (!isBoleto)
                        {
                            // Receivables are settled only when none of them has a slip.
                            ImportarRecebimentoParcelas(em, contasReceberCollection, baixaId);
                        }

                        #region Exportar formas de pagamentos...

                        // Null when the sale record has no Abertura; it is passed along as the
                        // opening link on cards, cheques and Pix entries.
                        var caixaRegistradoraId = lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId;
                        var cliente = GetCliente(em, clienteId.Value);
                        // Takes the first positive cost center from the list, otherwise the
                        // receipt cost center returned by GetCentroCustoRecebimentoId.
                        var centroCustoRecebimento = contaReceberSafeCollection.Find(x => x.CentroCusto > 0)?.CentroCusto ?? GetCentroCustoRecebimentoId(em);

                        // The till entry of a payment and its check, which the decompiler's closure called, as the
                        // local functions they stand for (written from their callers): a resend posts none twice.
                        bool ChecarSeMovimentacaoCaixaExiste(int nrLancamento, IEntityManager em, OperacaoPagamentoArgs operacaoPagamentoArgs) =>
                            SafeIntegratorBusiness.ChecarSeRecebimentoTituloLancCaixaContaExiste(em, lancamentoNaoFiscal, baixaId, nrLancamento, centroCustoRecebimento, operacaoPagamentoArgs.OperacaoPagamento.Valor);

                        // The check and the post use the same sale record, settlement Id, entry
                        // number, cost center and payment value, so checking first keeps a resend
                        // from posting a till entry twice.
                        void ExportarMovimentacaoDeCaixa(int nrLancamento, string complementoLancamento, double codPix, string idePix, IEntityManager em, OperacaoPagamentoArgs operacaoPagamentoArgs) =>
                            SafeIntegratorBusiness.LancarRecebimentoTituloLancCaixaConta(em, lancamentoNaoFiscal, baixaId, nrLancamento, centroCustoRecebimento, operacaoPagamentoArgs.OperacaoPagamento.Valor, complementoLancamento, codPix, idePix);

                        //Sequência de recebimento via forma de pagamento na movimentação do caixa.
                        var sequencialMovimentacaoRecebimentoSafe = 1;

                        // The sequence starts at 1 and grows once per payment entry whether or not
                        // a till entry is posted, so each payment gets its own entry number;
                        // example: the second payment gets GerarNumCoo(NumCOO, 2).
                        foreach (var operacaoPagamentoArgs in operacaoPagamentoPdvCollection.Values)
                        {
                            var operacaoPagamentoPdv = operacaoPagamentoArgs.OperacaoPagamento;
                            var meioPagamento = operacaoPagamentoPdv.FormaPagamento.MeioPagamento;
                            var caixaRegistradora = lancamentoNaoFiscal.Registradora.Id;

                            // A zero or negative payment throws, which rolls back this whole
                            // second transaction.
                            if (operacaoPagamentoPdv.Valor <= decimal.Zero)
                            {
                                throw new InvalidOperationException($"Pagamento ({operacaoPagamentoPdv.FormaPagamento}) com valor '{FormaterUtils.FormatDecimal(operacaoPagamentoPdv.Valor)}' inválido.");
                            }

                            #region Dinheiro
                            // Cash posts a single till entry for the whole payment value, with no
                            // Pix code or identifier.
                            if (meioPagamento.Dinheiro)
                            {
                                    // The entry number combines the sale record's COO with this
                                    // payment's sequence position.
                                    var nrLancamento = GerarNumCoo(lancamentoNaoFiscal.NumCOO, sequencialMovimentacaoRecebimentoSafe);
                                    if (!ChecarSeMovimentacaoCaixaExiste(nrLancamento, em, operacaoPagamentoArgs))
                                    {
                                        var complementoLancamento = $"Rec. Dh: {cliente.Id}-{cliente.NomeRazao} Cod. Bx.:{baixaId}";
                                        ExportarMovimentacaoDeCaixa(nrLancamento,
                                                                    complementoLancamento,
                                                                    0d,
                                                                    null,
                                                                    em,
                                                                    operacaoPagamentoArgs);
                                    }

                                    // Incremented even when the entry already existed, so
                                    // numbering stays the same on a resend.
                                    sequencialMovimentacaoRecebimentoSafe++;
                            }
                            #endregion

                            #region TEF/CARTÃO
                            else if (meioPagamento.Cartao || meioPagamento.TEF)
                            {
                                    // The card cost center is read once per payment and shared by
                                    // all of its parcels.
                                    var centroCustoId = GetCentroCustoVendaCartaoId(em);

                                    // Every parcel of a card or TEF payment must be an
                                    // OperacaoPagamentoCartaoVO; any other type throws
                                    // InvalidCastException and rolls back the transaction.
                                    var cardArgsCollection = operacaoPagamentoArgs.OperacaoPagamentoParcelas.Cast<OperacaoPagamentoCartaoVO>().ToArray();
                                    foreach (var cardArgs in cardArgsCollection)
                                    {
                                        // A card parcel already stored for this register with the
                                        // same document, authorization and due date is skipped, so
                                        // a resend adds no duplicate.
                                        if (ChecarSePagamentoCartaoExiste(em,
                                                                          caixaRegistradora,
                                                                          cardArgs.NrDoc,
                                                                          cardArgs.NrAutorizacao,
                                                                          cardArgs.Vencimento.Date))
                                        {
                                            continue;
                                        }

                                        // The plan, network and brand are resolved from the
                                        // parcel's own fields; the network must resolve, while a
                                        // missing brand leaves Bandeira and its description null.
                                        var formaPagamentoCartao = GetFormaPagamento(em, cardArgs.FormaPagamento);
                                        var redeCartao = GetRedeCartao(em, cardArgs.RedeCartao, cardArgs.Rede);
                                        var bandeiraCartao = GetBandeiraCartao(em, cardArgs.BandeiraCartao, cardArgs.Administradora);

                                        // TEF parcels are labeled "TEF" and all others "POS"; the
                                        // label is saved as the holder and used in the
                                        // observations.
                                        var tituloDescricao = (cardArgs.IsTef ? "TEF" : "POS");
                                        var vendaPagamentoCartaoVO = new PdvVendaPagamentoCartaoVO();

                                        vendaPagamentoCartaoVO.BaixaId = baixaId;
                                        vendaPagamentoCartaoVO.CaixaConta = lancamentoNaoFiscal.Registradora.Id;
                                        vendaPagamentoCartaoVO.CentroCusto = centroCustoId;
                                        vendaPagamentoCartaoVO.Emissao = cardArgs.Emissao.Date;
                                        vendaPagamentoCartaoVO.Vencimento = cardArgs.Vencimento.Date;
                                        vendaPagamentoCartaoVO.Valor = cardArgs.Valor;
                                        vendaPagamentoCartaoVO.Plano = formaPagamentoCartao.Id;
                                        vendaPagamentoCartaoVO.Situacao = "N";
                                        vendaPagamentoCartaoVO.IsTef = cardArgs.IsTef;
                                        vendaPagamentoCartaoVO.Titular = tituloDescricao;
                                        vendaPagamentoCartaoVO.NrAutorizacao = cardArgs.NrAutorizacao;
                                        vendaPagamentoCartaoVO.NrDoc = cardArgs.NrDoc;
                                        vendaPagamentoCartaoVO.RedeCartao = redeCartao.Id;
                                        vendaPagamentoCartaoVO.Bandeira = bandeiraCartao?.Id;
                                        vendaPagamentoCartaoVO.CartaoCreditoDescricao = bandeiraCartao?.Descricao;
                                        vendaPagamentoCartaoVO.Fone = cardArgs.Fone;
                                        // The operator fee is computed from the resolved network,
                                        // brand and payment plan.
                                        vendaPagamentoCartaoVO.TaxaOperadora = ContasReceberBusiness.GetTaxaCartao(em, redeCartao, bandeiraCartao, formaPagamentoCartao);
                                        vendaPagamentoCartaoVO.Observacoes = $"Recebimento {tituloDescricao} No.: {baixaId} - Parcela: {cardArgs.Parcela}";
                                        vendaPagamentoCartaoVO.AberturaPdv = caixaRegistradoraId;
                                        
                                        // Each card parcel becomes its own record, linked to the
                                        // settlement through BaixaId.
                                        em.Save(vendaPagamentoCartaoVO);
                                    }

                                    //Exportar movimentação via cartão para a registradora caso o mesmo esteja configurado para isso.
                                    if (SafeIntegratorBusiness.IsLancarCartaoCaixa(em))
                                    {
                                        // When card till posting is enabled, one till entry covers
                                        // the whole payment value, not each parcel.
                                        var nrLancamento = GerarNumCoo(lancamentoNaoFiscal.NumCOO, sequencialMovimentacaoRecebimentoSafe);
                                        if (!ChecarSeMovimentacaoCaixaExiste(nrLancamento, em, operacaoPagamentoArgs))
                                        {
                                            var complementoLancamento = $"Rec. Crt: {cliente.Id}-{cliente.NomeRazao} Cod. Bx.:{baixaId}";
                                            ExportarMovimentacaoDeCaixa(nrLancamento,
                                                                        complementoLancamento,
                                                                        0d,
                                                                        null,
                                                                        em,
                                                                        operacaoPagamentoArgs);
                                        }
                                    }

                                    // Incremented whether or not card till posting is enabled.
                                    sequencialMovimentacaoRecebimentoSafe++;
                            }
                            #endregion

                            #region Cheque
                            else if (meioPagamento.Cheque)
                            {
                                    var centroCusto = GetCentroCustoVendaChequeId(em);

                                    // Every parcel of a cheque payment must be an
                                    // OperacaoPagamentoChequeVO, or the cast throws and the
                                    // transaction rolls back.
                                    var chequeArgsCollection = operacaoPagamentoArgs.OperacaoPagamentoParcelas.Cast<OperacaoPagamentoChequeVO>().ToArray();

                                    foreach (var chequeArgs in chequeArgsCollection)
                                    {
                                    // A cheque already stored for this register with the same
                                    // number, account, due date and value is skipped, so a resend
                                    // adds no duplicate.
                                    if (ChecarSePagamentoChequeExiste(em,
                                        caixaRegistradora,
                                        chequeArgs.NumeroCheque,
                                        chequeArgs.NumeroConta,
                                        chequeArgs.Vencimento.Date,
                                        chequeArgs.Valor))
                                    {
                                        continue;
                                    }

                                    var vendaPagamentoChequeVO = new PdvVendaPagamentoChequeVO();

                                    vendaPagamentoChequeVO.CaixaConta = lancamentoNaoFiscal.Registradora.Id;
                                    vendaPagamentoChequeVO.CentroCusto = centroCusto;
                                    vendaPagamentoChequeVO.Cliente = chequeArgs.Cliente.Id;
                                    vendaPagamentoChequeVO.Emissao = chequeArgs.Emissao.Date;
                                    vendaPagamentoChequeVO.Vencimento = chequeArgs.Vencimento.Date;
                                    vendaPagamentoChequeVO.Valor = chequeArgs.Valor;
                                    // The bank Id is formatted with FormatInteger before it is
                                    // stored in the cheque's Banco field.
                                    vendaPagamentoChequeVO.Banco = FormaterUtils.FormatInteger(chequeArgs.Banco.Id);
                                    vendaPagamentoChequeVO.Agencia = chequeArgs.Agencia;
                                    vendaPagamentoChequeVO.NumeroConta = chequeArgs.NumeroConta;
                                    vendaPagamentoChequeVO.NumeroCheque = chequeArgs.NumeroCheque;
                                    vendaPagamentoChequeVO.TitularNome = chequeArgs.TitularNome;
                                    vendaPagamentoChequeVO.TitularCpfCnpj = chequeArgs.TitularCpfCnpj;
                                    vendaPagamentoChequeVO.TitularFone = chequeArgs.TitularFone;
                                    vendaPagamentoChequeVO.BaixaId = baixaId;
                                            vendaPagamentoChequeVO.Compensados = "N";
                                            vendaPagamentoChequeVO.Observacoes = $"Recebimento Cheque No.: {baixaId} - CH: {chequeArgs.NumeroCheque}";
                                            vendaPagamentoChequeVO.AberturaPdv = caixaRegistradoraId;

                                            // Field values are normalized by FormatAllValues
                                            // before the save.
                                            EntityUtils.FormatAllValues(vendaPagamentoChequeVO);
                                    em.Save(vendaPagamentoChequeVO);
                                    }

                                    //Exportar movimentação via cheque para a registradora caso o mesmo esteja configurado para isso.
                                    if (SafeIntegratorBusiness.IsLancarChequeCaixa(em))
                                    {
                                        // When cheque till posting is enabled, a single till entry
                                        // covers the whole payment value.
                                        var nrLancamento = GerarNumCoo(lancamentoNaoFiscal.NumCOO, sequencialMovimentacaoRecebimentoSafe);
                                        if (!ChecarSeMovimentacaoCaixaExiste(nrLancamento, em, operacaoPagamentoArgs))
                                        {
                                            var complementoLancamento = $"Rec. Ch: {cliente.Id}-{cliente.NomeRazao} Cod. Bx.:{baixaId}";
                                            ExportarMovimentacaoDeCaixa(nrLancamento,
                                                                        complementoLancamento,
                                                                        0d,
                                                                        null,
                                                                        em,
                                                                        operacaoPagamentoArgs);
                                        }
                                    }

                                    // Incremented whether or not cheque till posting is enabled.
                                    sequencialMovimentacaoRecebimentoSafe++;
                            }
                            #endregion

                            #region Pix
                            else if (meioPagamento.Pix)
                            {
                                // These stay null when the first parcel is not an
                                // OperacaoPagamentoPixVO, and the account lookup then receives a
                                // null bank account Id.
                                double? contaBancariaId = null;
                                string descPagador = null;
                                string idePix = null;

                                // Only the first parcel supplies the bank account, the payer
                                // description and the Pix identifier.
                                var pix = operacaoPagamentoArgs.OperacaoPagamentoParcelas.FirstOrDefault();
                                
                                if (pix is OperacaoPagamentoPixVO pixVo)
                                {
                                    contaBancariaId = pixVo.ContaBancaria?.Id;
                                    descPagador = pixVo.DescricaoPagador;
                                    idePix = pixVo.IdePix;
                                }

                                // The lookup's result must carry an Id, since its Id.Value is read
                                // for the duplicate check below.
                                var caixaContaPix = GetCaixaContaPix(em, contaBancariaId);
                                var centroCustoRecebimentoId = GetCentroCustoRecebimentoPixId(em);                                
                                var valorPagamento = baixaId;
                                // One entry number serves both the Pix account posting and the
                                // optional till entry, so the two records share it.
                                var nrLancamento = GerarNumCoo(lancamentoNaoFiscal.NumCOO, sequencialMovimentacaoRecebimentoSafe);

                                // A non-empty payer is wrapped in spaced parentheses; example:
                                // "PAYER" becomes " (PAYER) " inside the entry text after the
                                // client name.
                                if (!string.IsNullOrEmpty(descPagador))
                                {
                                    descPagador = $" ({descPagador}) ";
                                }

                                var complementoLancamento = $"Rec. Pix: {cliente.Id}-{cliente.NomeRazao}{descPagador} Cod. Bx.:{baixaId}";

                                // The Pix account entry is posted only if none exists for this
                                // account, cost center, entry number, date, value and register
                                // opening.
                                if (!ChecarSePagamentoPixExiste(em,
                                    caixaContaPix.Id.Value,
                                    centroCustoRecebimentoId,
                                    nrLancamento,
                                    lancamentoNaoFiscal.DataHora.Date,
                                    operacaoPagamentoPdv.Valor,
                                    lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId))
                                {
                                    var caixaId = lancamentoNaoFiscal.Registradora.Id;

                                    // The Pix posting carries the settlement Id, the Pix
                                    // identifier and the register Id alongside the payment value
                                    // and entry text.
                                    SafeIntegratorBusiness.LancarRecebimentoPixContaSafe(em,
                                        caixaContaPix,
                                        nrLancamento,
                                        lancamentoNaoFiscal.DataHora.Date,
                                        centroCustoRecebimentoId,
                                        operacaoPagamentoPdv.Valor,
                                        complementoLancamento,
                                        lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId,
                                        valorPagamento,
                                        idePix,
                                        caixaId,
                                        baixaId);
                                }

                                //Exportar movimentação via pix para a registradora caso o mesmo esteja configurado para isso.
                                if (SafeIntegratorBusiness.IsLancarPixCaixa(em))
                                {
                                    // The till entry reuses the Pix entry number and passes the
                                    // Pix identifier, unlike the other branches, which pass zero
                                    // and null.
                                    if (!ChecarSeMovimentacaoCaixaExiste(nrLancamento, em, operacaoPagamentoArgs))
                                    {
                                        ExportarMovimentacaoDeCaixa(nrLancamento,
                                                                complementoLancamento,
                                                                valorPagamento,
                                                                idePix,
                                                                em,
                                                                operacaoPagamentoArgs);
                                    }
                                }

                                // Incremented whether or not the Pix and till entries were posted.
                                sequencialMovimentacaoRecebimentoSafe++;
                            }
                            #endregion

                            #region Prazo
                            else if (meioPagamento.Prazo)
                            {
                                // Only the first parcel is read; a prazo payment with no parcels
                                // leaves prazoArgs null and the property read throws, rolling back
                                // the transaction.
                                var prazoArgs = operacaoPagamentoArgs.OperacaoPagamentoParcelas.Cast<OperacaoPagamentoPrazoVO>().FirstOrDefault();

                                //Exportar movimentação via prazo para a registradora caso o mesmo esteja configurado para isso.
                                if (prazoArgs.IsInlcuirMovimentacaoRegistradora)
                                {
                                        // A till entry is posted only when the parcel asks for it
                                        // through IsInlcuirMovimentacaoRegistradora.
                                        var nrLancamento = GerarNumCoo(lancamentoNaoFiscal.NumCOO, sequencialMovimentacaoRecebimentoSafe);
                                        if (!ChecarSeMovimentacaoCaixaExiste(nrLancamento, em, operacaoPagamentoArgs))
                                        {
                                            var complementoLancamento = $"Refatura: {cliente.Id}-{cliente.NomeRazao} Cod. Bx.:{baixaId}";
                                            ExportarMovimentacaoDeCaixa(nrLancamento,
                                                                        complementoLancamento,
                                                                        0d,
                                                                        null,
                                                                        em,
                                                                        operacaoPagamentoArgs);
                                        }
                                }

                                // Incremented whether or not the till entry was posted.
                                sequencialMovimentacaoRecebimentoSafe++;
                            }
                            #endregion

                            #region Refaturamento
                            else if (meioPagamento.Credito)
                            {
                                // Example: a balance of 50.00 against a credit payment of 80.00
                                // throws; otherwise the payment value is deducted from the
                                // client's credit before any till entry.
                                var valorDisponivelCredito = SafeIntegratorBusiness.GetCrCreditoSaldo(em, clienteId.Value);
                                if (valorDisponivelCredito < operacaoPagamentoPdv.Valor)
                                {
                                        throw new InvalidOperationException($"Cliente '{clienteId}' com crédito ({valorDisponivelCredito.FormatCurrency()}) insuficiente.");
                                }

                                // Alterar saldo do refaturamento.
                                SafeIntegratorBusiness.AbaterValorCrCredito(em,
                                                                    empresaId,
                                                                    lancamentoNaoFiscal.DataHora,
                                                                    caixaRegistradora, baixaId,
                                                                    clienteId.Value,
                                                                    operacaoPagamentoPdv.Valor);

                                    //Exportar movimentação via refaturamento para a registradora caso o mesmo esteja configurado para isso.
                                    if (SafeIntegratorBusiness.IsLancarCreditoCaixa(em))
                                    {
                                        // When credit till posting is enabled, one till entry
                                        // covers the whole payment value.
                                        var nrLancamento = GerarNumCoo(lancamentoNaoFiscal.NumCOO, sequencialMovimentacaoRecebimentoSafe);
                                        if (!ChecarSeMovimentacaoCaixaExiste(nrLancamento, em, operacaoPagamentoArgs))
                                        {
                                            var complementoLancamento = $"Rec. Crédito: {cliente.Id}-{cliente.NomeRazao} Cod. Bx.:{baixaId}";
                                            ExportarMovimentacaoDeCaixa(nrLancamento,
                                                                        complementoLancamento,
                                                                        0d,
                                                                        null,
                                                                        em,
                                                                        operacaoPagamentoArgs);
                                        }
                                    }

                                    // Incremented whether or not credit till posting is enabled.
                                    sequencialMovimentacaoRecebimentoSafe++;
                            }
                            #endregion

                            else
                            {
                                // A payment whose medium matches none of the branches above throws
                                // and rolls back everything in this transaction.
                                throw new InvalidOperationException($"Baixa de título com meio de pagamento '{meioPagamento.DefaultText}' inválido.");
                            }
                        }
                        #endregion

                        // Commits the receivable settlements and every payment record and till
                        // entry together.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure undoes all of this transaction's writes, leaves the header
                        // not concluded and is rethrown to the outer catch.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The settlement's other helpers that the decompiler's closure called, as local functions (written from
                // their callers). A receivable is a bank slip's when the Safe holds a slip for it (BoletoTitulos).
                bool IsTituloBoleto(FinanceiroContasReceberBaixaVO contaReceber)
                {
                    // Queries the slip table by company, reading only CodigoBoleto, for rows whose
                    // CodigoContasReceber equals the receivable's Id; one or more rows counts as a
                    // slip.
                    var boleto = new BoletoTitulosVO();
                    return SafeEntityUtils.GetAll(empresaId, boleto, ExpressionList.New(() => boleto.CodigoBoleto), DetachedCriteria.New(() => boleto.CodigoContasReceber == contaReceber.Id)).Count > 0;
                }

                // The slips' remittance to the bank is kept in no table the Safe's mappings name: a receipt of slips is refused.
                void CriarRemessaBoleto(double pBaixaId) => throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(CriarRemessaBoleto)));

                // Each receivable the PDV received, settled in the Safe (ContasReceber) by this settlement, as
                // EstornarBaixasContasReceber reverses it; one the Safe lacks or has settled already is logged and left.
                void ImportarRecebimentoParcelas(IEntityManager pEm, IEnumerable<FinanceiroContasReceberBaixaVO> pContasReceberCollection, double pBaixaId)
                {
                    // The operator's name is resolved once and written to every receivable settled
                    // in the loop.
                    var usuarioBaixa = GetUsuarioNome(pEm, lancamentoNaoFiscal.Operador.Id);
                    foreach (var contaReceberPdv in pContasReceberCollection)
                    {
                        var contaReceberSafe = new PdvVendaPagamentoPrazoVO();
                        // Loads the receivable by the Id the terminal sent, reading only its
                        // Situacao; a receivable not found yields null.
                        contaReceberSafe = EntityUtils.GetEntityByCriteria(pEm, contaReceberSafe, ExpressionList.New(() => contaReceberSafe.Situacao), DetachedCriteria.New(() => contaReceberSafe.Id == contaReceberPdv.Id));
                        // A missing or already settled receivable is logged as a warning and
                        // skipped, so the rest of the receipt still goes through.
                        if (contaReceberSafe == null || SafeIntegratorBusiness.IsContaReceberBaixada(contaReceberSafe))
                        {
                            LoggerUtils.LogWarn(GetLogger(), $"Documento '{contaReceberPdv.NumeroDocumento}' ({FormaterUtils.FormatCurrency(contaReceberPdv.Valor, 2)}) não encontrado ou já baixado no Sistema Gestor.");
                            continue;
                        }

                        contaReceberSafe.Conta = lancamentoNaoFiscal.Registradora.Id;
                        contaReceberSafe.DataPagamento = contaReceberPdv.Pagamento.Date;
                        // The payment time is stored as text in 24-hour "HH:mm:ss" form, separate
                        // from the date-only DataPagamento.
                        contaReceberSafe.HoraBaixa = contaReceberPdv.Pagamento.ToString("HH:mm:ss");
                        contaReceberSafe.ValorPago = contaReceberPdv.ValorPago;
                        contaReceberSafe.Juros = contaReceberPdv.ValorJuros;
                        contaReceberSafe.Multa = contaReceberPdv.ValorMulta;
                        contaReceberSafe.Situacao = "B";
                        contaReceberSafe.BaixaId = pBaixaId;
                        contaReceberSafe.UsuarioBaixa = usuarioBaixa;
                        // Only the listed columns are written, so every other column of the stored
                        // receivable keeps its value.
                        pEm.Save(contaReceberSafe, () => contaReceberSafe.Conta, () => contaReceberSafe.DataPagamento, () => contaReceberSafe.HoraBaixa,
                            () => contaReceberSafe.ValorPago, () => contaReceberSafe.Juros, () => contaReceberSafe.Multa, () => contaReceberSafe.Situacao,
                            () => contaReceberSafe.BaixaId, () => contaReceberSafe.UsuarioBaixa);
                    }
                }
                }

                // Also reached when a concluded settlement was found; setting the flag again keeps
                // the resend's result the same as the first send.
                baixaRecebimento.Concluido = true;

                //Salvar concluído como último.
                SafeEntityUtils.Save(empresaId, baixaRecebimento,
                    () => baixaRecebimento.Concluido);
                #endregion

                // The result gives the terminal both its own sale record Id and the settlement Id
                // assigned in the back-office database.
                var result = new ExportarRecebimentoResult
                {
                    LancamentoNaoFiscalId = lancamentoNaoFiscal.Id,
                    RecebimentoGestorId = baixaRecebimento.Id
                };

                // The compressed result replaces the entity list that the base importer left in
                // Result.
                wsResult.Result = Importer.Compress(result);
            }
            catch (Exception ex)
            {
                // Every failure, from the base error to a rolled-back transaction, is returned as
                // an error result named after this method.
                return ResultComErro(nameof(ImportarRecebimentos), ex);
            }

            // Reached only on success, returning the base result with its Result replaced.
            return wsResult;
        }
    }
}
