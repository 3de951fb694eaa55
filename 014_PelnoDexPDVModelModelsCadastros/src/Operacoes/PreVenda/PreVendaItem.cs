/*
 * Data record of a pre-sale item: product, gross and net unit and total prices, discount,
 * surcharge and freight values, quantity and an optional salesperson. Id is an int while the other
 * keys are doubles. The price fields are stored independently, and nothing here derives net from
 * gross or totals from quantity.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// An item of a pre-sale (TbOpr_AtendimentoItemTemp).
    /// </summary>
    public class PreVendaItem : Entity
    {
        [Column("cAtendimentoItem")]
        public int Id { get; set; }
        [Column("cAtendimento")]
        public double AtendimentoId { get; set; }
        [Column("cProduto")]
        public double ProdutoId { get; set; }
        public string Ean { get; set; }
        public string Descricao { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoUnitarioBruto { get; set; }
        public decimal PrecoUnitarioLiquido { get; set; }
        public decimal DescontoValor { get; set; }
        public decimal AcrescimoValor { get; set; }
        public decimal FreteValor { get; set; }
        public decimal Quantidade { get; set; }
        public decimal PrecoTotalBruto { get; set; }
        public decimal PrecoTotalLiquido { get; set; }
        [Column("cVendedor")]
        public double? VendedorId { get; set; }
        public int Tipo { get; set; }
    }
}
