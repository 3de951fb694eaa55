/*
 * Carries a refund request: key, operation id, Pix account, Pix identifier and amount returned.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.BusinessArgs
{
	public class EstornaCobrancaBusinessArgs
	{
		public string PrimaryKey { get; set; }
		public double OperacaoId { get; set; }
		public FinanceiroContaBancariaVO ContaPix { get; set; }
		public string IdePix { get; set; }
		public decimal ValorDevolvido { get; set; }
	}
}
