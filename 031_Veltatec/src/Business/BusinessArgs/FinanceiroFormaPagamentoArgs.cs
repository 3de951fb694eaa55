namespace Veltatec.Business.BusinessArgs
{
	/// <summary>
	/// How a payment form spreads a value into instalments: a formula of day offsets separated
	/// by ';' (e.g. "30;60;90"), or a number of instalments a fixed number of days (or a month)
	/// apart.
	/// </summary>
	public class FinanceiroFormaPagamentoArgs
	{
		public string Formula { get; set; }

		public int DiasEntreParcelas { get; set; }

		public int QuantidadeParcelas { get; set; }

		public bool Mensal { get; set; }

		public bool UsaMaxParcelas { get; set; }
	}
}
