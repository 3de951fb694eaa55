/*
 * Reads the VwNaturezaOper view, flagged IsView, as rows keyed on Codigo with a description and
 * two flags; DefaultText shows the description unless it is null.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> ProdutoCfop
	/// Tabela: VwNaturezaOper
	/// </summary>
	[Table(Name = "VwNaturezaOper", IsView = true)]
	public class ProdutoCfopVW : SafeEntity
	{
		/// <summary>
		/// Unlike ProdutoCfopVO, the key here is a CompositeKeyPart with a public setter rather
		/// than an IncrementalKey.
		/// </summary>
		[CompositeKeyPart, Column(Name = "Codigo")]
		public double? Id { get; set; }
		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
		public string Descricao { get; set; }
		[Column(Name = "PDA", Header = "PDA")]
		public bool PDA { get; set; }
		[Column(Name = "Bonificacao")]
		public bool Bonificacao { get; set; }

		public override string DefaultText
		{
			get
			{
				return Descricao == null ? base.DefaultText : Descricao;
			}
		}
	}
}
