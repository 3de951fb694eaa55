/*
 * Declares the VwWidget_VendasRecebimentosDiario view, splitting each document type's daily
 * amounts by payment form per company. The forms are cash, card, cheque and duplicata, plus a
 * total.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_VendasRecebimentosDiario",
    Description = @"View de Widget Recebimentos diários",
    IsView = true,
    Resource = "View.VwWidget_VendasRecebimentosDiario.sql")]
    public class WidgetVendasRecebimentosDiarioVW : PelnoDexEntity
    {
        /// <summary>
        /// Tipo is the only text column. No key part is declared, unlike the payable and receivable
        /// summaries, which key on company and type.
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", Description = "Documentos Tipos")]
        public string Tipo { get; set; }

        [Column(Name = "Dinheiro", Header = "Dinheiro", Description = "Dinheiro")]
        public decimal Dinheiro { get; set; }

        [Column(Name = "Cartao", Header = "Cartão", Description = "Cartão")]
        public decimal Cartao { get; set; }

        [Column(Name = "Cheque", Header = "Cheque", Description = "Cheque")]
        public decimal Cheque { get; set; }

        [Column(Name = "Duplicata", Header = "Duplicata", Description = "Duplicata")]
        public decimal Duplicata { get; set; }

        /// <summary>
        /// ValorTotal is its own column; the class does not add up Dinheiro, Cartao, Cheque and
        /// Duplicata.
        /// </summary>
        [Column(Name = "ValorTotal", Header = "ValorTotal", Description = "ValorTotal")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
        public double? Empresa { get; set; }

    }
}
