/*
 * Reads a promotion's start and end dates from the VwPromocaoPDV view. Id, read from the cPromocao
 * column, is the only key part.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Both dates are plain DateTime, not nullable DateTime.
    /// </summary>
    [Table(Name = "VwPromocaoPDV", Description = "TbCad_Promocao")]
    public class PdvPromocaoVW : SafeEntity
    {
        /// <summary>
        /// Codigo da Promocao
        /// </summary>
        [CompositeKeyPart, Column(Name = "cPromocao")]
        public double Id { get; set; }

        /// <summary>
        /// DataInicial
        /// </summary>
        [Column(Name = "DataInicial")]
        public DateTime DataInicial { get; set; }

        /// <summary>
        /// DataFinal
        /// </summary>
        [Column(Name = "DataFinal")]
        public DateTime DataFinal { get; set; }
    }
}
