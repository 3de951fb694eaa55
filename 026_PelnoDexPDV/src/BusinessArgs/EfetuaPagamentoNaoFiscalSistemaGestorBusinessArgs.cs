/*
 * Bundles an operation, its non-fiscal ECF entry and a list of operation payments into one
 * argument object.
 */
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using System.Collections.Generic;

namespace PelnoDex.PDV.BusinessArgs
{
	public class EfetuaPagamentoNaoFiscalSistemaGestorBusinessArgs
	{
		public OperacaoVO Operacao { get; set; }
		public EcfLancamentoNaoFiscalVO LancamentoNaoFiscal { get; set; }
		public IList<OperacaoPagamentoGenericVO> OperacaoPagamentoList { get; set; }

		/// <summary>
		/// Stores the three arguments as given, without checks, so null values reach the properties
		/// unchanged.
		/// </summary>
		public EfetuaPagamentoNaoFiscalSistemaGestorBusinessArgs(OperacaoVO operacao, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, IList<OperacaoPagamentoGenericVO> operacaoPagamentoList)
		{
			this.Operacao = operacao;
			this.LancamentoNaoFiscal = lancamentoNaoFiscal;
			this.OperacaoPagamentoList = operacaoPagamentoList;
		}
	}
}
