/*
 * Models one shift in the Turno table: who opened and closed it and when, its status code, its
 * cash account, its balances and its debit and credit totals. The opening date is required while
 * every closing field may be null, and AberturaPdv shares its column name with
 * PdvOsVO.AberturaPdv.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Turno
{
    [Table(Name = "Turno")]
    public class TurnoVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public Double? Id { get; protected set; }

        [Column(Name = "DataA", Header = "Data Abertura")]
        public DateTime DataA { get; set; }

        [Column(Name = "HoraA", Header = "Hora Abertura", Length = 20)]
        public String HoraA { get; set; }

        [Column(Name = "UsuarioA", Header = "Usuario Abertura", Length = 50)]
        public String UsuarioA { get; set; }

        [Column(Name = "DataF", Header = "Data Fechamento", IsNullable = true)]
        public DateTime? DataF { get; set; }

        [Column(Name = "HoraF", Header = "Hora Fechamento", Length = 20, IsNullable = true)]
        public String HoraF { get; set; }

        [Column(Name = "UsuarioF", Header = "Usuario Fechamento", Length = 50, IsNullable = true)]
        public String UsuarioF { get; set; }

        /// <summary>
        /// Length 1 limits the status to a single character.
        /// </summary>
        [Column(Name = "Situacao", Header = "Situação", Length = 1, IsNullable = true)]
        public String Situacao { get; set; }

        [Column(Name = "Caixa", Header = "Caixa/Conta", IsNullable = false)]
        public Double Caixa { get; set; }

        /// <summary>
        /// The four money values are stored as assigned; nothing here derives SaldoF from SaldoI,
        /// Debito and Credito.
        /// </summary>
        [Column(Name = "SaldoI", Header = "Saldo Inicial")]
        public Decimal SaldoI { get; set; }

        [Column(Name = "SaldoF", Header = "Saldo Final")]
        public Decimal SaldoF { get; set; }

        [Column(Name = "Debito", Header = "Valor Total Débito")]
        public Decimal Debito { get; set; }

        [Column(Name = "Credito", Header = "Valor Total Crédito")]
        public Decimal Credito { get; set; }

        [Column(Name = "AberturaPDV", Header = "ID Abertura PDV", IsNullable = true)]
        public Double? AberturaPdv { get; set; }
    }
}
