/*
 * Maps a persisted sale line to the ItemsVenda table. Beyond product, quantity and several price
 * bases, each line stores its own discount and its share of the sale-wide discount, interest and
 * freight. It also records commission, a cancellation flag with date, and tax codes. The only
 * logic is DefaultText, which uses the item description as the entity's display text.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "ItemsVenda", Description = "Tabela de Itens de Venda")]
    public class VendaItemVO : SafeEntity
    {
        /// <summary>
        /// The key is generated with NextId. The protected setter keeps callers from assigning it.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.NextId)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Here Venda maps to the column Codigo, not to a column named Venda as in ProdutoVendaVO.
        /// </summary>
        [Column(Name = "Codigo", Header = "Venda", IsNullable = false)]
        public double Venda { get; set; }
        [Column(Name = "Produto", Header = "Produto", IsNullable = false)]
        public double Produto { get; set; }
        [Column(Name = "Numero", Header = "Número", IsNullable = false)]
        public string Numero { get; set; }
        [Column(Name = "Descricao", Header = "Descricao", IsNullable = false)]
        public string Descricao { get; set; }
        [Column(Name = "Qtd", Header = "Qtd", IsNullable = false)]
        public decimal Quantidade { get; set; }
        /// <summary>
        /// Four separate price columns are kept. The header "Pr. Venda" belongs to PrecoTabela,
        /// while PrecoVenda is headed just "Preço", so go by the property, not the header.
        /// </summary>
        [Column(Name = "PrecoTabela", Header = "Pr. Venda")]
        public decimal PrecoTabela { get; set; }
        [Column(Name = "PrecoCusto", Header = "Pr. Custo")]
        public decimal PrecoCusto { get; set; }
        [Column(Name = "PrecoCompra", Header = "Pr. Compra")]
        public decimal PrecoCompra { get; set; }
        [Column(Name = "PrecoVenda", Header = "Preço")]
        public decimal PrecoVenda { get; set; }
        [Column(Name = "Desconto$", ParameterName = "DescontoValor", Header = "Desconto($)")]
        public decimal DescontoValor { get; set; }
        [Column(Name = "Desconto%", ParameterName = "DescontoPercentual", Header = "Desconto(%)")]
        public decimal DescontoPercentual { get; set; }
        /// <summary>
        /// These "Geral" columns store the item's part of values applied to the whole sale. They
        /// sit apart from the item's own discount in DescontoValor and DescontoPercentual.
        /// </summary>
        [Column(Name = "DescontoGeral$", ParameterName = "Desconto Geral Valor", Header = "Desconto Geral($)")]
        public decimal DescontoGeralValor { get; set; }
        [Column(Name = "JurosGeral$", ParameterName = "Juros Geral Valor", Header = "Juros Geral($)")]
        public decimal JurosGeralValor { get; set; }
        [Column(Name = "FreteGeral$", ParameterName = "Frete Geral Valor", Header = "Frete Geral($)")]
        public decimal FreteGeralValor { get; set; }
        [Column(Name = "FreteGeral$Item", ParameterName = "Frete Geral Item Valor", Header = "Frete Geral Item($)")]
        public decimal FreteGeralItemValor { get; set; }
        [Column(Name = "ObsItem", Header = "Observação Item", Length = 100, IsNullable = true)]
        public string ObsItem { get; set; }
        /// <summary>
        /// VendedorComissao defaults to 0 and is not nullable here, unlike the nullable field of
        /// the same name in ProdutoVendaVO.
        /// </summary>
        [Column(Name = "VendedorComissao", Header = "Vendedor", Default = 0)]
        public double VendedorComissao { get; set; }
        [Column(Name = "Comissao$", ParameterName = "ComissaoValor", Header = "Comissão($)")]
        public decimal ComissaoValor { get; set; }
        [Column(Name = "Comissao%", ParameterName = "ComissaoPercentual", Header = "Comissão(%)")]
        public decimal ComissaoPercentual { get; set; }
        /// <summary>
        /// Cancelling a line keeps the row. Cancelada defaults to false, and DataCancelada stays
        /// null while the line is active.
        /// </summary>
        [Column(Name = "Cancelada", Header = "Cancelada", Default = false)]
        public bool Cancelada { get; set; }
        [Column(Name = "DataCancelada", Header = "Data Cancelada")]
        public DateTime? DataCancelada { get; set; }
        [Column(Name = "Bico", Header = "Bico")]
        public string Bico { get; set; }
        [Column(Name = "CST", Header = "CST ICMS")]
        public string Cst { get; set; }
        [Column(Name = "CSTECF", Header = "Alíquota ICMS ECF")]
        public string CstEcf { get; set; }
        /// <summary>
        /// The property IcmsStValor maps to a column named MVAVlr.
        /// </summary>
        [Column(Name = "MVAVlr", Header = "Valor ICMS Mva")]
        public decimal IcmsStValor { get; set; }
        [Column(Name = "ItemsVendaCodPda", Header = "ItemsVendaCodPda", IsNullable = true)]
        public double? ItemsVendaCodPda { get; set; }
        [Column(Name = "Estoque", Header = "Empresa Estoque", IsNullable = true)]
        public double? Estoque { get; set; }

        /// <summary>
        /// Uses the item description when it is not null; otherwise it falls back to the base text.
        /// An empty string is not null, so a Descricao of "" is returned as "".
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
