/*
 * Maps ProdutosNCM rows keyed by a string Codigo, so codes keep any leading zeros. Each row holds
 * a description, several tax rates, a Cest and an Ex value.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: Cadastro >> ProdutoNcmVO
	/// Tabela: ProdutosNCM
	/// </summary>
	[Table(Name = "ProdutosNCM")]
	public class ProdutoNcmVO : SafeEntity
	{
		[CompositeKeyPart, Column(Name = "Codigo")]
		public string Id { get; set; }
		[Column(Name = "Descricao", Header = "Descrição")]
		public string Descricao { get; set; }
		/// <summary>
		/// Two sets of rates sit side by side: AliqImp and AliqNac with headers, and the Federal,
		/// Estadual and Municipal rates without them; the class does not combine them.
		/// </summary>
		[Column(Name = "AliqImp", Header = "Aliquota Produto Importado")]
		public decimal AliquotaImportado { get; set; }
		[Column(Name = "AliqNac", Header = "Aliquota Produto Nacional")]
		public decimal AliquotaNacional { get; set; }
		[Column(Name = "FederalAliqImp")]
		public decimal FederalAliqImp { get; set; }
		[Column(Name = "FederalAliqNac")]
		public decimal FederalAliqNac { get; set; }
		[Column(Name = "EstadualAliq")]
		public decimal EstadualAliq { get; set; }
		[Column(Name = "MunicipalAliq")]
		public decimal MunicipalAliq { get; set; }
		[Column(Name = "CEST", Header = "CEST")]
		public string Cest { get; set; }
		[Column(Name = "Ex", Header = "Ex")]
		public string Ex { get; set; }

		public override string DefaultText
		{
			get
			{
				return Descricao == null ? base.DefaultText : Descricao;
			}
		}
	}
}
