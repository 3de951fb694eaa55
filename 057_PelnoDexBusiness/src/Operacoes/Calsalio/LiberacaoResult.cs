/*
 * Carries the outcome of a check: four flags, a message, two day counts and the DataInical and
 * DataFinal dates, all settable.
 */
using System;

namespace PelnoDex.Business.Operacoes.Calsalio
{
	public class LiberacaoResult
	{
		public bool IsLiberado { get; set; }

		public bool IsAviso { get; set; }

		public bool IsPreVencerPeriodo { get; set; }

		public bool IsDiaLimitePeriodoExato { get; set; }

		public string Mensagem { get; set; }

		public int DiasParaBloquear { get; set; }

		public int DiasBloqueado { get; set; }

		public DateTime DataInical { get; set; }

		public DateTime DataFinal { get; set; }
	}
}
