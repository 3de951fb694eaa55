/*
 * Maps table GrupoProdutos. Id is an IncrementalKey whose protected setter keeps outside code from
 * assigning it, and the non-nullable Descricao, up to 60 characters, serves as DefaultText when it
 * is not null.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> ProdutoGrupoVO
	/// Tabela: GrupoProdutos
	/// </summary>
	[Table(Name = "GrupoProdutos")]
	public class ProdutoGrupoVO : SafeEntity
	{
		[IncrementalKey, Column(Name = "Codigo")]
		public double? Id { get; protected set; }
		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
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
