/*
 * Reads the full point-of-sale product record from the VwCad_ProdutoPDV view, whose definition is
 * named by Resource, one row per product id. Each row combines identification (EAN, descriptions,
 * unit), group, brand and section ids, stock, prices and markups, and tax codes and rates. It also
 * holds fuel, kit, gourmet and promotion flags, a second taxable-product identity and a default
 * price table. A row is shown by its description, with the base text as fallback.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoPDV", Description = "TbCad_Produto", IsView = true, Resource = "View.VwCad_ProdutoPDV.sql")]
    public class ProdutoPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// Only Id is marked CompositeKeyPart, so EmpresaId at the end of the class is a plain
        /// column, not part of the key.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProduto")]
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
        /// Group, brand and section ids are nullable, so a product may belong to none of them.
        /// </summary>
        [Column(Name = "cProdutoGrupo")]
        public double? GrupoId { get; set; }

        [Column(Name = "cProdutoMarca")]
        public double? MarcaId { get; set; }

        [Column(Name = "cProdutoSecao")]
        public double? SecaoId { get; set; }

        [Column(Name = "QtdeEmbalagem")]
        public decimal QuantidadeEmbalagem { get; set; }

        [Column(Name = "EstoqueAtual")]
        public decimal EstoqueAtual { get; set; }

        /// <summary>
        /// Prices and markups are non-nullable decimals, so none of them can hold null here.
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

        /// <summary>
        /// Wholesale price and wholesale quantity are read as a pair, and this class only holds
        /// them without applying either.
        /// </summary>
        [Column(Name = "QuantidadeAtacado")]
        public decimal QuantidadeAtacado { get; set; }

        [Column(Name = "MarkupPrecoCompra")]
        public decimal MarkupPrecoCompra { get; set; }

        [Column(Name = "MarkupPrecoCusto")]
        public decimal MarkupPrecoCusto { get; set; }

        /// <summary>
        /// Tax classification codes such as NCM, CEST, CFOP and the CST fields are strings, so
        /// leading zeros in the codes are kept.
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

        /// <summary>
        /// CFOP, ICMS CST and ICMS rate each have a separate OutrasUfs column, and the ICMS rate
        /// has a third variant suffixed Pj.
        /// </summary>
        [Column(Name = "Cfop")]
        public string Cfop { get; set; }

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
        /// The property name and the EstoqueFracioado column name are spelled differently. As with
        /// every property here, the Column Name is what maps the view column.
        /// </summary>
        [Column(Name = "EstoqueFracioado")]
        public bool IsEstoqueFracionado { get; set; }

        [Column(Name = "Combustivel")]
        public bool IsCombustivel { get; set; }

        /// <summary>
        /// The ANP code is a string read next to its description, separately from the IsCombustivel
        /// flag.
        /// </summary>
        [Column(Name = "cProdutoANP")]
        public string ProdutoANP { get; set; }

        [Column(Name = "DescProdutoANP")]
        public string DescProdutoANP { get; set; }

        [Column(Name = "IsKit")]
        public bool IsKit { get; set; }

        [Column(Name = "IsGourmet")]
        public bool IsGourmet { get; set; }

        [Column(Name = "ImagemChecksum")]
        public string ImagemChecksum { get; set; }

        /// <summary>
        /// The Tributavel columns give a second product identity (id, description, EAN and unit),
        /// and the nullable id lets a product have none.
        /// </summary>
        [Column(Name = "cProdutoTributavel")]
        public double? ProdutoTributavelId { get; set; }

        [Column(Name = "DescricaoTributavel")]
        public string DescricaoTributavel { get; set; }

        [Column(Name = "EanTributavel")]
        public string EanTributavel { get; set; }

        [Column(Name = "UnidadeTributavel")]
        public string UnidadeTributavel { get; set; }

        /// <summary>
        /// The CodigoBalanca column is read into a nullable double named ProdutoBalancaId.
        /// </summary>
        [Column(Name = "CodigoBalanca")]
        public double? ProdutoBalancaId { get; set; }

        [Column(Name = "cProdutoNotaFiscal")]
        public double? ProdutoNotaFiscalId { get; set; }

        [Column(Name = "DataHoraUltimaAlteracao")]
        public DateTime? DataHoraUltimaAlteracao { get; set; }

        /// <summary>
        /// The promotion flag and the nullable promotion id are separate columns, so each is read
        /// on its own.
        /// </summary>
        [Column(Name = "IsPromocaoAtiva")]
        public bool IsPromocaoAtiva { get; set; }

        [Column(Name = "cPromocao")]
        public double? PromocaoId { get; set; }

        [Column(Name = "cProdutoAdicionalCategoria")]
        public double? ProdutoAdicionalCategoriaId { get; set; }

        [Column(Name = "Localizacao")]
        public string Localizacao { get; set; }

        [Column(Name = "IsPermiteDescontoNaVenda")]
        public bool IsPermiteDescontoNaVenda { get; set; }

        /// <summary>
        /// TabelaPrecoPadraoId is non-nullable like EmpresaId, unlike the other related ids here,
        /// so every row carries a default price table value.
        /// </summary>
        [Column(Name = "cTabelaPrecoPadrao")]
        public double TabelaPrecoPadraoId { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// Shows the product by Descricao, not DescricaoVenda, and uses the base text only when
        /// Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
