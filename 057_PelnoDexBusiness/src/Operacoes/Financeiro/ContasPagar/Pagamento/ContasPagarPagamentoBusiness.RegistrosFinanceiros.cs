/*
 * Gathers every financial record produced by a payment document into one list of
 * IRegistroFinanceiro, and opens a payment inside its own transaction.
 * GetRegistroFinanceiroGeradoList runs one query per record kind and appends the results in a
 * fixed order: register, treasury and bank-account cash movements; then the instalments of the
 * card, cheque, duplicata and boleto contracts linked to the payment; then supplier-credit
 * movements. GetRegistroFinanceiroGeradoIndividual repeats only the three cash-movement queries,
 * each narrowed to movements whose origin record is a given record. IniciarPagamento creates an
 * entity manager, starts a transaction and delegates to an overload that takes that manager,
 * committing on success and rolling back on any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro;

using System.Linq;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;

using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public static partial class ContasPagarPagamentoBusiness
    {

        /// <summary>
        /// Builds a flat list of every record tied to the payment, mixing cash movements and
        /// contract instalments behind the common IRegistroFinanceiro interface. Every query gets
        /// the same entity manager, so all reads share its session and any open transaction. The
        /// result is a new list, so it is never null; it is empty when no query returns rows. No
        /// duplicates are removed, and the order of the groups is the order of the code below, so
        /// callers that walk the list see register movements first and supplier credits last.
        /// </summary>
        public static List<IRegistroFinanceiro> GetRegistroFinanceiroGeradoList(IEntityManager em, DocumentoPagamentoVO pagamento)
        {
            List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();
          
            // This blank instance is only referenced inside the property expressions below. It
            // gives the lambdas a typed root, and it is never added to the result.
            RegistradoraMovimentacaoEspecieVO registroFinanceiroRegistradoraMovimentacaoEspecie = new RegistradoraMovimentacaoEspecieVO();
            // Only the register query also passes Operacao.Id and Operacao.Empresa.Id. The
            // treasury and bank-account queries stop at the RegistroFinanceiro keys, so only
            // register movements bring their operation reference back through this list.
            IList<RegistradoraMovimentacaoEspecieVO> registroFinanceiroRegistradoraMovimentacaoEspecieList = GetRegistradoraMovimentacaoEspecie(em,
                                                                       pagamento,
                                                                       ExpressionList.NewArray(
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Credito,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Debito,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Saldo,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Data,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Hora,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.RegistroFinanceiro.Id,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.RegistroFinanceiro.Empresa.Id,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Operacao.Id,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Operacao.Empresa.Id
                                                                       ));
            // Each movement is added as it stands, since RegistradoraMovimentacaoEspecieVO is used
            // directly as an IRegistroFinanceiro.
            foreach (RegistradoraMovimentacaoEspecieVO registroFinanceiroBD in registroFinanceiroRegistradoraMovimentacaoEspecieList)
            {
                registroFinanceiroList.Add(registroFinanceiroBD);

            }
            // Same pattern as the register block. The blank instance is a typed root for the
            // expressions, and nine properties are requested in the register block against seven
            // here.
            TesourariaMovimentacaoEspecieVO registroFinanceiroTesourariaMovimentacaoEspecie = new TesourariaMovimentacaoEspecieVO();
            IList<TesourariaMovimentacaoEspecieVO> registroFinanceiroTesourariaMovimentacaoEspecieList = GetTesourariaMovimentacaoEspecie(em,
                                                            pagamento,
                                                            ExpressionList.NewArray(
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Credito,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Debito,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Saldo,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Data,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Hora,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.RegistroFinanceiro.Id,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.RegistroFinanceiro.Empresa.Id
                                                            ));
            // Treasury movements follow the register movements in the result, keeping the fixed
            // group order.
            foreach (TesourariaMovimentacaoEspecieVO registroFinanceiroBD in registroFinanceiroTesourariaMovimentacaoEspecieList)
            {
                registroFinanceiroList.Add(registroFinanceiroBD);

            }
            // Bank-account movements use the same seven properties as treasury: the values, date,
            // time and the record's Id plus company Id.
            ContaBancariaMovimentacaoEspecieVO registroFinanceiroContaBancariaMovimentacaoEspecie = new ContaBancariaMovimentacaoEspecieVO();
            IList<ContaBancariaMovimentacaoEspecieVO> registroFinanceiroContaBancariaMovimentacaoEspecieList = GetContaBancariaMovimentacaoEspecie(em,
                                                            pagamento,
                                                            ExpressionList.NewArray(
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Credito,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Debito,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Saldo,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Data,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Hora,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.RegistroFinanceiro.Id,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.RegistroFinanceiro.Empresa.Id
                                                            ));

            // Appended after the treasury group and before any contract instalments.
            foreach (ContaBancariaMovimentacaoEspecieVO registroFinanceiroBD in registroFinanceiroContaBancariaMovimentacaoEspecieList)
            {
                registroFinanceiroList.Add(registroFinanceiroBD);

            }
            // The card block differs from the movement blocks. It first fetches the card contracts
            // linked to the payment, then loads each contract's instalments. Only the record Id,
            // its company Id and ValorCapitalTotal are requested, through the
            // DocumentoParcelaPagar path of this blank instance.
            CartaoParcelaPagarVO registroFinanceiroCartao = new CartaoParcelaPagarVO();
            IList<CartaoContratoPagarVO> cartaoContratoList = GetCartaoContratoLancados(em, pagamento);
            // Runs once per contract, so a payment with three card contracts issues three
            // instalment queries; with no contracts the group adds nothing.
            foreach (CartaoContratoPagarVO cartaoContratoItem in cartaoContratoList)
            {
                // Each returned instalment is cast to DocumentoParcelaPagarImpl and its inner
                // DocumentoParcelaPagar is what enters the list, not the card instalment wrapper.
                // Every element the helper returns must be a DocumentoParcelaPagarImpl, or the
                // cast throws InvalidCastException while AddRange enumerates.
                registroFinanceiroList.AddRange(
                    ContaPagarCartaoBusiness.GetCartaoContratoParcelas(em, cartaoContratoItem
                   , ExpressionList.NewArray(
                      () => registroFinanceiroCartao.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                      () => registroFinanceiroCartao.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id,
                      () => registroFinanceiroCartao.DocumentoParcelaPagar.ValorCapitalTotal
                   ))

           .Select(x => ((DocumentoParcelaPagarImpl)x)
            .DocumentoParcelaPagar));

            }

            // Cheque contracts follow the card pattern exactly: fetch the contracts linked to the
            // payment, then load each one's instalments with the same three properties.
            ChequeParcelaPagarVO registroFinanceiroCheque = new ChequeParcelaPagarVO();
            IList<ChequeContratoPagarVO> chequeContratoList = GetChequeContratoLancados(em, pagamento);
            foreach (ChequeContratoPagarVO chequeContratoItem in chequeContratoList)
            {
                // As with cards, only the inner DocumentoParcelaPagar of each instalment is kept,
                // so the same DocumentoParcelaPagarImpl cast rule applies.
                registroFinanceiroList.AddRange(
                    ContaPagarChequeBusiness.GetChequeContratoParcelas(em, chequeContratoItem
                  , ExpressionList.NewArray(
                     () => registroFinanceiroCheque.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                     () => registroFinanceiroCheque.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id,
                     () => registroFinanceiroCheque.DocumentoParcelaPagar.ValorCapitalTotal
                  ))
                  .Select(x => ((DocumentoParcelaPagarImpl)x)
                    .DocumentoParcelaPagar));

            }
            // Duplicata contracts use the same contract-then-instalments pattern and the same
            // three requested properties.
            DuplicataParcelaPagarVO registroFinanceiroDuplicata = new DuplicataParcelaPagarVO();
            IList<DuplicataContratoPagarVO> duplicataContratoList = GetDuplicataContratoLancados(em, pagamento);
            foreach (DuplicataContratoPagarVO duplicataContratoItem in duplicataContratoList)
            {
                // The unwrap to DocumentoParcelaPagar means callers cannot tell from the list item
                // which contract type an instalment came from.
                registroFinanceiroList.AddRange(
                    ContaPagarDuplicataBusiness.GetDuplicataContratoParcelas(em, duplicataContratoItem
                  , ExpressionList.NewArray(
                     () => registroFinanceiroDuplicata.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                     () => registroFinanceiroDuplicata.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id,
                     () => registroFinanceiroDuplicata.DocumentoParcelaPagar.ValorCapitalTotal
                  ))
           .Select(x => ((DocumentoParcelaPagarImpl)x)
            .DocumentoParcelaPagar));

            }
            // Boleto contracts are the last contract group and are handled identically to the
            // card, cheque and duplicata groups.
            BoletoParcelaPagarVO registroFinanceiroBoleto = new BoletoParcelaPagarVO();
            IList<BoletoContratoPagarVO> boletoContratoList = GetBoletoContratoLancados(em, pagamento);
            foreach (BoletoContratoPagarVO boletoContratoItem in boletoContratoList)
            {
                // Each boleto contract adds its instalments in the order the helper returns them,
                // after all duplicata instalments.
                registroFinanceiroList.AddRange(
                    ContaPagarBoletoBusiness.GetBoletoContratoParcelas(em, boletoContratoItem
                  , ExpressionList.NewArray(
                     () => registroFinanceiroBoleto.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                     () => registroFinanceiroBoleto.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id,
                     () => registroFinanceiroBoleto.DocumentoParcelaPagar.ValorCapitalTotal
                  ))
                  .Select(x => ((DocumentoParcelaPagarImpl)x)
                    .DocumentoParcelaPagar));

            }

            // Supplier-credit movements come last and request the same seven properties as
            // treasury and bank-account movements.
            CreditoFornecedorMovimentacaoVO registroFinanceiroCreditoFornecedor = new CreditoFornecedorMovimentacaoVO();
            // The result is held with var, and the foreach below converts each element to
            // CreditoFornecedorMovimentacaoVO.
            var registroFinanceiroCreditoFornecedorList = GetCreditoMovimentacao(em, pagamento,
                ExpressionList.NewArray(
                                 () => registroFinanceiroCreditoFornecedor.Credito,
                 () => registroFinanceiroCreditoFornecedor.Debito,
                 () => registroFinanceiroCreditoFornecedor.Saldo,
                 () => registroFinanceiroCreditoFornecedor.Data,
                 () => registroFinanceiroCreditoFornecedor.Hora,
                  () => registroFinanceiroCreditoFornecedor.RegistroFinanceiro.Id,
          () => registroFinanceiroCreditoFornecedor.RegistroFinanceiro.Empresa.Id
                ));
            // The foreach loop variable type forces an explicit conversion, so any element that is
            // not a CreditoFornecedorMovimentacaoVO throws InvalidCastException here.
            foreach (CreditoFornecedorMovimentacaoVO creditoFornecedorBD in registroFinanceiroCreditoFornecedorList)
            {
                registroFinanceiroList.Add(creditoFornecedorBD);
            }
            
            // Returns the list even when every query came back empty.
            return registroFinanceiroList;
        }
        /// <summary>
        /// Narrows the result to cash movements originating from one given record. Only the
        /// register, treasury and bank-account queries are repeated, so contract instalments and
        /// supplier credits never appear here. Each query receives the same property list as in
        /// GetRegistroFinanceiroGeradoList plus a criteria on the origin record.
        /// </summary>
        public static List<IRegistroFinanceiro> GetRegistroFinanceiroGeradoIndividual(IEntityManager em,
      RegistroFinanceiroVO registroFinanceiro, DocumentoPagamentoVO pagamento)
        {
            List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();

            RegistradoraMovimentacaoEspecieVO registroFinanceiroRegistradoraMovimentacaoEspecie = new RegistradoraMovimentacaoEspecieVO();
            // The criteria matches the origin record on both Id and company Id. Both values are
            // needed because the record is identified by the pair. For example, origin Id 10 in
            // company 1 and Id 10 in company 2 are different records, and only the first matches
            // when registroFinanceiro is (10, 1).
            IList<RegistradoraMovimentacaoEspecieVO> registroFinanceiroRegistradoraMovimentacaoEspecieList = GetRegistradoraMovimentacaoEspecie(em,
                                                                       pagamento,
                                                                       ExpressionList.NewArray(
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Credito,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Debito,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Saldo,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Data,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Hora,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.RegistroFinanceiro.Id,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.RegistroFinanceiro.Empresa.Id,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Operacao.Id,
                                                                           () => registroFinanceiroRegistradoraMovimentacaoEspecie.Operacao.Empresa.Id
                                                                       ),
                                                                       DetachedCriteria.New(
                                                                            () => registroFinanceiroRegistradoraMovimentacaoEspecie.RegistroFinanceiroOrigem.Id == registroFinanceiro.Id,
                                                                            () => registroFinanceiroRegistradoraMovimentacaoEspecie.RegistroFinanceiroOrigem.Empresa.Id == registroFinanceiro.Empresa.Id
                                                                        ));

            // Register movements with the matching origin are added first, as in the full list.
            foreach (RegistradoraMovimentacaoEspecieVO registroFinanceiroBD in registroFinanceiroRegistradoraMovimentacaoEspecieList)
            {
                registroFinanceiroList.Add(registroFinanceiroBD);

            }
            TesourariaMovimentacaoEspecieVO registroFinanceiroTesourariaMovimentacaoEspecie = new TesourariaMovimentacaoEspecieVO();
            // Same origin filter as the register query, applied to treasury movements with their
            // seven properties.
            IList<TesourariaMovimentacaoEspecieVO> registroFinanceiroTesourariaMovimentacaoEspecieList = GetTesourariaMovimentacaoEspecie(em,
                                                            pagamento,
                                                            ExpressionList.NewArray(
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Credito,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Debito,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Saldo,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Data,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.Hora,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.RegistroFinanceiro.Id,
                                                               () => registroFinanceiroTesourariaMovimentacaoEspecie.RegistroFinanceiro.Empresa.Id
                                                            ),
                                                            DetachedCriteria.New(
                                                                              () => registroFinanceiroTesourariaMovimentacaoEspecie.RegistroFinanceiroOrigem.Id == registroFinanceiro.Id,
                                                                              () => registroFinanceiroTesourariaMovimentacaoEspecie.RegistroFinanceiroOrigem.Empresa.Id == registroFinanceiro.Empresa.Id
                                                                          ));
            // Treasury movements follow register movements in the result.
            foreach (TesourariaMovimentacaoEspecieVO registroFinanceiroBD in registroFinanceiroTesourariaMovimentacaoEspecieList)
            {
                registroFinanceiroList.Add(registroFinanceiroBD);

            }
            ContaBancariaMovimentacaoEspecieVO registroFinanceiroContaBancariaMovimentacaoEspecie = new ContaBancariaMovimentacaoEspecieVO();
            // The bank-account query closes the narrowed list with the same Id-and-company origin
            // filter.
            IList<ContaBancariaMovimentacaoEspecieVO> registroFinanceiroContaBancariaMovimentacaoEspecieList = GetContaBancariaMovimentacaoEspecie(em,
                                                            pagamento,
                                                            ExpressionList.NewArray(
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Credito,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Debito,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Saldo,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Data,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.Hora,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.RegistroFinanceiro.Id,
                                                               () => registroFinanceiroContaBancariaMovimentacaoEspecie.RegistroFinanceiro.Empresa.Id
                                                            ),
                                                            DetachedCriteria.New(
                                                                             () => registroFinanceiroContaBancariaMovimentacaoEspecie.RegistroFinanceiroOrigem.Id == registroFinanceiro.Id,
                                                                             () => registroFinanceiroContaBancariaMovimentacaoEspecie.RegistroFinanceiroOrigem.Empresa.Id == registroFinanceiro.Empresa.Id
                                                                         ));

            // Bank-account movements are the last group here. The list ends after them, so it is
            // empty when no movement of the three kinds has this origin.
            foreach (ContaBancariaMovimentacaoEspecieVO registroFinanceiroBD in registroFinanceiroContaBancariaMovimentacaoEspecieList)
            {
                registroFinanceiroList.Add(registroFinanceiroBD);

            }


            // A new list is returned, so the caller never gets null from this method.
            return registroFinanceiroList;
        }





        /// <summary>
        /// Opens a payment in a transaction owned by this method. Callers that already hold an
        /// entity manager and transaction should call the overload that takes em, so that the work
        /// joins their unit of work. The IsRenegociada flag is passed through unchanged.
        /// </summary>
        public static DocumentoPagamentoVO IniciarPagamento(IList<DocumentoParcelaPagarVO> parcelasContaPagar,
           EmpresaVO empresa, UsuarioVO usuario, bool IsRenegociada)
        {
            DocumentoPagamentoVO result;

           
            // The manager is created for the PelnoDexEntity context and cast to IEntityManager.
            // The using block disposes it whether the work commits or throws.
            using (IEntityManager em = (IEntityManager)EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                
                 try
                {
                   
                    // The transaction starts inside the try, so a failure while starting it also
                    // reaches the rollback in the catch.
                    em.BeginTransaction();
                    // The whole payment logic runs in the overload using this manager. Everything
                    // it writes belongs to this one transaction and commits or rolls back
                    // together.
                    result = IniciarPagamento(em, parcelasContaPagar, empresa, usuario, IsRenegociada);

                    // Commit happens only after the overload returns normally. An exception thrown
                    // during the commit itself is also caught and leads to a rollback.
                    em.CommitTransaction();

                }
                catch (Exception)
                {
                    // Any exception undoes every change made through this manager before it is
                    // disposed.
                    em.RollbackTransaction();
                    // The bare throw rethrows the original exception with its stack trace, so the
                    // caller sees the real failure and result is never returned unassigned.
                    throw;
                }
            
            }
           


            // Reached only after a successful commit, so the returned payment reflects committed
            // data.
            return result;

        }
        

       
    }
}
