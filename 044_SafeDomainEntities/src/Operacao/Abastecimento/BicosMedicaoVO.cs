/*
 * Maps a row of the BicosMedicao table that holds, for one BicoId and ProdutoId on a given Data,
 * the opening and closing readings plus the VolumeAfericao and VolumeVenda figures. Nothing is
 * computed here, so any relation between the readings and the volumes depends on whatever code
 * fills the row.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Abastecimento
{
    [Table(
        Name = "BicosMedicao"
    )]
    public class BicosMedicaoVO : SafeEntity
    {
        #region Propriedades
        /// <summary>
        /// Id maps to the Cod column rather than Codigo as in AbastecimentoVO. It stays null on a
        /// new instance and cannot be set from outside the class hierarchy.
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
            Name   = "LeituraAbertura",
            Header = "Leitura Abertura"
        )]
        public decimal LeituraAbertura { get; set; }

        [Column(
            Name   = "LeituraFechamento",
            Header = "Leitura Fechamento"
        )]
        public decimal LeituraFechamento { get; set; }

        [Column(
            Name           = "Data",
            Header         = "Data",
            Description    = "Data",
            IsOnlyDatePart = true,
            IsNullable     = false
        )]
        public DateTime Data { get; set; }

        /// <summary>
        /// The volume columns here are named Afericao and VolVendas, unlike the VolumeAfericao and
        /// VolumeVenda columns used by EncerranteLeituraFinalBicoPdvVO.
        /// </summary>
        [Column(
            Name   = "Afericao",
            Header = "Volume de Aferiçõe"
        )]
        public decimal VolumeAfericao { get; set; }

        [Column(
            Name   = "VolVendas",
            Header = "Volume de Vendas"
        )]
        public decimal VolumeVenda { get; set; }
        #endregion
    }
}
