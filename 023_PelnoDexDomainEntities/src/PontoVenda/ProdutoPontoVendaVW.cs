/*
 * Read model over a database view that gives the point of sale one flat row per product and EAN,
 * with company, default price table, descriptions, unit, tax data, stock and maximum discount.
 * Group, brand, section and tax rule arrive as raw nullable ids rather than loaded objects.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.PontoVenda
{
    [Table(Name = "VwCad_ProdutoPontoVenda", Description = "TbCad_Produto", IsView = true)]
    public class ProdutoPontoVendaVW : PelnoDexEntity
    {
        /// <summary>
        /// Id and Ean together form the key, so the same product id can appear in several rows that
        /// differ only by EAN.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(Name = "Ean")]
        public string Ean { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cTabelaPrecoPadrao")]
        public double TabelaPrecoPadraoId { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        [Column(Name = "DescricaoVenda")]
        public string DescricaoVenda { get; set; }

        [Column(Name = "Unidade")]
        public string Unidade { get; set; }

        [Column(Name = "cProdutoGrupo")]
        public double? GrupoId { get; set; }

        [Column(Name = "cProdutoMarca")]
        public double? MarcaId { get; set; }

        [Column(Name = "cProdutoSecao")]
        public double? SecaoId { get; set; }

        [Column(Name = "QtdeEmbalagem")]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "NCM")]
        public string Ncm { get; set; }

        [Column(Name = "cRegraTributaria")]
        public double? RegraTributaria { get; set; }

        [Column(Name = "EstoqueAtual")]
        public decimal EstoqueAtual { get; set; }

        [Column(Name = "DataAlteracao", IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        [Column(Name = "DescontoMaximoNaVendaPercentual")]
        public decimal DescontoMaximoPercentual { get; set; }
        /// <summary>
        /// Joins the id and the description with a space: id 1234 and description ARROZ give "1234
        /// ARROZ", and a null description leaves "1234 ".
        /// </summary>
        public override string DefaultText => Id + " " + Descricao;
    }
}
