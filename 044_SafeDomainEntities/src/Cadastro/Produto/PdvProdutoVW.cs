/*
 * Maps each row of the VwProdutosPDV view onto a flat SafeEntity: barcode and descriptions,
 * current stock, prices and markups, tax codes and rates, sale limits and flags. The Table
 * attribute marks it as a view and names a SQL resource, and each property's Column attribute
 * names its source column. The only logic is DefaultText, which prefers the description for
 * display.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Cadastro.Produto
{
	/// <summary>
	/// Caminho: PontoDeVenda >> Cadastro >> ProdutoVW
	/// Tabela: VwProdutosPDV
	/// </summary>
	[Table(Name = "VwProdutosPDV", Description = "TbCad_Produto", IsView = true, Resource = "View.VwProdutosPDV.sql")]
	public class PdvProdutoVW : SafeEntity
	{
		/// <summary>
		/// Id is the only member marked CompositeKeyPart, so it alone identifies a row; like the
		/// other ids here it is a double.
		/// </summary>
		[CompositeKeyPart, Column(Name = "cProduto")]
		public double Id { get; set; }

		[Column(Name = "Ean")]
		public string Ean { get; set; }

		[Column(Name = "Descricao")]
		public string Descricao { get; set; }

		[Column(Name = "DescricaoVenda")]
		public string DescricaoVenda { get; set; }

		[Column(Name = "Unidade")]
		public string Unidade { get; set; }

		/// <summary>
		/// Group, brand and section ids are double?, so a product without one can hold null; check
		/// HasValue before using the number.
		/// </summary>
		[Column(Name = "cProdutoGrupo")]
		public double? GrupoId { get; set; }

		[Column(Name = "cProdutoMarca")]
		public double? MarcaId { get; set; }

		[Column(Name = "cProdutoSecao")]
		public double? SecaoId { get; set; }

		/// <summary>
		/// Stock is a decimal here, unlike the double counters of the ProdutosEstoque entities.
		/// </summary>
		[Column(Name = "EstoqueAtual")]
		public decimal EstoqueAtual { get; set; }

		/// <summary>
		/// PrecoNaoPromocional, PrecoVenda and IsPromocaoAtiva are all stored as read; nothing in
		/// this class picks one price over the other.
		/// </summary>
		[Column(Name = "PrecoNaoPromocional")]
		public decimal PrecoNaoPromocional { get; set; }

		[Column(Name = "PrecoCompra")]
		public decimal PrecoCompra { get; set; }

		[Column(Name = "PrecoCusto")]
		public decimal PrecoCusto { get; set; }

		[Column(Name = "PrecoVenda")]
		public decimal PrecoVenda { get; set; }

		[Column(Name = "PrecoAtacado")]
		public decimal PrecoAtacado { get; set; }

		[Column(Name = "QuantidadeAtacado")]
		public decimal QuantidadeAtacado { get; set; }

		[Column(Name = "MarkupPrecoCompra")]
		public decimal MarkupPrecoCompra { get; set; }

		[Column(Name = "MarkupPrecoCusto")]
		public decimal MarkupPrecoCusto { get; set; }

		/// <summary>
		/// Ncm, Cest, Cfop, the CST codes and Origem are strings, so any leading zeros in them are
		/// kept.
		/// </summary>
		[Column(Name = "NCM")]
		public string Ncm { get; set; }

		[Column(Name = "AliquotaFederal")]
		public decimal AliquotaFederal { get; set; }

		[Column(Name = "AliquotaEstadual")]
		public decimal AliquotaEstadual { get; set; }

		[Column(Name = "AliquotaMunicipal")]
		public decimal AliquotaMunicipal { get; set; }

		[Column(Name = "CEST")]
		public string Cest { get; set; }

		[Column(Name = "Cfop")]
		public string Cfop { get; set; }

		/// <summary>
		/// The OutrasUfs values sit beside their base values; the class stores both and never
		/// chooses between them.
		/// </summary>
		[Column(Name = "CfopOutrasUfs")]
		public string CfopOutrasUfs { get; set; }

		[Column(Name = "Origem")]
		public string Origem { get; set; }

		[Column(Name = "IcmsCst")]
		public string IcmsCst { get; set; }

		[Column(Name = "IcmsCstOutrasUfs")]
		public string IcmsCstOutrasUfs { get; set; }

		[Column(Name = "IcmsAliquota")]
		public decimal IcmsAliquota { get; set; }

		[Column(Name = "IcmsAliquotaOutrasUfs")]
		public decimal IcmsAliquotaOutrasUfs { get; set; }

		[Column(Name = "IcmsAliquotaOutrasUfsPj")]
		public decimal IcmsAliquotaOutrasUfsPj { get; set; }

		[Column(Name = "IcmsReducaoBaseCalculo")]
		public decimal IcmsReducaoBaseCalculo { get; set; }

		[Column(Name = "PisCst")]
		public string PisCst { get; set; }

		[Column(Name = "PisAliquota")]
		public decimal PisAliquota { get; set; }

		[Column(Name = "CofinsCst")]
		public string CofinsCst { get; set; }

		[Column(Name = "CofinsAliquota")]
		public decimal CofinsAliquota { get; set; }

		[Column(Name = "DescontoMaximoPercentual")]
		public decimal DescontoMaximoPercentual { get; set; }

		/// <summary>
		/// The column name EstoqueFracioado differs from the property name, so renaming the
		/// property must leave the mapping string unchanged.
		/// </summary>
		[Column(Name = "EstoqueFracioado")]
		public bool IsEstoqueFracionado { get; set; }

		[Column(Name = "Combustivel")]
		public bool IsCombustivel { get; set; }

		[Column(Name = "cProdutoANP")]
		public string ProdutoANP { get; set; }

		[Column(Name = "DescProdutoANP")]
		public string DescProdutoANP { get; set; }

		[Column(Name = "IsKit")]
		public bool IsKit { get; set; }

		[Column(Name = "ImprimirCupomEntrega")]
		public bool IsImprimirCupomEntrega { get; set; }

		[Column(Name = "ImagemChecksum")]
		public string ImagemChecksum { get; set; }

		/// <summary>
		/// Bound by its Column attribute to CodigoBalanca, not to a column named after the
		/// property.
		/// </summary>
		[Column(Name = "CodigoBalanca")]
		public double? ProdutoBalancaId { get; set; }

		[Column(Name = "DataHoraUltimaAlteracao")]
		public DateTime? DataHoraUltimaAlteracao { get; set; }

		[Column(Name = "IsPromocaoAtiva")]
		public bool IsPromocaoAtiva { get; set; }

		[Column(Name = "cPromocao")]
		public double? PromocaoId { get; set; }

		[Column(Name = "Cor")]
		public string Cor { get; set; }

		[Column(Name = "Localizacao")]
		public string Localizacao { get; set; }

		[Column(Name = "IsEpharma")]
		public bool IsEpharma { get; set; }

		[Column(Name = "IsPermiteDescontoNaVenda")]
		public bool IsPermiteDescontoNaVenda { get; set; }

		[Column(Name = "QtdeMaximaVenda")]
		public decimal QuantidadeMaximaVenda { get; set; }

		[Column(Name = "DescontoFixoPercentual")]
		public decimal DescontoFixoPercentual { get; set; }

		[Column(Name = "IsPermiteVendaPrazo")]
		public bool IsPermiteVendaPrazo { get; set; }

		/// <summary>
		/// Unlike the other foreign ids, this is a plain double: it cannot be null and is 0 until
		/// set.
		/// </summary>
		[Column(Name = "cTabelaPrecoPadrao")]
		public double TabelaPrecoPadraoId { get; set; }

		/// <summary>
		/// Returns Descricao whenever it is not null, even when it is empty; only a null
		/// description falls back to base.DefaultText.
		/// </summary>
		public override string DefaultText
		{
			get
			{
				return Descricao == null ? base.DefaultText : Descricao;
			}
		}
	}
}
