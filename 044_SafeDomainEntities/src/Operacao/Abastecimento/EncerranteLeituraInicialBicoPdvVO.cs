/*
 * Maps a row of the EncerranteLeituraInicialBicoPDV table: one Encerrante value for a BicoId and
 * ProdutoId on a Data, tied to a RegistradoraAberturaId. Its columns are a subset of
 * EncerranteLeituraFinalBicoPdvVO's, lacking only the two volume columns.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Abastecimento
{
    [Table(
        Name = "EncerranteLeituraInicialBicoPDV"
    )]
    public class EncerranteLeituraInicialBicoPdvVO : SafeEntity
    {
        #region Propriedades
        /// <summary>
        /// As in the other reading entities here, Id maps to Cod, has a protected setter and stays
        /// null on a new instance.
        /// </summary>
        [IncrementalKey(
            GenerationMethod = IdGenerationMethodEnum.WHENVACANT
        )]
        [Column(
            Name   = "Cod",
            Header = "Código"
        )]
        public double? Id { get; protected set; }

        [Column(
            Name   = "Bico",
            Header = "Bico"
        )]
        public double BicoId { get; set; }

        [Column(
            Name   = "Produto",
            Header = "Produto"
        )]
        public double ProdutoId { get; set; }

        [Column(
            Name   = "RegistradoraAbertura",
            Header = "Registradora Abertura"
        )]
        public double RegistradoraAberturaId { get; set; }

        [Column(
            Name   = "Encerrante",
            Header = "Encerrante"
        )]
        public decimal Encerrante { get; set; }

        /// <summary>
        /// Data is date-only and non-nullable. Since DateTime cannot hold null, an instance whose
        /// Data is never assigned carries default(DateTime).
        /// </summary>
        [Column(
            Name           = "Data",
            Header         = "Data",
            Description    = "Data",
            IsOnlyDatePart = true,
            IsNullable     = false
        )]
        public DateTime Data { get; set; }
        #endregion
    }
}
