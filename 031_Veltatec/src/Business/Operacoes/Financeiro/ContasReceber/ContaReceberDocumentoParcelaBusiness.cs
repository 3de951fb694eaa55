using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Business.BusinessArgs;

namespace Veltatec.Business.Operacoes.Financeiro.ContasReceber
{
	/// <summary>
	/// Due dates and values of the instalments of a receivable.
	/// </summary>
	public static class ContaReceberDocumentoParcelaBusiness
	{
		/// <summary>
		/// One due date per instalment. A formula gives the day offsets from the emission; without
		/// one, the instalments are DiasEntreParcelas days apart, or a month apart when Mensal. A
		/// given first due date replaces the computed first one, and a due day moves monthly dates
		/// to that day of their month. The grace days push every computed date.
		/// </summary>
		public static List<DateTime> GetDatas(FinanceiroFormaPagamentoArgs args, DateTime emissao, DateTime? primeiroVencimento, int? diaVencimento, int carencia = 0)
		{
			var datas = new List<DateTime>();

			if (!string.IsNullOrEmpty(args.Formula))
			{
				var dias = args.Formula.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(d => Convert.ToInt32(d.Trim())).ToList();
				if (args.QuantidadeParcelas > 0 && args.QuantidadeParcelas < dias.Count)
				{
					dias = dias.Take(args.QuantidadeParcelas).ToList();
				}

				foreach (var dia in dias)
				{
					datas.Add(emissao.Date.AddDays(dia + carencia));
				}
			}
			else
			{
				var quantidade = Math.Max(1, args.QuantidadeParcelas);
				var primeira = args.Mensal ? emissao.Date.AddMonths(1) : emissao.Date.AddDays(args.DiasEntreParcelas);
				primeira = primeira.AddDays(carencia);

				for (var i = 0; i < quantidade; i++)
				{
					var data = args.Mensal ? primeira.AddMonths(i) : primeira.AddDays(args.DiasEntreParcelas * i);
					if (args.Mensal && diaVencimento.HasValue && diaVencimento.Value > 0)
					{
						data = new DateTime(data.Year, data.Month, Math.Min(diaVencimento.Value, DateTime.DaysInMonth(data.Year, data.Month)));
					}

					datas.Add(data);
				}
			}

			if (primeiroVencimento.HasValue && datas.Count > 0)
			{
				var deslocamento = primeiroVencimento.Value.Date - datas[0];
				datas = datas.Select(d => d.Add(deslocamento)).ToList();
			}

			return datas;
		}

		/// <summary>
		/// The value of each instalment, rounded to cents; the caller puts the rounding remainder
		/// on the last one.
		/// </summary>
		public static decimal GetValorParcela(decimal valor, int parcelas)
		{
			return Math.Round(valor / parcelas, 2);
		}
	}
}
