/*
 * View entity over VwOpr_Venda, whose SQL comes from an embedded resource; it inherits every
 * VendaVO mapping and adds the COO number plus flags for a referenced own invoice and a delivery.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// Classe de View da Venda ou do Pedido de Venda dependendo da Operação
    /// </summary>
    [Table(Name = "VwOpr_Venda", Description = "Tabela de Venda", IsView = true, Resource = "View.VwOpr_Venda.sql")]
    public class VendaVW : VendaVO
    {
        [Column(Name = "NumCOO", Header = "COO")]
        public string NumeroCOO { get; set; }

        [Column(Name = "HasNotaPropriaReferenciada", Header = "NF Referenciada?")]
        public bool HasNotaPropriaReferenciada { get; set; }

        [Column(Name = "HasEntrega", Header = "Entrega?")]
        public bool HasEntrega { get; set; }

        /// <summary>
        /// Marked IsAppComputed, unlike the three view columns above it.
        /// </summary>
        [Column(Name = "MeioPagamentoFiltro", Header = "MeioPagamentoFiltro", IsAppComputed = true)]
        public FinanceiroMeioPagamentoVO MeioPagamentoFiltro { get; set; }

    }
}
