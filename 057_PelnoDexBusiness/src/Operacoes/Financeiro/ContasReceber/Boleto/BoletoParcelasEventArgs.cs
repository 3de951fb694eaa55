/*
 * Event arguments for boleto installments, extending the receivables installment arguments with a
 * settable Cedente.
 */
using PelnoDex.Business.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto
{
	public class BoletoParcelasEventArgs : ContasReceberParcelasEventArgs
	{
		public FinanceiroCedenteVO Cedente { get; set; }
	}
}
