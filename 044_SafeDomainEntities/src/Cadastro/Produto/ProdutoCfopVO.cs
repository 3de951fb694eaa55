/*
 * Maps table NaturezaOper to a numeric Id, settable only inside the class hierarchy, and a
 * non-nullable description of up to 40 characters that DefaultText returns unless it is null.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> ProdutoCfopVO
	/// Tabela: NaturezaOper
	/// </summary>
	[Table(Name = "NaturezaOper")]
	public class ProdutoCfopVO : SafeEntity
	{
		[IncrementalKey, Column(Name = "Codigo")]
		public double? Id { get; protected set; }
		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
		public string Descricao { get; set; }

		public override string DefaultText
		{
			get
			{
				return Descricao == null ? base.DefaultText : Descricao;
			}
		}
	}
}
