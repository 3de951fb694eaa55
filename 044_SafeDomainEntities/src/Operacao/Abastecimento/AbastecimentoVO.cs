/*
 * Maps one row of the LeituraBico table to the values of a Bico reading: unit and total price,
 * volume, Encerrante, opening and closing timestamps, and links to a sale and a card
 * identification. Each property's Column attribute names its database column and a display header.
 * The class computes nothing except a ToString label. Date and time of day are split into the
 * Data/Hora and DataFechado/HoraFechado pairs.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Abastecimento
{
    [Table(
        Name = "LeituraBico"
    )]
    public class AbastecimentoVO : SafeEntity
    {
        #region Propriedades
        /// <summary>
        /// Id is null on a new instance, and the key attribute selects the WHENVACANT generation
        /// method. The protected setter means code outside this class and its subclasses cannot
        /// assign Id through the property.
        /// </summary>
        [IncrementalKey(
            GenerationMethod = IdGenerationMethodEnum.WHENVACANT
        )]
        [Column(
            Name   = "Codigo",
            Header = "Código"
        )]
        public double? Id { get; protected set; }

        /// <summary>
        /// Bico is a string here, while the other reading entities in this namespace map their Bico
        /// column to a double BicoId.
        /// </summary>
        [Column(
            Name   = "Bico",
            Header = "Bico"
        )]
        public string Bico { get; set; }

        [Column(
            Name   = "PrecoUnitario",
            Header = "Preço Unitário"
        )]
        public decimal PrecoUnitario { get; set; }

        /// <summary>
        /// Property and column names differ here: PrecoTotal reads tPreco and VolumeTotal reads
        /// tQtd. Queries written against the table must use the column names.
        /// </summary>
        [Column(
            Name   = "tPreco",
            Header = "Preço Total"
        )]
        public decimal PrecoTotal { get; set; }

        [Column(
            Name   = "tQtd",
            Header = "Volume Total"
        )]
        public decimal VolumeTotal { get; set; }

        /// <summary>
        /// Data is marked IsOnlyDatePart and Hora is not, so a reading's moment is spread across
        /// two properties. A full timestamp needs the day from Data and the time of day from Hora.
        /// </summary>
        [Column(
            Name           = "Data",
            Header         = "Data",
            IsOnlyDatePart = true
        )]
        public DateTime Data { get; set; }

        [Column(
            Name           = "Hora",
            Header         = "Hora",
            IsOnlyDatePart = false
        )]
        public DateTime Hora { get; set; }

        /// <summary>
        /// The closing pair is nullable and sits beside the Fechado flag, so a reading that is not
        /// closed can carry no closing date or time. No code here keeps Fechado in step with these
        /// two values.
        /// </summary>
        [Column(
            Name           = "DataFechado",
            Header         = "Data Fechamento",
            IsOnlyDatePart = true
        )]
        public DateTime? DataFechado { get; set; }

        [Column(
            Name           = "HoraFechado",
            Header         = "Hora fechamento",
            IsOnlyDatePart = false
        )]
        public DateTime? HoraFechado { get; set; }

        [Column(
            Name   = "Fechado",
            Header = "Fechado"
        )]
        public bool Fechado { get; set; }

        /// <summary>
        /// IdentificacaoId is stored in the CartaoID column.
        /// </summary>
        [Column(
            Name   = "CartaoID",
            Header = "Identificação"
        )]
        public string IdentificacaoId { get; set; }

        [Column(
            Name   = "RegistroAbastecimentoId",
            Header = "Registro ID Automação"
        )]
        public string RegistroAbastecimentoId { get; set; }

        [Column(
            Name   = "Encerrante",
            Header = "Encerrante"
        )]
        public decimal Encerrante { get; set; }

        /// <summary>
        /// VendaId is nullable, so a reading can exist with no linked sale.
        /// </summary>
        [Column(
            Name   = "Venda",
            Header = "ID da Venda"
        )]
        public double? VendaId { get; set; }

        /// <summary>
        /// IsPdv and IsBloqueado are nullable in both type and attribute, which gives three states:
        /// true, false or no value.
        /// </summary>
        [Column(
            Name       = "IsPdv",
            Header     = "É PDV?",
            IsNullable = true
        )]
        public bool? IsPdv { get; set; }

        [Column(
            Name       = "IsBloqueado",
            Header     = "Está bloqueado?",
            IsNullable = true
        )]
        public bool? IsBloqueado { get; set; }
        #endregion

        #region Métodos
        /// <summary>
        /// Joins Bico and PrecoTotal with a space. The format adds group separators and two
        /// decimals in the current culture: Bico "3" with PrecoTotal 1234.5 gives "3 1,234.50"
        /// under en-US. A null Bico leaves only the leading space and the price.
        /// </summary>
        public override string ToString()
        {
            return Bico + " " + PrecoTotal.ToString("#,##0.00");
        }
        #endregion
    }
}
