/*
 * Maps a narrow slice of the Produtos table: key, description, barcode, number, unit and sale
 * price. DefaultText returns Descricao and falls back to the base text only when Descricao is
 * null.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> ProdutoColetorVO
	/// Tabela: Produtos
	/// </summary>
	[Table(Name = "Produtos")]
	public class ProdutoColetorVO : SafeEntity
	{
		[CompositeKeyPart, Column(Name = "Codigo")]
		public double Id { get; set; }
		[Column(Name = "Descricao", Header = "Descrição", Length = 100)]
		public string Descricao { get; set; }
		[Column(Name = "EAN", Header = "EAN", Length = 14)]
		public string Ean { get; set; }
		[Column(Name = "Numero", Header = "Numero", Length = 14)]
		public string Numero { get; set; }
		/// <summary>
		/// Length 2 caps the unit at two characters, so a three-letter unit code would exceed the
		/// declared length.
		/// </summary>
		[Column(Name = "Unidade", Header = "Unidade de Medida", Length = 2)]
		public string Unidade { get; set; }
		[Column(Name = "PrecoVenda", Header = "PrecoVenda")]
		public decimal PrecoVenda { get; set; }

		public override string DefaultText
		{
			get
			{
				return Descricao == null ? base.DefaultText : Descricao;
			}
		}
	}
}
