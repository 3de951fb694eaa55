/*
 * Records one register session on the RegistradoraAberturaPDV table: which register and operator,
 * the opening balance, the opening and closing timestamps, and the IP address and machine name
 * seen at each end. Both timestamps keep their time of day inside the same DateTime value, unlike
 * the split date and hour columns of OsVO and TurnoVO.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Registradora
{
    [Table(Name = "RegistradoraAberturaPDV")]
    public class RegistradoraAberturaPdvVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Automatic)]
        [Column(Name = "Cod", Header = "Código")]
        public Double? Id { get; protected set; }

        [Column(Name = "Registradora", Header = "Registradora")]
        public Double RegistradoraId { get; set; }

        [Column(Name = "Operador", Header = "Operador")]
        public Double OperadorId { get; set; }

        [Column(Name = "SaldoInicial", Header = "Saldo Inicial")]
        public Decimal SaldoInicial { get; set; }

        [Column(Name = "DataHoraAbertura", Header="Data/Hora", Description="Data/Hora de Abertura", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHoraAbertura { get; set; }

        [Column(Name = "DataHoraEncerramento", Header = "Data/Hora Encerramento", Description = "Data/Hora de Encerramento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEncerramento { get; set; }

        /// <summary>
        /// Encerrada is independent of DataHoraEncerramento and of the closing IP and PC name,
        /// since each is its own auto-property, so keeping them consistent is left to whoever sets
        /// them.
        /// </summary>
        [Column(Name="Encerrada", Header="Encerrada?", Description="Encerrada?", Default = false)]
        public Boolean Encerrada { get; set; }

        [Column(Name = "IpAbertura", Header = "IP Abertura", IsNullable = true)]
        public String IpAbertura { get; set; }

        [Column(Name = "NomePcAbertura", Header = "PC Abertura", IsNullable = true)]
        public String NomePcAbertura { get; set; }

        [Column(Name = "IpEncerramento", Header = "IP Encerramento", IsNullable = true)]
        public String IpEncerramento { get; set; }

        [Column(Name = "NomePcEncerramento", Header = "PC Encerramento", IsNullable = true)]
        public String NomePcEncerramento { get; set; }
    }
}
