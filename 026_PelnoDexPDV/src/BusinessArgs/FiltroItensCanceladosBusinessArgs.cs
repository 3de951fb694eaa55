/*
 * Defines an optional date range and extends it into a filter for cancelled items by operator,
 * register, register opening and product.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using System;

namespace PelnoDex.PDV.BusinessArgs
{
	public class InformaPeriodoBusinessArgs
	{
		/// <summary>
		/// Nullable, so either end of the period may be left open.
		/// </summary>
		public DateTime? DataInicial { get; set; }
		public DateTime? DataFinal { get; set; }
	}

	public class FiltroItensCanceladosBusinessArgs : InformaPeriodoBusinessArgs
	{
		public OperadorVO Operador { get; set; }
		public FinanceiroRegistradoraVO Registradora { get; set; }
		public FinanceiroRegistradoraAberturaVO RegistradoraAbertura { get; set; }
		public double? ProdutoId { get; set; }
	}
}
