/*
 * Reverses and imports point-of-sale financial records in the management system's database,
 * through two overrides that first pass the zipped payload to the base importer and then work on
 * the entity list it returns. Cancelling a receipt finds the non-fiscal entry and its receivable
 * settlements in that list. It checks the matching settlement in the management system, reverses
 * the receivables and deletes the cash, card, cheque and term payments tied to that register and
 * settlement. It then reopens the settlement. Importing a phone top-up writes its cash, card and
 * cheque payments and cash-account entries in one transaction, skipping payments already present.
 */
#region Integrator

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Web.Importer;
using PelnoDex.PDV.Web.Results;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        #region CancelarRecebimentos

        /// <summary>
        /// On success the base result is returned with Result replaced by the non-fiscal entry's
        /// id; every failure, validation ones included, becomes the error result built in the outer
        /// catch.
        /// </summary>
        public override WsResult CancelarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // An error reported by the base call is rethrown so that the outer catch turns it into
            // the returned error result.
            var result = base.CancelarRecebimentos(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                if (!string.IsNullOrEmpty(result.Erro))
                {
                    throw new InvalidOperationException(result.Erro);
                }

                // The base result must hold the entity list; an empty list is rejected as invalid
                // export information.
                var recebementos = (IList<PdvEntity>)result.Result;
                if (recebementos.Count == 0)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // If the list has no non-fiscal entry this empty instance stays in use, and if it
                // has several, the last one wins.
                var lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();
                // The set keeps a settlement once per the type's equality, so repeated items are
                // not reversed twice.
                var contasReceberCollection = new HashSet<FinanceiroContasReceberBaixaVO>();
                foreach (var item in recebementos)
                {
                    if (item is EcfLancamentoNaoFiscalVO lancNaoFiscal)
                    {
                        lancamentoNaoFiscal = lancNaoFiscal;
                    }
                    else if (item is FinanceiroContasReceberBaixaVO financeiroContasReceberBaixaVO)
                    {
                        contasReceberCollection.Add(financeiroContasReceberBaixaVO);
                    }
                }
                // A cancellation with no receivable settlement at all is refused.
                if (contasReceberCollection.Count == 0)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // The id built from the non-fiscal entry is the key that links this settlement to
                // the management system's record.
                var baixaSafeId = this.FormatBaixaContasReceberIdOrigemPdv(lancamentoNaoFiscal);
                var baixaRecebimento = IntegratorBusiness.SafeIntegratorBusiness.GetContaReceberPorIdOrigemPdv(empresaId, baixaSafeId);
                if (baixaRecebimento == null)
                {
                    throw new InvalidOperationException($"Baixa de título '{baixaSafeId}' inválida no Sistema Gestor.");
                }
                else if (baixaRecebimento.TotalPago != lancamentoNaoFiscal.ValorCredito)
                {
                    throw new InvalidOperationException($"Total pago divergente para baixa de recebimento" +
                        $" (esperado {lancamentoNaoFiscal.ValorCredito.FormatCurrency()}, encontrado {baixaRecebimento.TotalPago.FormatCurrency()}).");
                }

                // The operator's name is captured by the local functions below and passed to every
                // reversal.
                var usuario = IntegratorBusiness.SafeIntegratorBusiness.GetUsuarioNome(empresaId, lancamentoNaoFiscal.Operador.Id);
                // Any stops at the first settlement found cancelled; each check is a separate
                // query against the management system.
                var baixaCancelada = contasReceberCollection.Any(ChecarSeBaixaIsCancelada);
                // In this case the reversal runs in its own transaction and is committed before
                // the main one opens, so a later rollback there does not undo it.
                if (baixaCancelada)
                {
                    // Importa Recebimentos CANCELADOS
                    LancarBaixaContasReceberCanceladas();
                }

                var baixaId = baixaRecebimento.Id.Value;
                using (var managerGestor = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        managerGestor.BeginTransaction();

                        // Otherwise the reversal shares the main transaction, so it is rolled back
                        // together with the payment deletions if a later check fails.
                        if (baixaCancelada == false)
                        {
                            DeletarConsignacao(managerGestor, contasReceberCollection, empresaId);
                        }

                        var lancCaixaContaSafe = new PdvVendaPagamentoDinheiroVO();

                        // Cash payments for this register and settlement are deleted with no
                        // status check.
                        var criterioDinheiro =
                            DetachedCriteria.New(
                                () => lancCaixaContaSafe.CaixaConta == lancamentoNaoFiscal.Registradora.Id,
                                () => lancCaixaContaSafe.BaixaId == baixaId);
                        managerGestor.Delete(lancCaixaContaSafe, criterioDinheiro);

                        var pagamentoCartaoSafe = new PdvVendaPagamentoCartaoVO();
                        var criterioCartao =
                            DetachedCriteria.New(
                                () => pagamentoCartaoSafe.CaixaConta == lancamentoNaoFiscal.Registradora.Id,
                                () => pagamentoCartaoSafe.BaixaId == baixaId);
                        var pagamentoCartaoCollection = managerGestor.GetAllArray<PdvVendaPagamentoCartaoVO>(pagamentoCartaoSafe, criterioCartao);
                        // A card payment with status "B" blocks the cancellation; the throw
                        // triggers the rollback below, which undoes the reversal and cash deletion
                        // already done.
                        if (pagamentoCartaoCollection.Any(t => t.Situacao == "B"))
                        {
                            throw new InvalidOperationException("Recebimento contém cartão de débito/crédito baixado no Sitema Gestor.");
                        }
                        managerGestor.Delete(pagamentoCartaoSafe, criterioCartao);

                        var pagamentoChequeSafe = new PdvVendaPagamentoChequeVO();
                        var criterioCheque =
                            DetachedCriteria.New(
                                () => pagamentoChequeSafe.CaixaConta == lancamentoNaoFiscal.Registradora.Id,
                                () => pagamentoChequeSafe.BaixaId == baixaId);
                        var pagamentoChequeCollection = managerGestor.GetAllArray<PdvVendaPagamentoChequeVO>(pagamentoChequeSafe, criterioCheque);
                        // A cheque marked as compensated ("S") blocks the cancellation in the same
                        // way.
                        if (pagamentoChequeCollection.Any(t => t.Compensados == "S"))
                        {
                            throw new InvalidOperationException("Recebimento contém cheque baixado no Sitema Gestor.");
                        }
                        managerGestor.Delete(pagamentoChequeSafe, criterioCheque);

                        var pagamentoPrazoSafe = new PdvVendaPagamentoPrazoVO();
                        // Term payments are linked through BaixaRefaturaId rather than BaixaId.
                        var criterioPrazo =
                            DetachedCriteria.New(
                                () => pagamentoPrazoSafe.CaixaConta == lancamentoNaoFiscal.Registradora.Id,
                                () => pagamentoPrazoSafe.BaixaRefaturaId == baixaId);
                        var pagamentoPrazoCollection = managerGestor.GetAllArray<PdvVendaPagamentoPrazoVO>(pagamentoPrazoSafe, criterioPrazo);
                        // A term payment with status "B" also blocks the cancellation, and the
                        // rollback undoes the earlier deletions.
                        if (pagamentoPrazoCollection.Any(t => t.Situacao == "B"))
                        {
                            throw new InvalidOperationException("Recebimento contém refaturamento baixada no Sitema Gestor.");
                        }
                        managerGestor.Delete(pagamentoPrazoSafe, criterioPrazo);

                        var lancCaixaNativoSafe = new PdvVendaPagamentoDinheiroVO();

                        // This second cash deletion matches CodPix against the settlement id and
                        // has no register filter.
                        var criterioNativo =
                            DetachedCriteria.New(() => lancCaixaNativoSafe.CodPix == baixaId);
                        managerGestor.Delete(lancCaixaNativoSafe, criterioNativo);

                        //CancelaBaixa
                        baixaRecebimento.Concluido = false;
                        // Only the Concluido column is written, which reopens the settlement once
                        // all of its payments are gone.
                        managerGestor.Save(baixaRecebimento, () => baixaRecebimento.Concluido);

                        managerGestor.CommitTransaction();

                    }
                    catch
                    {
                        // The rollback covers every deletion and the reopening; the rethrow lets
                        // the outer catch build the error result.
                        managerGestor.RollbackTransaction();
                        throw;

                    }
                }

                // The local functions below are declared after this point but can be called above,
                // because C# local functions are in scope throughout their enclosing block.
                result.Result = lancamentoNaoFiscal.Id;

                // The settlement's helpers that the decompiler's closure called, as local functions (written from their
                // callers). An item's settlement is cancelled when the Safe no longer has its receivable settled.
                bool ChecarSeBaixaIsCancelada(FinanceiroContasReceberBaixaVO contaReceber)
                {
                    // Only Situacao is loaded, for the term payment whose Id equals the
                    // receivable's Id; FirstOrDefault leaves null when none exists.
                    var contaReceberSafe = new PdvVendaPagamentoPrazoVO();
                    contaReceberSafe = SafeEntityUtils.GetAll(empresaId, contaReceberSafe, ExpressionList.New(() => contaReceberSafe.Situacao),
                        DetachedCriteria.New(() => contaReceberSafe.Id == contaReceber.Id)).FirstOrDefault();
                    // The settlement counts as cancelled when the management system no longer
                    // reports that record as settled.
                    return !IntegratorBusiness.SafeIntegratorBusiness.IsContaReceberBaixada(contaReceberSafe);
                }

                // Then the receivables the Safe still has settled are reversed on their own, before the payments go.
                void LancarBaixaContasReceberCanceladas()
                {
                    using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                    {
                        try
                        {
                            em.BeginTransaction();
                            // The reversal is committed here, on its own, before the main
                            // transaction's deletions begin.
                            EstornarBaixasContasReceber(em, contasReceberCollection, usuario);
                            em.CommitTransaction();
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }

                // Otherwise the settlement's receivables are reversed with its payments, in their transaction.
                void DeletarConsignacao(IEntityManager pEm, IEnumerable<FinanceiroContasReceberBaixaVO> pContasReceberCollection, int pEmpresaId) =>
                    EstornarBaixasContasReceber(pEm, pContasReceberCollection, usuario);
            }
            catch (Exception ex)
            {
                // Validation failures thrown above also end here, so callers get one error format
                // for all failures.
                return Importer.ResultComErro(nameof(this.CancelarRecebimentos), ex);
            }

            return result;
        }

        #endregion

        #region RecargaCelular

        /// <summary>
        /// On success the base result is returned with Result set to the non-fiscal entry's id and
        /// Count set to 1; validation failures mark the same result invalid, and other exceptions
        /// are returned as an error result.
        /// </summary>
        public override WsResult ImportarRecargaCelular(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            var result = base.ImportarRecargaCelular(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                // Unlike the cancellation path, a base error reaches the InvalidOperationException
                // catch, so it marks the result invalid instead of building an error result.
                if (!string.IsNullOrEmpty(result.Erro))
                {
                    throw new InvalidOperationException(result.Erro);
                }
                var recargasCelular = (IList<Domain.Contracts.PdvEntity>)result.Result;
                if (recargasCelular.Count == 0)
                {
                    throw new System.InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // This empty instance stays in use when the list has no non-fiscal entry; with
                // several entries, the last one is used.
                var lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();
                
                // Payments are kept once per the type's equality; items of any other type are
                // ignored.
                var pagamentosCollection = new HashSet<OperacaoPagamentoGenericVO>();
                foreach (var item in recargasCelular)
                {
                    if (item is EcfLancamentoNaoFiscalVO lancNaoFiscal)
                    {
                        lancamentoNaoFiscal = lancNaoFiscal;
                    }
                    else if (item is OperacaoPagamentoGenericVO pagamento)
                    {
                        pagamentosCollection.Add(pagamento);
                    }
                }

                using (var managerGestor = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        managerGestor.BeginTransaction();

                        // The three cost centres are looked up once per import, inside the
                        // transaction, and reused for every payment.
                        var centroCustoVendaVistaId = this.GetCentroCustoVendaVistaId(managerGestor);
                        var centroCustoVendaChequeId = this.GetCentroCustoVendaChequeId(managerGestor);
                        var centroCustoVendaCartaoId = this.GetCentroCustoVendaCartaoId(managerGestor);
                        var registradoraId = lancamentoNaoFiscal.Registradora.Id;
                        // This is null when the entry has no register opening, and the null is
                        // then stored as AberturaPdv.
                        var aberturaPdvId = lancamentoNaoFiscal.Abertura?.RegistradoraAberturaGestorId;

                        foreach (var pgto in pagamentosCollection)
                        {
                            #region Dinheiro

                            if (pgto is OperacaoPagamentoDinheiroVO)
                            {
                                // Each cash payment posts its own amount, unless a credit entry
                                // with the same register, cost centre, COO, date, value and
                                // opening already exists.
                                if (!this.ChecarSeLancCaixaContaCreditoExiste(
                                    managerGestor, registradoraId, centroCustoVendaVistaId,
                                    lancamentoNaoFiscal.NumCOO, lancamentoNaoFiscal.DataHora.Date,
                                    pgto.ValorPagamento, aberturaPdvId))
                                {
                                    IntegratorBusiness.SafeIntegratorBusiness.LancarRecargaLancCaixaContaSafe(
                                        managerGestor, lancamentoNaoFiscal, centroCustoVendaVistaId, pgto.ValorPagamento, "a Vista");
                                }
                                continue;
                            }

                            #endregion Dinheiro

                            #region Cartao

                            if (pgto is OperacaoPagamentoCartaoVO pgtoCartao)
                            {
                                // A card payment counts as already imported when the register,
                                // document number, authorisation and due date all match; it is
                                // then skipped entirely.
                                if (this.ChecarSePagamentoCartaoExiste(
                                    managerGestor, registradoraId,
                                    pgtoCartao.NrDoc, pgtoCartao.NrAutorizacao, pgtoCartao.Vencimento.Date))
                                {
                                    continue;
                                }

                                var formaPagamento = this.GetFormaPagamento(managerGestor, pgto.FormaPagamento);
                                var redeCartao = this.GetRedeCartao(managerGestor, pgtoCartao.RedeCartao, pgtoCartao.Rede);
                                var bandeira = this.GetBandeiraCartao(managerGestor, pgtoCartao.BandeiraCartao, pgtoCartao.Administradora);
                                // The holder field records only whether the card was paid by TEF
                                // or POS.
                                var titularCartao = pgtoCartao.IsTef
                                    ? "TEF"
                                    : "POS";

                                var pagamentoCartaoSafe = new PdvVendaPagamentoCartaoVO()
                                {
                                    CaixaConta = lancamentoNaoFiscal.Registradora.Id,
                                    CentroCusto = centroCustoVendaCartaoId,
                                    Emissao = pgto.Emissao.Date,
                                    Vencimento = pgtoCartao.Vencimento.Date,
                                    Valor = pgto.ValorPagamento,
                                    NrAutorizacao = pgtoCartao.NrAutorizacao,
                                    NrDoc = pgtoCartao.NrDoc,
                                    RedeCartao = redeCartao.Id,
                                    Bandeira = bandeira?.Id,
                                    CartaoCreditoDescricao = bandeira?.Descricao,
                                    Fone = pgtoCartao.Fone,
                                    TaxaOperadora = Safe.Business.Operacoes.ContasReceber.ContasReceberBusiness.GetTaxaCartao(
                                        managerGestor, redeCartao, bandeira, formaPagamento),
                                    Titular = titularCartao,
                                    Observacoes = string.Format("Recarga Celular {2} No.: {0} - Parcela: {1}",
                                        lancamentoNaoFiscal.NumCOO, pgtoCartao.Parcela, titularCartao),
                                    AberturaPdv = aberturaPdvId
                                };
                                managerGestor.Save(pagamentoCartaoSafe);

                                // The first installment posts a single cash-account entry for all
                                // card payments together; for example, two card payments of 100
                                // give one entry of 200. If that installment was skipped as
                                // existing, no entry is posted.
                                if (pgtoCartao.Parcela == 1)
                                {
                                    // GetType equality counts only payments of exactly this type,
                                    // not subclasses.
                                    var totalCartao = pagamentosCollection
                                        .Where(p => p.GetType() == typeof(OperacaoPagamentoCartaoVO)).Sum(x => x.ValorPagamento);
                                    IntegratorBusiness.SafeIntegratorBusiness.LancarRecargaLancCaixaContaSafe(
                                        managerGestor, lancamentoNaoFiscal, pagamentoCartaoSafe.CentroCusto.Value, totalCartao, "Cartao");
                                }
                                continue;
                            }

                            #endregion Cartao

                            #region Cheque

                            if (pgto is OperacaoPagamentoChequeVO pgtoCheque)
                            {
                                // A cheque counts as already imported when the register, cheque
                                // number, account, due date and value all match.
                                if (this.ChecarSePagamentoChequeExiste(
                                    managerGestor, registradoraId,
                                    pgtoCheque.NumeroCheque, pgtoCheque.NumeroConta, pgtoCheque.Vencimento.Date, pgto.ValorPagamento))
                                {
                                    continue;
                                }

                                var pagamentoChequeSafe = new PdvVendaPagamentoChequeVO()
                                {
                                    CaixaConta = lancamentoNaoFiscal.Registradora.Id,
                                    CentroCusto = centroCustoVendaChequeId,
                                    Cliente = pgtoCheque.Cliente.Id,
                                    Emissao = pgto.Emissao.Date,
                                    Vencimento = pgtoCheque.Vencimento.Date,
                                    Valor = pgto.ValorPagamento,
                                    Banco = pgtoCheque.Banco.Id.FormatInteger(),
                                    Agencia = pgtoCheque.Agencia,
                                    NumeroConta = pgtoCheque.NumeroConta,
                                    NumeroCheque = pgtoCheque.NumeroCheque,
                                    TitularNome = pgtoCheque.TitularNome,
                                    TitularCpfCnpj = pgtoCheque.TitularCpfCnpj,
                                    TitularFone = pgtoCheque.TitularFone,
                                    Compensados = "N",
                                    Observacoes = string.Format("Recarga Celular Cheque No.: {0} - CH: {1}",
                                        lancamentoNaoFiscal.NumCOO, pgtoCheque.NumeroCheque),
                                    AberturaPdv = aberturaPdvId
                                };
                                managerGestor.Save(pagamentoChequeSafe);

                                // As with cards, the first installment posts one cash-account
                                // entry for the total of all cheque payments.
                                if (pgtoCheque.Parcela == 1)
                                {
                                    var totalCheque = pagamentosCollection
                                        .Where(p => p.GetType() == typeof(OperacaoPagamentoChequeVO)).Sum(x => x.ValorPagamento);
                                    IntegratorBusiness.SafeIntegratorBusiness.LancarRecargaLancCaixaContaSafe(
                                        managerGestor, lancamentoNaoFiscal, pagamentoChequeSafe.CentroCusto.Value, totalCheque, "Cheque");
                                }
                            }

                            #endregion Cheque
                        }

                        // The result is set only after the commit, so a failed save leaves Result
                        // as the base call returned it.
                        managerGestor.CommitTransaction();

                        result.Result = lancamentoNaoFiscal.Id;
                        result.Count = 1;
                    }
                    catch
                    {
                        // Rolling back drops every payment and cash entry written in this import
                        // before the exception is passed on.
                        managerGestor.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // The result is marked invalid and still returned below, not replaced by an error
                // result.
                result.Invalid(null, ex);
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro(nameof(this.ImportarRecargaCelular), ex);
            }

            return result;
        }

        #endregion
    }
}
