/*
 * Maps the tabs of a company from a view: id, company, description, and the optional number,
 * blocked flag and delivery flag.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The tabs of the company as the PDV keeps them (its TbCad_Comanda).
    /// </summary>
    [Table(Name = "VwCad_ComandaPDV", Description = "TbCad_Comanda", IsView = true, Resource = "View.VwCad_ComandaPDV.sql")]
    public class ComandaPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cComanda")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// The number and both flags are nullable, so null stands for a value the view did not
        /// supply.
        /// </summary>
        [Column(Name = "Numero")]
        public int? Numero { get; set; }

        [Column(Name = "IsBloqueada")]
        public bool? IsBloqueada { get; set; }

        [Column(Name = "IsEntrega")]
        public bool? IsEntrega { get; set; }
    }
}
