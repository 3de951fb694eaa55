/*
 * Maps the header of an open table or delivery ticket from a view. It carries the attendance,
 * company, type, seller, customer, time, total, buyer name, tab and location, party size, delivery
 * person and notes.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The header of a table or delivery ticket as the PDV keeps it (its TbOpr_AtendimentoTemp).
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoMesaPDV", Description = "TbOpr_AtendimentoTemp", IsView = true, Resource = "View.VwOpr_AtendimentoMesaPDV.sql")]
    public class AtendimentoMesaPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// The attendance id is the only key part, so there is one header per attendance.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "Tipo")]
        public int Tipo { get; set; }

        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }

        [Column(Name = "cCliente")]
        public double? ClienteId { get; set; }

        /// <summary>
        /// No IsOnlyDatePart setting is given, unlike DataHora on the dispense view.
        /// </summary>
        [Column(Name = "DataHora")]
        public DateTime DataHora { get; set; }

        [Column(Name = "ValorTotal")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "Comprador")]
        public string Comprador { get; set; }

        [Column(Name = "cComanda")]
        public double? ComandaId { get; set; }

        [Column(Name = "cLocalizacaoComanda")]
        public double? LocalizacaoComandaId { get; set; }

        /// <summary>
        /// Nullable party size; the integer code in Tipo and the nullable ids keep the view's raw
        /// values.
        /// </summary>
        [Column(Name = "NumeroIntegrantes")]
        public int? NumeroIntegrantes { get; set; }

        [Column(Name = "cEntregador")]
        public double? EntregadorId { get; set; }

        [Column(Name = "Observacoes")]
        public string Observacoes { get; set; }
    }
}
