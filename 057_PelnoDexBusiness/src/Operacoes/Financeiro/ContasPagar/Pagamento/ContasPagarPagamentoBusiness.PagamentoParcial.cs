/*
 * Creates a new open payable installment for the unpaid remainder when an installment is paid only
 * in part. The new installment copies its contract, type, cost center, installment number and
 * operations from the old one, and a company preference decides its dates. It is saved once with a
 * placeholder document number. Then a detail record matching the document type is built on the
 * same contract, with boleto beneficiary or cheque data copied from the old installment. Finally
 * the real number is generated and the installment and its detail are saved.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public static partial class ContasPagarPagamentoBusiness
    {
        /// <summary>
        /// valorRefaturado becomes both the capital total and the remaining balance of the new
        /// installment. The old installment is read but never changed here.
        /// </summary>
        public static void ProcessarPagamentoParcial(IEntityManager em, DocumentoPagamentoParcelaVO pagamentoParcela, decimal valorRefaturado)
        {
            try
            {
                DocumentoParcelaPagarVO novo = new DocumentoParcelaPagarVO();

                 // The preference is looked up for the company of the payment's operation, not of
                 // the installment.
                 bool datasEmissaoParcelaVencimentoSaoIguais = PreferenciaEmpresaFinanceiroBusiness.IsContasPagarRefaturarMesmaDataEmissaoVencimento(em, pagamentoParcela.DocumentoPagamento.Operacao.Empresa);
                
                // When the preference is on, the new installment keeps the old emission and due
                // dates even if the due date has already passed.
                if (datasEmissaoParcelaVencimentoSaoIguais){
                    novo.DataVencimento = pagamentoParcela.DocumentoParcelaPagar.DataVencimento;
                    novo.DataEmissao = pagamentoParcela.DocumentoParcelaPagar.DataEmissao;
                }
                else{
                    novo.DataVencimento = ((pagamentoParcela.DocumentoParcelaPagar.DataVencimento < DateTime.Now)? DateTime.Now: pagamentoParcela.DocumentoParcelaPagar.DataVencimento);
                    novo.DataEmissao = DateTime.Now.Date;
                }

                // Emission and due times both take the current time of day, whichever date branch
                // ran.
                novo.HoraEmissao = DateTime.Now.TimeOfDay;
                // Truncation keeps only the calendar day in DataVencimento, because the time is
                // held separately in HoraVencimento.
                novo.DataVencimento = novo.DataVencimento.Date;
                novo.HoraVencimento = DateTime.Now.TimeOfDay;
                novo.Parcela = pagamentoParcela.DocumentoParcelaPagar.Parcela;
                novo.Situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
                novo.Tipo = pagamentoParcela.DocumentoParcelaPagar.Tipo;
                novo.CentroCusto = pagamentoParcela.DocumentoParcelaPagar.CentroCusto;
                // Counts how many times the installment has been re-invoiced, so an old value of 0
                // gives 1 and 1 gives 2.
                novo.Refaturada = pagamentoParcela.DocumentoParcelaPagar.Refaturada + 1;
                novo.DocumentoContratoPagar = pagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar;
                novo.ValorCapitalTotal = valorRefaturado;
                novo.ValorRestante = valorRefaturado;
                // Links the new installment to the payment that caused the re-invoicing.
                novo.DocumentoPagamentoRefaturacao = pagamentoParcela.DocumentoPagamento;
                novo.OperacaoPagamento = pagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.OperacaoPagamento;
                novo.OperacaoGeradora = pagamentoParcela.DocumentoParcelaPagar.OperacaoGeradora;
                // Placeholder only; every supported branch of the switch below replaces it before
                // the second save.
                novo.NumeroDocumento = "REFATURANDO";

                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, pagamentoParcela.DocumentoPagamento.Operacao.Empresa, novo);
                // First save, made before any type-specific detail exists and while the number is
                // still the placeholder.
                em.Save(novo);

                PelnoDexEntity pelnoDex = null;
                switch (novo.Tipo){
                    case DocumentoTipoEnum.Duplicata:
                        DuplicataParcelaPagarVO duplicata = new DuplicataParcelaPagarVO();
                        duplicata.DocumentoParcelaPagar = novo;
                        // The contract detail is built holding only the shared contract reference
                        // and is marked loaded instead of being read from storage.
                        duplicata.DuplicataContratoPagar = new DuplicataContratoPagarVO() { DocumentoContratoPagar = pagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar };
                        duplicata.DuplicataContratoPagar.MakeLoaded();
                        duplicata.Persisted = true;
                        novo.NumeroDocumento = ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(novo);
                        pelnoDex = duplicata;
                        break;
                    case DocumentoTipoEnum.Boleto:
                        BoletoParcelaPagarVO boleto = new BoletoParcelaPagarVO();
                        boleto.DocumentoParcelaPagar = novo;
                        boleto.BoletoContratoPagar = new BoletoContratoPagarVO() { DocumentoContratoPagar = pagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar };
                        boleto.BoletoContratoPagar.MakeLoaded();
                        boleto.Persisted = true;

                        //Recupera o beneficiário da parcela antiga pois a recuperação do mesmo só está disponível na tela de baixa.
                        BoletoParcelaPagarVO boletoParcelaAntiga = new BoletoParcelaPagarVO();
                        // Reads only the Cedente column of the old installment's boleto detail,
                        // matched by the old installment Id, so the new boleto keeps the same
                        // beneficiary.
                        boletoParcelaAntiga = EntityUtils.GetEntityByCriteria<BoletoParcelaPagarVO>(em, boletoParcelaAntiga, ExpressionList.New(() => boletoParcelaAntiga.Cedente), DetachedCriteria.New(() => boletoParcelaAntiga.DocumentoParcelaPagar.Id == pagamentoParcela.DocumentoParcelaPagar.Id));
                        boleto.Cedente = boletoParcelaAntiga.Cedente;

                        // Boletos use a dedicated re-invoice numbering routine; the other types
                        // use the generic document-number generator.
                        novo.NumeroDocumento = ContaPagarBoletoBusiness.GerarNumeroDocumentoRefaturado(boleto);
                        pelnoDex = boleto;
                        break;
                    case DocumentoTipoEnum.Cheque:
                        ChequeParcelaPagarVO cheque = new ChequeParcelaPagarVO();
                        cheque.DocumentoParcelaPagar = novo;
                        cheque.ChequeContratoPagar = new ChequeContratoPagarVO() { DocumentoContratoPagar = pagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar };
                        cheque.ChequeContratoPagar.MakeLoaded();
                        cheque.Persisted = true;

                        //Recupera o cheque da parcela antiga pois a recuperação do mesmo só está disponível na tela de baixa.
                        ChequeParcelaPagarVO chequeParcelaAntiga = new ChequeParcelaPagarVO();
                        // Reads the bank, branch, issuer, phone, cheque number and account of the
                        // old installment's cheque detail, so the new cheque repeats the same
                        // cheque data.
                        chequeParcelaAntiga = EntityUtils.GetEntityByCriteria<ChequeParcelaPagarVO>(em, chequeParcelaAntiga, ExpressionList.New(() => chequeParcelaAntiga.Banco.Id, () => chequeParcelaAntiga.Agencia, () => chequeParcelaAntiga.CpfCnpjEmitente, () => chequeParcelaAntiga.Emitente, () => chequeParcelaAntiga.Fone, () => chequeParcelaAntiga.NumeroCheque, () => chequeParcelaAntiga.NumeroConta), DetachedCriteria.New(() => chequeParcelaAntiga.DocumentoParcelaPagar.Id == pagamentoParcela.DocumentoParcelaPagar.Id));
                        cheque.Banco = chequeParcelaAntiga.Banco;
                        cheque.Agencia = chequeParcelaAntiga.Agencia;
                        cheque.CpfCnpjEmitente = chequeParcelaAntiga.CpfCnpjEmitente;
                        cheque.Emitente = chequeParcelaAntiga.Emitente;
                        cheque.Fone = chequeParcelaAntiga.Fone;
                        cheque.NumeroCheque = chequeParcelaAntiga.NumeroCheque;
                        cheque.NumeroConta = chequeParcelaAntiga.NumeroConta;

                        // cheque.DocumentoParcelaPagar is novo, so this is the same call the
                        // duplicata and card branches make.
                        novo.NumeroDocumento = ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(cheque.DocumentoParcelaPagar);
                        pelnoDex = cheque;
                        break;
                    case DocumentoTipoEnum.Cartao:
                        CartaoParcelaPagarVO cartao = new CartaoParcelaPagarVO();
                        cartao.DocumentoParcelaPagar = novo;
                        cartao.CartaoContratoPagar = new CartaoContratoPagarVO { DocumentoContratoPagar = pagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar };
                        cartao.CartaoContratoPagar.MakeLoaded();
                        cartao.Persisted = true;
                        novo.NumeroDocumento = ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(novo);
                        pelnoDex = cartao;
                        break;
                    default:
                        // An unsupported type aborts here, after the first save of novo has
                        // already been made.
                        throw new Exception("Tipo de documento inválido.");
                }
                
                // Second save stores the generated document number on the same entity, and then
                // the type-specific detail that points to it is saved.
                novo.Persisted = true;
                em.Save(novo);
                em.Save(pelnoDex);
            }
            catch{
                throw;
            }
        }
    }
}
