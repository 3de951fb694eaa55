/*
 * Reads the view VwOpr_NotaFiscalFornecedorItemDistribuicao, whose SQL is loaded from an embedded
 * resource. Each row is a supplier invoice item that inherits every mapped member of
 * NotaFiscalFornecedorItemVO and adds two quantities.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
	[Table(Name = "VwOpr_NotaFiscalFornecedorItemDistribuicao", Description = "View do Livro de Movimentação de Combustível", IsView = true
		, Resource = "View.VwOpr_NotaFiscalFornecedorItemDistribuicao.sql")]
	public class NotaFiscalFornecedorItemDistribuicaoVW : NotaFiscalFornecedorItemVO
	{
		/// <summary>
		/// Precision 15 with Scale 4 leaves 11 integer digits, so the largest value is
		/// 99999999999.9999.
		/// </summary>
		[Column(Name = "QuantidadeDistribuida", Header = "Quantidade Distribuida", Precision = 15, Scale = 4, IsNullable = true)]
		public virtual decimal QuantidadeDistribuida { get; set; }

		[Column(Name = "QuantidadeRestante", Header = "Quantidade Restante", Precision = 15, Scale = 4, IsNullable = true)]
		public virtual decimal QuantidadeRestante { get; set; }
	}
}
