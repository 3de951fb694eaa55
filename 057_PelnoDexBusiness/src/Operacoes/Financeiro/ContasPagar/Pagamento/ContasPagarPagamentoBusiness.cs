/*
 * Totals how much of a supplier payment has already been settled, split by payment form, and sums
 * capital and interest-plus-fine over payable installments. Each GetTotalLancado method opens its
 * own entity manager, queries records linked to the payment, sums one amount and rounds it to two
 * decimals. GetTotalLancado then adds the six per-form totals. The query helpers take the entity
 * manager from the caller, so one manager can serve several queries. They filter by the payment's
 * operation Id together with its company Id.
 */
namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
	using System;
	using Veltatec.Base.Utils;
	using System.Linq;
	using System.Linq.Expressions;
	using Veltatec.Data.Framework.Manager;
	using System.Collections.Generic;

	using Veltatec.Data;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Domain.Contracts;

	using PelnoDex.Business.Operacoes.Financeiro.Registradora;
	using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
	using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities;
	using PelnoDex.Domain.Entities.Operacao;
	using PelnoDex.Domain.Entities.Operacao.Financeiro;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
	using PelnoDex.Domain.Enums.Financeiro;


	public static partial class ContasPagarPagamentoBusiness
	{
		/// <summary>
		/// Sums ValorCapitalTotal over every installment and rounds once at the end, so 100.10 and
		/// 50.25 give 150.35. An empty list gives 0.
		/// </summary>
		public static decimal GetTotalCapital(IList<DocumentoParcelaPagarVO> parcelasPagar)
		{
			decimal result;
			try
			{
				result = MathUtils.Round(parcelasPagar.Sum(parcelaPagar => parcelaPagar.ValorCapitalTotal), 2);
			}
			catch
			{
				throw;
			}

			return result;
		}

		/// <summary>
		/// Each installment's interest is rounded before it is added, and the total is rounded
		/// again. Three installments of 0.004 each therefore give 0.00, where rounding the raw sum
		/// 0.012 would give 0.01.
		/// </summary>
		public static decimal GetJurosMulta(IList<DocumentoParcelaPagarVO> parcelasList)
		{
			decimal juros = 0;

			foreach (DocumentoParcelaPagarVO parcel in parcelasList)
			{
				// Interest is measured from the due date to DateTime.Now, so the same installments
				// give a larger value when called later.
				juros += MathUtils.Round(ContaPagarDocumentoParcelaBusiness.GetValorJuros(parcel, parcel.ValorCapitalTotal, parcel.DataVencimento, DateTime.Now), 2);
			}

			return MathUtils.Round(juros, 2);
		}

		/// <summary>
		/// Pega totais dos pagamentos lançados, dentro do pagamento.
		/// </summary>
		public static decimal GetTotalLancadoDinheiro(DocumentoPagamentoVO pagamento)
		{
			// One entity manager serves all three movement queries and is disposed when the using
			// block ends.
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				RegistradoraMovimentacaoEspecieVO registradora = new RegistradoraMovimentacaoEspecieVO();
				// For the register, each movement counts Debito plus Troco. A debit of 50 with
				// change of 5 adds 55.
				decimal lancadoRegistradora = MathUtils.Round(GetRegistradoraMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(() => registradora.Credito, () => registradora.Debito)).Sum(x => x.Debito + x.Troco), 2);

				TesourariaMovimentacaoEspecieVO tesouraria = new TesourariaMovimentacaoEspecieVO();
				// Treasury and bank movements count only Debito. Each of the three partial sums is
				// rounded before they are added together.
				decimal lancadoTesouraria = MathUtils.Round(GetTesourariaMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(() => tesouraria.Credito, () => tesouraria.Debito)).Sum(x => x.Debito), 2);

				ContaBancariaMovimentacaoEspecieVO conta = new ContaBancariaMovimentacaoEspecieVO();
				decimal lancadoConta = MathUtils.Round(GetContaBancariaMovimentacaoEspecie(em, pagamento, ExpressionList.NewArray(() => conta.Credito, () => conta.Debito)).Sum(x => x.Debito), 2);

				return MathUtils.Round(lancadoRegistradora + lancadoTesouraria + lancadoConta, 2);
			}
		}

		/// <summary>
		/// Counts only the Debito side of supplier-credit movements tied to this payment's
		/// operation.
		/// </summary>
		public static decimal GetTotalLancadoCredito(DocumentoPagamentoVO pagamento)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				CreditoFornecedorMovimentacaoVO credito = new CreditoFornecedorMovimentacaoVO();
				decimal lancadoCredito = MathUtils.Round(GetCreditoMovimentacao(em, pagamento, ExpressionList.NewArray(() => credito.Credito, () => credito.Debito)).Sum(x => x.Debito), 2);

				return MathUtils.Round(lancadoCredito, 2);
			}
		}

		/// <summary>
		/// Uses the full-record overload and sums only Troco from register movements. Treasury and
		/// bank movements do not take part.
		/// </summary>
		public static decimal GetTotalTrocoDinheiro(DocumentoPagamentoVO pagamento)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				IList<RegistradoraMovimentacaoEspecieVO> registradorasEspecie = GetRegistradoraMovimentacaoEspecie(em, pagamento);

				return MathUtils.Round(registradorasEspecie.Sum(x => x.Troco), 2);
			}
		}

		/// <summary>
		/// The card total is the ValorRestante of each linked payable installment. The projection
		/// loads only that field, which is the only one the sum reads.
		/// </summary>
		public static decimal GetTotalLancadoCartao(DocumentoPagamentoVO pagamento)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				CartaoParcelaPagarVO cartao = new CartaoParcelaPagarVO();
				IList<CartaoParcelaPagarVO> cartaoParcelas = GetCartaoParcelaLancados(em, pagamento, ExpressionList.New(() => cartao.DocumentoParcelaPagar.ValorRestante));

				return MathUtils.Round(cartaoParcelas.Sum(x => x.DocumentoParcelaPagar.ValorRestante), 2);
			}
		}

		/// <summary>
		/// Follows the card pattern, summing ValorRestante of the payable installments linked to
		/// cheques.
		/// </summary>
		public static decimal GetTotalLancadoCheque(DocumentoPagamentoVO pagamento)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				ChequeParcelaPagarVO cheque = new ChequeParcelaPagarVO();
				IList<ChequeParcelaPagarVO> chequeParcelas = GetChequeParcelaLancados(em, pagamento, ExpressionList.New(() => cheque.DocumentoParcelaPagar.ValorRestante));

				return MathUtils.Round(chequeParcelas.Sum(x => x.DocumentoParcelaPagar.ValorRestante), 2);
			}
		}

		/// <summary>
		/// Follows the card pattern for duplicata installments.
		/// </summary>
		public static decimal GetTotalLancadoDuplicata(DocumentoPagamentoVO pagamento)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				DuplicataParcelaPagarVO duplicata = new DuplicataParcelaPagarVO();
				IList<DuplicataParcelaPagarVO> duplicataParcelas = GetDuplicataParcelaLancados(em, pagamento, ExpressionList.New(() => duplicata.DocumentoParcelaPagar.ValorRestante));

				return MathUtils.Round(duplicataParcelas.Sum(x => x.DocumentoParcelaPagar.ValorRestante), 2);
			}
		}

		/// <summary>
		/// Follows the card pattern for boleto installments.
		/// </summary>
		public static decimal GetTotalLancadoBoleto(DocumentoPagamentoVO pagamento)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				BoletoParcelaPagarVO boleto = new BoletoParcelaPagarVO();
				IList<BoletoParcelaPagarVO> boletoParcelas = GetBoletoParcelaLancados(em, pagamento, ExpressionList.New(() => boleto.DocumentoParcelaPagar.ValorRestante));

				return MathUtils.Round(boletoParcelas.Sum(x => x.DocumentoParcelaPagar.ValorRestante), 2);
			}
		}

		/// <summary>
		/// Adds the six payment forms in sequence. Each helper opens and disposes its own entity
		/// manager, so one call creates six managers one after another. Cash of 100 plus card of
		/// 50.50 with nothing else gives 150.50.
		/// </summary>
		public static decimal GetTotalLancado(DocumentoPagamentoVO pagamento)
		{
			decimal totalLancado = 0;
			totalLancado += GetTotalLancadoDinheiro(pagamento);
			totalLancado += GetTotalLancadoCartao(pagamento);
			totalLancado += GetTotalLancadoCheque(pagamento);
			totalLancado += GetTotalLancadoCredito(pagamento);
			totalLancado += GetTotalLancadoDuplicata(pagamento);
			totalLancado += GetTotalLancadoBoleto(pagamento);
			return MathUtils.Round(totalLancado, 2);
		}

		/// <summary>
		/// Retornar as movimentações de crédito geradas por este pagamento.
		/// </summary>
		public static IList<CreditoFornecedorMovimentacaoVO> GetCreditoMovimentacao(IEntityManager em, DocumentoPagamentoVO pagamento, params Expression<Func<object>>[] expressionsList)
		{
			// The new instance is only an alias for the projection and filter expressions.
			// Matching both the operation Id and the company Id keeps an equal operation Id from
			// another company out of the result.
			CreditoFornecedorMovimentacaoVO movimentacao = new CreditoFornecedorMovimentacaoVO();

			return em.GetAllList(
				movimentacao,
				expressionsList,
				DetachedCriteria.New(() => movimentacao.Operacao.Id == pagamento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id)

			);
		}

		/// <summary>
		/// Loads whole movement records with their OperacaoRecebimento and the person's NomeRazao,
		/// using the same operation and company filter as the projected overload.
		/// </summary>
		public static IList<CreditoFornecedorMovimentacaoVO> GetCreditoMovimentacao(IEntityManager em, DocumentoPagamentoVO pagamento)
		{
			CreditoFornecedorMovimentacaoVO movimentacao = new CreditoFornecedorMovimentacaoVO();

			return em.GetAllList(
				movimentacao,
				ExpressionList.New(
					() => movimentacao,
					() => movimentacao.OperacaoRecebimento,
					() => movimentacao.Pessoa.NomeRazao
				),
				DetachedCriteria.New(() => movimentacao.Operacao.Id == pagamento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id)

			);
		}

		/// <summary>
		/// The caller chooses the projected columns, and detachedCriteriaExtra lets it add
		/// conditions to the operation and company filter.
		/// </summary>
		public static IList<RegistradoraMovimentacaoEspecieVO> GetRegistradoraMovimentacaoEspecie(IEntityManager em, DocumentoPagamentoVO pagamento, Expression<Func<object>>[] expressionsList, DetachedCriteria detachedCriteriaExtra = null)
		{
			RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();

			return em.GetAllList(
				movimentacao,
				expressionsList,
				DetachedCriteria.New(
					() => movimentacao.Operacao.Id == pagamento.Operacao.Id,
					() => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id
				).Concat(detachedCriteriaExtra)

			);
		}

		/// <summary>
		/// Loads full register movements together with OperacaoRecebimento, the register opening
		/// and its register. GetTotalTrocoDinheiro depends on this overload.
		/// </summary>
		public static IList<RegistradoraMovimentacaoEspecieVO> GetRegistradoraMovimentacaoEspecie(IEntityManager em, DocumentoPagamentoVO pagamento)
		{
			RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();

			return em.GetAllList(
				movimentacao,
				ExpressionList.New(
					() => movimentacao,
					() => movimentacao.OperacaoRecebimento,
					() => movimentacao.RegistradoraAbertura,
					() => movimentacao.RegistradoraAbertura.Registradora
				),
				DetachedCriteria.New(
					() => movimentacao.Operacao.Id == pagamento.Operacao.Id,
					() => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id
				)
			);
		}

		/// <summary>
		/// Reads the movement view instead of the species table and keeps only rows whose Tipo is
		/// Dinheiro. It projects date, time, balance, register Id and description, and the note.
		/// </summary>
		public static IList<RegistradoraMovimentacaoVW> GetRegistradoraMovimentacao(IEntityManager em, DocumentoPagamentoVO pagamento)
		{
			RegistradoraMovimentacaoVW movimentacao = new RegistradoraMovimentacaoVW();

			return em.GetAllList(
				movimentacao,
				ExpressionList.New(
					() => movimentacao.Data,
					() => movimentacao.Hora,
					() => movimentacao.Saldo,
					() => movimentacao.RegistradoraAbertura.Registradora.Id,
					() => movimentacao.RegistradoraAbertura.Registradora.Descricao,
					() => movimentacao.Observacao
				),
				DetachedCriteria.New(
					() => movimentacao.Operacao.Id == pagamento.Operacao.Id,
					() => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id,
					() => movimentacao.Tipo == FaturamentoTipoEnum.Dinheiro
				)
			);
		}

		/// <summary>
		/// Mirrors the register helper for treasury movements. Optional extra criteria are appended
		/// to the operation and company filter.
		/// </summary>
		public static IList<TesourariaMovimentacaoEspecieVO> GetTesourariaMovimentacaoEspecie(IEntityManager em, DocumentoPagamentoVO pagamento, Expression<Func<object>>[] expressionsList, DetachedCriteria detachedCriteriaExtra = null)
		{
			TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();

			return em.GetAllList(
				movimentacao,
				expressionsList,
				DetachedCriteria.New(
					() => movimentacao.Operacao.Id == pagamento.Operacao.Id,
					() => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id
				).Concat(detachedCriteriaExtra)

			);
		}
	}
}
