using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// View over the service records, with the totals of their items and of their invoicing.
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoTemp", Description = "Atendimentos e Pré-Vendas")]
    public class AtendimentoTempVW : AtendimentoTempVO
    {
        [Column(Name = "TotalItens", Header = "Total Itens")]
        public decimal TotalItens { get; set; }

        [Column(Name = "QuantidadeTotalItens", Header = "Quantidade Total Itens")]
        public decimal QuantidadeTotalItens { get; set; }

        [Column(Name = "ValorTotalItens", Header = "Valor Total Itens")]
        public decimal ValorTotalItens { get; set; }

        [Column(Name = "ValorTotalFaturamentos", Header = "Valor Total Faturamentos")]
        public decimal ValorTotalFaturamentos { get; set; }

        /// <summary>
        /// What is still to be paid: the total less what its invoicing already covers.
        /// </summary>
        public decimal ValorTotalEmAberto => ValorTotal - ValorTotalFaturamentos;
    }
}
