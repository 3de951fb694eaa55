/*
 * Deletes a cash payment on accounts payable and everything it produced, within one transaction.
 * It first loads every record tied to the payment's operation and company: card, check, duplicata
 * and boleto contracts, payment-installment links, register, treasury, bank and supplier-credit
 * movements, and payment operations. It then clears the link on the installments the payment
 * settled, deletes the dependents group by group, and deletes the payment and its operation last.
 * The three query methods return installments tied to a payment. Each matches on both the
 * operation Id and the company Id of the payment's operation.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public static partial class ContasPagarPagamentoBusiness
    {
        /// <summary>
        /// Retorna a parcela que o usuario baixou no pagamento.
        /// </summary>
        /// <param name="pagamento">Pagamento que esta abaixando a parcela</param>
        /// <returns>Parcela que o usuario baixou no pagamento</returns>
        public static IList<DocumentoParcelaPagarVO> GetParcelasEnvolvidas(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            // The blank entity works as a query template: the lambdas below read its properties to
            // build the criteria, and expressionsList picks which fields are loaded. Both
            // conditions must hold, so an installment whose payment has the same operation Id
            // under another company is not returned.
            DocumentoParcelaPagarVO parcelaEnvolvida = new DocumentoParcelaPagarVO();
            // The result is cast with as, so the method returns null rather than throwing if
            // GetAllList yields a different collection type.
            return em.GetAllList(parcelaEnvolvida, expressionsList, ComparissonList.New(() => parcelaEnvolvida.DocumentoPagamento.Operacao.Id == pagamento.Operacao.Id, () => parcelaEnvolvida.DocumentoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id)) as IList<DocumentoParcelaPagarVO>;
        }

        /// <summary>
        /// Retorna a parcela que o operador gerou a parcela no pagamento.
        /// </summary>
        /// <param name="pagamento">Pagamento que esta abaixando a parcela e gerando parcelas</param>
        /// <returns>Parcela que o operador gerou no pagamento</returns>
        public static IList<DocumentoParcelaPagarVO> GetParcelasGeradasPeloPagamento(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            // Unlike GetParcelasEnvolvidas, the match goes through
            // DocumentoContratoPagar.OperacaoPagamento. It returns installments belonging to a
            // contract created by this payment's operation, not the installments the payment
            // settled.
            DocumentoParcelaPagarVO parcelaGeradaPeloPagamento = new DocumentoParcelaPagarVO();
            return em.GetAllList(parcelaGeradaPeloPagamento, expressionsList, ComparissonList.New(() => parcelaGeradaPeloPagamento.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id, () => parcelaGeradaPeloPagamento.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id)) as IList<DocumentoParcelaPagarVO>;
        }

        /// <summary>
        /// Retorna as parcelas gerados no pagamento da refaturação.
        /// </summary>
        public static IList<DocumentoParcelaPagarVO> GetParcelasRefaturadasGeradasPeloPagamento(DocumentoPagamentoVO pagamento)
        {
            // Takes no entity manager and no field list, and matches through
            // DocumentoPagamentoRefaturacao, so it finds installments created when this payment
            // refatured others.
            DocumentoParcelaPagarVO parcelaGeradaPeloPagamento = new DocumentoParcelaPagarVO();
            var list = EntityUtils.GetAll(parcelaGeradaPeloPagamento, () => parcelaGeradaPeloPagamento.DocumentoPagamentoRefaturacao.Operacao.Id == pagamento.Operacao.Id, () => parcelaGeradaPeloPagamento.DocumentoPagamentoRefaturacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id) as IList<DocumentoParcelaPagarVO>;
            return list;
        }

        /// <summary>
        /// Exclui pagamentos da conta a vista.
        /// </summary>
        /// <param name="pagamento">Pagamentos que serao excluidos.</param>
        public static void ExcluirPagamento(DocumentoPagamentoVO pagamento)
        {
            // The using block disposes the manager whether the transaction commits or rolls back.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    // Every read and delete below runs inside this transaction, so a failure
                    // partway through undoes all earlier deletes.
                    em.BeginTransaction();

                    // All related lists are loaded before anything is deleted, so each query sees
                    // the data as it stood before the removal started.
                    IList<CartaoContratoPagarVO> cartaoContratoPagarList = GetCartaoContratoLancados(em, pagamento);

                    IList<ChequeContratoPagarVO> chequeContratoPagarList = GetChequeContratoLancados(em, pagamento);

                    IList<DuplicataContratoPagarVO> duplicataContratoPagarList = GetDuplicataContratoLancados(em, pagamento);

                    IList<BoletoContratoPagarVO> boletoContratoPagarList = GetBoletoContratoLancados(em, pagamento);

                    PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento.DocumentoPagamentoParcelaVO documentoParcelaPagamentoVO = new DocumentoPagamentoParcelaVO();
                    // Only the operation Id is requested, because these link rows are only deleted
                    // and never read.
                    IList<DocumentoPagamentoParcelaVO> pagamentoParcelaList = GetPagamentoParcelas(em, pagamento, ExpressionList.New(() => documentoParcelaPagamentoVO.DocumentoPagamento.Operacao.Id));

                    PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoVO = new RegistradoraMovimentacaoEspecieVO();
                    // The RegistroFinanceiro Id fields are loaded because the loop deletes each
                    // movement's RegistroFinanceiro too. The OperacaoPagamento.Operacao fields are
                    // loaded to look up the register's inclusion record afterwards.
                    IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacaoList = GetRegistradoraMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(() => registradoraMovimentacaoVO.Id, () => registradoraMovimentacaoVO.OperacaoPagamento.Operacao.Id, () => registradoraMovimentacaoVO.OperacaoPagamento.Operacao.Empresa.Id, () => registradoraMovimentacaoVO.RegistroFinanceiro.Id, () => registradoraMovimentacaoVO.RegistroFinanceiro.Empresa.Id));

                    PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria.TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoVO = new TesourariaMovimentacaoEspecieVO();
                    // Same field set as the register movements, for the same reasons: the
                    // financial record is deleted and the operation ids locate the treasury
                    // inclusion record.
                    IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacaoList = GetTesourariaMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(() => tesourariaMovimentacaoVO.Id, () => tesourariaMovimentacaoVO.OperacaoPagamento.Operacao.Id, () => tesourariaMovimentacaoVO.OperacaoPagamento.Operacao.Empresa.Id, () => tesourariaMovimentacaoVO.RegistroFinanceiro.Id, () => tesourariaMovimentacaoVO.RegistroFinanceiro.Empresa.Id));

                    PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoVO = new ContaBancariaMovimentacaoEspecieVO();
                    // Same field set again, used for the bank account movements and their
                    // inclusion record.
                    IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoList = GetContaBancariaMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(() => contaBancariaMovimentacaoVO.Id, () => contaBancariaMovimentacaoVO.OperacaoPagamento.Operacao.Id, () => contaBancariaMovimentacaoVO.OperacaoPagamento.Operacao.Empresa.Id, () => contaBancariaMovimentacaoVO.RegistroFinanceiro.Id, () => contaBancariaMovimentacaoVO.RegistroFinanceiro.Empresa.Id));

                    PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor.CreditoFornecedorMovimentacaoVO creditoMovimentacaoVO = new CreditoFornecedorMovimentacaoVO();
                    // Same field set again, used for supplier credit movements and their inclusion
                    // record.
                    IList<CreditoFornecedorMovimentacaoVO> creditoMovimentacaoList = GetCreditoMovimentacao(em, pagamento, ExpressionList.NewArray(() => creditoMovimentacaoVO.Id, () => creditoMovimentacaoVO.OperacaoPagamento.Operacao.Id, () => creditoMovimentacaoVO.OperacaoPagamento.Operacao.Empresa.Id, () => creditoMovimentacaoVO.RegistroFinanceiro.Id, () => creditoMovimentacaoVO.RegistroFinanceiro.Empresa.Id));

                    IList<OperacaoPagamentoVO> operacaoPagamentoList = GetOperacoesPagamento(em, pagamento);

                    DocumentoParcelaPagarVO parcelaEnvolvida = new DocumentoParcelaPagarVO();
                    // Same criteria as GetParcelasEnvolvidas, but only Id is loaded, since each
                    // installment is only unlinked and saved.
                    IList<DocumentoParcelaPagarVO> parcelaEnvolvidaList = em.GetAllList(parcelaEnvolvida, ExpressionList.New(() => parcelaEnvolvida.Id), ComparissonList.New(() => parcelaEnvolvida.DocumentoPagamento.Operacao.Id == pagamento.Operacao.Id, () => parcelaEnvolvida.DocumentoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id)) as IList<DocumentoParcelaPagarVO>;

                    // Settled installments are kept, not deleted. Their reference to the payment
                    // is cleared before the payment itself is deleted, so no installment is left
                    // pointing at a removed payment.
                    foreach (var parcela in parcelaEnvolvidaList)
                    {
                        parcela.DocumentoPagamento = null;
                        // The lambda names DocumentoPagamento as the property to persist on the
                        // installment.
                        em.Save(parcela, () => parcela.DocumentoPagamento);
                    }

                    // Each card contract is removed through the card business class, which
                    // receives this same entity manager and so shares the transaction.
                    foreach (var cartaoContratoPagar in cartaoContratoPagarList)
                    {
                        PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao.ContaPagarCartaoBusiness.ExcluirCartaoContrato(em, cartaoContratoPagar);
                    }

                    // There is one inclusion record per operation, looked up by the payment's
                    // operation and company. It is deleted once, and only when at least one card
                    // contract existed. For example, three card contracts give three
                    // ExcluirCartaoContrato calls and one inclusion delete.
                    if (cartaoContratoPagarList.Count > 0)
                    {
                        CartaoPagarOperacaoInclusaoVO operacaoInclusao = new CartaoPagarOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == pagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Check contracts follow the same pattern as card contracts: delete each one
                    // through its business class, then its single inclusion record.
                    foreach (var chequeContratoPagar in chequeContratoPagarList)
                    {
                        PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque.ContaPagarChequeBusiness.ExcluirChequeContrato(em, chequeContratoPagar);
                    }

                    if (chequeContratoPagarList.Count > 0)
                    {
                        ChequePagarOperacaoInclusaoVO operacaoInclusao = new ChequePagarOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == pagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // These rows link the payment to installments. They are deleted before the
                    // payment so none outlives it.
                    foreach (var pagamentoParcela in pagamentoParcelaList)
                    {
                        em.Delete(pagamentoParcela);
                    }

                    // Each movement is deleted before the RegistroFinanceiro it references.
                    foreach (var registradoraMovimentacao in registradoraMovimentacaoList)
                    {
                        em.Delete(registradoraMovimentacao);
                        em.Delete(registradoraMovimentacao.RegistroFinanceiro);
                    }

                    // The Count guard keeps First from throwing on an empty list. The inclusion
                    // record is found through the first movement's operation rather than the
                    // payment's, so exactly one register inclusion record is removed however many
                    // movements there were.
                    if (registradoraMovimentacaoList.Count > 0)
                    {
                        RegistradoraMovimentacaoEspecieVO registradoraMovimentacao = registradoraMovimentacaoList.First();
                        RegistradoraOperacaoInclusaoVO operacaoInclusao = new RegistradoraOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == registradoraMovimentacao.OperacaoPagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == registradoraMovimentacao.OperacaoPagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Treasury movements repeat the register steps: movement, then its financial
                    // record, then one inclusion record found through the first movement.
                    foreach (var tesourariaMovimentacao in tesourariaMovimentacaoList)
                    {
                        em.Delete(tesourariaMovimentacao);
                        em.Delete(tesourariaMovimentacao.RegistroFinanceiro);
                    }

                    if (tesourariaMovimentacaoList.Count > 0)
                    {
                        var tesourariaMovimentacao = tesourariaMovimentacaoList.First();
                        var operacaoInclusao = new TesourariaOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == tesourariaMovimentacao.OperacaoPagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == tesourariaMovimentacao.OperacaoPagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Bank account movements follow the same three steps.
                    foreach (var contaBancariaMovimentacao in contaBancariaMovimentacaoList)
                    {
                        em.Delete(contaBancariaMovimentacao);
                        em.Delete(contaBancariaMovimentacao.RegistroFinanceiro);
                    }

                    if (contaBancariaMovimentacaoList.Count > 0)
                    {
                        var contaBancariaMovimentacao = contaBancariaMovimentacaoList.First();
                        ContaBancariaOperacaoInclusaoVO operacaoInclusao = new ContaBancariaOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == contaBancariaMovimentacao.OperacaoPagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == contaBancariaMovimentacao.OperacaoPagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Supplier credit movements follow the same three steps, ending with the
                    // CreditoFornecedorOperacaoInclusaoVO of the first movement's operation.
                    foreach (var creditoMovimentacao in creditoMovimentacaoList)
                    {
                        em.Delete(creditoMovimentacao);
                        em.Delete(creditoMovimentacao.RegistroFinanceiro);
                    }

                    if (creditoMovimentacaoList.Count > 0)
                    {
                        var creditoMovimentacao = creditoMovimentacaoList.First();
                        var operacaoInclusao = new CreditoFornecedorOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == creditoMovimentacao.OperacaoPagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == creditoMovimentacao.OperacaoPagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Duplicata contracts are removed after the movements. Like cards and checks,
                    // their inclusion record is found through the payment's own operation.
                    foreach (var duplicataContratoPagar in duplicataContratoPagarList)
                    {
                        PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata.ContaPagarDuplicataBusiness.ExcluirDuplicataContrato(em, duplicataContratoPagar);
                    }

                    if (duplicataContratoPagarList.Count > 0)
                    {
                        DuplicataPagarOperacaoInclusaoVO operacaoInclusao = new DuplicataPagarOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == pagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Boleto contracts are removed the same way, each through its business class
                    // with the shared entity manager.
                    foreach (var boletoContratoPagar in boletoContratoPagarList)
                    {
                        PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto.ContaPagarBoletoBusiness.ExcluirBoletoContrato(em, boletoContratoPagar);
                    }

                    if (boletoContratoPagarList.Count > 0)
                    {
                        BoletoPagarOperacaoInclusaoVO operacaoInclusao = new BoletoPagarOperacaoInclusaoVO();
                        operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == pagamento.Operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
                        em.Delete(operacaoInclusao);
                    }

                    // Payment operations are deleted only after every movement that references one
                    // through OperacaoPagamento has already been removed.
                    foreach (var operacaoPagamento in operacaoPagamentoList)
                    {
                        em.Delete(operacaoPagamento);
                    }

                    // The payment is deleted before its Operacao because the payment refers to it.
                    // Every query above also matched on this operation's Id, which is why all
                    // lists were loaded up front.
                    em.Delete(pagamento);
                    em.Delete(pagamento.Operacao);

                    // The commit happens only after every delete has succeeded, making the whole
                    // removal visible at once.
                    em.CommitTransaction();
                }
                catch
                {
                    // Any exception rolls back every change made since BeginTransaction. The bare
                    // throw rethrows the original exception with its stack trace intact.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

    }
}
