/*
 * Maps the view VwOpr_PostoCombustivelDistribuicaoTanque. Its only key part is the invoice item,
 * so it yields one row per item and does not split by tank.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
	[Table(Name = "VwOpr_PostoCombustivelDistribuicaoTanque", Description = "Tabela de Controle das Distribuicao do Tanque", IsView = true, Resource = "View.VwOpr_PostoCombustivelDistribuicaoTanque.sql")]
	public class PostoCombustivelDistribuicaoTanqueVW : PelnoDexEntity
	{
		/// <summary>
		/// The single key part; unlike the tank table, no tank is part of the key here.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cNotaFiscalFornecedorItem", ForeignKey = "cNotaFiscalFornecedorItem", IsNullable = false)]
		public virtual NotaFiscalFornecedorItemVO NotaFiscalFornecedorItem { get; set; }

		[Column(Name = "QuantidadeDistribuida", Header = "Quantidade Distribuida", Description = "Quantidade Distribuida")]
		public virtual decimal QuantidadeDistribuida { get; set; }

		[Column(Name = "QuantidadeNaoDistribuida", Header = "Quantidade Não Distribuida", Description = "Quantidade Não Distribuida")]
		public virtual decimal QuantidadeNaoDistribuida { get; set; }
	}
}
