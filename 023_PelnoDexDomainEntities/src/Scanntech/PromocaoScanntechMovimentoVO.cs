/*
 * Tracks the Scanntech submission of one sale: the register it belongs to, its send state and
 * timestamps, and a separate state and timestamps for its cancellation. Movement items point back
 * here through their Movimento reference. Register, state and cancellation state are indexed.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Scanntech;
using System;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Opr_PromocaoScanntechMovimento", Description = "Promoções ScannTech - Movimento")]
    public class PromocaoScanntechMovimentoVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Filled through the incremental key; the protected setter keeps callers outside the class
        /// hierarchy from assigning it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cMovimento", Header = "Código", Description = "Código do Movimento")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", Description = "Código da Venda", IsNullable = false)]
        public VendaVO Venda { get; set; }

        [Index]
        [Column(Name = "IdCaixaScanntech", Header = "Caixa Scanntech", Description = "Código que representa o Caixa na Scanntech", IsNullable = false)]
        public double? IdCaixaScanntech { get; set; }

        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Movimento", IsNullable = false)]
        public ScanntechMovimentoEstadoEnum Estado { get; set; }

        /// <summary>
        /// DataHora is required and keeps the time part. The send and cancellation timestamps are
        /// nullable, so a movement that was never sent or cancelled can leave them empty.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data e Hora", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "DataHoraCancelamento", Header = "Data/Hora Cancelamento", Description = "Data e Hora do Cancelameto", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        [Column(Name = "DataHoraEnvio", Header = "Data/Hora Envio", Description = "Data e Hora do Envio", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEnvio { get; set; }

        [Column(Name = "DataHoraEnvioCancelamento", Header = "Data/Hora Envio Cancelamento", Description = "Data e Hora do Envio do Cancelameto", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEnvioCancelamento { get; set; }

        /// <summary>
        /// Unlike Estado this is nullable, so a movement with no cancellation needs no cancellation
        /// state.
        /// </summary>
        [Index]
        [Column(Name = "EstadoCancelamento", Header = "Estado", Description = "Estado do Cancelamento", IsNullable = true)]
        public ScanntechMovimentoEstadoCancelamentoEnum? EstadoCancelamento { get; set; }

        /// <summary>
        /// Holds the batch id on the Scanntech side, up to 60 characters.
        /// </summary>
        [Column(Name = "IdLoteScanntech", Header = "Id Lote Scanntech", Description = "Id do Lote Recebimento na Scanntech", IsNullable = true, Length = 60)]
        public string IdLoteScanntech { get; set; }
        #endregion

    }
}
