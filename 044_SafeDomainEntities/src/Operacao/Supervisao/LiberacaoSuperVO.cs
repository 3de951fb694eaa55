/*
 * Holds one row of the LiberacaoSuper table, a supervisor release record with the requesting user,
 * the supervisor, a reason, an optional customer, the sale value and a second set of release date,
 * time and user. No column here carries a Header.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Supervisao
{
    [Table(Name = "LiberacaoSuper", Description = "Tabela de Liberação Supervisor Remota")]
    public class LiberacaoSuperVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public Double? Id { get; protected set; }

        [Column(Name = "Usuario", IsNullable = true, Length = 50)]
        public String Usuario { get; set; }

        [Column(Name = "Supervisor", IsNullable = true, Length = 50)]
        public String Supervisor { get; set; }

        [Column(Name = "Obs", IsNullable = true)]
        public String Obs { get; set; }

        /// <summary>
        /// Date and time go to separate DateTime columns, told apart only by IsOnlyDatePart; the
        /// same pair repeats in DataLib and HoraLib, so both halves must be set to keep a full
        /// timestamp.
        /// </summary>
        [Column(Name = "Data", IsOnlyDatePart = true)]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", IsOnlyDatePart = false)]
        public DateTime Hora { get; set; }

        [Column(Name = "Motivo", IsNullable = true)]
        public String Motivo { get; set; }

        [Column(Name = "Cliente", IsNullable = true)]
        public Double? ClienteId { get; set; }

        /// <summary>
        /// Situacao is numeric here, while TurnoVO, OsVO and VendaPagamentoPrazoVO keep their
        /// status as a string.
        /// </summary>
        [Column(Name = "Situacao")]
        public Double Situacao { get; set; }

        [Column(Name = "ValorVenda")]
        public Decimal ValorVenda { get; set; }

        [Column(Name = "CodigoSuper")]
        public Double CodigoSuper { get; set; }

        [Column(Name = "TipoSenha", IsNullable = true, Length = 50)]
        public String TipoSenha { get; set; }

        [Column(Name = "DataLib", IsOnlyDatePart = true)]
        public DateTime DataLib { get; set; }

        [Column(Name = "HoraLib", IsOnlyDatePart = false)]
        public DateTime HoraLib { get; set; }

        [Column(Name = "UsuarioLib", IsNullable = true, Length = 50)]
        public String UsuarioLib { get; set; }
    }
}
