/*
 * Maps the fuel-dispense rows a view exposes to the point of sale: dispense, company, nozzle and
 * product ids, the time and the total volume.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The open fuel dispenses (TbOpr_Abastecimento) the PDV server sends, with the nozzle and its product.
    /// </summary>
    [Table(Name = "VwOpr_AbastecimentoPDV", Description = "TbOpr_Abastecimento", IsView = true, Resource = "View.VwOpr_AbastecimentoPDV.sql")]
    public class AbastecimentoPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// Sole key part; the other ids are plain numbers, not links, and nozzle and product may be
        /// null.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAbastecimento")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cAbastecimentoBico")]
        public double? BicoId { get; set; }

        [Column(Name = "cProduto")]
        public double? ProdutoId { get; set; }

        [Column(Name = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Decimal keeps fractional volumes exact.
        /// </summary>
        [Column(Name = "VolumeTotal")]
        public decimal VolumeTotal { get; set; }
    }
}
