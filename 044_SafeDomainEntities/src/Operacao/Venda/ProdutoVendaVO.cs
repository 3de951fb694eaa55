/*
 * Maps one line of a sale onto the ProdutosVenda table, which its description calls a temporary
 * table of sale items. Each row links a product to a sale and a seller, and carries quantity,
 * price and an item note. The key is generated by the framework, and every other value is set
 * through public properties.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "ProdutosVenda", Description = "Tabela Temporária de Itens Venda")]
    public class ProdutoVendaVO : SafeEntity
    {
        /// <summary>
        /// NextId asks the framework to generate the key. The setter is protected, so code outside
        /// the class hierarchy cannot assign Id, and it stays null until a value is generated.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.NextId)]
        [Column(Name = "Cod", Header = "Código")]
        public double? Id { get; protected set; }
        /// <summary>
        /// The property named IP maps to a column headed "Atendimento".
        /// </summary>
        [Column(Name = "IP", Header = "Atendimento")]
        public double IP { get; set; }
        [Column(Name = "Venda", Header = "Venda", IsNullable = false)]
        public double Venda { get; set; }
        [Column(Name = "Vendedor", Header = "Vendedor", IsNullable = false)]
        public double Vendedor { get; set; }
        [Column(Name = "VendedorComissao", Header = "Vendedor Comissão", IsNullable = true)]
        public double? VendedorComissao { get; set; }
        [Column(Name = "Produto", Header = "Produto", IsNullable = false)]
        public double Produto { get; set; }
        [Column(Name = "CodNumero", Header = "Número", IsNullable = false)]
        public string CodNumero { get; set; }
        [Column(Name = "Descricao", Header = "Descricao", IsNullable = false)]
        public string Descricao { get; set; }
        [Column(Name = "Qtd", Header = "Qtd", IsNullable = false)]
        public decimal Qtd { get; set; }
        [Column(Name = "Preco", Header = "Preço")]
        public decimal Preco { get; set; }
        /// <summary>
        /// The column names contain '$' and '%', so each discount column gives a separate
        /// ParameterName. DescontoValor is a money amount and DescontoPercentual is a percentage.
        /// </summary>
        [Column(Name = "Desconto$", ParameterName = "DescontoValor", Header = "Desconto($)")]
        public decimal DescontoValor { get; set; }
        [Column(Name = "Desconto%", ParameterName = "DescontoPercentual", Header = "Desconto(%)")]
        public decimal DescontoPercentual { get; set; }
        [Column(Name = "ObsItemF9", Header = "Obs Item F9", IsNullable = false)]
        public string ObsItemF9 { get; set; }
    }
}
