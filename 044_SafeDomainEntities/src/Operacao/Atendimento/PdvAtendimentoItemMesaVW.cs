/*
 * Maps rows of the VwAtendimentoItemMesaPDV view, one per item line. Each row carries ProdutoId,
 * Ean and Descricao, the bruto and liquido prices, the desconto and acrescimo values and
 * percentages, Quantidade, IsCancelado and IsKit flags, and links to VendedorId, PontoVendaId and
 * a pedido. The class only carries values: no price field is derived from another here.
 * cAtendimentoMesaPedido ties an item to the key column of the same name in
 * PdvAtendimentoMesaPedidoVW.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "VwAtendimentoItemMesaPDV",
        Description = "TbOpr_AtendimentoItemTemp",
        IsView      = true
    )]
    public class PdvAtendimentoItemMesaVW : SafeEntity
    {
        /// <summary>
        /// AtendimentoId, Tipo and Item form the key together. Item is an int, while the other ids
        /// in these views are doubles.
        /// </summary>
        [CompositeKeyPart]
        [Column(
            Name = "cAtendimento"
        )]
        public double AtendimentoId { get; set; }

        [CompositeKeyPart]
        [Column(
            Name   = "Tipo",
            Header = "Tipo"
        )]
        public int Tipo { get; set; }

        [CompositeKeyPart]
        [Column(
            Name = "cAtendimentoItem"
        )]
        public int Item { get; set; }
        
        [Column(
            Name = "cProduto"
        )]
        public double ProdutoId { get; set; }

        [Column(
            Name = "EAN"
        )]
        public string Ean { get; set; }

        [Column(
            Name = "Descricao"
        )]
        public string Descricao { get; set; }

        /// <summary>
        /// PrecoVenda, the unit and total bruto and liquido prices, and the desconto and acrescimo
        /// pairs are stored side by side with no code relating them. Changing one property does not
        /// update the others.
        /// </summary>
        [Column(
            Name = "PrecoVenda"
        )]
        public decimal PrecoVenda { get; set; }

        [Column(
            Name = "PrecoUnitarioBruto"
        )]
        public decimal PrecoUnitarioBruto { get; set; }

        [Column(
            Name = "PrecoUnitarioLiquido"
        )]
        public decimal PrecoUnitarioLiquido { get; set; }

        [Column(
            Name = "DescontoValor"
        )]
        public decimal DescontoValor { get; set; }

        [Column(
            Name = "DescontoPercentual"
        )]
        public decimal DescontoPercentual { get; set; }

        [Column(
            Name = "AcrescimoValor"
        )]
        public decimal AcrescimoValor { get; set; }

        [Column(
            Name = "AcrescimoPercentual"
        )]
        public decimal AcrescimoPercentual { get; set; }

        [Column(
            Name = "Quantidade"
        )]
        public decimal Quantidade { get; set; }

        [Column(
            Name = "PrecoTotalBruto"
        )]
        public decimal PrecoTotalBruto { get; set; }

        [Column(
            Name = "PrecoTotalLiquido"
        )]
        public decimal PrecoTotalLiquido { get; set; }

        /// <summary>
        /// Nothing in this class filters on IsCancelado, so code that sums prices over rows must
        /// check it itself.
        /// </summary>
        [Column(
            Name = "IsCancelado"
        )]
        public bool IsCancelado { get; set; }

        [Column(
            Name = "IsKit"
        )]
        public bool IsKit { get; set; }

        /// <summary>
        /// ProdutoPrincipalId is nullable and sits next to IsKit, but no code here ties its value
        /// to IsKit.
        /// </summary>
        [Column(
            Name = "cProdutoPrincipal"
        )]
        public double? ProdutoPrincipalId { get; set; }

        [Column(
            Name = "DataHora"
        )]
        public DateTime? DataHora { get; set; }

        [Column(
            Name = "cVendedor"
        )]
        public double? VendedorId { get; set; }

        [Column(
            Name = "cPontoVenda"
        )]
        public double? PontoVendaId { get; set; }

        /// <summary>
        /// AtendimentoMesaPedidoId is nullable, so an item can exist with no linked row in
        /// PdvAtendimentoMesaPedidoVW.
        /// </summary>
        [Column(
            Name = "cAtendimentoMesaPedido"
        )]
        public double? AtendimentoMesaPedidoId { get; set; }

        [Column(
            Name = "Observacao"
        )]
        public string Observacao { get; set; }
        
        [Column(
            Name = "HasAdicional"
        )]
        public bool HasAdicional { get; set; }

    }
}
