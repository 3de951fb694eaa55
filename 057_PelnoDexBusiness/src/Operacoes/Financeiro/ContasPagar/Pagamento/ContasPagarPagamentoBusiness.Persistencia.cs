/*
 * Saves a payment document together with the records linked to it, and reads back the money
 * movements it produced. PersistPagamento first loads every linked record through the same entity
 * manager: card, cheque, duplicata and boleto contracts and their installments, cash register,
 * treasury, bank account and supplier credit movements, and payment operations. Only then does it
 * persist them, with each contract kind ahead of its installments and the document ahead of its
 * Operacao. The four GetRegistroFinanceiro methods each load one kind of movement for the payment,
 * limited to chosen property paths. They return the results as a list of IRegistroFinanceiro.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento{
    public static partial class ContasPagarPagamentoBusiness {
		/// <summary>
		/// Runs every read for the payment before the first write, so each lookup sees the data as
		/// it was before this call. If a lookup returns no rows, the matching persist loop does
		/// nothing. All calls share em, so the caller decides the transaction that groups these
		/// writes.
		/// </summary>
		public static void PersistPagamento(IEntityManager em, DocumentoPagamentoVO pagamento) {
			//Contratos Cartao
			IList<CartaoContratoPagarVO> cartaoContratoPagarVOList = ContasPagarPagamentoBusiness.GetCartaoContratoLancados(em, pagamento);
			// Installments from all card contracts go into one flat list, one AddRange per
			// contract. With no contracts the list stays empty and the installment loop below is
			// skipped. The cheque, duplicata and boleto blocks follow the same pattern.
			List<CartaoParcelaPagarVO> cartaoParcelaPagarVOList = new List<CartaoParcelaPagarVO>();
			foreach (CartaoContratoPagarVO cartaoContratoPagarVO in cartaoContratoPagarVOList) {
				cartaoParcelaPagarVOList.AddRange(ContaPagarCartaoBusiness.GetCartaoContratoParcelas(em, cartaoContratoPagarVO));
			}

			//Contratos Cheque
			IList<ChequeContratoPagarVO> chequeContratoPagarVOList = ContasPagarPagamentoBusiness.GetChequeContratoLancados(em, pagamento);
			List<ChequeParcelaPagarVO> chequeParcelaPagarVOList = new List<ChequeParcelaPagarVO>();
			foreach (ChequeContratoPagarVO chequeContratoPagarVO in chequeContratoPagarVOList) {
				chequeParcelaPagarVOList.AddRange(ContaPagarChequeBusiness.GetChequeContratoParcelas(em, chequeContratoPagarVO));
			}

			//Contratos Duplicata
			IList<DuplicataContratoPagarVO> duplicataContratoPagarVOList = ContasPagarPagamentoBusiness.GetDuplicataContratoLancados(em, pagamento);
			List<DuplicataParcelaPagarVO> duplicataParcelaPagarVOList = new List<DuplicataParcelaPagarVO>();
			foreach (DuplicataContratoPagarVO duplicataContratoPagarVO in duplicataContratoPagarVOList) {
				duplicataParcelaPagarVOList.AddRange(ContaPagarDuplicataBusiness.GetDuplicataContratoParcelas(em, duplicataContratoPagarVO));
			}
			
			//Contratos Boleto
			IList<BoletoContratoPagarVO> boletoContratoPagarVOList = ContasPagarPagamentoBusiness.GetBoletoContratoLancados(em, pagamento);
			List<BoletoParcelaPagarVO> boletoParcelaPagarVOList = new List<BoletoParcelaPagarVO>();
			foreach (BoletoContratoPagarVO boletoContratoPagarVO in boletoContratoPagarVOList) {
				boletoParcelaPagarVOList.AddRange(ContaPagarBoletoBusiness.GetBoletoContratoParcelas(em, boletoContratoPagarVO));
			}
			
			//Registradoras
			IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacaoEspecieVOList = ContasPagarPagamentoBusiness.GetRegistradoraMovimentacaoEspecie(em, pagamento);
			
			//Tesouraria
			IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacaoEspecieVOList = ContasPagarPagamentoBusiness.GetTesourariaMovimentacaoEspecie(em, pagamento);
			
			//Contabanco
			IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoEspecieVOList = ContasPagarPagamentoBusiness.GetContaBancariaMovimentacaoEspecie(em, pagamento);
			
			//Credito Fornecedor
			IList<CreditoFornecedorMovimentacaoVO> creditoFornecedorMovimentacaoVOList = ContasPagarPagamentoBusiness.GetCreditoMovimentacao(em, pagamento);

			//OperacaoPagamento
			IList<OperacaoPagamentoVO> operacaoPagamentoVOList = ContasPagarPagamentoBusiness.GetOperacoesPagamento(em, pagamento);
			// The value returned by FillEntity replaces the reference on pagamento, so the final
			// Persist of pagamento.Operacao at the end of this method works on that returned
			// instance.
			pagamento.Operacao = EntityUtils.FillEntity(pagamento.Operacao, em);

			
			// Within each kind, contracts are saved before their installments. The kinds are saved
			// in this order: card, cheque, duplicata, boleto. Each contract and installment goes
			// through the persist method of its own business class.
			foreach (CartaoContratoPagarVO cartaoContratoPagarVO in cartaoContratoPagarVOList) {
				ContaPagarCartaoBusiness.PersistCartaoContrato(em, cartaoContratoPagarVO);
			}
			foreach (CartaoParcelaPagarVO cartaoParcelaPagarVO in cartaoParcelaPagarVOList) {
				ContaPagarCartaoBusiness.PersistCartaoParcela(em, cartaoParcelaPagarVO);
			}

			foreach (ChequeContratoPagarVO chequeContratoPagarVO in chequeContratoPagarVOList) {
				ContaPagarChequeBusiness.PersistChequeContrato(em, chequeContratoPagarVO);
			}
			foreach (ChequeParcelaPagarVO chequeParcelaPagarVO in chequeParcelaPagarVOList) {
				ContaPagarChequeBusiness.PersistChequeParcela(em, chequeParcelaPagarVO);
			}

			foreach (DuplicataContratoPagarVO duplicataContratoPagarVO in duplicataContratoPagarVOList) {
				ContaPagarDuplicataBusiness.PersistDuplicataContrato(em, duplicataContratoPagarVO);
			}
			foreach (DuplicataParcelaPagarVO duplicataParcelaPagarVO in duplicataParcelaPagarVOList) {
				ContaPagarDuplicataBusiness.PersistDuplicataParcela(em, duplicataParcelaPagarVO);
			}
			
			foreach (BoletoContratoPagarVO boletoContratoPagarVO in boletoContratoPagarVOList) {
				ContaPagarBoletoBusiness.PersistBoletoContrato(em, boletoContratoPagarVO);
			}
			foreach (BoletoParcelaPagarVO boletoParcelaPagarVO in boletoParcelaPagarVOList) {
				ContaPagarBoletoBusiness.PersistBoletoParcela(em, boletoParcelaPagarVO);
			}

			// Movement records have no business class of their own here and go straight to
			// EntityUtils.Persist, one entity at a time.
			foreach (RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoEspecieVO in registradoraMovimentacaoEspecieVOList) {
				EntityUtils.Persist(em, registradoraMovimentacaoEspecieVO);
			}
			
			foreach (TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoEspecieVO in tesourariaMovimentacaoEspecieVOList) {
				EntityUtils.Persist(em, tesourariaMovimentacaoEspecieVO);
			}
			
			foreach (ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoEspecieVO in contaBancariaMovimentacaoEspecieVOList) {
				EntityUtils.Persist(em, contaBancariaMovimentacaoEspecieVO);
			}
			
			foreach (CreditoFornecedorMovimentacaoVO creditoFornecedorMovimentacaoVO in creditoFornecedorMovimentacaoVOList) {
				EntityUtils.Persist(em, creditoFornecedorMovimentacaoVO);
			}

			// Payment operations are saved after all the movements, and just before the document
			// itself.
			foreach (OperacaoPagamentoVO operacaoPagamenoVO in operacaoPagamentoVOList) {
				EntityUtils.Persist(em, operacaoPagamenoVO);
			}

			// The document is persisted before its Operacao, which closes the sequence of writes.
			EntityUtils.Persist(em, pagamento);
			EntityUtils.Persist(em, pagamento.Operacao);
		}

		/// <summary>
		/// Loads the cash register movements of the payment and returns them as
		/// IRegistroFinanceiro. This is the only one of the four loaders that also requests the
		/// Operacao id and its Empresa id. With no movements it returns an empty list, not null.
		/// </summary>
		public static List<IRegistroFinanceiro> GetRegistroFinanceiroRegistradoraOriginalList(IEntityManager em, DocumentoPagamentoVO pagamento) {
			List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();
			
			//Registradoras
			RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoEspecieVO = new RegistradoraMovimentacaoEspecieVO();
			// The new instance exists only so the lambdas can name property paths. Its own values
			// are never read in this method. Nine paths are passed to the
			// GetRegistradoraMovimentacaoEspecie overload, including nested ones through
			// RegistroFinanceiro and Operacao.
			IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacaoEspecieVOList = ContasPagarPagamentoBusiness.GetRegistradoraMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(
				  () => registradoraMovimentacaoEspecieVO.Credito
				, () => registradoraMovimentacaoEspecieVO.Debito
				, () => registradoraMovimentacaoEspecieVO.Saldo
				, () => registradoraMovimentacaoEspecieVO.Data
				, () => registradoraMovimentacaoEspecieVO.Hora
				, () => registradoraMovimentacaoEspecieVO.RegistroFinanceiro.Id
				, () => registradoraMovimentacaoEspecieVO.RegistroFinanceiro.Empresa.Id
				, () => registradoraMovimentacaoEspecieVO.Operacao.Id
				, () => registradoraMovimentacaoEspecieVO.Operacao.Empresa.Id));
			// Items are copied one by one because a C# generic list is invariant: an IList of the
			// concrete type cannot be assigned to a List of IRegistroFinanceiro. Each item fits
			// the list only because the entity implements that interface.
			foreach (RegistradoraMovimentacaoEspecieVO item in registradoraMovimentacaoEspecieVOList){
				registroFinanceiroList.Add(item);
			}

			return registroFinanceiroList;
		}

		/// <summary>
		/// Same shape as the cash register loader, but for treasury movements. It requests seven
		/// paths and none through Operacao.
		/// </summary>
		public static List<IRegistroFinanceiro> GetRegistroFinanceiroTesourariaGeradaList(IEntityManager em, DocumentoPagamentoVO pagamento) {
			List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();
			
			//Tesouraria
			TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoEspecieVO = new TesourariaMovimentacaoEspecieVO();
			// The seven paths are Credito, Debito, Saldo, Data, Hora, and the RegistroFinanceiro
			// id and Empresa id.
			IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacaoEspecieVOList = ContasPagarPagamentoBusiness.GetTesourariaMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(
				  () => tesourariaMovimentacaoEspecieVO.Credito
				, () => tesourariaMovimentacaoEspecieVO.Debito
				, () => tesourariaMovimentacaoEspecieVO.Saldo
				, () => tesourariaMovimentacaoEspecieVO.Data
				, () => tesourariaMovimentacaoEspecieVO.Hora
				, () => tesourariaMovimentacaoEspecieVO.RegistroFinanceiro.Id
				, () => tesourariaMovimentacaoEspecieVO.RegistroFinanceiro.Empresa.Id));
			// The concrete entities are upcast into the interface list in query order. Each
			// returned item becomes one element of the result.
			foreach (TesourariaMovimentacaoEspecieVO item in tesourariaMovimentacaoEspecieVOList){
				registroFinanceiroList.Add(item);
			}

			return registroFinanceiroList;
		}

		/// <summary>
		/// Loads the bank account movements of the payment with the same seven paths as the
		/// treasury loader, and returns them as IRegistroFinanceiro.
		/// </summary>
		public static List<IRegistroFinanceiro> GetRegistroFinanceiroContaBancariaGeradaList(IEntityManager em, DocumentoPagamentoVO pagamento) {
			List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();
			
			//Contabanco
			ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoEspecieVO = new ContaBancariaMovimentacaoEspecieVO();
			// The template instance only supplies property names to the lambdas. The overload of
			// GetContaBancariaMovimentacaoEspecie receives the path list.
			IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoEspecieVOList = ContasPagarPagamentoBusiness.GetContaBancariaMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(
				  () => contaBancariaMovimentacaoEspecieVO.Credito
				, () => contaBancariaMovimentacaoEspecieVO.Debito
				, () => contaBancariaMovimentacaoEspecieVO.Saldo
				, () => contaBancariaMovimentacaoEspecieVO.Data
				, () => contaBancariaMovimentacaoEspecieVO.Hora
				, () => contaBancariaMovimentacaoEspecieVO.RegistroFinanceiro.Id
				, () => contaBancariaMovimentacaoEspecieVO.RegistroFinanceiro.Empresa.Id));
			// The copy loop works around generic invariance, in the same way as the other loaders.
			foreach (ContaBancariaMovimentacaoEspecieVO item in contaBancariaMovimentacaoEspecieVOList){
				registroFinanceiroList.Add(item);
			}

			return registroFinanceiroList;
		}

		/// <summary>
		/// Loads the supplier credit movements of the payment with the same seven paths, via the
		/// GetCreditoMovimentacao overload.
		/// </summary>
		public static List<IRegistroFinanceiro> GetRegistroFinanceiroCreditoFornecedorGeradoList(IEntityManager em, DocumentoPagamentoVO pagamento) {
			List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();
			
			//Credito Fornecedor
			CreditoFornecedorMovimentacaoVO movimentacaoCreditoFornecedorVO = new CreditoFornecedorMovimentacaoVO();
			// The local is named movimentacaoCreditoFornecedorVO, unlike the list below. It is
			// only the template for the property path lambdas.
			IList<CreditoFornecedorMovimentacaoVO> creditoFornecedorMovimentacaoVOList = ContasPagarPagamentoBusiness.GetCreditoMovimentacao(em, pagamento, ExpressionList.NewArray(
				  () => movimentacaoCreditoFornecedorVO.Credito
				, () => movimentacaoCreditoFornecedorVO.Debito
				, () => movimentacaoCreditoFornecedorVO.Saldo
				, () => movimentacaoCreditoFornecedorVO.Data
				, () => movimentacaoCreditoFornecedorVO.Hora
				, () => movimentacaoCreditoFornecedorVO.RegistroFinanceiro.Id
				, () => movimentacaoCreditoFornecedorVO.RegistroFinanceiro.Empresa.Id));
			// Each credit movement is added as an IRegistroFinanceiro. No movements gives an empty
			// list.
			foreach (CreditoFornecedorMovimentacaoVO item in creditoFornecedorMovimentacaoVOList){
				registroFinanceiroList.Add(item);
			}

			// The caller gets a new list, separate from the one the query returned, so adding to
			// it or removing from it does not change the query result list.
			return registroFinanceiroList;
		}
    }
}
