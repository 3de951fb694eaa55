/*
 * Maps a product onto TbCad_Produto by attributes as one flat record of identity, pricing, stock
 * and fiscal data. Related records are held as codes, not object references. The fiscal block
 * appears twice: a first set and a parallel set whose names end in Contribuinte. No member
 * computes or checks a value. The only logic is DefaultText, which tries Descricao, then Ean, then
 * PdvEntity's text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;
using System;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
	[Table(Name = "TbCad_Produto", Description = "Produtos/Mercadorias")]
	public class ProdutoVO : PdvEntity
	{
		/// <summary>
		/// Plain double key, unlike the nullable Id of several other entities here, so a new
		/// product reads 0 until it is assigned.
		/// </summary>
		[CompositeKeyPart()]
		[Column(Name = "cProduto", Header = "Código")]
		public double Id { get; set; }

		/// <summary>
		/// DefaultText uses this value only when Descricao is null. For example, a null Descricao
		/// with Ean "123" yields "123", and when both are null the result is PdvEntity's text.
		/// </summary>
		[Column(Name = "Ean", Header = "GTIN", IsNullable = true, Length = 14)]
		public string Ean { get; set; }

		/// <summary>
		/// Declared nullable here, unlike the Descricao of every other entity in this set. An empty
		/// string is not null, so DefaultText returns it and never reaches Ean.
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", IsNullable = true, Length = 120)]
		public string Descricao { get; set; }

		[Column(Name = "Unidade", Header = "UN", Length = 2)]
		public string Unidade { get; set; }

		/// <summary>
		/// Group, brand and section are plain nullable codes, not loaded entities. They are null
		/// when unset, and nothing here checks that a code exists.
		/// </summary>
		[Column(Name = "cProdutoGrupo", Header = "Grupo", IsNullable = true)]
		public double? GrupoId { get; set; }

		[Column(Name = "cProdutoMarca", Header = "Marca", IsNullable = true)]
		public double? MarcaId { get; set; }

		[Column(Name = "cProdutoSecao", Header = "Seção", IsNullable = true)]
		public double? SecaoId { get; set; }

		/// <summary>
		/// The property and column names differ (QuantidadeEmbalagem and QtdeEmbalagem), as they do
		/// for several fields below, so search by the Name string when tracing the column.
		/// </summary>
		[Column(Name = "QtdeEmbalagem", Header = "Quantidade Embalagem")]
		public decimal QuantidadeEmbalagem { get; set; }

		/// <summary>
		/// Stock values are non-nullable decimals. Nothing here keeps EstoqueAtual non-negative or
		/// ties it to IsControlarEstoque or IsEstoqueFracionado.
		/// </summary>
		[Column(Name = "EstoqueAtual", Header = "Estoque Atual")]
		public decimal EstoqueAtual { get; set; }

		/// <summary>
		/// The price fields are independent decimals that default to 0. None is derived from
		/// another in this class, so PrecoVenda is not recomputed when PrecoCusto or a markup
		/// changes.
		/// </summary>
		[Column(Name = "PrecoNaoPromocional", Header = "Preço Venda não Promocional")]
		public decimal PrecoNaoPromocional { get; set; }

		[Column(Name = "PrecoCompra", Header = "Preço de Compra Unitário")]
		public decimal PrecoCompra { get; set; }

		[Column(Name = "PrecoCusto", Header = "Preço de Custo Unitário")]
		public decimal PrecoCusto { get; set; }

		[Column(Name = "PrecoVenda", Header = "Preço de Venda Unitário")]
		public decimal PrecoVenda { get; set; }

		[Column(Name = "PrecoAtacado", Header = "Preço Atacado")]
		public decimal PrecoAtacado { get; set; }

		[Column(Name = "QuantidadeAtacado", Header = "Quantidade Mímina Atacado")]
		public decimal QuantidadeAtacado { get; set; }

		[Column(Name = "MarkupPrecoCompra", Header = "Markup Preço de Compra")]
		public decimal MarkupPrecoCompra { get; set; }

		[Column(Name = "MarkupPrecoCusto", Header = "Markup Preço de Custo")]
		public decimal MarkupPrecoCusto { get; set; }

		/// <summary>
		/// The codes are strings with declared lengths: 8 here, 9 for Cest and 1 for Origem.
		/// Because they are strings, leading zeros are kept.
		/// </summary>
		[Column(Name = "NCM", Header = "NCM", Length = 8)]
		public string Ncm { get; set; }

		/// <summary>
		/// Three NCM tax percentages stored as decimals, with no sum or check made here.
		/// </summary>
		[Column(Name = "AliquotaFederal", Header = "Alíquota Federal NCM")]
		public decimal AliquotaFederal { get; set; }

		[Column(Name = "AliquotaEstadual", Header = "Alíquota Estadual NCM")]
		public decimal AliquotaEstadual { get; set; }

		[Column(Name = "AliquotaMunicipal", Header = "Alíquota Municipal NCM")]
		public decimal AliquotaMunicipal { get; set; }

		[Column(Name = "CEST", Header = "CEST", Length = 9)]
		public string Cest { get; set; }

		[Column(Name = "Origem", Header = "Origem", Length = 1)]
		public string Origem { get; set; }

		/// <summary>
		/// The first fiscal set starts here and runs through ReducaoBaseCalculoCbs. Each field has
		/// a Contribuinte twin below with the same Header, so a header alone does not tell the two
		/// apart.
		/// </summary>
		[Column(Name = "Cfop", Header = "CFOP", Length = 4)]
		public string Cfop { get; set; }

		[Column(Name = "CfopOutrasUfs", Header = "CFOP Outras UFs", Length = 4)]
		public string CfopOutrasUfs { get; set; }

		/// <summary>
		/// CST codes are strings with a declared length of 3 for ICMS and IBS/CBS, and 2 for PIS
		/// and COFINS.
		/// </summary>
		[Column(Name = "IcmsCst", Header = "CST ICMS", Length = 3)]
		public string IcmsCst { get; set; }

		[Column(Name = "IcmsCstOutrasUfs", Header = "CST ICMS Outras UFs", Length = 3)]
		public string IcmsCstOutrasUfs { get; set; }

		[Column(Name = "IcmsAliquota", Header = "Alíquota ICMS")]
		public decimal IcmsAliquota { get; set; }

		[Column(Name = "IcmsAliquotaOutrasUfs", Header = "Alíquota ICMS Outras UFs")]
		public decimal IcmsAliquotaOutrasUfs { get; set; }

		/// <summary>
		/// ICMS carries three independent rates: the base rate, OutrasUfs and OutrasUfsPj. This
		/// class does not choose between them.
		/// </summary>
		[Column(Name = "IcmsAliquotaOutrasUfsPj", Header = "Alíquota ICMS Outras UFs - PJ")]
		public decimal IcmsAliquotaOutrasUfsPj { get; set; }

		[Column(Name = "IcmsReducaoBaseCalculo", Header = "Redução Base Calculo ICMS")]
		public decimal IcmsReducaoBaseCalculo { get; set; }

		[Column(Name = "PisCst", Header = "CST PIS", Length = 2)]
		public string PisCst { get; set; }

		[Column(Name = "PisAliquota", Header = "Alíquota PIS")]
		public decimal PisAliquota { get; set; }

		[Column(Name = "CofinsCst", Header = "CST COFINS", Length = 2)]
		public string CofinsCst { get; set; }

		[Column(Name = "CofinsAliquota", Header = "Alíquota COFINS")]
		public decimal CofinsAliquota { get; set; }

		[Column(Name = "CstIbsCbs", Header = "CST IBS/CBS", Length = 3)]
		public string CstIbsCbs { get; set; }

		[Column(Name = "ClassTribIbsCbs", Header = "Código da cClassTrib IBS/CBS", Length = 6)]
		public string ClassTribIbsCbs { get; set; }

		/// <summary>
		/// The IBS/CBS decimals from here to ReducaoBaseCalculoCbs declare only a column Name, with
		/// no Header or Length, unlike the fields above.
		/// </summary>
		[Column(Name = "AliquotaIbsUf")]
		public decimal AliquotaIbsUf { get; set; }

		[Column(Name = "AliquotaIbsMun")]
		public decimal AliquotaIbsMun { get; set; }

		[Column(Name = "ReducaoIbs")]
		public decimal ReducaoIbs { get; set; }

		[Column(Name = "ReducaoBaseCalculoIbs")]
		public decimal ReducaoBaseCalculoIbs { get; set; }

		[Column(Name = "AliquotaCbs")]
		public decimal AliquotaCbs { get; set; }

		[Column(Name = "ReducaoCbs")]
		public decimal ReducaoCbs { get; set; }

		[Column(Name = "ReducaoBaseCalculoCbs")]
		public decimal ReducaoBaseCalculoCbs { get; set; }

		/// <summary>
		/// The Contribuinte twins start here: 21 fields that mirror Cfop through
		/// ReducaoBaseCalculoCbs one for one, in the same order and with the same declared lengths.
		/// Adding a fiscal field to one set without its twin breaks that pairing.
		/// </summary>
		[Column(Name = "CfopContribuinte", Header = "CFOP", Length = 4)]
		public string CfopContribuinte { get; set; }

		[Column(Name = "CfopOutrasUfsContribuinte", Header = "CFOP Outras UFs", Length = 4)]
		public string CfopOutrasUfsContribuinte { get; set; }

		[Column(Name = "IcmsCstContribuinte", Header = "CST ICMS", Length = 3)]
		public string IcmsCstContribuinte { get; set; }

		[Column(Name = "IcmsCstOutrasUfsContribuinte", Header = "CST ICMS Outras UFs", Length = 3)]
		public string IcmsCstOutrasUfsContribuinte { get; set; }

		[Column(Name = "IcmsAliquotaContribuinte", Header = "Alíquota ICMS")]
		public decimal IcmsAliquotaContribuinte { get; set; }

		[Column(Name = "IcmsAliquotaOutrasUfsContribuinte", Header = "Alíquota ICMS Outras UFs")]
		public decimal IcmsAliquotaOutrasUfsContribuinte { get; set; }

		[Column(Name = "IcmsAliquotaOutrasUfsPjContribuinte", Header = "Alíquota ICMS Outras UFs - PJ")]
		public decimal IcmsAliquotaOutrasUfsPjContribuinte { get; set; }

		[Column(Name = "IcmsReducaoBaseCalculoContribuinte", Header = "Redução Base Calculo ICMS")]
		public decimal IcmsReducaoBaseCalculoContribuinte { get; set; }

		[Column(Name = "PisCstContribuinte", Header = "CST PIS", Length = 2)]
		public string PisCstContribuinte { get; set; }

		[Column(Name = "PisAliquotaContribuinte", Header = "Alíquota PIS")]
		public decimal PisAliquotaContribuinte { get; set; }

		[Column(Name = "CofinsCstContribuinte", Header = "CST COFINS", Length = 2)]
		public string CofinsCstContribuinte { get; set; }

		[Column(Name = "CofinsAliquotaContribuinte", Header = "Alíquota COFINS")]
		public decimal CofinsAliquotaContribuinte { get; set; }

		[Column(Name = "CstIbsCbsContribuinte", Header = "CST IBS/CBS", Length = 3)]
		public string CstIbsCbsContribuinte { get; set; }

		[Column(Name = "ClassTribIbsCbsContribuinte", Header = "Código da cClassTrib IBS/CBS", Length = 6)]
		public string ClassTribIbsCbsContribuinte { get; set; }

		/// <summary>
		/// As in the first set, these IBS/CBS Contribuinte decimals declare only a Name.
		/// </summary>
		[Column(Name = "AliquotaIbsUfContribuinte")]
		public decimal AliquotaIbsUfContribuinte { get; set; }

		[Column(Name = "AliquotaIbsMunContribuinte")]
		public decimal AliquotaIbsMunContribuinte { get; set; }

		[Column(Name = "ReducaoIbsContribuinte")]
		public decimal ReducaoIbsContribuinte { get; set; }

		[Column(Name = "ReducaoBaseCalculoIbsContribuinte")]
		public decimal ReducaoBaseCalculoIbsContribuinte { get; set; }

		[Column(Name = "AliquotaCbsContribuinte")]
		public decimal AliquotaCbsContribuinte { get; set; }

		[Column(Name = "ReducaoCbsContribuinte")]
		public decimal ReducaoCbsContribuinte { get; set; }

		[Column(Name = "ReducaoBaseCalculoCbsContribuinte")]
		public decimal ReducaoBaseCalculoCbsContribuinte { get; set; }

		/// <summary>
		/// This field, CodigoZeDelivery and Cor are the only string columns in this class with no
		/// declared Length.
		/// </summary>
		[Column(Name = "CodigoBeneficioFiscal", Header = "Código do Beneficio Fiscal")]
		public string CodigoBeneficioFiscal { get; set; }

		[Column(Name = "CodigoZeDelivery", Header = "Código Zé")]
		public string CodigoZeDelivery { get; set; }

		/// <summary>
		/// A percentage stored with no range check here. DescontoFixoPercentual and
		/// IsPermiteDescontoNaVenda are separate fields, and nothing in this class makes them agree
		/// with it.
		/// </summary>
		[Column(Name = "DescontoMaximoPercentual", Header = "Desconto Máximo")]
		public decimal DescontoMaximoPercentual { get; set; }

		/// <summary>
		/// The column string is spelled EstoqueFracioado and does not follow the property name.
		/// Keep that string as it is when changing this mapping.
		/// </summary>
		[Column(Name = "EstoqueFracioado", Header = "Permite Estoque Fracionado?")]
		public bool IsEstoqueFracionado { get; set; }

		/// <summary>
		/// This flag and the two ANP fields below are independent. Nothing here requires ProdutoANP
		/// when IsCombustivel is true.
		/// </summary>
		[Column(Name = "Combustivel", Header = "É combustível?")]
		public bool IsCombustivel { get; set; }

		[Column(Name = "cProdutoANP", Header = "Código de produto da ANP", Length = 9)]
		public string ProdutoANP { get; set; }

		[Column(Name = "DescProdutoANP", Header = "Descrição do produto conforme ANP", Length = 95)]
		public string DescProdutoANP { get; set; }

		/// <summary>
		/// These four flags are plain bools, so a new product starts with each one false.
		/// </summary>
		[Column(Name = "IsKit", Header = "É Kit?")]
		public bool IsKit { get; set; }

		[Column(Name = "IsGourmet", Header = "É Gourmet?")]
		public bool IsGourmet { get; set; }

		[Column(Name = "IsComandaIndividual", Header = "Comanda Individual?")]
		public bool IsComandaIndividual { get; set; }

		[Column(Name = "ImprimirCupomEntrega", Header = "Imprimir Cupom de Entrega?")]
		public bool IsImprimirCupomEntrega { get; set; }

		[Column(Name = "ImagemChecksum", Header = "Checksum", Length = 50)]
		public string ImagemChecksum { get; set; }

		/// <summary>
		/// The Tributavel fields are separate from Ean and Unidade. QuantidadeTributavel is the
		/// nullable one, so null and 0 are different values there.
		/// </summary>
		[Column(Name = "EanTributavel", Length = 14)]
		public string EanTributavel { get; set; }

		[Column(Name = "UnidadeTributavel", Length = 2)]
		public string UnidadeTributavel { get; set; }

		[Column(Name = "QuantidadeTributavel")]
		public decimal? QuantidadeTributavel { get; set; }

		/// <summary>
		/// Like GrupoId, these codes are nullable doubles that are null when unset.
		/// TabelaPrecoPadraoId below is the exception and reads 0 when unset.
		/// </summary>
		[Column(Name = "CodigoBalanca")]
		public double? ProdutoBalancaId { get; set; }

		[Column(Name = "cProdutoNotaFiscal")]
		public double? ProdutoNotaFiscalId { get; set; }

		/// <summary>
		/// This is the only column in the document that sets IsOnlyDatePart, and it sets it to
		/// false.
		/// </summary>
		[Column(Name = "DataHoraUltimaAlteracao", IsOnlyDatePart = false)]
		public DateTime? DataHoraUltimaAlteracao { get; set; }

		/// <summary>
		/// IsPromocaoAtiva and PromocaoId are stored separately. This class does not require a
		/// PromocaoId when the flag is true, and does not clear it when the flag is false.
		/// </summary>
		[Column(Name = "IsPromocaoAtiva", Header = "Está com promoção ativa?")]
		public bool IsPromocaoAtiva { get; set; }

		[Column(Name = "cPromocao", Header = "ID da promoção")]
		public double? PromocaoId { get; set; }

		[Column(Name = "cProdutoAdicionalCategoria")]
		public double? ProdutoAdicionalCategoriaId { get; set; }

		[Column(Name = "Cor")]
		public string Cor { get; set; }

		[Column(Name = "Localizacao", Header = "Localização", Length = 60)]
		public string Localizacao { get; set; }

		[Column(Name = "IsEpharma", Header = "É e-Pharma?")]
		public bool IsEpharma { get; set; }

		[Column(Name = "IsPermiteDescontoNaVenda", Header = "Permite Desconto na Venda?")]
		public bool IsPermiteDescontoNaVenda { get; set; }

		/// <summary>
		/// A non-nullable decimal, so an unset limit reads 0.
		/// </summary>
		[Column(Name = "QtdeMaximaVenda", Header = "Quantidade máxima permitida na Venda")]
		public decimal QuantidadeMaximaVenda { get; set; }

		[Column(Name = "DescontoFixoPercentual", Header = "Percentual de desconto fixo automático")]
		public decimal DescontoFixoPercentual { get; set; }

		[Column(Name = "IsPermiteVendaPrazo", Header = "Permite Venda a Prazo?")]
		public bool IsPermiteVendaPrazo { get; set; }

		[Column(Name = "IsControlarEstoque", Header = "Controlar Estoque?")]
		public bool IsControlarEstoque { get; set; }

		/// <summary>
		/// Plain double, unlike the other related codes here, so an unset default table reads 0
		/// rather than null. ProdutoVW adds a separate TabelaPrecoId.
		/// </summary>
		[Column(Name = "cTabelaPrecoPadrao", Header = "Tabela de Preço")]
		public double TabelaPrecoPadraoId { get; set; }

		[Column(Name = "MensagemNF", Header = "Mensagem NF-e", Length = 500)]
		public string MensagemNF { get; set; }

		[Column(Name = "IsServico", Header = "É Serviço?")]
		public bool IsServico { get; set; }

		/// <summary>
		/// IsFavorito and FavoritoOrdem are independent. FavoritoOrdem is a nullable int, so a
		/// favourite may have no order, and nothing here keeps orders unique.
		/// </summary>
		[Column(Name = "IsFavorito", Header = "É Favorito?")]
		public bool IsFavorito { get; set; }

		[Column(Name = "FavoritoOrdem", Header = "Ordem Favorito")]
		public int? FavoritoOrdem { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
				=> Descricao ?? Ean ?? base.DefaultText;
	}
}
