/*
 * Holds one line of a temporary service sale: product link, EAN and description, and unit and
 * total prices before and after discount, surcharge and freight. It also holds the quantity,
 * cancel and kit flags, seller and point of sale, an optional table-order id and note, and an
 * add-on flag. The parent service and an item number together identify each line. A subclass maps
 * to a different source name and adds the seller's description as plain text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoItemTemp", Description = "Tabela de Itens de Atendimento")]
    public class AtendimentoItemTempVO : PdvEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", IsNullable = false, Lazy = false)]
        public AtendimentoTempVO Atendimento { get; set; }

        /// <summary>
        /// Item is int? even though its column is marked not nullable, so a new line holds null
        /// until a number is assigned. It pairs with Atendimento to form the key.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoItem", Header = "Código do Item", IsNullable = false)]
        public int? Item { get; set; }

        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Header = "Produto", IsNullable = true, Lazy = false)]
        public ProdutoVO Produto { get; set; }

        /// <summary>
        /// Length 14 fits the longest GTIN (14 digits), so EAN-8, EAN-13 and GTIN-14 codes all fit.
        /// </summary>
        [Column(Name = "Ean", Header = "Ean", Description = "Ean do Produto", IsNullable = false, Length = 14)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false)]
        public string Descricao { get; set; }

        /// <summary>
        /// No price, discount, surcharge, freight or quantity value is computed here. The totals
        /// below are stored as given, not derived from unit price times quantity.
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Preço Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoUnitarioBruto", Header = "Preço Unit. Liquido")]
        public decimal PrecoUnitarioBruto { get; set; }

        [Column(Name = "PrecoUnitarioLiquido", Header = "Preço Unit. Liquido")]
        public decimal PrecoUnitarioLiquido { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto($)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acréscimo($)")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "FreteValor", Header = "FreteValor($)")]
        public decimal FreteValor { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoTotalBruto", Header = "Preço Tot. Bruto")]
        public decimal PrecoTotalBruto { get; set; }

        [Column(Name = "PrecoTotalLiquido", Header = "Preço Tot. Liquido")]
        public decimal PrecoTotalLiquido { get; set; }

        [Column(Name = "IsCancelado", Header = "Canelado?")]
        public bool IsCancelado { get; set; }

        [Column(Name = "IsKit", Header = "Kit?")]
        public bool IsKit { get; set; }

        [Column(Name = "cProdutoPrincipal", Header = "Produto Principal ID", IsNullable = true)]
        public double? ProdutoPrincipalId { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", DbType = System.Data.DbType.DateTime, IsNullable = true)]
        public System.DateTime? DataHora { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", IsNullable = true, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cPontoVenda", ForeignKey = "cPontoVenda", IsNullable = true, Lazy = false)]
        public PontoVendaVO PontoVenda { get; set; }

        /// <summary>
        /// Holds the Id of an AtendimentoMesaPedidoTempVO as a plain double, or null when no table
        /// order is linked.
        /// </summary>
        [Column(Name = "cAtendimentoMesaPedido", Header = "Atendimento Mesa Pedido ID", IsNullable = true)]
        public double? AtendimentoMesaPedidoId { get; set; }

        [Column(Name = "Observacao", Header = "Observação", IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Add-on rows in AtendimentoItemAdicionalMesaTempVO carry the same service id and item
        /// number columns as this line.
        /// </summary>
        [Column(Name = "HasAdicional", Header = "Contém Adicional?")]
        public bool HasAdicional { get; set; }
    }
    /// <summary>
    /// Inherits every mapped property of the line and maps to a different source name. It adds the
    /// seller's description as text, which this type can read directly instead of following
    /// Vendedor.
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoItemTemp", Description = "Tabela de Itens de Atendimento")]
    public class AtendimentoItemTempVW : AtendimentoItemTempVO
    {
        [Column(Name = "VendedorDescricao", Header = "Vendedor Descrição")]
        public string VendedorDescricao { get; set; }
    }
}
