/*
 * Maps a row of the EncerranteLeituraFinalBicoPDV table: one Encerrante value for a BicoId and
 * ProdutoId on a Data, tied to a RegistradoraAberturaId, with VolumeAfericao and VolumeVenda
 * figures. It has the same columns as EncerranteLeituraInicialBicoPdvVO plus the two volume
 * columns. Both classes expose BicoId, ProdutoId, RegistradoraAberturaId and Data under identical
 * column names.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Abastecimento
{
    [Table(
        Name = "EncerranteLeituraFinalBicoPDV"
    )]
    public class EncerranteLeituraFinalBicoPdvVO : SafeEntity
    {
        #region Propriedades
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

        /// <summary>
        /// Unlike the Vendedor property of PdvAtendimentoMesaPedidoVO, this reference is a bare
        /// numeric id rather than a BelongsTo relation to another entity.
        /// </summary>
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
        /// Data is date-only and non-nullable, so only the calendar day is recorded for the final
        /// reading. A new instance whose Data is never set holds default(DateTime).
        /// </summary>
        [Column(
            Name           = "Data",
            Header         = "Data",
            Description    = "Data",
            IsOnlyDatePart = true,
            IsNullable     = false
        )]
        public DateTime Data { get; set; }

        [Column(
            Name   = "VolumeAfericao",
            Header = "Volume de Aferiçõe"
        )]
        public decimal VolumeAfericao { get; set; }

        [Column(
            Name   = "VolumeVenda",
            Header = "Volume de Vendas"
        )]
        public decimal VolumeVenda { get; set; }
        #endregion
    }
}
