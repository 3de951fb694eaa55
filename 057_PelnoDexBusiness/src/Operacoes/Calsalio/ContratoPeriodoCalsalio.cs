/*
 * Holds a period as two settable dates, DataInical and DataFinal.
 */
using System;

namespace PelnoDex.Business.Operacoes.Calsalio
{
	public class ContratoPeriodoCalsalio
	{
		public DateTime DataInical { get; set; }

		public DateTime DataFinal { get; set; }
	}
}
