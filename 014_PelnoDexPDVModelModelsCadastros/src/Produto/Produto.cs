/*
 * Carries one product row with identity and barcode, grouping links, stock, price and markup
 * figures, and two parallel sets of tax fields, one plain and one suffixed Contribuinte. It also
 * holds flags for fractional stock, fuel, kits, service items and favourites. Nothing here
 * computes values; ToString returns Descricao, or the base object text when it is null.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    public class Produto : Entity
    {
        /// <summary>
        /// The product carries two price table ids: this one, tagged cTabelaPreco, and
        /// TabelaPrecoPadraoId, tagged cTabelaPrecoPadrao. Both are non-nullable doubles, so an
        /// unset value reads as 0.
        /// </summary>
        [Column("cTabelaPreco")]
        public double TabelaPrecoId { get; set; }
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        /// <summary>
        /// The product key is a double tagged cProduto. ProdutoKit, ProdutoTabelaPreco and
        /// PromocaoProduto put the same tag on their ProdutoId.
        /// </summary>
        [Column("cProduto")]
        public double Id { get; set; }
        public string Ean { get; set; }
        public string Descricao { get; set; }
        public string Unidade { get; set; }
        /// <summary>
        /// The group, brand and section links are nullable doubles, so a missing link is null and
        /// stays distinct from an id of 0.
        /// </summary>
        [Column("cProdutoGrupo")]
        public double? GrupoId { get; set; }
        [Column("cProdutoMarca")]
        public double? MarcaId { get; set; }
        [Column("cProdutoSecao")]
        public double? SecaoId { get; set; }
        /// <summary>
        /// The tag keeps the short name QtdeEmbalagem, while the property spells it out.
        /// </summary>
        [Column("QtdeEmbalagem")]
        public decimal QuantidadeEmbalagem { get; set; }
        /// <summary>
        /// Stock is a decimal rather than an integer, so fractional quantities fit. Whether
        /// fractions apply is flagged separately by IsEstoqueFracionado.
        /// </summary>
        public decimal EstoqueAtual { get; set; }
        public decimal PrecoCompra { get; set; }
        public decimal PrecoCusto { get; set; }
        public decimal PrecoNaoPromocional { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoAtacado { get; set; }
        public decimal QuantidadeAtacado { get; set; }
        public decimal MarkupPrecoCompra { get; set; }
        public decimal MarkupPrecoCusto { get; set; }
        public string Ncm { get; set; }
        public decimal AliquotaFederal { get; set; }
        public decimal AliquotaEstadual { get; set; }
        public decimal AliquotaMunicipal { get; set; }
        public string Cest { get; set; }
        public string Origem { get; set; }
        public string Cfop { get; set; }
        public string CfopOutrasUfs { get; set; }
        public string IcmsCst { get; set; }
        public string IcmsCstOutrasUfs { get; set; }
        public decimal IcmsAliquota { get; set; }
        public decimal IcmsAliquotaOutrasUfs { get; set; }
        public decimal IcmsAliquotaOutrasUfsPj { get; set; }
        public decimal IcmsReducaoBaseCalculo { get; set; }
        public string PisCst { get; set; }
        public decimal PisAliquota { get; set; }
        public string CofinsCst { get; set; }
        public decimal CofinsAliquota { get; set; }
        /// <summary>
        /// Each of the IBS and CBS taxes pairs a rate with a reduction and a base reduction. All
        /// are decimals that read 0 when unset.
        /// </summary>
        public string CstIbsCbs { get; set; }
        public string ClassTribIbsCbs { get; set; }
        public decimal AliquotaIbsUf { get; set; }
        public decimal AliquotaIbsMun { get; set; }
        public decimal ReducaoIbs { get; set; }
        public decimal ReducaoBaseCalculoIbs { get; set; }
        public decimal AliquotaCbs { get; set; }
        public decimal ReducaoCbs { get; set; }
        public decimal ReducaoBaseCalculoCbs { get; set; }
        /// <summary>
        /// From here to ReducaoBaseCalculoCbsContribuinte, each field repeats one above with the
        /// suffix Contribuinte. This gives a second full set of Cfop, CST, rate and reduction
        /// values.
        /// </summary>
        public string CfopContribuinte { get; set; }
        public string CfopOutrasUfsContribuinte { get; set; }
        public string IcmsCstContribuinte { get; set; }
        public string IcmsCstOutrasUfsContribuinte { get; set; }
        public decimal IcmsAliquotaContribuinte { get; set; }
        public decimal IcmsAliquotaOutrasUfsContribuinte { get; set; }
        public decimal IcmsAliquotaOutrasUfsPjContribuinte { get; set; }
        public decimal IcmsReducaoBaseCalculoContribuinte { get; set; }
        public string PisCstContribuinte { get; set; }
        public decimal PisAliquotaContribuinte { get; set; }
        public string CofinsCstContribuinte { get; set; }
        public decimal CofinsAliquotaContribuinte { get; set; }
        public string CstIbsCbsContribuinte { get; set; }
        public string ClassTribIbsCbsContribuinte { get; set; }
        public decimal AliquotaIbsUfContribuinte { get; set; }
        public decimal AliquotaIbsMunContribuinte { get; set; }
        public decimal ReducaoIbsContribuinte { get; set; }
        public decimal ReducaoBaseCalculoIbsContribuinte { get; set; }
        public decimal AliquotaCbsContribuinte { get; set; }
        public decimal ReducaoCbsContribuinte { get; set; }
        public decimal ReducaoBaseCalculoCbsContribuinte { get; set; }
        public string CodigoBeneficioFiscal { get; set; }
        public decimal DescontoMaximoPercentual { get; set; }
        /// <summary>
        /// Several Is-prefixed flags carry tags without the prefix: here EstoqueFracioado, and
        /// below Combustivel and ImprimirCupomEntrega.
        /// </summary>
        [Column("EstoqueFracioado")]
        public bool IsEstoqueFracionado { get; set; }
        [Column("Combustivel")]
        public bool IsCombustivel { get; set; }
        /// <summary>
        /// Unlike the other c-tagged links, this one is a string, not a double id.
        /// </summary>
        [Column("cProdutoANP")]
        public string ProdutoANP { get; set; }
        public string DescProdutoANP { get; set; }
        public bool IsKit { get; set; }
        public bool IsGourmet { get; set; }
        [Column("ImprimirCupomEntrega")]
        public bool IsImprimirCupomEntrega { get; set; }
        public string ImagemChecksum { get; set; }
        public string EanTributavel { get; set; }
        public string UnidadeTributavel { get; set; }
        public decimal? QuantidadeTributavel { get; set; }
        /// <summary>
        /// It is tagged CodigoBalanca, without the c prefix the other links use, yet it is a
        /// nullable double like them.
        /// </summary>
        [Column("CodigoBalanca")]
        public double? ProdutoBalancaId { get; set; }
        [Column("cProdutoNotaFiscal")]
        public double? ProdutoNotaFiscalId { get; set; }
        public DateTime? DataHoraUltimaAlteracao { get; set; }
        /// <summary>
        /// The flag and the nullable PromocaoId are separate fields, and nothing in this class ties
        /// them together. A product can hold a promotion id while this flag is false.
        /// </summary>
        public bool IsPromocaoAtiva { get; set; }
        [Column("cPromocao")]
        public double? PromocaoId { get; set; }
        [Column("cProdutoAdicionalCategoria")]
        public double? ProdutoAdicionalCategoriaId { get; set; }
        public string Cor { get; set; }
        public string Localizacao { get; set; }
        public bool IsEpharma { get; set; }
        public bool IsPermiteDescontoNaVenda { get; set; }
        [Column("QtdeMaximaVenda")]
        public decimal QuantidadeMaximaVenda { get; set; }
        public decimal DescontoFixoPercentual { get; set; }
        public bool IsPermiteVendaPrazo { get; set; }
        [Column("cTabelaPrecoPadrao")]
        public double TabelaPrecoPadraoId { get; set; }
        public bool IsComandaIndividual { get; set; }
        public bool IsControlarEstoque { get; set; }
        public string MensagemNF { get; set; }
        public bool IsServico { get; set; }
        public string CodigoZeDelivery { get; set; }
        public bool IsFavorito { get; set; }
        public int? FavoritoOrdem { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
